/*
 * Drives an upgrade panel: it instantiates the panel prefab, caches its texts, three buttons and
 * anchor transforms, and sends each button click through OnClick by the button's value. Callers
 * supply the upgrade and change callbacks through Init, and fill in the level, exp and name texts
 * and the button states through the setters. GetModelNull and GetIconNull return anchor transforms
 * inside the panel for a caller to place a model or icon under.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HomeUIUpgrade : MonoBehaviour
{
	public GameObject	prefUIUpgrade;
	public GameObject	prefUILevelup;

	//----------------------------------------
	private UISetupObject	m_UISetupUpgrade;
	/// <summary>
	/// Empty anchor transforms in the panel; level-up effects are spawned under m_NullLevelup.
	/// </summary>
	private Transform		m_NullModel;
	private Transform		m_NullIcon;
	private Transform		m_NullLevelup;
	private Text			m_TextLevel;
	private Text			m_TextExp;
	private Text			m_TextName;
	private Button			m_ButtonUpgrade;
	private Button			m_ButtonChangeUnit;
	private Button			m_ButtonChangeTower;

	private UnityAction		m_OnClickUpgrade;
	private UnityAction		m_OnClickChange;

	//------------------------------------------------------------

	void Awake()
	{
		m_UISetupUpgrade = Util.Instantiate(prefUIUpgrade, transform, false).GetComponent<UISetupObject>();
		m_UISetupUpgrade.button.onClick = OnClick;
		m_TextLevel			= m_UISetupUpgrade.text.FindWithKey("text_level").GetComponent<Text>();
		m_TextExp			= m_UISetupUpgrade.text.FindWithKey("text_exp").GetComponent<Text>();
		m_TextName			= m_UISetupUpgrade.text.FindWithKey("text_name").GetComponent<Text>();
		// Buttons are looked up by their click value, the same strings OnClick switches on.
		m_ButtonUpgrade		= m_UISetupUpgrade.button.FindWithValue("upgrade").GetComponent<Button>();
		m_ButtonChangeUnit	= m_UISetupUpgrade.button.FindWithValue("change_unit").GetComponent<Button>();
		m_ButtonChangeTower	= m_UISetupUpgrade.button.FindWithValue("change_tower").GetComponent<Button>();
		m_NullModel			= m_UISetupUpgrade.root.Find("content/link_tmb_chara");
		m_NullIcon			= m_UISetupUpgrade.root.Find("content/link_upgrade_base");
		m_NullLevelup		= m_UISetupUpgrade.root.Find("link_levelup");
	}

	public void Init(UnityAction onClickUpgrade, UnityAction onClickChange)
	{
		m_OnClickUpgrade = onClickUpgrade;
		m_OnClickChange = onClickChange;
	}
	
	public Transform GetModelNull()
	{
		return m_NullModel;
	}

	public Transform GetIconNull()
	{
		return m_NullIcon;
	}
	
	public void SetTextLevel(int level, int additiveLevel)
	{
		// The format with the additive level is used only when that level is above 0; e.g. level
		// 10 with additive 0 shows just the level.
		if (additiveLevel > 0)
		{
			m_TextLevel.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_MENU_UPGRADE_LEVEL_AND_ADDITIVELEVEL_VAL), level, additiveLevel);
		}
		else
		{
			m_TextLevel.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_MENU_UPGRADE_LEVEL_VAL), level);
		}
	}

	public void SetTextExp(int exp)
	{
		m_TextExp.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_MENU_UPGRADE_EXP_VAL), exp);
	}
	
	public void SetTextName(int id)
	{
		m_TextName.text = StageUtil.GetTextPlayerUnitName(id);
	}

	public void SetTextName(SaveData.Tower.Type type)
	{
		m_TextName.text = StageUtil.GetTextTowerParamName(type);
	}

	public void SetVisibleButtonUpgrade(bool tf)
	{
		m_ButtonUpgrade.gameObject.SetActive(tf);
	}

	public void SetEnableButtonUpgrade(bool tf)
	{
		m_ButtonUpgrade.interactable = tf;
	}

	public void SetEnableButtonChangeUnit(bool tf)
	{
		m_ButtonChangeUnit.interactable = tf;
	}

	public void SetEnableButtonChangeTower(bool tf)
	{
		m_ButtonChangeTower.interactable = tf;
	}

	//------------------------------------------------------------

	private void OnClick(string value)
	{
		// Any other value is ignored.
		switch (value)
		{
		case "upgrade":
			SoundManager.PlaySE("SE_HOME_POWERUP");
			{
				// The level-up effect is created under its anchor and destroyed after a delay of
				// 1, before the upgrade callback runs.
				GameObject levelup = Util.Instantiate(prefUILevelup, m_NullLevelup, false);
				Util.DelaySafeDestroyGameObject(1, levelup);
			}
			if (m_OnClickUpgrade != null)
			{
				m_OnClickUpgrade();
			}
			break;

		case "change_unit":
		// Both change buttons play the same tap sound and call the one change callback, which
		// cannot tell them apart.
		case "change_tower":
			SoundManager.PlaySE("SE_TAP001");
			if (m_OnClickChange != null)
			{
				m_OnClickChange();
			}
			break;
		}
	}
}
