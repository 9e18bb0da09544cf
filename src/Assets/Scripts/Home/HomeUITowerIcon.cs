/*
 * Builds one tower-parameter icon button and tells a tap apart from a long press on it. Awake
 * instantiates the icon prefab and caches its label and image, so Init must run after it: Init
 * wires the pointer events, stores the tower type and click callback, and encodes the type as the
 * button's string value. A press starts a hold timer that Update polls. If the timer completes
 * before release or exit, a detail popup opens and the click from that press is swallowed. Drag
 * and scroll events on the button are passed on to the parent ScrollRect, so the list can still be
 * scrolled from an icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HomeUITowerIcon : MonoBehaviour
{
	public GameObject	prefUIIcon;
	public Sprite[]		spriteIcon;			// [0]=cost,[1]=life,[2]=base

	//----------------------------------------
	private SaveData.Tower.Type	m_TowerParamType;

	private ScrollRect			m_ParentScrollRect;

	private UISetupObject		m_UISetupIcon;
	private Text				m_TextButton;
	private Image				m_ImageIcon;

	private UnityAction<int>	m_OnClick;

	private bool				m_IsEnableHold = true;
	private bool				m_IsHold;
	/// <summary>
	/// Set once the hold popup has opened for the current press, and OnClick then ignores the
	/// release click; the next pointer down clears it.
	/// </summary>
	private bool				m_IsHoldEnd;
	private CommonTimer			m_HoldTimer;

	//------------------------------------------------------------

	void Awake()
	{
		m_UISetupIcon	= Util.Instantiate(prefUIIcon, transform, false).GetComponent<UISetupObject>();
		m_TextButton	= m_UISetupIcon.text.FindWithKey("text_btn").GetComponent<Text>();
		m_ImageIcon		= m_UISetupIcon.root.Find("btn/icon").GetComponent<Image>();

		m_HoldTimer		= new CommonTimer();
	}

	public void Init(SaveData.Tower.Type type, UnityAction<int> callback)
	{
		Button buttonComp = m_UISetupIcon.button.FindWithKey("ok").GetComponent<Button>();

		// Press, release, enter and exit are observed through an EventTrigger added to the button
		// object.
		var trigger = Util.AddComponentOnce<EventTrigger>(buttonComp.gameObject);
		var entryEnter = new EventTrigger.Entry();
		entryEnter.eventID = EventTriggerType.PointerEnter;
		entryEnter.callback.AddListener( OnPointerEnter );
		trigger.triggers.Add(entryEnter);
		var entryExit = new EventTrigger.Entry();
		entryExit.eventID = EventTriggerType.PointerExit;
		entryExit.callback.AddListener( OnPointerExit );
		trigger.triggers.Add(entryExit);
		var entryDown = new EventTrigger.Entry();
		entryDown.eventID = EventTriggerType.PointerDown;
		entryDown.callback.AddListener( OnPointerDown );
		trigger.triggers.Add(entryDown);
		var entryUp = new EventTrigger.Entry();
		entryUp.eventID = EventTriggerType.PointerUp;
		entryUp.callback.AddListener( OnPointerUp );
		trigger.triggers.Add(entryUp);

		// Scroll
		m_ParentScrollRect = gameObject.GetComponentInParent<ScrollRect>();
		// An EventTrigger takes drag and scroll events itself, which keeps them from reaching the
		// ScrollRect above, so when one exists these entries forward each of them to it.
		if (m_ParentScrollRect != null)
		{
			var entryBeginDrag = new EventTrigger.Entry();
			entryBeginDrag.eventID = EventTriggerType.BeginDrag;
			entryBeginDrag.callback.AddListener( OnBeginDrag );
			trigger.triggers.Add(entryBeginDrag);

			var entryDrag = new EventTrigger.Entry();
			entryDrag.eventID = EventTriggerType.Drag;
			entryDrag.callback.AddListener( OnDrag );
			trigger.triggers.Add(entryDrag);

			var entryEndDrag = new EventTrigger.Entry();
			entryEndDrag.eventID = EventTriggerType.EndDrag;
			entryEndDrag.callback.AddListener( OnEndDrag );
			trigger.triggers.Add(entryEndDrag);

			var entryInitializePotentialDrag = new EventTrigger.Entry();
			entryInitializePotentialDrag.eventID = EventTriggerType.InitializePotentialDrag;
			entryInitializePotentialDrag.callback.AddListener( OnInitializePotentialDrag );
			trigger.triggers.Add(entryInitializePotentialDrag);

			var entryScroll = new EventTrigger.Entry();
			entryScroll.eventID = EventTriggerType.Scroll;
			entryScroll.callback.AddListener( OnScroll );
			trigger.triggers.Add(entryScroll);
		}

		m_OnClick				= callback;
		m_TowerParamType		= type;
		// The type is stored as the button's string value so OnClick can recover it; e.g. type 2
		// becomes "2" and is passed to the callback as 2.
		m_UISetupIcon.button.GetUISetupPathValue("ok").value = ((int)type).ToString();
		m_UISetupIcon.button.Setup(m_UISetupIcon.root);
		m_UISetupIcon.button.onClick = OnClick;
		
		m_TextButton.text	= StageUtil.GetTextTowerParamName(type);
		// spriteIcon needs an entry at every tower type index.
		m_ImageIcon.sprite	= spriteIcon[(int)type];
	}

	void Update()
	{
		if (!m_IsEnableHold)
		{
			return;
		}

		if (!m_IsHold)
		{
			return;
		}

		// Runs only while a press is held, and returns until the hold timer, set up with 0.5 in
		// OnPointerDown, reports completion.
		if (!m_HoldTimer.Update())
		{
			return;
		}

		// Clearing the hold flag means the popup opens at most once per press.
		m_IsHold = false;

		string description = StageUtil.GetTextTowerParamDescription(m_TowerParamType);
		string title = StageUtil.GetTextTowerParamName(m_TowerParamType);
		// With no description text, no popup opens and m_IsHoldEnd stays false, so the release
		// still counts as a normal click.
		if (description != string.Empty)
		{
			m_IsHoldEnd = true;			
			// The popup is given the vertical distance from the canvas position down to this icon.
			CommonUIManager.OpenHoldDetailMessage(title, description, GameCanvas.canvas.transform.position.y - transform.position.y);
		}
	}
	
	public void OnClick(string value)
	{
		if (m_OnClick == null)
		{
			return;
		}
		// 長押し表示に使用されたとき
		if (m_IsHoldEnd)
		{
			return;
		}

		// OnClickを内部で実行
		if (m_OnClick == null)
		{
			return;
		}
		
		int n;
		// A value that does not parse as an integer is ignored and the callback is not called.
		if (int.TryParse(value, out n))
		{
			m_OnClick(n);
		}
	}

	//------------------------------------------------------------
	// 長押し表示

	public void OnPointerEnter(BaseEventData eventData)
	{
	}

	public void OnPointerExit(BaseEventData eventData)
	{
		// Leaving the button, like releasing it, cancels a pending hold and closes any open detail
		// popup.
		m_IsHold = false;
		CommonUIManager.CloseHoldDetailMessage();
	}

	public void OnPointerDown(BaseEventData eventData)
	{
		m_IsHold = true;
		// Each press starts a fresh hold: the swallowed-click flag is reset and the timer
		// restarted.
		m_IsHoldEnd = false;
		m_HoldTimer.Init(0.5f);
	}

	public void OnPointerUp(BaseEventData eventData)
	{
		m_IsHold = false;
		CommonUIManager.CloseHoldDetailMessage();
	}

	//------------------------------------------------------------
	// スクロールイベント

	public void OnBeginDrag(BaseEventData eventData)
	{
		// These handlers are registered only when Init found a parent ScrollRect.
		m_ParentScrollRect.OnBeginDrag(eventData as PointerEventData);
	}

	public void OnDrag(BaseEventData eventData)
	{
		m_ParentScrollRect.OnDrag(eventData as PointerEventData);
	}

	public void OnEndDrag(BaseEventData eventData)
	{
		m_ParentScrollRect.OnEndDrag(eventData as PointerEventData);
	}

	public void OnInitializePotentialDrag(BaseEventData eventData)
	{
		m_ParentScrollRect.OnInitializePotentialDrag(eventData as PointerEventData);
	}

	public void OnScroll(BaseEventData eventData)
	{
		m_ParentScrollRect.OnScroll(eventData as PointerEventData);
	}
}
