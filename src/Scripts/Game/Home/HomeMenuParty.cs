/*
 * Edits the current party by drag and drop. Starting a drag from a unit not yet in the party, or
 * from a filled party slot, activates a floating thumbnail that follows the touch. An active
 * floating thumbnail marks a drag in progress, and m_DragDstThumbnail holds the party slot under
 * the pointer. On release, UpdateParty writes the change into the save's party, both lists
 * refresh, and the drag state resets.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(HomeMenuTransition))]
public class HomeMenuParty : MonoBehaviour
{
	public GameObject prefUnitSelectList;
	public GameObject prefPartySelectList;
	public GameObject prefThumbnail;

	private HomeUIUnitSelectList m_UnitSelectList;
	private HomeUIPartySelectList m_PartySelectList;

	private CommonUIUnitThumbnail m_DragSrcThumbnail;
	private CommonUIUnitThumbnail m_DragDstThumbnail;

	void Awake()
	{
		m_UnitSelectList = ( Util.Instantiate( prefUnitSelectList, this.transform, false ).GetComponent< HomeUIUnitSelectList >() );
		m_PartySelectList = ( Util.Instantiate( prefPartySelectList, this.transform, false ).GetComponent< HomeUIPartySelectList >() );
		m_DragSrcThumbnail = ( Util.Instantiate( prefThumbnail, this.transform, false ).GetComponent< CommonUIUnitThumbnail >() );

		m_DragSrcThumbnail.SetBlocksRaycasts( false );

		ResetDragThumbnail();

		gameObject.GetComponent< HomeMenuTransition >().Init( OnEnter, OnExit );
	}

	void OnEnter()
	{
		SaveData save = SaveDataManager.GetSaveData();

		m_UnitSelectList.Init( save.GetUnitList(), null, OnPointerExitUnitSelectList );
		m_UnitSelectList.SetEnablePartyCheck( true );

		m_PartySelectList.Init(
			null,
			OnPointerEnterPartyUnit,
			OnPointerExitPartyUnit );

		m_PartySelectList.SetOnClickArrow( OnClickArrow );
	}

	void OnExit()
	{
		SaveDataManager.Save();
	}

	void Update()
	{
		if( GameInput.GetTouchHold() == true )
		{
			Vector3 pos = GameInput.GetTouchWorldPosition( GameCanvas.canvasCamera, 100f );
			m_DragSrcThumbnail.transform.position = pos;
		}
		else if( GameInput.GetTouchUp() == true )
		{
			// The party is written first so the list refreshes show the new line-up.
			UpdateParty();

			m_PartySelectList.UpdateList();
			m_UnitSelectList.UpdatePartyCheckAll();
			ResetDragThumbnail();
		}
	}

	void OnPointerExitUnitSelectList( CommonUIUnitThumbnail thumb )
	{
		int playerUnitID = thumb.GetPlayerUnitID();

		// Units already in the party cannot start a drag from the unit list.
		if( m_PartySelectList.GetThumbnailIndex( playerUnitID ) < 0 )
		{
			SetDragSourceThumbnail( playerUnitID );
		}
	}

	void OnPointerEnterPartyUnit( CommonUIUnitThumbnail thumb )
	{
		m_DragDstThumbnail = thumb;
	}

	void OnPointerExitPartyUnit( CommonUIUnitThumbnail thumb )
	{
		m_DragDstThumbnail = null;

		// The source slot is shaded only when a drag actually starts.
		if( SetDragSourceThumbnail( thumb.GetPlayerUnitID() ) == true )
		{
			thumb.SetVisibleShadow( true );
		}
	}

	bool SetDragSourceThumbnail( int id )
	{
		// Only one drag runs at a time, and IDs of 0 or below (empty slots) never start one.
		if( m_DragSrcThumbnail.gameObject.activeInHierarchy == true )
		{
			//すでに使用してたら戻る。
			return false;
		}

		if( id <= 0 )
		{
			//設定できない場合は戻る
			return false;
		}

		m_DragSrcThumbnail.gameObject.SetActive( true );
		m_DragSrcThumbnail.Init( id, null );
		m_DragSrcThumbnail.SetTextDetail( CommonUIUnitThumbnail.Detail.None );
		m_DragSrcThumbnail.SetEnableHoldDetailMessage( false );

		return true;
	}

	void ResetDragThumbnail()
	{
		m_DragSrcThumbnail.gameObject.SetActive( false );
		m_DragDstThumbnail = null;

		var partyThumbs = m_PartySelectList.GetThumbnailList();
		// Expects the party list to hold at least five thumbnails.
		for( int i = 0; i < 5; ++i )
		{
			partyThumbs[ i ].SetVisibleShadow( false );
		}
	}

	void UpdateParty()
	{
		if( m_DragSrcThumbnail.gameObject.activeInHierarchy == false )
		{
			return;
		}

		if( m_DragSrcThumbnail.GetPlayerUnitID() <= 0 )
		{
			//存在しない場合は戻る
			return;
		}


		SaveData save = SaveDataManager.GetSaveData();
		SaveData.Party party = save.GetCurrentParty();

		// Dropped away from any slot: a party member is removed by setting its slot to 0, but only
		// while the party has two or more units. With a single unit, a message is shown instead.
		if( m_DragDstThumbnail == null )
		{
			int partyIndex = m_PartySelectList.GetThumbnailIndex( m_DragSrcThumbnail.GetPlayerUnitID() );

			if( 0 <= partyIndex )
			{
				//あまり編成の場合は「はずす」ができなくなる
				if( 2 <= party.GetUnitNum() )
				{
					party.SetUnitID( partyIndex, 0 );
				}
				else
				{
					CommonUIManager.OpenOverlayMessage( MasterDBManager.GetLocalText( TextTag.COMMON_CANCEL ) );
				}
			}
		}
		else
		{
			// Swap. A source in slot 0 with ID 7, dropped on slot 1 holding 3, gives slot 0 the ID
			// 3 and slot 1 the ID 7. A source from the unit list (party index -1) only overwrites
			// the target slot.
			int srcID = m_DragSrcThumbnail.GetPlayerUnitID();
			int dstID = m_DragDstThumbnail.GetPlayerUnitID();

			int partyIndex = m_PartySelectList.GetThumbnailIndex( srcID );
			if( 0 <= partyIndex )	// 編成中の全体カードからのスワップの場合、この通ります
			{
				party.SetUnitID( partyIndex, dstID );
			}
			
			int dstPartyIndex = m_PartySelectList.GetThumbnailIndex( m_DragDstThumbnail );
			if( 0 <= dstPartyIndex )	// 編成中のカードからのスワップの場合、この通ります
			{
				party.SetUnitID( dstPartyIndex, srcID );
			}
		}
	}

	void OnClickArrow( string value )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		m_UnitSelectList.UpdatePartyCheckAll();
	}
}
