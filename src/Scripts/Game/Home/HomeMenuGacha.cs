/*
 * Runs the gacha screen as a four-state machine: Menu, Play, Result and ResultWait. A menu button
 * spends exp or gold and appends the drawn unit IDs to the save's gachaResultList. That list is
 * the shared queue: Menu moves to Play once it is non-empty, and Play runs an animation. Result
 * shows the entry at index 0, and OnClickResult removes that entry and sets m_IsGachaEnd.
 * ResultWait then pauses one second and either shows the next entry or reloads the gacha menu when
 * the queue is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(HomeMenuTransition))]
public class HomeMenuGacha : MonoBehaviour
{
	/// <summary>
	/// Screen states, each handled by its own ActExec_ method for the Init, Check and Exit act IDs.
	/// </summary>
	enum Mode
	{
		Menu,
		Play,
		Result,
		ResultWait,
	}

	public GameObject prefUIGachaMenu;
	public GameObject prefUIGachaPlay;
	public GameObject prefUIGachaResult;
	
	private UISetupObject m_UISetupMenu;
	private UISetupObject m_UISetupPlay;
	private HomeUIGachaResult m_UIGachaResult;

	private Animator m_Animator;

	private ActMode< Mode > m_ActMode;

	private CommonTimer m_Timer;

	/// <summary>
	/// Cleared by Result's Init and set by OnClickResult, so Result's Check waits until the player
	/// has answered the shown result.
	/// </summary>
	private bool m_IsGachaEnd;

	/// <summary>
	/// Selects the GachaUtil draw in DrawLots; None and Max match no case there and yield an empty
	/// list.
	/// </summary>
	enum GachaType
	{
		None = 0,
		Tutorial,
		Normal,
		Rare,
		Rare11,
		Max
	}

	void Awake()
	{
		m_Timer = new CommonTimer();

		m_UISetupMenu = Util.Instantiate( prefUIGachaMenu, this.transform, false ).GetComponent< UISetupObject >();
		m_UISetupPlay = Util.Instantiate( prefUIGachaPlay, this.transform, false ).GetComponent< UISetupObject >();
		m_Animator = m_UISetupPlay.root.GetComponentInChildren< Animator >();

		// The play UI stays hidden until Play's Init shows it.
		m_UISetupPlay.gameObject.SetActive( false );

		m_UISetupMenu.button.onClick = OnClickMenu;

		SaveData save = SaveDataManager.GetSaveData();

		SaveData.Tutorial tutorial = save.GetTutorial();

		switch( tutorial.progress )
		{
		case SaveData.Tutorial.Progress.Tutorial03:
			{
				if( save.GetUnit( 2 ).IsUnlock() == true )
				{
					//ロビーに戻ったタイミングでアンロックチェック
					tutorial.AddProgress();
				}
			}
			break;
		}

		// 抽選ボタンのテキスト変更	
		if( SaveDataManager.GetSaveData().GetTutorial().progress == SaveData.Tutorial.Progress.Tutorial03 )
		{
			m_UISetupMenu.text.FindWithKey( "text_normal_num" ).GetComponent< Text >().text = string.Format( MasterDBManager.GetLocalText( TextTag.COMMON_GOLD ), 0 );
		} else {
			m_UISetupMenu.text.FindWithKey( "text_normal_num" ).GetComponent< Text >().text = string.Format( MasterDBManager.GetLocalText( TextTag.COMMON_GOLD ), 100000 );
		}
		
		m_UISetupMenu.text.FindWithKey( "text_rare_num" ).GetComponent< Text >().text = string.Format( MasterDBManager.GetLocalText( TextTag.COMMON_GOLD ), 100 );
		m_UISetupMenu.text.FindWithKey( "text_rare11_num" ).GetComponent< Text >().text = string.Format( MasterDBManager.GetLocalText( TextTag.COMMON_GOLD ), 1000 );

		// Update drives this machine, and it starts in Menu.
		m_ActMode = new ActMode< Mode >( ActExec );
		m_ActMode.Init( Mode.Menu );

		gameObject.GetComponent< HomeMenuTransition >().Init( OnEnter, OnExit );
	}

	void OnEnter()
	{
	}

	void OnExit()
	{
	}

	void Update ()
	{
		m_ActMode.Exec();
	}

	void ActExec( Mode mode, ActMode.eActID act )
	{
		switch( mode )
		{
		case Mode.Menu: ActExec_Menu( act ); break;
		case Mode.Play: ActExec_Play( act ); break;
		case Mode.Result: ActExec_Result( act ); break;
		case Mode.ResultWait: ActExec_ResultWait( act ); break;
		}
	}

	void ActExec_Menu( ActMode.eActID act )
	{
		switch( act )
		{
		// Buttons are enabled by affordability: normal needs exp of at least 100000 (always
		// enabled at Tutorial03), rare needs 100 gold and rare11 needs 1000. With 500 gold, rare
		// is enabled and rare11 is not.
		case ActMode.eActID.Init:
			{
				SaveData save = SaveDataManager.GetSaveData();
				
				// ガチャ画面まずはチュートリアルの引き
				if( SaveDataManager.GetSaveData().GetTutorial().progress == SaveData.Tutorial.Progress.Tutorial03 )
				{
					m_UISetupMenu.button.FindWithValue( "normal" ).GetComponent< Button >().interactable = true;
				} else {
					m_UISetupMenu.button.FindWithValue( "normal" ).GetComponent< Button >().interactable = (save.exp >= 100000);
				}				
				m_UISetupMenu.button.FindWithValue( "rare" ).GetComponent< Button >().interactable = (save.gold >= 100);
				m_UISetupMenu.button.FindWithValue( "rare11" ).GetComponent< Button >().interactable = (save.gold >= 1000);
				m_UISetupMenu.gameObject.SetActive( true );
				HomeMain.SetMenuVisible( true );
			}
			break;

		case ActMode.eActID.Check:
			{
				SaveData save = SaveDataManager.GetSaveData();
				// Results already stored in the save also trigger Play, not only draws made by a
				// click.
				if( 0 < save.gachaResultList.Count )
				{
					m_ActMode.ChangeReq( Mode.Play );
				}				
			}
			break;

		case ActMode.eActID.Exit:
			{
				m_UISetupMenu.gameObject.SetActive( false );
			}
			break;
		}
	}

	void ActExec_Play( ActMode.eActID act )
	{
		switch( act )
		{
		case ActMode.eActID.Init:
			{
				SoundManager.StopBGM( 0f );
				SoundManager.PlayBGM( "BGM_HOME_GACHA" );
				m_Animator.Play( "play" );
				m_UISetupPlay.gameObject.SetActive( true );
				HomeMain.SetMenuVisible( false );
			}
			break;

		case ActMode.eActID.Check:
			{
				// A normalizedTime of 1 or more on layer 0 means the current animation state has
				// played through once.
				if( 1f <= m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime )
				{
					m_ActMode.ChangeReq( Mode.Result );
				}
			}
			break;

		case ActMode.eActID.Exit:
			{
				m_UISetupPlay.gameObject.SetActive( false );
			}
			break;
		}
	}

	void ActExec_Result( ActMode.eActID act )
	{
		switch( act )
		{
		case ActMode.eActID.Init:
			{
				// The queue is non-empty here, because Result is reached from Play or from
				// ResultWait, and both check for entries first.
				SoundManager.StopBGM( 0f );
				SoundManager.PlaySE( "SE_HOME_GACHA_RESULT" );
				HomeMain.SetHeaderVisible( false );

				SaveData save = SaveDataManager.GetSaveData();

				m_UIGachaResult = Util.Instantiate( prefUIGachaResult, this.transform, false ).GetComponent< HomeUIGachaResult >();
				m_UIGachaResult.Init( save.gachaResultList[ 0 ], OnClickResult );

				// Fades in from white over one second.
				GameFader.SetFadeColor( Color.white );
				GameFader.InSimple( 1f );

				m_IsGachaEnd = false;
			}
			break;

		case ActMode.eActID.Check:
			{
				if( m_IsGachaEnd )
				{
					m_ActMode.ChangeReq( Mode.ResultWait );
				}
			}
			break;
		}
	}

	void ActExec_ResultWait( ActMode.eActID act )
	{
		switch( act )
		{
		case ActMode.eActID.Init:
			{
				// One-second pause between results.
				m_Timer.Init( 1f );
			}
			break;

		case ActMode.eActID.Check:
			{
				if( m_Timer.Update() == true )
				{
					SaveData save = SaveDataManager.GetSaveData();
					// An empty queue reopens the gacha menu through HomeMain; otherwise Result
					// shows the next entry.
					if( save.gachaResultList.Count <= 0 )
					{
						HomeMain.ChangeMenu( HomeMain.Menu.Gacha, true );
					}
					else
					{
						m_ActMode.ChangeReq( Mode.Result );
					}
				}
			}
			break;

		case ActMode.eActID.Exit:
			{
				// Destroying the result UI here means each Result Init builds a fresh one.
				Util.SafeDestroyGameObject( m_UIGachaResult );
			}
			break;
		}
	}

	/// <summary>
	/// Charges the cost and queues the draw for the clicked button. It saves even when nothing was
	/// bought because funds were short.
	/// </summary>
	void OnClickMenu( string value )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		SaveData save = SaveDataManager.GetSaveData();

		switch( value )
		{
		case "normal":
			{
				// The tutorial draw is free and needs no exp check.
				if( SaveDataManager.GetSaveData().GetTutorial().progress == SaveData.Tutorial.Progress.Tutorial03 )
				{
					save.gachaResultList.AddRange( DrawLots( GachaType.Tutorial ) );
				} else {
					// 10万経験値もってるか？
					if( save.exp >= 100000 )
					{
						save.exp -= 100000;
						save.gachaResultList.AddRange( DrawLots( GachaType.Normal ) );
					}
				}
			}
			break;

		case "rare":
			{
				// 100ゴールドがあるか？
				if( save.gold >= 100 )
				{
					save.gold -= 100;
					save.gachaResultList.AddRange( DrawLots( GachaType.Rare ) );
				}
			}
			break;

		case "rare11":
			{
				// 1000ゴールドがあるか？
				if( save.gold >= 1000 )
				{
					save.gold -= 1000;
					save.gachaResultList.AddRange( DrawLots( GachaType.Rare11 ) );
				}
			}
			break;
		}

		// Menu's next Check picks up any new queue entries.
		SaveDataManager.Save();
	}

	/// <summary>
	/// Pops the head of the queue. "ok" and "lvup" power up that unit; any other value sells it for
	/// its master sellExp. The exp is credited after 0.5 seconds, followed by a save and restoring
	/// the header.
	/// </summary>
	void OnClickResult( string value )
	{
		SaveData save = SaveDataManager.GetSaveData();

		int unitID = save.gachaResultList[ 0 ];
		save.gachaResultList.RemoveAt( 0 );

		switch( value )
		{
		case "ok":
		case "lvup":
			{
				save.GetUnit( unitID ).Powerup();
			}
			break;

		default:
			{
				PlayerUnitMast status = MasterDBManager.GetPlayerUnitMast( unitID );
				Util.DelayMethod( 0.5f, () => {
					save.exp += status.sellExp;
					SaveDataManager.Save();
					HomeMain.SetHeaderVisible( true );
				} );
			}
			break;
		}

		// Lets Result's Check move on to ResultWait.
		m_IsGachaEnd = true;

		SaveDataManager.Save();
	}

	/// <summary>
	/// Normal and Rare both use DrawLots_1 and differ only in the argument; Rare11 uses DrawLots_11
	/// with Rare's argument.
	/// </summary>
	List< int > DrawLots( GachaType type )
	{
		List< int > lots = new List< int >();

		switch( type )
		{
		case GachaType.Tutorial: lots = GachaUtil.DrawLots_Tutorial(); break;
		case GachaType.Normal: lots = GachaUtil.DrawLots_1( 1 ); break; // Nノーマル引き
		case GachaType.Rare: lots = GachaUtil.DrawLots_1( 2 ); break; // レア引き
		case GachaType.Rare11: lots = GachaUtil.DrawLots_11( 2 ); break; // レア引き
		}

		return lots;
	}
}
