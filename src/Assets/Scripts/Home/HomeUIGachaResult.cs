/// <summary>
/// Presents the unit obtained from a gacha draw: a 3D model, its name and rarity, and choices that
/// depend on whether the unit was already unlocked. Awake creates the result panel and a separate
/// unit model object from their prefabs. Init places the model at the panel's anchor, fills the
/// texts and sets up the buttons. OnClick disables all three buttons, shows the matching effect and
/// forwards the pressed value to the caller. DestroyModel removes the model through
/// HomeUIUnitModel.
/// </summary>
public class HomeUIGachaResult : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject prefUIGachaResult;
	public UnityEngine.GameObject prefUnitModel;

	private UISetupObject m_UISetupGachaResult;
	private HomeUIUnitModel m_UnitModel;

	private UnityEngine.Events.UnityAction<string> m_OnClick;

	private void Awake()
	{
		m_UISetupGachaResult = Util.Instantiate(prefUIGachaResult, transform, false).GetComponent<UISetupObject>();
		m_UnitModel = Util.Instantiate(prefUnitModel, transform, false).GetComponent<HomeUIUnitModel>();
	}

	public void Init(int id, UnityEngine.Events.UnityAction<string> onClick)
	{
		// The anchor's world position is turned into viewport coordinates of the canvas camera,
		// the form CreateModelPlayer receives here.
		UnityEngine.Vector3 modelPosition = GameCanvas.canvasCamera.WorldToViewportPoint(m_UISetupGachaResult.root.Find("info/unit_link").position);
		m_UnitModel.CreateModelPlayer(id, modelPosition);

		m_UISetupGachaResult.text.FindWithKey("text_name").GetComponent<UnityEngine.UI.Text>().text = StageUtil.GetTextPlayerUnitName(id);

		m_UISetupGachaResult.button.onClick = OnClick;
		m_OnClick = onClick;

		SaveData.Unit unit = SaveDataManager.GetSaveData().GetUnit(id);
		// For an already unlocked unit "ok" is hidden, and the player chooses between "lvup" and
		// "exp".
		if(unit.IsUnlock())
		{
			m_UISetupGachaResult.button.FindWithValue("ok").gameObject.SetActive(false);
			m_UISetupGachaResult.button.FindWithValue("lvup").gameObject.SetActive(true);
			m_UISetupGachaResult.button.FindWithValue("exp").GetComponent<UnityEngine.UI.Button>().interactable = true;
			// Level-up stays possible only below the additive level cap; the text shows the
			// current and the next level, e.g. 2 and 3.
			if(!unit.IsAdditiveLevelMax())
			{
				m_UISetupGachaResult.button.FindWithValue("lvup").GetComponent<UnityEngine.UI.Button>().interactable = true;
				m_UISetupGachaResult.text.FindWithKey("text_lvup").GetComponent<UnityEngine.UI.Text>().text =
				string.Format(MasterDBManager.GetLocalText(TextTag.HOME_MENU_GACHA_RESULT_POWERUP_INFO),
					unit.additiveLevel, unit.additiveLevel + 1);
			}
			else
			{
				m_UISetupGachaResult.button.FindWithValue("lvup").GetComponent<UnityEngine.UI.Button>().interactable = false;
				m_UISetupGachaResult.text.FindWithKey("text_lvup").GetComponent<UnityEngine.UI.Text>().text =
					MasterDBManager.GetLocalText(TextTag.HOME_MENU_GACHA_RESULT_POWERUP_INFO_MAX);
			}
		}
		else
		{
			// A newly unlocked unit only offers "ok", and "exp" is greyed out.
			m_UISetupGachaResult.button.FindWithValue("ok").GetComponent<UnityEngine.UI.Button>().interactable = true;
			m_UISetupGachaResult.button.FindWithValue("ok").gameObject.SetActive(true);
			m_UISetupGachaResult.button.FindWithValue("lvup").gameObject.SetActive(false);
			m_UISetupGachaResult.button.FindWithValue("exp").GetComponent<UnityEngine.UI.Button>().interactable = false;
		}

		m_UISetupGachaResult.text.FindWithKey("text_rare").GetComponent<UnityEngine.UI.Text>().enabled = true;
		// Ranks other than R, SR and UR hide the rarity text that was just enabled above.
		switch((CommonDefine.UnitRank)(unit.rank))
		{
		case CommonDefine.UnitRank.R :
			m_UISetupGachaResult.text.FindWithKey("text_rare").GetComponent<UnityEngine.UI.Text>().text =
				MasterDBManager.GetLocalText(TextTag.HOME_MENU_GACHA_RESULT_RARE001);
			break;
		case CommonDefine.UnitRank.SR :
			m_UISetupGachaResult.text.FindWithKey("text_rare").GetComponent<UnityEngine.UI.Text>().text =
				MasterDBManager.GetLocalText(TextTag.HOME_MENU_GACHA_RESULT_RARE002);
			break;
		case CommonDefine.UnitRank.UR :
			m_UISetupGachaResult.text.FindWithKey("text_rare").GetComponent<UnityEngine.UI.Text>().text =
				MasterDBManager.GetLocalText(TextTag.HOME_MENU_GACHA_RESULT_RARE003);
			break;
		default :
			m_UISetupGachaResult.text.FindWithKey("text_rare").GetComponent<UnityEngine.UI.Text>().enabled = false;
			break;
		}

		var unitmast = MasterDBManager.GetPlayerUnitMast(id);
		// The experience text shows the master data's sellExp value for this unit.
		m_UISetupGachaResult.text.FindWithKey("text_exp").GetComponent<UnityEngine.UI.Text>().text =
			string.Format(MasterDBManager.GetLocalText(TextTag.HOME_MENU_GACHA_RESULT_EXP_INFO), unitmast.sellExp);
	}

	public void DestroyModel()
	{
		m_UnitModel.DeleteModel();
	}

	private void OnClick(string value)
	{
		SoundManager.PlaySE("SE_HOME_POWERUP");

		// All buttons lock after the first press, so only one choice is made per result.
		m_UISetupGachaResult.button.FindWithValue("ok").GetComponent<UnityEngine.UI.Button>().interactable = false;
		m_UISetupGachaResult.button.FindWithValue("lvup").GetComponent<UnityEngine.UI.Button>().interactable = false;
		m_UISetupGachaResult.button.FindWithValue("exp").GetComponent<UnityEngine.UI.Button>().interactable = false;
		switch(value)
		{
		case "ok" :
		// "ok" and "lvup" share the level-up effect; any other value shows no effect but is still
		// forwarded.
		case "lvup" :
			m_UISetupGachaResult.root.Find("info/add_levelup").gameObject.SetActive(true);
			break;
		case "exp" :
			m_UISetupGachaResult.root.Find("info/add_exp").gameObject.SetActive(true);
			break;
		}
		
		if(m_OnClick != null)
		{
			m_OnClick(value);
		}
	}
}
