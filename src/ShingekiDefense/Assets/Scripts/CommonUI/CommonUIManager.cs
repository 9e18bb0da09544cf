using UnityEngine;

[RequireComponent (typeof(RectTransform))]
public class CommonUIManager : Singleton<CommonUIManager> {

	/// <summary>
	/// Confirmation screen prefab
	/// </summary>
	public GameObject prefConfirmWindow;

	/// <summary>
	/// Notification screen prefab
	/// </summary>
	public GameObject prefNoticeWindow;

	/// <summary>
	/// Top message
	/// </summary>
	[SerializeField]
	public CommonUIOverlayMessage 	m_UIOverlayMessage;

	/// <summary>
	/// Holding details message
	/// </summary>
	[SerializeField]
	public CommonUIHoldDetailMessage 	m_UIHoldDetailMessage;

	private CommonUINoticeWindow	m_NoticeWindow;
	private CommonUIConfirmWindow	m_ConfirmWindow;

	private void Start () {
		// Passing false keeps local position and scale, so the manager's layout is unchanged under
		// the game canvas.
		this.transform.SetParent( GameCanvas.canvas.transform, false );
	}

	/// <summary>
	/// Open the heading message.
	/// </summary>
	/// <param name="msg">Message.</param>
	public static void OpenOverlayMessage( string msg ){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();

		// Moving to the last sibling draws the manager above the canvas's other children. Each
		// open method does the same.
		self.transform.SetAsLastSibling();
		
		self.m_UIOverlayMessage.Open( msg );
	}

	/// <summary>
	/// OK window is displayed.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="info">Message.</param>
	/// <param name="callback">Callback.</param>
	public static void OpenConfirmWindowOK( string title, string info, UnityEngine.Events.UnityAction callback ){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();

		self.transform.SetAsLastSibling();

		// Every call creates a new window. m_ConfirmWindow tracks only the latest one, so an
		// earlier window still open is not reported.
		CommonUIConfirmWindow wnd = Util.Instantiate( self.prefConfirmWindow, self.transform, false ).GetComponent<CommonUIConfirmWindow>();

		// The window is closed before the user callback runs. It is destroyed 0.5 seconds later
		// rather than at once, after Close has started the out animation.
		wnd.OpenOK( title, info, delegate(){
			wnd.Close();
			if( callback != null ){
				callback();
			}
			Util.DelaySafeDestroyGameObject( 0.5f, wnd );
		});

		self.m_ConfirmWindow = wnd;
	}

	/// <summary>
	/// Yes/No window is displayed.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="info">Message.</param>
	/// <param name="callback">Callback.</param>
	public static void OpenConfirmWindowNoYes( string title, string info, UnityEngine.Events.UnityAction<bool> callback ){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();
		
		self.transform.SetAsLastSibling();

		CommonUIConfirmWindow wnd = Util.Instantiate( self.prefConfirmWindow, self.transform, false ).GetComponent<CommonUIConfirmWindow>();

		// Same close, callback and delayed destroy order as the OK window, passing the Yes/No
		// result through.
		wnd.OpenNoYes( title, info, delegate( bool tf ){
			wnd.Close();
			if( callback != null ){
				callback( tf );
			}
			Util.DelaySafeDestroyGameObject( 0.5f, wnd );
		});

		self.m_ConfirmWindow = wnd;
	}
	

	/// <summary>
	/// Determine if a confirmation window is currently open
	/// </summary>
	public static bool IsOpenConfirmWindow(){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();

		// This is null before any confirm window was opened, and also after the delayed destroy,
		// because destroyed Unity objects compare equal to null.
		if( self.m_ConfirmWindow == null ){
			return false;
		}

		return self.m_ConfirmWindow.IsOpen();
	}

	/// <summary>
	/// Notification window is displayed
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="info">Message.</param>
	/// <param name="callback">Callback.</param>
	public static void OpenNoticeWindow( string title, string info, UnityEngine.Events.UnityAction callback ){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();

		self.transform.SetAsLastSibling();

		// The notice window closes and destroys itself on click, so unlike confirm windows it
		// needs no wrapper callback.
		CommonUINoticeWindow wnd = Util.Instantiate( self.prefNoticeWindow, self.transform, false ).GetComponent<CommonUINoticeWindow>();
		wnd.Open( title, info, callback );

		self.m_NoticeWindow = wnd;
	}

	/// <summary>
	/// Determine if a notification window is currently open
	/// </summary>
	public static bool IsOpenNoticeWindow(){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();

		if( self.m_NoticeWindow == null ){
			return false;
		}

		return self.m_NoticeWindow.IsOpen();
	}


	/// <summary>
	/// Open holding details message
	/// </summary>
	public static void OpenHoldDetailMessage( string title, string msg, float py ){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();

		self.transform.SetAsLastSibling();
		self.m_UIHoldDetailMessage.Open( title, msg, py );
	}

	/// <summary>
	/// Close holding details message
	/// </summary>
	public static void CloseHoldDetailMessage(){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();
		self.m_UIHoldDetailMessage.Close();
	}

	/// <summary>
	/// Determine if the holding detail message is currently open
	/// </summary>
	public static bool IsOpenHoldDetailMessage(){
		CommonUIManager self = Singleton<CommonUIManager>.GetInstance();
		return self.m_UIHoldDetailMessage.IsOpen();
	}
	
}
