/// <summary>
/// Turns the party list panel on the same object into a stage confirmation dialog. Open resets the
/// party list without thumbnail handlers, adds the stage details and maps its "yes" and "no"
/// buttons to a true or false callback. While open, the Android back key counts as "no" unless a
/// common confirm window is up. Close plays the "out" animation and destroys the object after 0.5
/// seconds.
/// </summary>
[UnityEngine.RequireComponent(typeof(HomeUIPartySelectList))]
public class HomeUIStageConfirmWindow : UnityEngine.MonoBehaviour
{
	private UnityEngine.Animator m_Animator;

	private UnityEngine.Events.UnityAction<bool> m_OnClick;

	private bool m_IsOpen = false;

	public void Open(int stageID, UnityEngine.Events.UnityAction<bool> callback)
	{
		m_OnClick = callback;

		var partySelectList = gameObject.GetComponent<HomeUIPartySelectList>();
		partySelectList.Init(null, null, null);
		partySelectList.InitStageConfirmWindow(stageID, OnClick);

		m_Animator = partySelectList.GetStageConfirmWindowAnimator();

		m_IsOpen = true;
	}

	private void OnClick(string value)
	{
		SoundManager.PlaySE("SE_TAP001");

		switch(value)
		{
		case "yes" :
			if(m_OnClick != null) m_OnClick(true);
			break;
		case "no" :
			if(m_OnClick != null) m_OnClick(false);
			break;
		}
	}

	private void LateUpdate()
	{
		if(!m_IsOpen) return;

		if(CommonUIManager.IsOpenConfirmWindow()) return;
		if (GameInput.GetKeyDownAndroidBack ()) {
			OnClick("no");
		}
	}

	public bool IsOpen()
	{
		return m_IsOpen;
	}

	public void Close()
	{
		m_IsOpen = false;
		m_Animator.Play("out");
		Util.DelaySafeDestroyGameObject(0.5f, gameObject);

	}
}
