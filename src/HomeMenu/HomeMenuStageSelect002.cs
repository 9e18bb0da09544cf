/*
 * Builds a horizontally scrolling map of stage and story entries for the saved area. OnEnter turns
 * save data into an ordered entry list, sizes the scroll content, places the area background and
 * creates only the saved entry's button. Update then builds the rest one entry per side per frame,
 * working outward from the saved index through m_StageIdxLeft and m_StageIdxRight. Clicking a
 * stage opens a confirm window that either starts the stage or offers a stamina purchase. Clicking
 * a story stores a return index and switches to the story menu. The Android back key quits unless
 * a blocking window is open.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent( typeof( HomeMenuTransition ) )]
public class HomeMenuStageSelect002 : MonoBehaviour
{
	/// <summary>
	/// BUTTON_BETWEEN_WIDTH is the x distance between neighbouring entries. BUTTON_BETWEEN_HEIGHT
	/// is the largest vertical swing, since y is lerped between -150 and +150.
	/// </summary>
	private const float				BUTTON_BETWEEN_WIDTH	= 200f;	// 横間隔.
	private const float				BUTTON_BETWEEN_HEIGHT	= 150f;	// 縦間隔.

	public GameObject				prefUIStageList;
	public GameObject				prefUIButtonStage;
	public GameObject				prefUIButtonStory;
	public GameObject				prefUIRoad;
	public GameObject				prefUIConfirmWindow;
	public GameObject				prefUITouchRect;

	private ScrollRect				m_ScrollRect;

	private HomeUIStageConfirmWindow		m_ConfirmWindow;

	private Transform						m_RoadRoot;
	/// <summary>
	/// An entry's index in this list is also its x slot in CalcStageButtonPosition and the value
	/// stored as stageSelectIdx.
	/// </summary>
	private System.Collections.Generic.List<StageButton>	m_StageButtonList;

	/// <summary>
	/// These are the next indices still to build on each side; Update moves them outward until they
	/// pass the list's ends.
	/// </summary>
	private int								m_StageIdxLeft;
	private int								m_StageIdxRight;


	private void Awake()
	{
		// コールバックの登録.
		gameObject.GetComponent<HomeMenuTransition>().Init( OnEnter, OnExit );
	}

	private void OnEnter()
	{
		// メニューアクティブ登録.
		HomeMain.SetMenuVisible( true );

		// ステージ選択リストを生成.
		GameObject goStageList = Util.Instantiate( prefUIStageList, transform, false );
		// Passing true lets GetComponentInChildren find the ScrollRect even on an inactive child.
		m_ScrollRect = goStageList.GetComponentInChildren<ScrollRect>( true ); 

		SaveData saveData = SaveDataManager.GetSaveData();
		CreateStageSelect( saveData.areaID, saveData.stageSelectIdx );

		// CreateStageSelect has already built the saved entry, so the progressive build starts one
		// step to each side of it.
		m_StageIdxLeft  = saveData.stageSelectIdx - 1;
		m_StageIdxRight = saveData.stageSelectIdx + 1;
	}

	private void OnExit()
	{
	}

	// エリア実体を生成する.
	private void CreateStageSelect( int areaID, int stageSelectIdx )
	{
		// Destroy only takes effect at the end of the frame, so the old children can still be
		// enumerated; this runs before anything new is added.
		DeleteStageSelect();

		m_StageButtonList = CreateStageButtonList( areaID );

		int stageNum = m_StageButtonList.Count;
		// With 5 entries, size is 4 * 200 = 800 and offset is 400, so entries 0..4 sit at x =
		// -400, -200, 0, 200, 400. With 1 entry both values are 0.
		float size  = ( stageNum - 1 ) * BUTTON_BETWEEN_WIDTH;
		float offset = size * 0.5f;
		m_ScrollRect.content.sizeDelta = new Vector2( size, 500f );	// 適当に高さは大きく.

		// 左右にタッチレクトを生成.
		RectTransform rtRectTouchL = Util.Instantiate( prefUITouchRect, m_ScrollRect.content, false ).GetComponent<RectTransform>();
		// The two touch rects sit at x = -offset and +offset, the positions of the first and last
		// entries.
		rtRectTouchL.anchoredPosition = new Vector2( -offset, 0.0f );

		RectTransform rtRectTouchR = Util.Instantiate( prefUITouchRect, m_ScrollRect.content, false ).GetComponent<RectTransform>();
		rtRectTouchR.anchoredPosition = new Vector2( +offset, 0.0f );

		// 道生成用のルートを生成.
		GameObject goRoadRoot = new GameObject( "Road" );
		RectTransform rtRoadRoot = goRoadRoot.AddComponent<RectTransform>();
		rtRoadRoot.anchorMin = Vector2.zero;
        rtRoadRoot.anchorMax = Vector2.one;
		rtRoadRoot.offsetMin = Vector2.zero;
		rtRoadRoot.offsetMax = Vector2.zero;
		rtRoadRoot.localScale = Vector3.one;
		m_RoadRoot = goRoadRoot.transform;
		m_RoadRoot.SetParent( m_ScrollRect.content, false );

		// 背景を生成.
		var prefBG = Resources.Load( string.Format( "Home/stageselect_area{0:D3}", areaID ) ) as GameObject;
		if ( prefBG != null )
		{
			GameObject goBG = Util.Instantiate( prefBG, m_ScrollRect.content, false );

			// 全部の要素を非アクティブに.
			foreach ( Transform tfChild in goBG.transform )
			{
				// Every piece is hidden first; only pieces that match a listed stage are shown
				// again below.
				tfChild.gameObject.SetActive( false );
			}
			// ステージ背景をアクティブに.
			for ( int i=0; i<stageNum; i++ )
			{
				StageButton stgbtn = m_StageButtonList[ i ];
				// Story entries have no background piece.
				if ( stgbtn.type == StageButton.Type.Story )
				{
					continue;
				}
				// Pieces are looked up by stage id, e.g. id 12 finds "stg012". A stage with no
				// piece is skipped.
				Transform tf = goBG.transform.Find( string.Format( "stg{0:D3}", stgbtn.id ) );
				if ( tf == null )
				{
					continue;
				}
				tf.GetComponent<RectTransform>().anchoredPosition = CalcStageButtonPosition( i, offset );
				tf.gameObject.SetActive( true );
			}
		}

		// ステージ情報を生成.
		CreateStageSelect_( stageSelectIdx, stageNum );

		// The scroll position is the saved index divided by the last index, e.g. index 2 of 5
		// gives 0.5. Max avoids dividing by zero when there are 0 or 1 entries, and Clamp01
		// handles a saved index past the list's end.
		m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01( stageSelectIdx / (float)Mathf.Max( stageNum - 1, 1 ) );
	}

	// エリア実体を生成する.
	private void CreateStageSelect_( int stageIdx, int stageNum )
	{
		// The saved index can be past the end because the list stops at the first uncleared entry;
		// out-of-range indices build nothing.
		if ( stageIdx < 0 || stageIdx >= stageNum )
		{
			return;
		}

		// The offset is read back from the content width, so this must run after CreateStageSelect
		// has sized the content.
		float offset = m_ScrollRect.content.sizeDelta.x * 0.5f;

		// 道生成.
		if ( stageIdx < stageNum - 1 )
		{
			// Ten road pieces go from entry idx toward idx+1, at n = idx, idx+0.1 … idx+0.9. The
			// last entry draws no road.
			for ( int i=0; i<10; i++ )
			{
				float n = i * 0.1f + stageIdx;

				// 座標・角度算出.
				Vector2 pos  = CalcStageButtonPosition( n,        offset );
				Vector2 pos0 = CalcStageButtonPosition( n - 0.1f, offset );
				Vector2 pos1 = CalcStageButtonPosition( n + 0.1f, offset );
				Vector2 dir = pos1 - pos0;
				// The direction comes from sampling the curve at n±0.1. Since atan2(-y, x) is
				// minus atan2(y, x), the angle equals the tangent angle modulo 360, so each piece
				// follows the path.
				Quaternion rot = Quaternion.Euler( 0f, 0f, 360f - Mathf.Atan2( -dir.y, dir.x ) * Mathf.Rad2Deg );

				// 生成.
				GameObject goRoad = Util.Instantiate( prefUIRoad, m_RoadRoot, false );
				RectTransform rtRoad = goRoad.GetComponent<RectTransform>();
				rtRoad.anchoredPosition = pos;
				rtRoad.localRotation    = rot;
			}
		}

		// ステージボタンを生成.
		int idx = stageIdx;
		{
			Vector2 pos = CalcStageButtonPosition( idx, offset );

			StageButton button = m_StageButtonList[ idx ];
			int id = button.id;

			if ( button.type == StageButton.Type.Stage )
			{
				CreateStageButtonStage(
					id.ToString(),
					pos,
					() => { OnClickStage( id, idx ); },
					button.isClear );
			}
			else
			{
				CreateStageButtonStory(
					pos,
					() => { OnClickStory( id, idx ); },
					button.isClear );
			}
		}
	}

	private void DeleteStageSelect()
	{
		// New children are never added during this loop, so enumerating while destroying only
		// touches the old contents.
		foreach ( Transform child in m_ScrollRect.content )
		{
			GameObject.Destroy( child.gameObject );
		}
	}

	/// <summary>
	/// Walks the area's stages in order, adding an optional story before each stage, the stage
	/// itself, then an optional story after it. The walk stops after the first entry that is not
	/// cleared, and that entry is still included. Example: stage 1 cleared, then a finished story
	/// before stage 2, then stage 2 uncleared gives [S1, story, S2].
	/// </summary>
	private System.Collections.Generic.List<StageButton> CreateStageButtonList( int areaID )
	{
		SaveData saveData = SaveDataManager.GetSaveData();

		var dataList = saveData.GetAreaStageList( areaID );
		var result = new System.Collections.Generic.List<StageButton>();

		int size = dataList.Count;

		for ( int i=0; i<size; i++ )
		{
			//============================================
			// ストーリー先にあるストーリー.
			//============================================
			int stageID = dataList[ i ].stageID;
			var storyBefore = saveData.GetStory( stageID, false );
			if ( storyBefore != null )
			{
				bool isCleard = storyBefore.isEnd;
				result.Add( new StageButton( StageButton.Type.Story, storyBefore.id, isCleard ) );
				if ( !isCleard )
				{
					break;
				}
			}

			//============================================
			// ステージ.
			//============================================
			bool isClear = dataList[ i ].clearCount > 0;
			result.Add( new StageButton( StageButton.Type.Stage, stageID, isClear ) );
			if ( !isClear )
			{
				break;
			}

			//============================================
			// ストーリー後にあるストーリー.
			//============================================
			var storyAfter = saveData.GetStory( stageID, true );
			if ( storyAfter != null )
			{
				bool isCleard = storyAfter.isEnd;
				result.Add( new StageButton( StageButton.Type.Story, storyAfter.id, isCleard ) );
				if ( !isCleard )
				{
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// The button prefab needs a child named "clear", which is shown when isClear is true.
	/// </summary>
	private void CreateStageButtonStage( string text, Vector2 pos, UnityEngine.Events.UnityAction callback, bool isClear )
	{
		// ボタンを生成.
		GameObject goButton = Util.Instantiate( prefUIButtonStage, m_ScrollRect.content, false );
		goButton.GetComponent<RectTransform>().anchoredPosition = pos;
		goButton.GetComponentInChildren<Text>().text = text;
		goButton.GetComponentInChildren<Button>().onClick.AddListener( callback );
		goButton.transform.Find( "clear" ).gameObject.SetActive( isClear );
	}

	private void CreateStageButtonStory( Vector2 pos, UnityEngine.Events.UnityAction callback, bool isClear )
	{
		// ボタンを生成.
		GameObject goButton = Util.Instantiate( prefUIButtonStory, m_ScrollRect.content, false );
		goButton.GetComponent<RectTransform>().anchoredPosition = pos;
		goButton.GetComponentInChildren<Button>().onClick.AddListener( callback );
		goButton.transform.Find( "clear" ).gameObject.SetActive( isClear );
	}
	
	/// <summary>
	/// x is linear in n. y comes from Perlin noise sampled at n*0.1 on a fixed row, which gives a
	/// smooth curve that repeats for the same n, so fractional n values for roads fall between
	/// button positions. Lerp clamps its factor, so y stays within ±150.
	/// </summary>
	private Vector2 CalcStageButtonPosition( float n, float offset )
	{
		float perlinMulti = Mathf.PerlinNoise( n * 0.1f, 0.1f );
		float y = Mathf.Lerp( -BUTTON_BETWEEN_HEIGHT, +BUTTON_BETWEEN_HEIGHT, perlinMulti );
		float x = ( n * BUTTON_BETWEEN_WIDTH ) - offset;

		return new Vector2( x, y );
	}

	/// <summary>
	/// The confirm window is parented to the global canvas rather than to this object, so it is
	/// closed here explicitly.
	/// </summary>
	private void OnDestroy()
	{
		if ( m_ConfirmWindow != null )
		{
			m_ConfirmWindow.Close();
		}
	}

	private void Update()
	{
		// At most one entry per side is built each frame, which spreads the build cost over
		// several frames.
		int stageNum = m_StageButtonList.Count;

		if ( m_StageIdxLeft >= 0 )
		{
			CreateStageSelect_( m_StageIdxLeft, stageNum );
			m_StageIdxLeft--;
		}
		if ( m_StageIdxRight < stageNum )
		{
			CreateStageSelect_( m_StageIdxRight, stageNum );
			m_StageIdxRight++;
		}

		//============================================
		// Androidの戻るボタン動作.
		//============================================
		if ( GameInput.GetKeyDownAndroidBack() )
		{
			// When a stage confirm window has been created, only its open state is checked;
			// otherwise the common confirm and notice windows are checked.
			bool canQuitGame = true;
			if ( m_ConfirmWindow != null )
			{
				if ( m_ConfirmWindow.IsOpen() )
				{
					canQuitGame = false;
				}
			}
			else if ( CommonUIManager.IsOpenConfirmWindow() )
			{
				canQuitGame = false;
			}
			else if ( CommonUIManager.IsOpenNoticeWindow() )
			{
				canQuitGame = false;
			}

			//----------------------
			// ゲームを終了.
			//----------------------
			if ( canQuitGame )
			{
				Application.Quit();
			}
		}
	}

	private void OnClickStage( int stageID, int idx )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		// Input to the home menus stays off while the confirm window is up; the cancel branch
		// turns it back on.
		HomeMain.SetAllBlocksRaycasts( false );

		m_ConfirmWindow = Util.Instantiate( prefUIConfirmWindow, GameCanvas.canvas.transform, false ).GetComponent<HomeUIStageConfirmWindow>();
		m_ConfirmWindow.Open( stageID, ( tf ) =>
			{
				SoundManager.PlaySE( "SE_TAP001" );
				if ( tf )
				{
					SaveData saveData = SaveDataManager.GetSaveData();
					// When PlayStage returns false, the stamina purchase dialog is offered instead
					// and the confirm window stays open.
					if ( saveData.PlayStage( stageID ) )
					{
						// The index is stored so that returning from the stage rebuilds the map
						// centred on this entry.
						saveData.stageSelectIdx = idx;
						SaveDataManager.Save();
						GameSceneManager.LoadSceneAsyncFadeOut( GameSceneManager.GameSceneType.Stage );
					}
					else
					{
						ConfirmRecoveryStamina();
					}
				}
				else
				{
					m_ConfirmWindow.Close();
					HomeMain.SetAllBlocksRaycasts( true );
				}
			}
		);
	}

	private void OnClickStory( int storyID, int idx )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		SaveData saveData = SaveDataManager.GetSaveData();
		saveData.stageSelectIdx = idx;
		// For a story not yet finished, the return index points one entry further on; an index
		// past the end only affects scrolling.
		if ( !saveData.GetStory( storyID ).isEnd )
		{
			saveData.stageSelectIdx = idx + 1;
		}
		SaveDataManager.Save();

		// HomeMenuStory reads this static field to decide which story to play.
		HomeMenuStory.storyID = storyID;

		HomeMain.ChangeMenu( HomeMain.Menu.Story, false );
	}

	private void ConfirmRecoveryStamina()
	{
		CommonUIManager.OpenConfirmWindowNoYes(
			MasterDBManager.GetLocalText( TextTag.HOME_MENU_STAGESELECT_CONFIRM_RECOVERY_STAMINA_TITLE ),
			MasterDBManager.GetLocalText( TextTag.HOME_MENU_STAGESELECT_CONFIRM_RECOVERY_STAMINA_TEXT ),
			( tf ) =>
				{
					if ( tf )
					{
						// PurchaseResult receives the purchase outcome.
						IAPManager.Purchase( IAPManager.ProductID.Stamina, PurchaseResult );
					}
				}
		);
	}

	private void PurchaseResult( bool tf )
	{
		if ( tf )
		{
			// 課金成功：スタミナをリカバリー.
			SaveData saveData = SaveDataManager.GetSaveData();
			saveData.RestoreStamina();
			SaveDataManager.Save();

			CommonUIManager.OpenConfirmWindowOK(
				MasterDBManager.GetLocalText( TextTag.HOME_MENU_STAGESELECT_RECOVERY_STAMINA_TITLE ),
				MasterDBManager.GetLocalText( TextTag.HOME_MENU_STAGESELECT_RECOVERY_STAMINA_TEXT ),
				null
			);
		}
		else
		{
			// 課金失敗.
		}
	}

	/// <summary>
	/// Describes one map entry: whether it is a stage or a story, its id, and whether it is cleared
	/// or ended.
	/// </summary>
	private class StageButton
	{
		public enum Type {
			Stage,
			Story
		}

		public Type type;
		public int id;
		public bool isClear;

		public StageButton( Type type, int id, bool isClear )
		{
			this.type = type;
			this.id = id;
			this.isClear = isClear;
		}
	}
}
