/*
 * Shows a pause dialog whose yes/no buttons are set up in Awake and whose choice is reported as a
 * bool to the callback given to Init. The back key counts as "yes" unless a confirm window is
 * open. Close plays the out animation and destroys the window after 0.5 s.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StageUIPauseWindow : MonoBehaviour
{
	//============================================================
	// Public
	//============================================================
	public GameObject prefUIWindow;

	//============================================================
	// Private
	//============================================================
	private UISetupObject m_UISetupWindow;
	private Animator m_Animator;
	private Image m_BG;
	private UnityAction<bool> m_OnClick;

	//============================================================
	// 関数.
	//============================================================
	// Function.
	void Awake()
	{
		// The first Image below this object serves as the background, hidden in Close.
		m_BG = gameObject.GetComponentInChildren<Image>();

		//--------------------------------------------------
		// UIウィンドウ.
		//--------------------------------------------------
		m_UISetupWindow = Util.Instantiate(prefUIWindow, transform, false).GetComponent<UISetupObject>();
		m_UISetupWindow.button.FindWithValue("yes").GetComponentInChildren<Text>().text = MasterDBManager.GetLocalText(TextTag.STAGE_PAUSE_BUTTON_YES);
		m_UISetupWindow.button.FindWithValue("no").GetComponentInChildren<Text>().text = MasterDBManager.GetLocalText(TextTag.STAGE_PAUSE_BUTTON_NO);
		m_UISetupWindow.button.onClick = OnClick;

		m_Animator = m_UISetupWindow.root.GetComponent<Animator>();
	}

	public void Init(UnityAction<bool> callback)
	{
		m_OnClick = callback;
	}

	void Update()
	{
		if(CommonUIManager.IsOpenConfirmWindow() == true)
		{
			return;
		}

		if(GameInput.GetKeyDownAndroidBack() == true)
		{
			// The back key acts as the "yes" button.
			OnClick("yes");
		}
	}

	public void Close()
	{
		m_BG.enabled = false;
		m_Animator.Play("out");
		Util.DelaySafeDestroyGameObject(0.5f, gameObject);
	}

	private void OnClick(string value)
	{
		// Clicks before Init are ignored.
		if(m_OnClick == null)
		{
			return;
		}
		// Any value other than "yes" reports false.
		m_OnClick.Invoke(value == "yes");
	}
}
