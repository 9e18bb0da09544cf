/*
 * Wires the home menu footer. Init routes taps on the sibling UISetupObject's buttons to the
 * caller's callback, looks up the seven menu Buttons by value in ButtonType order, fills their
 * localized labels and sets the NEW badge from the save data. After Init, a ButtonFlag mask
 * enables buttons, and the footer can be hidden or made to ignore touches through its CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ホームのフッター（メニューボタン）
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class HomeFooter : MonoBehaviour
{
	/// <summary>
	/// Bit i matches ButtonType i and index i of buttonValue and buttonText; SetEnableButton relies
	/// on this.
	/// </summary>
	[System.Flags]
	public enum ButtonFlag
	{
		Home		= 1 << 0,
		Party		= 1 << 1,
		Upgrade		= 1 << 2,
		Shop		= 1 << 3,
		Dictionary	= 1 << 4,
		Gacha		= 1 << 5,
		Option		= 1 << 6,
		All			= Home | Party | Upgrade | Shop | Dictionary | Gacha | Option,
	}

	public enum ButtonType
	{
		Home,
		Party,
		Upgrade,
		Shop,
		Dictionary,
		Gacha,
		Option,
	}

	// ButtonType順
	private static readonly string[] buttonValue = { "home", "party", "upgrade", "shop", "dictionary", "gacha", "option" };
	private static readonly TextTag[] buttonText =
	{
		TextTag.HOME_BUTTON_HOME,
		TextTag.HOME_BUTTON_PARTY,
		TextTag.HOME_BUTTON_UPGRADE,
		TextTag.HOME_BUTTON_SHOP,
		TextTag.HOME_BUTTON_DICTIONARY,
		TextTag.HOME_BUTTON_GACHA,
		TextTag.HOME_BUTTON_OPTION,
	};

	private UISetupObject m_UISetupFooter;
	private CanvasGroup m_CanvasGroup;
	private Button[] m_Button;
	private GameObject m_New;

	public void Init(UnityAction<string> onClick)
	{
		m_CanvasGroup = gameObject.GetComponent<CanvasGroup>();
		m_UISetupFooter = gameObject.GetComponent<UISetupObject>();
		m_UISetupFooter.button.onClick = onClick;

		m_Button = new Button[buttonValue.Length];
		for(int i = 0; i < buttonValue.Length; ++i)
		{
			m_Button[i] = m_UISetupFooter.button.FindWithValue(buttonValue[i]).GetComponent<Button>();
			m_UISetupFooter.text.FindWithKey("text_" + buttonValue[i]).GetComponent<Text>().text = MasterDBManager.GetLocalText(buttonText[i]);
		}

		m_New = Util.Find(m_UISetupFooter.root, "new").gameObject;
		UpdateVisibleButtonNew();
	}

	public void SetEnableButton(ButtonFlag flag)
	{
		for(int i = 0; i < m_Button.Length; ++i)
		{
			// Home | Shop is 0b1001, so buttons 0 and 3 become interactable and the rest do not;
			// All enables all seven.
			m_Button[i].interactable = (flag & (ButtonFlag)(1 << i)) != 0;
		}
	}

	public bool GetEnableButton(ButtonType type)
	{
		return m_Button[(int)type].interactable;
	}

	// 新しいユニットがいればNEW
	public void UpdateVisibleButtonNew()
	{
		m_New.SetActive(SaveDataManager.GetSaveData().HasNewUnit());
	}

	public void SetVisible(bool tf)
	{
		gameObject.SetActive(tf);
	}

	public bool IsVisible()
	{
		return gameObject.activeSelf;
	}

	public void SetBlocksRaycasts(bool tf)
	{
		m_CanvasGroup.blocksRaycasts = tf;
	}
}
