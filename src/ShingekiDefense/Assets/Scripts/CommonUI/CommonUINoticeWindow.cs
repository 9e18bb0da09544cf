/*
 * A one-button notice window. Awake creates the window prefab, wires the child Button and hides
 * the object; Open fills in the texts, plays the fanfare and shows the window. Whether it is open
 * is read from the background Image's enabled flag, which SetOpen keeps in step with the button
 * and with raycast blocking. A click or the Android back key runs the callback, closes the window
 * and destroys the object 0.5 seconds later, so each instance is used once.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(CanvasGroup))]
public class CommonUINoticeWindow : MonoBehaviour {

	/// <summary>
	/// Notification screen prefab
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
	private Button			m_Button;

	private UnityEngine.Events.UnityAction m_OnClick;

	void Awake () {
		m_BG = this.gameObject.GetComponentInChildren<Image>();
		m_Button = this.gameObject.GetComponentInChildren<Button>();

		m_UISetupWindow = Util.Instantiate( prefUIWindow, this.transform, false ).GetComponent<UISetupObject>();
		m_Animator 		= m_UISetupWindow.root.GetComponent<Animator>();
		m_TextTitle		= m_UISetupWindow.text.FindWithKey("title").GetComponent<Text>();
		m_TextInfo		= m_UISetupWindow.text.FindWithKey("info").GetComponent<Text>();
		m_CanvasGroup 	= this.gameObject.GetComponent<CanvasGroup>();

		// Makes the button the last sibling, so it is drawn after the window prefab created above.
		m_Button.transform.SetAsLastSibling();
		m_Button.onClick.AddListener( OnClick );

		
		Close();
		this.gameObject.SetActive( false );
	}
	
	public bool Open( string title, string info, UnityEngine.Events.UnityAction callback ){
		m_TextTitle.text 	= title;
		m_TextInfo.text		= info;

		m_OnClick = callback;

		SetOpen( true );
		SoundManager.PlaySE( "SE_HOME_HAPPY" );		// Sound-fanfare [fanfare ] < GameSound >
		return true;
	}

	public bool IsOpen(){
		return (m_BG.enabled == true);
	}

	private void Close(){
		SetOpen( false );
	}

	private void SetOpen( bool tf ){
		m_BG.enabled = tf;
		m_Button.enabled = tf;
		// The object stays active even while closing, so the out animation can play.
		this.gameObject.SetActive( true );
		m_CanvasGroup.blocksRaycasts = tf;
		m_Animator.Play( tf ? "in" : "out" );
	}

	private void LateUpdate () {
		// Check if the window prefab is open
		if (IsOpen() == false) {
			return;
		}

		// Close screen with Android return key
		if( GameInput.GetKeyDownAndroidBack() ){
			OnClick();
		}
	}

	private void OnClick(){
		if( m_OnClick != null ){
			m_OnClick();
		}

		Close();
		Util.DelaySafeDestroyGameObject( 0.5f, this.gameObject );
	}
	
}
