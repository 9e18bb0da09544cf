/*
 * Enemy dictionary screen on a home menu prefab. Awake builds an enemy list, a description panel
 * and a 3D model view as children, and registers the enter and exit callbacks with this object's
 * HomeMenuTransition. Entering fills the list from save data and shows the first entry. Picking a
 * thumbnail shows that enemy, and the panel's player button switches to the player dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Required because Awake fetches HomeMenuTransition from this object and calls Init on it.
/// </summary>
[RequireComponent(typeof(HomeMenuTransition))]
public class HomeMenuDictionaryEnemy : MonoBehaviour
{
    public GameObject m_UnitSelectListPref;
    public GameObject m_DictionaryPref;
    public GameObject m_HomeUIUnitModelPref;
    
    private HomeUIEnemySelectList m_UnitList;
    private HomeUIDictionary m_UIDictionary;
    private HomeUIUnitModel m_UIUnitModel;
    
    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // アニメーションの設定
        gameObject.GetComponent<HomeMenuTransition>().Init(OnEnter, OnExit);

        // リスト作成
        m_UnitList = Util.Instantiate(m_UnitSelectListPref, transform, false).GetComponent<HomeUIEnemySelectList>();

        // 説明文作成
        m_UIDictionary = Util.Instantiate(m_DictionaryPref, transform, false).GetComponent<HomeUIDictionary>();
        m_UIDictionary.Init(OnClick, true);

        // モデル
        m_UIUnitModel = Util.Instantiate(m_HomeUIUnitModelPref, transform, false).GetComponent<HomeUIUnitModel>();
    }

    /// <summary>
    /// 表示するemeny_unit_idから、情報を割り出して表示する
    /// </summary>
    void SetUnitDescription(int unit_id)
    {
        SaveData save_data = SaveDataManager.GetSaveData();
        SaveData.Enemy ene_data = save_data.GetEnemy(unit_id);

        // 開かれていなければ、表示しない
        if (!ene_data.isOpen)
        {
            // An enemy that is not yet open removes any shown model and passes id 0 to the text
            // panel instead of its own id.
            m_UIUnitModel.DeleteModel();
            m_UIDictionary.SetTextEnemy(0);
            return;
        }

        // モデル設定
        var pos = GameCanvas.canvasCamera.WorldToViewportPoint(m_UIDictionary.GetModelNull().position);
        // The model is placed at the viewport coordinates of the panel's model anchor, as seen by
        // the canvas camera.
        m_UIUnitModel.CreateModelEnemy(unit_id, pos);

        // 文章設定
        m_UIDictionary.SetTextEnemy(unit_id);
    }

    /// <summary>
    /// 開く前
    /// </summary>
    void OnEnter()
    {
        // リスト表示
        SaveData save_data = SaveDataManager.GetSaveData();
        // The list includes closed enemies, and index 0 is read without a check, so the list must
        // not be empty.
        List<SaveData.Enemy> eneList = save_data.GetEnemyListIncludeClosed();
        m_UnitList.Init(eneList, OnClickList);

        // 一番上のユニットを表示しておく
        SetUnitDescription(eneList[0].id);
    }

    /// <summary>
    /// 閉じ終わった
    /// </summary>
    void OnExit()
    {
        // 3Dモデルを隠す
        m_UIUnitModel.DeleteModel();
    }

    /// <summary>
    /// ボタン押した時のコールバック
    /// </summary>
    void OnClick(string value)
    {
		SoundManager.PlaySE("SE_TAP001");

        switch (value)
        {
            case "player":
                HomeMain.ChangeMenu(HomeMain.Menu.DictionaryPlayer);
                break;
        }
    }

    /// <summary>
    /// リスト内の、ユニット選択時に呼ばれるコールバック
    /// </summary>
    void OnClickList(HomeUIEnemyThumbnail thumb)
    {
		SoundManager.PlaySE("SE_TAP001");

        SetUnitDescription(thumb.GetEnemyUnitID());
    }
}
