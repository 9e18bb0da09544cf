/*
 * Builds the stage's header and footer UI and keeps it in step with a StagePlayerStatus. Init
 * creates both panels, routes their buttons and the five party thumbnails to one string callback,
 * and caches the buttons and texts that UpdateUI rewrites from the status. Each thumbnail reports
 * its slot index as a string, which StagePlayer parses to spawn the unit in that slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StagePlayerInput : MonoBehaviour {
	//============================================================
	// Define
	//============================================================
	//============================================================
	// Public
	//============================================================
	public GameObject prefUI;
	public GameObject prefUIHeader;
	public GameObject prefUIFooter;
	public GameObject prefThumbnail;

	//============================================================
	// Private
	//============================================================
	private UISetupObject m_UISetupHeader;
	private UISetupObject m_UISetupFooter;
	/// <summary>
	/// One thumbnail per party slot; index i matches status slot i.
	/// </summary>
	private CommonUIUnitThumbnail[] m_Thumbnail;
	private Button m_ButtonUpgrade;
	private Text m_TextUpgradeLevel;
	private Text m_TextUpgradeCost;
	private Button m_ButtonAttack;
	private Transform m_ButtonAttackBar;
	private Text m_TextTowerCost;
	private Text m_TextTowerCostMax;
	private Animator m_AnimatorCostLight;

	//============================================================
	// 関数.
	//============================================================
	public void Init(int stageID, UnityAction<string> callback)
	{
		//----------
		// UI.
		//----------
		m_UISetupHeader = Util.Instantiate(prefUIHeader, transform, false).GetComponent<UISetupObject>();
		m_UISetupFooter = Util.Instantiate(prefUIFooter, transform, false).GetComponent<UISetupObject>();

		// Buttons pass their value strings, such as the "levelup" and "bomb" looked up below,
		// which StagePlayer.OnClick switches on.
		m_UISetupHeader.button.onClick = callback;
		m_UISetupFooter.button.onClick = callback;

		//----------
		// パーティー画像.
		//----------
		SaveData save_data = SaveDataManager.GetSaveData();
		SaveData.Party party = save_data.GetCurrentParty();

		m_Thumbnail = new CommonUIUnitThumbnail[5];
		for(int i = 0; i < 5; i++)
		{
			// A per-iteration copy; capturing i itself would make every lambda report 5.
			int idx = i;
			// Gives "chara/tmb_01" up to "chara/tmb_05".
			Transform parent = m_UISetupFooter.root.Find(string.Format("chara/tmb_{0:00}", (i + 1)));

			m_Thumbnail[i] = Util.Instantiate(prefThumbnail, parent, false).GetComponent<CommonUIUnitThumbnail>();
			m_Thumbnail[i].Init(party.GetUnitID(i), (CommonUIUnitThumbnail button) => { callback(idx.ToString()); });
			m_Thumbnail[i].SetEnableHoldDetailMessage(false);
			m_Thumbnail[i].SetTextDetail(CommonUIUnitThumbnail.Detail.None);
		}

		//----------
		// ステージ.
		//----------
		Text text_stage = m_UISetupHeader.text.FindWithKey("text_stage").GetComponent<Text>();
		text_stage.text = string.Format(MasterDBManager.GetLocalText(TextTag.STAGE_NAME), stageID);

		//----------
		// ボタン.
		//----------
		m_ButtonUpgrade = m_UISetupFooter.button.FindWithValue("levelup").GetComponent<Button>();
		m_TextUpgradeLevel = m_UISetupFooter.text.FindWithKey("text_lv").GetComponent<Text>();
		m_TextUpgradeCost = m_UISetupFooter.text.FindWithKey("text_cost").GetComponent<Text>();

		m_ButtonAttack = m_UISetupFooter.button.FindWithValue("bomb").GetComponent<Button>();
		// The charge bar under the attack button; UpdateUI scales it and toggles its parent.
		m_ButtonAttackBar = m_ButtonAttack.transform.Find("mask/shadow");

		m_TextTowerCost = m_UISetupHeader.text.FindWithKey("text_cost_now").GetComponent<Text>();
		m_TextTowerCostMax = m_UISetupHeader.text.FindWithKey("text_cost").GetComponent<Text>();
		m_AnimatorCostLight = m_UISetupHeader.root.Find("right").GetComponentInChildren<Animator>();
	}

	public void UpdateUI(StagePlayerStatus status)
	{
		//----------
		// パーティー画像.
		//----------
		for(int i = 0; i < 5; i++)
		{
			StagePlayerStatus.Unit punit = status.GetPlayerUnit(i);
			if(punit == null)
			{
				// Empty slots are skipped and their thumbnails are left as Init made them.
				continue;
			}
			// Enabled only when the cooldown is full and resource covers the cost: a ratio of 0.6,
			// or too little resource, greys the slot out with a shadow.
			bool is_interact = (punit.GetIntervalRatio() >= 1.0f && status.resource >= punit.status.makeCost);
			m_Thumbnail[i].SetButtonInteractable(is_interact);
			m_Thumbnail[i].SetIntervalBar(punit.GetIntervalRatio());
			m_Thumbnail[i].SetVisibleShadow(!is_interact);
		}

		//----------
		// アップグレードボタン.
		//----------
		m_ButtonUpgrade.interactable = status.isResourceUpgradeOK;
		// At the top level the label shows the max text and the cost is blanked.
		if(status.resourceUpgradeLevel >= StagePlayerStatus.TOWER_LEVEL_MAX)
		{
			m_TextUpgradeLevel.text = string.Format(MasterDBManager.GetLocalText(TextTag.STAGE_TOWER_LEVEL), MasterDBManager.GetLocalText(TextTag.STAGE_TOWER_LEVEL_MAX));
			m_TextUpgradeCost.text = string.Empty;
		}
		else
		{
			m_TextUpgradeLevel.text = string.Format(MasterDBManager.GetLocalText(TextTag.STAGE_TOWER_LEVEL), status.resourceUpgradeLevel);
			m_TextUpgradeCost.text = string.Format(MasterDBManager.GetLocalText(TextTag.COMMON_UNIT_COST), status.resourceUpgradeCost);
		}

		//----------
		// 攻撃ボタン.
		//----------
		m_ButtonAttack.interactable = status.isAttackOK;
		// The bar's parent is hidden once the attack is ready.
		m_ButtonAttackBar.parent.gameObject.SetActive(!status.isAttackOK);

		// The bar shrinks as charge builds: a ratio of 0.25 gives a y scale of 0.75.
		m_ButtonAttackBar.localScale = new Vector3(1.0f, 1.0f - status.attackSecRatio, 1.0f);

		//----------
		// 資源.
		//----------
		m_TextTowerCost.text = string.Format(MasterDBManager.GetLocalText(TextTag.STAGE_TOWER_COST), status.resource);
		m_TextTowerCostMax.text = string.Format(MasterDBManager.GetLocalText(TextTag.STAGE_TOWER_COST_MAX), status.resourceMax);
	}

	public void AnimCostLight()
	{
		// StagePlayer fires this after a successful level-up.
		m_AnimatorCostLight.SetTrigger("Light");
	}
}
