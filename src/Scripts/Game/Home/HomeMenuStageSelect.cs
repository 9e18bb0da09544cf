/*
 * Each time the menu is entered, builds the stage map for area 1. It places one button per stage,
 * registers each button's slot as a target for the character icon, puts the icon on the saved
 * stage and scrolls the background to it. Clicking a stage moves the icon and opens a confirmation
 * window. Confirming records the stage, saves and loads the stage scene, while cancelling closes
 * the window.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(HomeMenuTransition))]
public class HomeMenuStageSelect : MonoBehaviour
{
	[SerializeField]
	private GameObject m_SelectUIPref;

	[SerializeField]
	private GameObject m_SelectBtnPref;

	[SerializeField]
	private GameObject m_WindowPref;

	[SerializeField]
	private GameObject m_CharIconPref;

	private int						m_CurrentStage;
	private RectTransform			m_Bg;
	private List< RectTransform >	m_BtnRectList;
	private HomeUIStageConfirmWindow	m_Window;
	private StageSelectCharaIcon	m_Chara;

	void Awake()
	{
		gameObject.GetComponent< HomeMenuTransition >().Init( OnEnter, OnExit );
	}

	void OnEnter()
	{
		HomeMain.SetMenuVisible( true );

		var selectUI = CreateUIObject( m_SelectUIPref ).GetComponent< UISetupObject >();

		// タッチボタン生成
		m_BtnRectList	= new List< RectTransform >();
		m_Window		= CreateUIObject( m_WindowPref ).GetComponent< HomeUIStageConfirmWindow >();
		m_Bg			= selectUI.root.transform.Find( "null/scrollbg" ).gameObject.GetComponent< RectTransform >();

		// キャラアイコン生成
		m_Chara = Util.Instantiate( m_CharIconPref, m_Bg.transform, false ).GetComponent< StageSelectCharaIcon >();
		m_Chara.Init();

		// ステージの達成状況生成
		var save = SaveDataManager.GetSaveData();
		var stgList = save.GetAreaStageList( 1 ); // エリアは1固定
		for( int i = 0, num = stgList.Count ; i < num ; ++i )
		{
			// Index 0 gives "stg001" and index 11 gives "stg012". The button goes under the object
			// of that name, and list position i corresponds to stage i + 1.
			string stgKey		= string.Format( "stg{0:D3}", (i + 1) );
			var stgBtnObj		= Util.Instantiate( m_SelectBtnPref, Util.Find( selectUI.transform, stgKey ), false );
			stgBtnObj.name		= m_SelectBtnPref.name + stgKey;
			var stgUISetup		= stgBtnObj.GetComponent<UISetupObject>();
			var btn				= stgBtnObj.AddComponent< StageSelectButton >();
			btn.SetUp( stgUISetup.root.gameObject , stgList[ i ] , OnClickStage );
			m_BtnRectList.Add( stgBtnObj.GetComponent< RectTransform >() );
			m_Chara.TargetList.Add( stgBtnObj.transform.parent.GetComponent< RectTransform >() );
		}

		// キャラアイコン初期位置設定
		m_CurrentStage = save.stageID;
		// The saved stageID counts from 1, so the background uses index stageID - 1.
		m_Chara.SetChara( m_CurrentStage );

		// 背景設定
		SetBgPosition( m_CurrentStage - 1 );
	}

	void OnExit()
	{
	}

	void Update()
	{
		
	}


	/// <summary>
	/// UIオブジェ生成
	/// </summary>
	/// <param name="origin">生成オブジェ</param>
	private GameObject CreateUIObject( GameObject origin )
	{
		return Util.Instantiate( origin, this.transform, false );
	}


	/// <summary>
	/// スクロール枠の背景位置を設定する
	/// </summary>
	private void SetBgPosition( int idx )
	{
		// Shifts the background so the button sits at screen center, clamped between -sizeDelta.x
		// and 0. On a 1080-wide screen, a button at x 1500 gives -960; a button at x 300 gives
		// 240, which clamps to 0.
		var xMove = -m_BtnRectList[idx].position.x + ( Screen.width / 2f );

		if( xMove >= 0 )
		{
			xMove = 0f;
		}
		else if( -m_Bg.sizeDelta.x >= xMove )
		{
			xMove = -m_Bg.sizeDelta.x;
		}

		m_Bg.localPosition = new Vector3( xMove , 0f , 0f );
	}

	void OnClickStage( int value )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		m_CurrentStage = value;

		m_Chara.MoveStage( value );
		m_Window.Open( value, OnClickCheckWindow );
	}

	void OnClickCheckWindow( bool value )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		if( value == true )
		{
			// The chosen stage is saved before the scene load starts.
			SaveDataManager.GetSaveData().PlayStage( m_CurrentStage );
			SaveDataManager.Save();

			GameSceneManager.LoadSceneAsyncFadeOut( GameSceneManager.GameSceneType.Stage );
		}
		else
		{
			m_Window.Close();
		}
	}
}
