/*
 * Fills one stage entry on the stage select screen, finding its parts by child path under root. A
 * click passes the stage ID to the caller's handler, and the stage's evaluation decides whether
 * the button is enabled and which star layer stays visible.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージ選択画面のボタン
/// </summary>
public class StageSelectButton : MonoBehaviour {
    /// <summary>
    /// 初期化
    /// </summary>
    public void SetUp(GameObject root, SaveData.Stage stage, UnityEngine.Events.UnityAction<int> onClick) {
        Button button = root.transform.Find("Button").gameObject.GetComponent<Button>();
        // Clearing first keeps a reused root from stacking several click handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            onClick(stage.stageID);
        });
        Text number = root.transform.Find("Button/Text").gameObject.GetComponent<Text>();
        number.text = stage.stageID.ToString();

        GameObject star = root.transform.Find("star").gameObject;
        star.SetActive(true);
        // Relies on enum order: any value above None counts as unlocked, any above Unrated as
        // cleared.
        bool isUnlocked = stage.eval > SaveData.Stage.Eval.None;
        bool isCleared = stage.eval > SaveData.Stage.Eval.Unrated;
        if (isUnlocked) {
            // クリア済みステージ
            root.transform.Find("clear").gameObject.SetActive(isCleared);
            // Unlocked stages hide the three star images and keep their backgrounds; locked stages
            // do the reverse and disable the button.
            star.transform.Find("star00").gameObject.SetActive(false);
            star.transform.Find("star01").gameObject.SetActive(false);
            star.transform.Find("star02").gameObject.SetActive(false);
        } else {
            // 未クリアステージ
            button.interactable = false;
            star.transform.Find("star00bg").gameObject.SetActive(false);
            star.transform.Find("star01bg").gameObject.SetActive(false);
            star.transform.Find("star02bg").gameObject.SetActive(false);
        }
    }
}
