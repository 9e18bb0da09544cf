/*
 * Shows a title-and-message popup in one of two prefab instances, a top one or a bottom one,
 * chosen by the sign of py. Start creates both hidden, so Open must come after Start. Two flags
 * record which popups were opened, so Close fires the Close trigger only on those, and IsOpen
 * reports whether either is showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonUIHoldDetailMessage : MonoBehaviour {

	private const float OFFSET_Y   = 0.0f;

	public GameObject prefUIMessageTop;
	public GameObject prefUIMessageBottom;
	private UISetupObject m_UISetupMessageTop;
	private UISetupObject m_UISetupMessageBottom;

	private Animator		m_AnimatorTop;
	private Animator		m_AnimatorBottom;
	private bool			m_IsTop;
	private bool			m_IsBottom;

	void Start () {
		m_UISetupMessageTop = Util.Instantiate( prefUIMessageTop, transform, false ).GetComponent<UISetupObject>();
		m_UISetupMessageBottom = Util.Instantiate( prefUIMessageBottom, transform, false ).GetComponent<UISetupObject>();

		m_AnimatorTop = m_UISetupMessageTop.root.GetComponent<Animator>();
		m_AnimatorBottom = m_UISetupMessageBottom.root.GetComponent<Animator>();

		m_UISetupMessageTop.gameObject.SetActive(false);
		m_UISetupMessageBottom.gameObject.SetActive(false);
		
		Close();
	}

	/// <summary>
	/// For example, py 120 fills the top popup, while py 0 or -50 fills the bottom one. Opening one
	/// does not close the other, so both flags can be true at once.
	/// </summary>
	public void Open( string title, string msg, float py ){
		// py is value when UI anchor is changed from center to top left
		if( py > 0 ){
			
			m_UISetupMessageTop.text.FindWithKey("text_title").GetComponent<Text>().text = title;
			m_UISetupMessageTop.text.FindWithKey("text_msg").GetComponent<Text>().text = msg;
			m_UISetupMessageTop.gameObject.SetActive(true);

			m_AnimatorTop.SetTrigger( "Open" );
			m_IsTop = true;

		} else {

			m_UISetupMessageBottom.text.FindWithKey("text_title").GetComponent<Text>().text = title;
			m_UISetupMessageBottom.text.FindWithKey("text_msg").GetComponent<Text>().text = msg;
			m_UISetupMessageBottom.gameObject.SetActive(true);

			m_AnimatorBottom.SetTrigger( "Open" );
			m_IsBottom = true;

		}
	}

	public void Close(){
		if( m_IsTop ){
			m_AnimatorTop.SetTrigger( "Close" );
			m_IsTop = false;
		}

		if( m_IsBottom ){
			m_AnimatorBottom.SetTrigger( "Close" );
			m_IsBottom = false;
		}
	}
	public bool IsOpen(){
		return m_IsTop || m_IsBottom;
	}
}
