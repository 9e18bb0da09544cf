using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(CanvasGroup))]
public class CommonUIConfirmWindow : MonoBehaviour {
	/// <summary>
	/// Confirmation screen prefab
	/// </summary>
	public GameObject prefUIWindow;

	// BG
	private Image m_BG;

	// UISetup
	private UISetupObject m_UISetupWindow;

	// Components
	private CanvasGroup		m_CanvasGroup;
	private Animator		m_Animator;
	private Text			m_TextTitle;
	private Text			m_TextInfo;
	private GameObject		m_ButtonOK;
	private GameObject		m_ButtonYes;
	private GameObject		m_ButtonNo;

	private UnityEngine.Events.UnityAction		m_OnClickOK;
	private UnityEngine.Events.UnityAction<bool>m_OnClickNoYes;

	private bool			m_IsOpen;
	
	void Awake () {

		m_BG = this.gameObject.GetComponentInChildren<Image>();

		m_UISetupWindow = Util.Instantiate( prefUIWindow, this.transform, false ).GetComponent<UISetupObject>();
		m_UISetupWindow.button.onClick = delegate(string value) { OnClick( value ); };
		m_Animator 		= m_UISetupWindow.root.GetComponent<Animator>();
		m_TextTitle		= m_UISetupWindow.text.FindWithKey("title").GetComponent<Text>();
		m_TextInfo		= m_UISetupWindow.text.FindWithKey("info").GetComponent<Text>();
		m_ButtonOK		= m_UISetupWindow.button.FindWithValue("ok").gameObject;
		m_ButtonYes		= m_UISetupWindow.button.FindWithValue("yes").gameObject;
		m_ButtonNo		= m_UISetupWindow.button.FindWithValue("no").gameObject;
		m_CanvasGroup 	= this.gameObject.GetComponent<CanvasGroup>();

		// SetOpen always activates the object, so deactivation must come after Close or the window
		// would stay active.
		Close();
		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// OK window is displayed.
	/// </summary>
	/// <returns><c>true</c>, if OK was opened, <c>false</c> otherwise.</returns>
	/// <param name="title">Title.</param>
	/// <param name="info">Message.</param>
	/// <param name="callback">Callback.</param>
	public bool OpenOK( string title, string info, UnityEngine.Events.UnityAction callback ){
		if( m_IsOpen ){ return false; } // Can not be opened because it is already open

		// Only one callback is set at a time. OnClick and the back key choose the mode by which
		// callback is non-null.
		m_OnClickOK 	= callback;
		m_OnClickNoYes 	= null;

		m_TextTitle.text 	= title;
		m_TextInfo.text		= info;
		m_ButtonOK.SetActive( true );
		m_ButtonYes.SetActive( false );
		m_ButtonNo.SetActive( false );

		SetOpen( true );
		return true;
	}
	

	/// <summary>
	/// Yes * No window is displayed.
	/// </summary>
	/// <returns><c>true</c>, if the window was opened, <c>false</c> otherwise.</returns>
	/// <param name="title">Title.</param>
	/// <param name="info">Message.</param>
	/// <param name="callback">Callback.</param>
	public bool OpenNoYes( string title, string info, UnityEngine.Events.UnityAction<bool> callback ){
		if( m_IsOpen ){ return false; } // Can not be opened because it is already open

		m_OnClickOK 	= null;
		m_OnClickNoYes	= callback;

		m_TextTitle.text 	= title;
		m_TextInfo.text		= info;
		m_ButtonOK.SetActive( false );
		m_ButtonYes.SetActive( true );
		m_ButtonNo.SetActive( true );

		SetOpen( true );
		return true;
	}

	/// <summary>
	/// Close this window.
	/// </summary>
	public void Close(){
		SetOpen( false );
	}
	

	/// <summary>
	/// Set BG activity.
	/// </summary>
	/// <param name="tf">If set to <c>true</c> T.</param>
	private void SetOpen( bool tf ){
		m_BG.enabled = tf;
		this.gameObject.SetActive( true );
		m_IsOpen = tf;
		m_CanvasGroup.blocksRaycasts = tf;
		m_Animator.Play( tf ? "in" : "out" );
	}
	

	private void LateUpdate () {
		// Check if the window prefab is open
		if (m_IsOpen == false) {
			return;
		}

		if( GameInput.GetKeyDownAndroidBack() ){
			// The Android back key acts as OK in the OK window and as No in the Yes/No window.
			if( m_OnClickOK != null ){ OnClick( "ok" ); }
			else if( m_OnClickNoYes != null ){ OnClick( "no" ); }
		}
	}

	public bool IsOpen(){
		return m_IsOpen;
	}

	/// <summary>
	/// Any value other than "yes" counts as No. This method does not close the window; the callback
	/// is expected to call Close.
	/// </summary>
	private void OnClick( string value ){
		if( m_OnClickOK != null ){
			SoundManager.PlaySE( "SE_TAP001" );		// Sound-button ( 決定 ) < GameSound >
			m_OnClickOK.Invoke();
		}
		else if( m_OnClickNoYes != null ){
			SoundManager.PlaySE( "SE_TAP001" );		// Sound-button ( 決定 ) < GameSound >
			m_OnClickNoYes.Invoke( value == "yes" );
		}
	}
}
