/*
 * Plays the win screen as a timed reveal driven by ActMode from Update. Init fills in the exp text
 * and hides both parts; after 2 s the win panel appears, after 1 s more its button appears, and
 * the last mode does nothing, so the screen then stays as it is. Button value strings go straight
 * to the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StageUIResultWin : MonoBehaviour
{
	//============================================================
	// Define
	//============================================================
	private enum Mode : int
	{
		OpenResult = 0,
		OpenButton,
		Wait,
	}

	//============================================================
	// Public
	//============================================================
	public GameObject prefUIWin;
	public GameObject prefUIWinButton;

	//============================================================
	// Private
	//============================================================
	UISetupObject m_UISetupWin;
	UISetupObject m_UISetupWinButton;
	private CommonTimer m_Timer;

	//============================================================
	// 関数.
	//============================================================
	// Function.
	public void Init(int exp, UnityAction<string> callback)
	{
		//----------
		// 勝利画面.
		//----------
		m_UISetupWin = Util.Instantiate(prefUIWin, transform, false).GetComponent<UISetupObject>();
		// The exp value is formatted into the localized win text.
		m_UISetupWin.text.FindWithKey("text_exp").GetComponent<Text>().text = string.Format(MasterDBManager.GetLocalText(TextTag.STAGE_RESULT_WIN_EXP), exp);

		//----------
		// 勝利ボタン.
		//----------
		m_UISetupWinButton = Util.Instantiate(prefUIWinButton, transform, false).GetComponent<UISetupObject>();
		m_UISetupWinButton.button.onClick = callback;

		// Both stay hidden until the timers reveal them.
		m_UISetupWin.gameObject.SetActive(false);
		m_UISetupWinButton.gameObject.SetActive(false);

		m_Timer = new CommonTimer();

		m_ActMode = new ActMode<Mode>(ActExec);
		m_ActMode.Init(Mode.OpenResult);
	}

	void Update()
	{
		m_ActMode.Exec();
	}

	private ActMode<Mode> m_ActMode;

	private void ActExec(Mode mode, ActMode.eActID act)
	{
		switch(mode)
		{
		case Mode.OpenResult:		ActExec_OpenResult(act);		break;
		case Mode.OpenButton:		ActExec_OpenButton(act);		break;
		case Mode.Wait:				ActExec_Wait(act);				break;
		}
	}

	private void ActExec_OpenResult(ActMode.eActID act)
	{
		switch(act)
		{
		// The panel appears once this 2 s timer reports done.
		case ActMode.eActID.Init:	m_Timer.Init(2.0f); break;
		case ActMode.eActID.Check:
			if(m_Timer.Update() == true)
			{
				m_UISetupWin.gameObject.SetActive(true);
				m_ActMode.ChangeReq(Mode.OpenButton);
			}
			break;
		case ActMode.eActID.Exec:	break;
		case ActMode.eActID.Exit:	break;
		}
	}

	private void ActExec_OpenButton(ActMode.eActID act)
	{
		switch(act)
		{
		// The button appears 1 s after the panel.
		case ActMode.eActID.Init:	m_Timer.Init(1.0f); break;
		case ActMode.eActID.Check:
			if(m_Timer.Update() == true)
			{
				m_UISetupWinButton.gameObject.SetActive(true);
				m_ActMode.ChangeReq(Mode.Wait);
			}
			break;
		case ActMode.eActID.Exec:	break;
		case ActMode.eActID.Exit:	break;
		}
	}

	/// <summary>
	/// No steps, so the sequence stops here with nothing to leave it.
	/// </summary>
	private void ActExec_Wait(ActMode.eActID act)
	{
	}
}
