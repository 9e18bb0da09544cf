/*
 * Shows one player unit as a clickable thumbnail. Awake instantiates the thumbnail prefab as a
 * child and caches its parts by path. Init then fills the icon, frame, cost and NEW mark for a
 * unit id from master and save data and stores the callbacks. Start adds an EventTrigger to the
 * "ok" button for pointer events. A pointer down starts a 0.5-second hold timer that Update polls;
 * if it expires and the unit has a description, a detail message opens and the click that follows
 * is ignored. Inside a ScrollRect, drag and scroll events are passed on so the list still scrolls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public class CommonUIUnitThumbnail : MonoBehaviour
{
	//------------------------------------------------------------
	// 定義
	//------------------------------------------------------------

	public enum Detail
	{
		None,
		Level,			// レベル
		Rank,			// ランク進化
		Evolution,		// 進化
	}

	//------------------------------------------------------------
	// 属性
	//------------------------------------------------------------

	public GameObject prefUIThumbnail;		// プレハブ

	/// <summary>
	/// Indexed by the master rank, clamped to the array bounds; index 0 is also used for unowned
	/// units, so the array needs at least one element.
	/// </summary>
	public Sprite[] spriteFrame;			// フレーム

	//------------------------------------------------------------
	// メンバ変数
	//------------------------------------------------------------

	ScrollRect		m_ParentScrollRect;		// 親のスクロールビュー
	CanvasGroup		m_CanvasGroup;			// キャンバスグループ

	UISetupObject	m_UISetupThumb;			// サムネイル情報

	Image			m_Thumb;				// キャラ
	/// <summary>
	/// Captured in Awake before any change; owned units get this scale with x negated to mirror the
	/// icon, others get it back unchanged, so a reused thumbnail does not keep a flip.
	/// </summary>
	Vector3			m_ThumbScale;			// キャラスケール

	Image			m_Frame;				// フレーム

	Text			m_Cost;					// 編成コスト
	Text			m_Detail;				// 詳細情報

	Button			m_Button;				// ボタン

	Transform		m_New;					// NEW
	Transform		m_Check;				// チェックマーク
	Transform		m_Bar;					// インターバルバー
	GameObject		m_Gauge;				// インターバル
	GameObject		m_Shadow;				// 影

	/// <summary>
	/// Set by Init and read later by the hold description in Update, the NEW clearing in
	/// OnPointerDown and SetTextDetail.
	/// </summary>
	int				m_PlayerUnitID;			// キャラID

	/// <summary>
	/// These callbacks may be null; the short Init overload passes null for enter and exit.
	/// </summary>
	UnityAction<CommonUIUnitThumbnail>	
					m_OnClick;				// クリック時に呼ぶやつ
	UnityAction<CommonUIUnitThumbnail>	
					m_OnPointerEnter;		// ポインターが中に入った時に呼ぶやつ
	UnityAction<CommonUIUnitThumbnail>	
					m_OnPointerExit;		// ポインターが外に出た時に呼ぶやつ

	/// <summary>
	/// m_IsEnableHold gates the whole hold check in Update. m_IsHold is true from pointer down
	/// until pointer up, pointer exit or timer expiry. m_IsHoldEnd is set when the detail opens and
	/// is cleared only by the next pointer down, which blocks OnClick in between.
	/// </summary>
	bool			m_IsEnableHold = true;	// 長押し有効
	bool			m_IsHold;				// 長押し
	bool			m_IsHoldEnd;			// 長押し終了
	CommonTimer		m_HoldTimer;			// 長押し用のタイマー

	//------------------------------------------------------------
	// MonoBehaviour System
	//------------------------------------------------------------

	// Use this for initialization
	void Awake ()
	{
		// コンポーネントの取得
		m_CanvasGroup	= gameObject.GetComponent<CanvasGroup>();

		// サムネイルのセット
		m_UISetupThumb	= Util.Instantiate( prefUIThumbnail, transform, false ).GetComponent<UISetupObject>();

		// 便利化
		m_Thumb			= m_UISetupThumb.root.Find( "btn/mask/chara" ).GetComponent<Image>();
		// Read before Init touches the scale, so this is the prefab's own scale.
		m_ThumbScale	= m_Thumb.transform.localScale;

		m_Frame			= m_UISetupThumb.root.Find( "btn/frame" ).GetComponent<Image>();

		m_Cost			= m_UISetupThumb.text.FindWithKey( "text_cost" ).GetComponent<Text>();
		m_Detail		= m_UISetupThumb.text.FindWithKey( "text_detail" ).GetComponent<Text>();

		m_Button		= m_UISetupThumb.root.Find( "btn" ).GetComponent<Button>();

		m_New			= m_UISetupThumb.root.Find( "btn/new" );
		m_Check			= m_UISetupThumb.root.Find( "btn/check" );
		m_Bar			= m_UISetupThumb.root.Find( "btn/gauge/base/bar" );
		m_Gauge			= m_UISetupThumb.root.Find( "btn/gauge" ).gameObject;
		m_Shadow		= m_UISetupThumb.root.Find( "btn/shadow" ).gameObject;

		// タッチイベント設定
		m_UISetupThumb.button.onClick = OnClick;

		// タイマー作成
		m_HoldTimer		= new CommonTimer();
	}

	void Start ()
	{
		// イベントトリガー
		Button			_Btn = m_UISetupThumb.button.FindWithKey( "ok" ).GetComponent<Button>();
		// The trigger entries are added here rather than in Awake because Awake must first build
		// the prefab that holds this button.
		EventTrigger	_Trigger = Util.AddComponentOnce<EventTrigger>( _Btn.gameObject );

		// ポインター侵入
		EventTrigger.Entry	_EntryEnter = new EventTrigger.Entry();
	    _EntryEnter.eventID = EventTriggerType.PointerEnter;
	    _EntryEnter.callback.AddListener( OnPointerEnter );
	    _Trigger.triggers.Add( _EntryEnter );

		// ポインター脱出
		EventTrigger.Entry	_EntryExit = new EventTrigger.Entry();
	    _EntryExit.eventID = EventTriggerType.PointerExit;
	    _EntryExit.callback.AddListener( OnPointerExit );
	    _Trigger.triggers.Add( _EntryExit );

		// ポインタダウン
		EventTrigger.Entry	_EntryDown = new EventTrigger.Entry();
	    _EntryDown.eventID = EventTriggerType.PointerDown;
	    _EntryDown.callback.AddListener( OnPointerDown );
	    _Trigger.triggers.Add( _EntryDown );

		// ポインタアップ
		EventTrigger.Entry	_EntryUp = new EventTrigger.Entry();
	    _EntryUp.eventID = EventTriggerType.PointerUp;
	    _EntryUp.callback.AddListener( OnPointerUp );
	    _Trigger.triggers.Add( _EntryUp );

		// 親スクロールビューが居たら渡しておく
		m_ParentScrollRect = gameObject.GetComponentInParent<ScrollRect>();
		if( m_ParentScrollRect != null ){
			// ドラッグ開始
			EventTrigger.Entry	_EntryBeginDrag = new EventTrigger.Entry();
		    _EntryBeginDrag.eventID = EventTriggerType.BeginDrag;
		    _EntryBeginDrag.callback.AddListener( OnBeginDrag );
		    _Trigger.triggers.Add( _EntryBeginDrag );
			// ドラッグ中
			EventTrigger.Entry	_EntryDrag = new EventTrigger.Entry();
		    _EntryDrag.eventID = EventTriggerType.Drag;
		    _EntryDrag.callback.AddListener( OnDrag );
		    _Trigger.triggers.Add( _EntryDrag );
			// ドラッグ終了
			EventTrigger.Entry	_EntryEndDrag = new EventTrigger.Entry();
		    _EntryEndDrag.eventID = EventTriggerType.EndDrag;
		    _EntryEndDrag.callback.AddListener( OnEndDrag );
		    _Trigger.triggers.Add( _EntryEndDrag );
			// ポインタードラッグ
			EventTrigger.Entry	_EntryInitializePotentialDrag = new EventTrigger.Entry();
		    _EntryInitializePotentialDrag.eventID = EventTriggerType.InitializePotentialDrag;
		    _EntryInitializePotentialDrag.callback.AddListener( OnInitializePotentialDrag );
		    _Trigger.triggers.Add( _EntryInitializePotentialDrag );
			// スクロール
			EventTrigger.Entry	_EntryScroll = new EventTrigger.Entry();
		    _EntryScroll.eventID = EventTriggerType.Scroll;
		    _EntryScroll.callback.AddListener( OnScroll );
		    _Trigger.triggers.Add( _EntryScroll );
		}
	}

	/// <summary>
	/// The checks run in order: hold enabled, a press in progress, then the timer. The timer's
	/// Update returns false until the 0.5 seconds set in OnPointerDown have passed.
	/// </summary>
	void Update ()
	{
		// 長押し出ないよ
		if( !m_IsEnableHold )  {
			return;
		}

		// 長押し中
		if( !m_IsHold ){
			return;
		}

		// まだ足りない
		if( !m_HoldTimer.Update() ){
			return;
		}

		// Cleared so the detail opens at most once per press.
		m_IsHold = false;

		// キャラ情報の文言取得
		string _TextDesc = StageUtil.GetTextPlayerUnitDescription( m_PlayerUnitID );
		string _TextName = StageUtil.GetTextPlayerUnitName( m_PlayerUnitID );

		// 説明があれば表示
		if( _TextDesc != string.Empty ){
			m_IsHoldEnd = true;
			// The last argument is the canvas y minus this thumbnail's y in world space, e.g.
			// canvas at 0 and thumbnail at -200 gives 200; it is positive when the thumbnail sits
			// lower.
			CommonUIManager.OpenHoldDetailMessage( _TextName, _TextDesc, GameCanvas.canvas.transform.position.y - transform.position.y );
		}
	}

	//------------------------------------------------------------
	// Public Functions
	//------------------------------------------------------------

	// 初期化
	public void Init( int id, UnityAction<CommonUIUnitThumbnail> onClick )
	{
		// Short form: no enter or exit callbacks and not a purchase item.
		Init( id, onClick, null, null, false );
	}

	// 初期化
	public void Init( int id, UnityAction<CommonUIUnitThumbnail> onClick, UnityAction<CommonUIUnitThumbnail> onPointerEnter, UnityAction<CommonUIUnitThumbnail> onPointerExit, bool isPurchaseItem = false )
	{
		// キャラマスタ取得
		PlayerUnitMast	_Mast	= MasterDBManager.GetPlayerUnitMast( id );
		SaveData.Unit	_Unit	= SaveDataManager.GetSaveData().GetUnit( id );

		// 未獲得
		if( _Mast == null || _Unit.level <= 0 ){
			// ロックされているランク以上なら購入可能とみなす
			if( isPurchaseItem && _Unit.rank >= 2 ){
				// サムネイルセット
				m_Thumb.sprite = Resources.Load<Sprite>( "Stage/Icon/unit_icon0000_item" );
				m_Thumb.transform.localScale = m_ThumbScale;

				// フレーム
				m_Frame.sprite = spriteFrame[0];

				// インターバルセット
				SetIntervalBar( 1.0f );

				// 非表示系
				SetVisibleShadow( false );
				SetVisibleCost( false );
				SetVisibleNew( false );
				SetVisibleCheck( false );

				// ボタン有効
				SetButtonInteractable( true );
			}else{
				// サムネイルセット
				m_Thumb.sprite = Resources.Load<Sprite>( "Stage/Icon/unit_icon0000" );
				m_Thumb.transform.localScale = m_ThumbScale;

				// フレーム
				m_Frame.sprite = spriteFrame[0];

				// インターバルセット
				SetIntervalBar( 1.0f );

				// 非表示系
				SetVisibleShadow( false );
				SetVisibleCost( false );
				SetVisibleNew( false );
				SetVisibleCheck( false );

				// ボタン無効
				SetButtonInteractable( false );
			}
		}else{
			// サムネイルセット
			m_Thumb.sprite = Resources.Load<Sprite>( string.Format( "Stage/Icon/unit_icon{0:0000}", _Mast.modelID ) );
			// The negative x mirrors the owned unit's icon horizontally.
			m_Thumb.transform.localScale = new Vector3( -m_ThumbScale.x, m_ThumbScale.y, m_ThumbScale.z );

			// フレーム
			int _Rank = Mathf.Clamp( _Mast.rank, 0, spriteFrame.Length-1 );
			m_Frame.sprite = spriteFrame[_Rank];

			// 文言セット
			m_Cost.text		= string.Format( MasterDBManager.GetLocalText(TextTag.STAGE_UNIT_COST), _Mast.makeCost );

			// インターバルセット
			SetIntervalBar( 1.0f );

			// 非表示系
			SetVisibleShadow( false );
			SetVisibleCost( true );
			SetVisibleNew( _Unit.isNew );
			SetVisibleCheck( false );

			// ボタン有効
			SetButtonInteractable( true );
		}

		// キャラIDセット
		m_PlayerUnitID	= id;

		// コールバック渡しておく
		m_OnClick		= onClick;
		m_OnPointerEnter= onPointerEnter;
		m_OnPointerExit	= onPointerExit;
	}

	//------------------------------------------------------------
	// workFunc : EventTrigger
	//------------------------------------------------------------

	// クリック
	public void OnClick( string value )
	{
		// 個別登録されたコールバックがあれば呼んでやりましょう
		if( m_OnClick == null ){
			return;
		}

		// 長押し終了直後
		if( m_IsHoldEnd ){
			return;
		}

		// コールバック
		m_OnClick( this );
	}

	// エントリー
	public void OnPointerEnter( BaseEventData eventData )
	{
		// ドラッグ中は処理外
		if( !GameInput.GetTouchHold() ){
			return;
		}

		// 個別登録されたコールバックがあれば呼んでやりましょう
		if( m_OnPointerEnter == null ){
			return;
		}

		// コールバック
		m_OnPointerEnter( this );
	}

	// 脱出
	public void OnPointerExit( BaseEventData eventData )
	{
		// ドラッグ中は処理外
		if( !GameInput.GetTouchHold() ){
			return;
		}

		// 個別登録されたコールバックがあれば呼んでやりましょう
		if( m_OnPointerExit != null ){
			// コールバック
			m_OnPointerExit( this );
		}

		// 詳細閉じる
		m_IsHold = false;
		CommonUIManager.CloseHoldDetailMessage();
	}

	// ポインターダウン
	public void OnPointerDown( BaseEventData eventData )
	{
		// 長押しタイマー始める
		m_IsHold = true;
		m_IsHoldEnd = false;	// 長押し終了直後にクリックさせない
		m_HoldTimer.Init( 0.5f );

		// NEW取得
		SaveData.Unit	_Unit = SaveDataManager.GetSaveData().GetUnit( m_PlayerUnitID );

		// 未獲得じゃない
		if( _Unit != null ){
			// ニューを消す
			_Unit.isNew = false;
			SetVisibleNew( false );
		}
	}

	// ポインターアップ
	public void OnPointerUp( BaseEventData eventData )
	{
		// 長押し解除
		m_IsHold = false;
		CommonUIManager.CloseHoldDetailMessage();
	}

	// スクロールビュー用のドラッグ
	public void OnBeginDrag( BaseEventData eventData )
	{
		// These handlers are registered only when a parent ScrollRect was found, so
		// m_ParentScrollRect is set here; ScrollRect takes PointerEventData, hence the cast.
		m_ParentScrollRect.OnBeginDrag( eventData as PointerEventData );
	}

	// スクロールビュー用のドラッグ
	public void OnDrag( BaseEventData eventData )
	{
		m_ParentScrollRect.OnDrag( eventData as PointerEventData );
	}

	// スクロールビュー用のドラッグ
	public void OnEndDrag( BaseEventData eventData )
	{
		m_ParentScrollRect.OnEndDrag( eventData as PointerEventData );
	}

	// スクロールビュー用のポインタードラッグ
	public void OnInitializePotentialDrag( BaseEventData eventData )
	{
		m_ParentScrollRect.OnInitializePotentialDrag( eventData as PointerEventData );
	}
	
	// スクロールビュー用の操作
	public void OnScroll( BaseEventData eventData )
	{
		m_ParentScrollRect.OnScroll( eventData as PointerEventData );
	}

	//------------------------------------------------------------
	// const Function : Accessor
	//------------------------------------------------------------

	// キャラID取得
	public int GetPlayerUnitID()
	{
		return m_PlayerUnitID;
	}

	//------------------------------------------------------------
	// workFunc : Accessor
	//------------------------------------------------------------

	// 容易インターバルバーのスケーリング
	public void SetIntervalBar( float t )
	{
		// t scales the bar along x as a fill fraction, e.g. 0.25 gives a quarter-width bar with
		// the gauge shown, and 1.0 hides the gauge.
		m_Bar.localScale = new Vector3( t, 1.0f, 1.0f );
		m_Gauge.SetActive( t < 1.0f );
	}

	// 影の表示・非表示
	public void SetVisibleShadow( bool tf )
	{
		m_Shadow.SetActive( tf );
	}

	// コストの表示・非表示
	public void SetVisibleCost( bool tf )
	{
		m_Cost.gameObject.SetActive( tf );
	}

	// NEWの表示・非表示
	public void SetVisibleNew( bool tf )
	{
		m_New.gameObject.SetActive( tf );
	}

	// チェックの表示・非表示
	public void SetVisibleCheck( bool tf )
	{
		m_Check.gameObject.SetActive( tf );
	}

	// ボタンの有効化・無効化
	public void SetButtonInteractable( bool tf )
	{
		m_Button.interactable = tf;
	}

	// 長押し詳細メッセージの有効化・無効化
	public void SetEnableHoldDetailMessage( bool tf )
	{
		// Only Update reads this flag, so turning it off stops new detail messages but does not
		// close one that is open.
		m_IsEnableHold = tf;
	}

	// 詳細必要取得
	public void SetTextDetail( Detail detail )
	{
		// キャラマスタ取得
		PlayerUnitMast	_Mast = MasterDBManager.GetPlayerUnitMast( m_PlayerUnitID );
		SaveData.Unit	_Unit = SaveDataManager.GetSaveData().GetUnit( m_PlayerUnitID );

		// 表示するかのテスト
		bool	_Visible = detail != Detail.None;
				// Hidden for Detail.None and for unowned units, using the same test as Init.
				_Visible = _Visible && _Mast != null && _Unit.level > 0;
		m_Detail.gameObject.SetActive( _Visible );
		if( !_Visible ){
			return;
		}

		// 文言
		string	_TextDetail = string.Empty;
		switch( detail ){
		// レベル
		case Detail.Level:
			_TextDetail		= StageUtil.GetTextUnitLevel( _Unit );
			break;
		// ランク
		case Detail.Rank: 
			_TextDetail		= string.Format( MasterDBManager.GetLocalText(TextTag.COMMON_UI_UNIT_THUMB_RANK), _Mast.rank );
			break;
		// 進化
		case Detail.Evolution:
			// Evolution uses the rank text format with a constant 1 rather than the unit's rank.
			_TextDetail		= string.Format( MasterDBManager.GetLocalText(TextTag.COMMON_UI_UNIT_THUMB_RANK), 1 );
			break;
		}

		// 文言セット
		m_Detail.text	= _TextDetail;
	}

	// 内向きのレイキャスト設定
	public void SetBlocksRaycasts( bool tf )
	{
		// With false, pointer events pass through the whole thumbnail's canvas group to what lies
		// behind it.
		m_CanvasGroup.blocksRaycasts = tf;
	}
}
