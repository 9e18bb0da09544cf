/*
 * Plays the lose screen as a four-step sequence driven by ActMode from Update. After 2 s the lose
 * panel appears, after 1 s more the continue button and header appear, then it waits until SetOut
 * is called, plays the out animation and destroys itself after 1 s. Init must run first, since it
 * creates the ActMode that Update drives, and the continue button's value strings go straight to
 * the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StageUIResultLose : MonoBehaviour
{
	//============================================================
	// Define
	//============================================================
	private enum Mode : int
	{
		/// <summary>
		/// Steps run in this order; each one requests the next.
		/// </summary>
		OpenResult = 0,
		OpenButton,
		Wait,
		Out,
	}

	//============================================================
	// Public
	//============================================================
	public GameObject prefUILose;
	public GameObject prefUILoseButton;
	public GameObject prefUIHeader;

	//============================================================
	// Private
	//============================================================
	UISetupObject m_UISetupLose;
	UISetupObject m_UISetupLoseButton;
	private HomeHeader m_Header;
	private CommonTimer m_Timer;

	//============================================================
	// 関数.
	//============================================================
	// Function.
	public void Init(UnityAction<string> onClickContinue)
	{
		//----------
		// 負け画面.
		//----------
		m_UISetupLose = Util.Instantiate(prefUILose, transform, false).GetComponent<UISetupObject>();

		//----------
		// 負けボタン.
		//----------
		m_UISetupLoseButton = Util.Instantiate(prefUILoseButton, transform, false).GetComponent<UISetupObject>();
		m_UISetupLoseButton.text.FindWithKey("text_continue").GetComponent<Text>().text = MasterDBManager.GetLocalText(TextTag.STAGE_RESULT_CONTINUE_TITLE);
		m_UISetupLoseButton.button.onClick = onClickContinue;

		// Both stay hidden until the timers reveal them.
		m_UISetupLose.gameObject.SetActive(false);
		m_UISetupLoseButton.gameObject.SetActive(false);

		m_Header = Util.Instantiate(prefUIHeader, transform, false).GetComponent<HomeHeader>();
		m_Header.Init(null);
		m_Header.SetTitle(MasterDBManager.GetLocalText(TextTag.STAGE_RESULT_CONTINUE_HEADER_TITLE));
		m_Header.SetScale(2.0f);
		m_Header.SetVisible(false);

		m_Timer = new CommonTimer();

		m_ActMode = new ActMode<Mode>(ActExec);
		m_ActMode.Init(Mode.OpenResult);
	}

	/// <summary>
	/// Set by SetOut and read only in Wait, so an earlier call takes effect once Wait is reached.
	/// </summary>
	private bool m_IsOut;
	public void SetOut()
	{
		m_IsOut = true;
	}

	void Update()
	{
		m_ActMode.Exec();
	}

	private ActMode<Mode> m_ActMode;

	/// <summary>
	/// Routes each ActMode step to the handler for the current mode.
	/// </summary>
	private void ActExec(Mode mode, ActMode.eActID act)
	{
		switch(mode)
		{
		case Mode.OpenResult:		ActExec_OpenResult(act);		break;
		case Mode.OpenButton:		ActExec_OpenButton(act);		break;
		case Mode.Wait:				ActExec_Wait(act);				break;
		case Mode.Out:				ActExec_Out(act);				break;
		}
	}

	private void ActExec_OpenResult(ActMode.eActID act)
	{
		switch(act)
		{
		// Entering the mode starts a 2 s timer, which Check polls.
		case ActMode.eActID.Init:	m_Timer.Init(2.0f); break;
		case ActMode.eActID.Check:
			if(m_Timer.Update() == true)
			{
				m_UISetupLose.gameObject.SetActive(true);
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
		case ActMode.eActID.Init:	m_Timer.Init(1.0f); break;
		case ActMode.eActID.Check:
			if(m_Timer.Update() == true)
			{
				m_UISetupLoseButton.gameObject.SetActive(true);
				m_Header.SetVisible(true);
				m_ActMode.ChangeReq(Mode.Wait);
			}
			break;
		case ActMode.eActID.Exec:	break;
		case ActMode.eActID.Exit:	break;
		}
	}

	private void ActExec_Wait(ActMode.eActID act)
	{
		switch(act)
		{
		case ActMode.eActID.Init:	break;
		case ActMode.eActID.Check:	
			if(m_IsOut == true)
			{
				m_ActMode.ChangeReq(Mode.Out);
			}
			break;
		case ActMode.eActID.Exec:
			// The header is refreshed only while waiting.
			m_Header.UpdateUI();
			break;
		case ActMode.eActID.Exit:	break;
		}
	}

	private void ActExec_Out(ActMode.eActID act)
	{
		switch(act)
		{
		case ActMode.eActID.Init:
			// The button and header hide at once, while the lose panel plays its out animation.
			m_UISetupLose.root.GetComponent<Animator>().Play("out");
			m_UISetupLoseButton.gameObject.SetActive(false);
			m_Header.SetVisible(false);
			m_Timer.Init(1.0f);
			break;
		case ActMode.eActID.Check:
			if(m_Timer.Update() == true)
			{
				// The whole screen is destroyed 1 s after the out animation starts.
				GameObject.Destroy(gameObject);
			}
			break;
		case ActMode.eActID.Exec:	break;
		case ActMode.eActID.Exit:	break;
		}
	}
}
