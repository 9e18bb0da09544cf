/*
 * Shows the player's exp, gold and stamina in the home header. Init finds the five labels by key
 * on the sibling UISetupObject, optionally routes its button taps to the caller, then calls
 * UpdateUI. UpdateUI reads the save data once per call, so the stamina countdown refreshes only as
 * often as the caller calls it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ホームのヘッダー（経験値、ゴールド、スタミナ）
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class HomeHeader : MonoBehaviour
{
	private UISetupObject m_UISetupHeader;
	private CanvasGroup m_CanvasGroup;
	private Text m_TextTitle;
	private Text m_TextExp;
	private Text m_TextGold;
	private Text m_TextStamina;
	private Text m_TextStaminaTime;

	public void Init(UnityAction<string> onClick)
	{
		m_CanvasGroup = gameObject.GetComponent<CanvasGroup>();
		m_UISetupHeader = gameObject.GetComponent<UISetupObject>();
		// A null callback keeps whatever onClick was already set.
		if(onClick != null)
		{
			m_UISetupHeader.button.onClick = onClick;
		}

		m_TextTitle = GetText("text_title");
		m_TextExp = GetText("text_exp");
		m_TextGold = GetText("text_gold");
		m_TextStamina = GetText("text_stamina");
		m_TextStaminaTime = GetText("text_stamina_time");

		UpdateUI();
	}

	private Text GetText(string key)
	{
		return m_UISetupHeader.text.FindWithKey(key).GetComponent<Text>();
	}

	public void UpdateUI()
	{
		SaveData sd = SaveDataManager.GetSaveData();
		int stamina = sd.GetStamina();
		int max = sd.GetStaminaMax();

		m_TextExp.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_HEADER_EXP), sd.exp);
		m_TextGold.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_HEADER_GOLD), sd.gold);
		m_TextStamina.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_HEADER_STAMINA), stamina, max);

		if(stamina >= max)
		{
			m_TextStaminaTime.text = MasterDBManager.GetLocalText(TextTag.HOME_HEADER_STAMINA_TIME_MAX);
		}
		else
		{
			// 次の1回復までの秒数(1～60)
			int sec = (Mathf.CeilToInt((float)sd.GetStaminaRestoreTimeSpan().TotalSeconds) - 1) % 60 + 1;
			// sec wraps the remaining time into 1..60 seconds. 125.3 s gives ceil 126, then 125 %
			// 60 + 1 = 6, shown as 0 minutes 6 seconds. 60 s gives 60, shown as 1 minute 0
			// seconds, and 61 s gives 1. A zero span gives 0, because C# keeps the sign of -1 %
			// 60.
			m_TextStaminaTime.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_HEADER_STAMINA_TIME), sec / 60, sec % 60);
		}
	}

	public void SetTitle(string title)
	{
		m_TextTitle.text = title;
	}

	public void SetScale(float scale)
	{
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	public void SetVisible(bool tf)
	{
		gameObject.SetActive(tf);
	}

	public void SetBlocksRaycasts(bool tf)
	{
		m_CanvasGroup.blocksRaycasts = tf;
	}
}
