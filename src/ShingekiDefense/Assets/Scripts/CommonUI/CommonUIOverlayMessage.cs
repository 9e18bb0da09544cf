/*
 * Creates the message prefab at Start, and on each Open sets its text and fires the Open animator
 * trigger; nothing here closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonUIOverlayMessage : MonoBehaviour {

	public GameObject prefUIMessage;
	private UISetupObject m_UISetup;
	private Text m_Text;
	private Animator m_Animator;

	void Start () {
		m_UISetup = Util.Instantiate( prefUIMessage, transform, false ).GetComponent<UISetupObject>();
		m_Text = m_UISetup.text.FindWithKey("text").GetComponent<Text>();
		m_Animator = m_UISetup.root.GetComponent<Animator>();
	}

	public void Open( string msg ){
		m_Text.text = msg;
		m_Animator.SetTrigger( "Open" );
	}
}
