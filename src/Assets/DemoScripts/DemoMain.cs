/*
 * Shows a demo screen and sends the player to the title scene on click. Start instantiates the UI
 * prefab under the game canvas, points its button at OnClick, fills the localized demo text and
 * starts a one-second fade-in from black. OnClick calls the fade-out with a duration of zero, then
 * starts the asynchronous load of the title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DemoMain : MonoBehaviour
{
	//------------------------------------------------------------
	// 定義
	//------------------------------------------------------------

	enum Mode
	{
		In,
		Out,
	}

	//------------------------------------------------------------
	// 属性
	//------------------------------------------------------------

	public GameObject prefUIDemo;		// プレハブ

	//------------------------------------------------------------
	// メンバ変数
	//------------------------------------------------------------
	UISetupObject m_UISetupDemo;

	//------------------------------------------------------------
	// Function : MonoBehaviour
	//------------------------------------------------------------

	// Use this for initialization
	void Start ()
	{
		// UIセットアップ
		m_UISetupDemo = Util.Instantiate( prefUIDemo, GameCanvas.canvas.transform, false ).GetComponent<UISetupObject>();

		// クリック
		m_UISetupDemo.button.onClick = OnClick;

		// 文言
		m_UISetupDemo.text.FindWithKey( "text_demo" ).GetComponent<Text>().text = MasterDBManager.GetLocalText( TextTag.DEMO_TEXT0001 );

		// フェードイン
		GameFader.SetFadeColor( Color.black );
		GameFader.InSimple( 1.0f );
	}

	//------------------------------------------------------------
	// Function :
	//------------------------------------------------------------

	// クリック
	void OnClick( string value )
	{
		GameFader.OutSimple( 0.0f );
		GameSceneManager.LoadSceneAsyncFadeOut( GameSceneManager.GameSceneType.Title );
	}
}
