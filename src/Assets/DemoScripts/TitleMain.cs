/*
 * Builds the title screen once it starts. It places the title UI prefab under the shared canvas,
 * sends every button tap to OnClick, fills the localized text_prope label and starts a fade-in.
 * Setting onClick after the prefab's Awake still works, because the bound button listeners read
 * onClick only when a tap happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleMain : MonoBehaviour
{
	//------------------------------------------------------------
	// 属性
	//------------------------------------------------------------

	public GameObject prefUITitle;		// プレハブ

	//------------------------------------------------------------
	// メンバ変数
	//------------------------------------------------------------
	UISetupObject m_UISetupTitle;

	//------------------------------------------------------------
	// Function : MonoBehaviour
	//------------------------------------------------------------

	// Use this for initialization
	void Start ()
	{
		// UIセットアップ
		m_UISetupTitle = Util.Instantiate( prefUITitle, GameCanvas.canvas.transform, false ).GetComponent<UISetupObject>();

		// クリック
		m_UISetupTitle.button.onClick = OnClick;

		// 文言
		m_UISetupTitle.text.FindWithKey( "text_prope" ).GetComponent<Text>().text = MasterDBManager.GetLocalText( TextTag.TITLE_PROPE_TEXT );

		// フェードイン
		GameFader.In();
	}

	//------------------------------------------------------------
	// Function :
	//------------------------------------------------------------

	// クリック
	void OnClick( string value )
	{
		// The tapped entry's value is not read, so every button in the title prefab leads to Home.
		GameSceneManager.LoadSceneAsyncFadeOut( GameSceneManager.GameSceneType.Home );
	}
}
