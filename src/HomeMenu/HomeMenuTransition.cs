/*
 * Holds one home menu's enter and exit callbacks and plays its Animator's "Open" and "Close"
 * triggers. Callers poll IsAnimEnd to tell when the current animation has finished, and use
 * SetBlockRaycasts to turn input on or off through the CanvasGroup.
 */
using UnityEngine;


/// <summary>
/// HOMEメニューの遷移演出制御.
/// </summary>
[RequireComponent( typeof( CanvasGroup ) )]
[RequireComponent( typeof( Animator ) )]
public class HomeMenuTransition : MonoBehaviour
{
	private CanvasGroup					m_CanvasGroup;
	private Animator					m_Animator;

	private UnityEngine.Events.UnityAction	m_OnEnter;
	private UnityEngine.Events.UnityAction	m_OnExit;


	private void Awake()
	{
		m_CanvasGroup = gameObject.GetComponent<CanvasGroup>();
		m_Animator    = gameObject.GetComponent<Animator>();
	}

	/// <summary>
	/// Each menu script calls this from its Awake.
	/// </summary>
	public void Init( UnityEngine.Events.UnityAction onEnter, UnityEngine.Events.UnityAction onExit )
	{
		m_OnEnter = onEnter;
		m_OnExit  = onExit;
	}

	public void Open()
	{
		m_Animator.SetTrigger( "Open" );
	}

	public void Close()
	{
		m_Animator.SetTrigger( "Close" );
	}


	/// <summary>
	/// Does nothing until Init has supplied a callback; Exit behaves the same way.
	/// </summary>
	public void Enter()
	{
		if ( m_OnEnter == null )
		{
			return;
		}
		m_OnEnter();
	}

	public void Exit()
	{
		if ( m_OnExit == null )
		{
			return;
		}
		m_OnExit();
	}

	public bool IsAnimEnd()
	{
		// Reads layer 0 only. A value of 1 or more means the current state has played through at
		// least once.
		return ( m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f );
	}

	// クリック操作の有効設定.
	public void SetBlockRaycasts( bool tf )
	{
		m_CanvasGroup.blocksRaycasts = tf;
	}
}
