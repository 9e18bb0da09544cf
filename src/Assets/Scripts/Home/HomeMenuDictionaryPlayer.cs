/*
 * Player unit dictionary screen. It builds a unit list, a description panel and a 3D model view as
 * children, and wires OnEnter and OnExit into this object's HomeMenuTransition. Picking an
 * unlocked unit shows its model and text, while picking a locked one starts an in-app purchase for
 * it. A successful purchase rebuilds the list, shows the bought unit and sorts the list by New.
 * Closing removes the model and writes save data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ホームメニューのユニット図鑑
/// </summary>
[RequireComponent(typeof(HomeMenuTransition))]
public class HomeMenuDictionaryPlayer : MonoBehaviour
{
    public GameObject                   m_UnitSelectListPref;
    public GameObject                   m_DictionaryPref;
    public GameObject                   m_HomeUIUnitModelPref;

    private HomeUIUnitSelectList        m_UnitList;
    private HomeUIDictionary            m_UIDictionary;
    private HomeUIUnitModel             m_UIUnitModel;

    /// <summary>
    /// Unit id of the pending purchase, stored before IAPManager.Purchase so PurchaseResult knows
    /// which unit to show; -1 until the first purchase attempt.
    /// </summary>
    private int m_PurchaseUnitID = -1;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // アニメーションの設定
        gameObject.GetComponent<HomeMenuTransition>().Init(OnEnter, OnExit);

        // リスト作成
        m_UnitList = Util.Instantiate(m_UnitSelectListPref, transform, false).GetComponent<HomeUIUnitSelectList>();

        // 説明文作成
        m_UIDictionary = Util.Instantiate(m_DictionaryPref, transform, false).GetComponent<HomeUIDictionary>();
        m_UIDictionary.Init(OnClick, false);

        // ユニットモデル
        m_UIUnitModel = Util.Instantiate(m_HomeUIUnitModelPref, transform, false).GetComponent<HomeUIUnitModel>();
    }

    /// <summary>
    /// 表示するユニットから、情報を割り出して表示する
    /// </summary>
    void SetUnitDescription(int id)
    {
        SaveData save_data = SaveDataManager.GetSaveData();
        SaveData.Unit unit = save_data.GetUnit(id);

        // 開かれていなければ、表示しない
        if (unit.level <= 0)
        {
            // A level of zero or less counts as not opened here: the model is removed and id 0
            // goes to the text panel.
            m_UIUnitModel.DeleteModel();
            m_UIDictionary.SetTextPlayer(0);
            return;
        }

        // モデル設定
        var pos = GameCanvas.canvasCamera.WorldToViewportPoint(m_UIDictionary.GetModelNull().position);
        m_UIUnitModel.CreateModelPlayer(id, pos);

        // 文章設定
        m_UIDictionary.SetTextPlayer(id);
    }

    /// <summary>
    /// 開き終わった
    /// </summary>
    void OnEnter()
    {
        // ユニット表示
        SaveData save_data = SaveDataManager.GetSaveData();
        List<SaveData.Unit> unitList = save_data.GetUnitListIncludeClosed();
        // Locked units are listed too, with purchase items enabled and detail display off; index 0
        // is read without a check, so the list must not be empty.
        m_UnitList.Init(unitList, OnClickList, null);
        m_UnitList.SetEnablePurchaseItem(true);
        m_UnitList.SetEnableDispDetail(false);

        // 一番上のユニットを表示しておく
        SetUnitDescription(unitList[0].id);
    }

    /// <summary>
    /// 閉じ終わった
    /// </summary>
    void OnExit()
    {
        // 3Dモデルを隠す
        m_UIUnitModel.DeleteModel();

        // Save data is written each time the screen finishes closing.
        SaveDataManager.Save();
    }

    /// <summary>
    /// ボタン押した時のコールバック
    /// </summary>
    void OnClick(string value)
    {
		SoundManager.PlaySE("SE_TAP001");

        switch (value)
        {
            case "enemy":
                HomeMain.ChangeMenu(HomeMain.Menu.DictionaryEnemy);
                break;
        }
    }

    /// <summary>
    /// リスト内の、ユニット選択時に呼ばれるコールバック
    /// </summary>
    void OnClickList(CommonUIUnitThumbnail thumb)
    {
		SoundManager.PlaySE("SE_TAP001");

        SaveData save_data = SaveDataManager.GetSaveData();
        // The lock test uses IsUnlock, unlike the level check in SetUnitDescription; a locked unit
        // goes to purchase and the shown description stays as it was.
        if (!save_data.GetUnit(thumb.GetPlayerUnitID()).IsUnlock())
        {
            // 購入処理へ
            var productID = IAPManager.GetProductIDFromUnitID(thumb.GetPlayerUnitID());
            m_PurchaseUnitID = thumb.GetPlayerUnitID();
            IAPManager.Purchase(productID, PurchaseResult);
        }
        else
        {
            // ユニットID設定
            SetUnitDescription(thumb.GetPlayerUnitID());
        }
    }

	void PurchaseResult(bool tf)
	{
		// A failed purchase does nothing. On success the list is rebuilt with the same settings as
		// OnEnter, then the bought unit is shown and the list is sorted by New.
		if (tf)
		{
			// 新ユニット開放メッセージ
			CommonUIManager.OpenNoticeWindow
			(
				MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_NEW_UNIT_TITLE),
				MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_NEW_UNIT_TEXT),
				null
			);

            // ユニット表示
            SaveData save_data = SaveDataManager.GetSaveData();
            List<SaveData.Unit> unitList = save_data.GetUnitListIncludeClosed();
            m_UnitList.Init(unitList, OnClickList, null);
            m_UnitList.SetEnablePurchaseItem(true);
            m_UnitList.SetEnableDispDetail(false);
            SetUnitDescription(m_PurchaseUnitID);
            m_UnitList.Sort(HomeUIUnitSelectList.SortType.New);
		}
	}
}
