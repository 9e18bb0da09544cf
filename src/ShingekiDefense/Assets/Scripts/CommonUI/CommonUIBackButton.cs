/*
 * Creates the back-button prefab under this object and sends its click to the given callback,
 * ignoring the string value the button passes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonUIBackButton : MonoBehaviour {
	public GameObject prefUIBackButton;
	private UISetupObject m_UISetupBackButton;

	public void Init (UnityEngine.Events.UnityAction callback) {	
		m_UISetupBackButton = Util.Instantiate( prefUIBackButton, transform, false ).GetComponent<UISetupObject>();
		m_UISetupBackButton.button.onClick = delegate(string value){
			callback.Invoke();		
		};
	}
}
