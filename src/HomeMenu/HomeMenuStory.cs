/*
 * Plays one story chosen through the static storyID. Awake loads that story's prefab and a talk
 * window, and OnEnter loads the talk lines and switches the BGM. An ActMode state machine ticked
 * from Update shows a line in TalkInit, then waits in TalkExec for a touch release before going to
 * the next line or to TalkExit. Finishing the lines, or pressing the window's button, marks the
 * story ended and returns to stage select; OnExit saves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


[RequireComponent( typeof( HomeMenuTransition ) )]
public class HomeMenuStory : MonoBehaviour
{
	/// <summary>
	/// Set by stage select before this menu opens. Awake and OnEnter each read it when they run.
	/// </summary>
	public static int						storyID = 1;

	public GameObject						prefUITalkWindow;

	private UISetupObject					m_UISetupTalkWindow;
	private Text							m_TextName;
	private Text							m_TextTalk;

	private List<StoryTalkMast>				m_StoryTalkMastList;
	private int								m_StoryTalkMastListIdx;

	private ActMode<Mode>					m_ActMode;
	private CommonTimer						m_Timer;

	private enum Mode {
		Wait,
		TalkInit,
		TalkExec,
		TalkExit,
	}


	private void Awake()
	{
		// コールバックの登録.
		gameObject.GetComponent<HomeMenuTransition>().Init( OnEnter, OnExit );

		// ストーリー生成.
		GameObject prefStory = Resources.Load<GameObject>( string.Format( "Story/story{0:D4}", storyID ) );
		if ( prefStory == null )
		{
			prefStory = Resources.Load<GameObject>( string.Format( "Story/story{0:D4}", 0 ) );
		}
		Util.Instantiate( prefStory, transform, false );

		// トーク生成.
		m_UISetupTalkWindow = Util.Instantiate( prefUITalkWindow, transform, false ).GetComponent<UISetupObject>();
		m_TextName = m_UISetupTalkWindow.text.FindWithKey( "text_name" ).GetComponent<Text>();
		m_TextTalk = m_UISetupTalkWindow.text.FindWithKey( "text_talk" ).GetComponent<Text>();
		// This button lets the player skip straight to the end of the story.
		m_UISetupTalkWindow.button.onClick = OnClick;

		m_ActMode = new ActMode<Mode>( ActExec );
	}

	private void OnEnter()
	{
		HomeMain.SetMenuVisible( false );
		
		m_StoryTalkMastList = MasterDBManager.GetStoryTalkMastList( storyID );
		m_StoryTalkMastListIdx = 0;

		// Each entry restarts at the first line in TalkInit.
		m_ActMode.Init( Mode.TalkInit );

		//============================================
		// サウンド用途.
		//============================================
		StoryMast mast = MasterDBManager.GetStoryMast( storyID );
		string bgmTag = mast.soundBGMTag;
		// The current BGM is stopped only when the tag differs; PlayBGM is called in both cases.
		if ( bgmTag != SoundManager.GetCurrentBGMTag() )
		{
			// BGMを切り替える.
			SoundManager.StopBGM( 0.25f );
		}
		
		SoundManager.PlayBGM( bgmTag, true );
	}

	private void OnExit()
	{
		SaveDataManager.Save();
	}
	
	private void Update()
	{
		m_ActMode.Exec();
	}

	private void ActExec( Mode mode, ActMode.eActID act )
	{
		switch ( mode )
		{
		case Mode.TalkInit:
			ActExec_TalkInit( act );
			break;
		case Mode.TalkExec:
			ActExec_TalkExec( act );
			break;
		case Mode.TalkExit:
			ActExec_TalkExit( act );
			break;
		}
	}

	//======================================================
	private void ActExec_TalkInit( ActMode.eActID act )
	{
		switch ( act )
		{
		case ActMode.eActID.Init:
			var mast = m_StoryTalkMastList[ m_StoryTalkMastListIdx ];
			// A Japanese system language uses the name and text fields; any other language uses
			// the EN fields.
			if ( Application.systemLanguage == SystemLanguage.Japanese )
			{
				m_TextName.text = mast.name;
				m_TextTalk.text = mast.text;
			}
			else
			{
				m_TextName.text = mast.nameEN;
				m_TextTalk.text = mast.textEN;
			}
			break;
		case ActMode.eActID.Check:
			// The line is displayed in Init, so Check moves on at once to wait for input.
			m_ActMode.ChangeReq( Mode.TalkExec );
			break;
		case ActMode.eActID.Exec:
			break;
		case ActMode.eActID.Exit:
			break;
		}
	}
	private void ActExec_TalkExec( ActMode.eActID act )
	{
		switch ( act )
		{
		case ActMode.eActID.Init:
			m_StoryTalkMastListIdx++;
			break;
		case ActMode.eActID.Check:
			if ( GameInput.GetTouchUp() )
			{
				if ( m_StoryTalkMastListIdx < m_StoryTalkMastList.Count )
				{
					m_ActMode.ChangeReq( Mode.TalkInit );
				}
				else
				{
					m_ActMode.ChangeReq( Mode.TalkExit );
				}
			}
			break;
		case ActMode.eActID.Exec:
			break;
		case ActMode.eActID.Exit:
			break;
		}
	}
	private void ActExec_TalkExit( ActMode.eActID act )
	{
		switch ( act )
		{
		case ActMode.eActID.Init:
			SetEnd();
			break;
		case ActMode.eActID.Check:
			break;
		case ActMode.eActID.Exec:
			break;
		case ActMode.eActID.Exit:
			break;
		}
	}

	private void OnClick( string value )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		SetEnd();
	}

	private void SetEnd()
	{
		SaveData saveData = SaveDataManager.GetSaveData();
		// The story is marked ended in save data; the save itself happens in OnExit.
		SaveData.Story saveStory = saveData.GetStory( storyID );
		saveStory.SetEnd();

		HomeMain.ChangeMenu( HomeMain.Menu.StageSelect, true );
	}
}
