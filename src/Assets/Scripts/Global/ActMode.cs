/*
 * Runs a mode state machine through one callback that receives the current mode and a phase.
 * ChangeReq only stores the next mode, and Exec applies it at its start, keeping the old mode for
 * GetPrevMode.
 */
using UnityEngine.Events;

/// <summary>
/// モード管理
/// </summary>
public static class ActMode
{
	public enum eActID
	{
		Init,
		Check,
		Exec,
		Exit,
	}
}

public class ActMode<T>
{
	private UnityAction<T, ActMode.eActID> m_Callback;
	private T m_Mode;
	private T m_PrevMode;
	private T m_NextMode;
	private bool m_IsReq;

	public ActMode(UnityAction<T, ActMode.eActID> callback)
	{
		m_Callback = callback;
	}

	// すぐに Init を実行する
	public void Init(T mode)
	{
		m_Mode = mode;
		m_PrevMode = mode;
		m_IsReq = false;
		m_Callback(m_Mode, ActMode.eActID.Init);
	}

	// 毎フレーム: 切り替え(Exit → Init) → Check → Exec(切り替え要求がなければ)
	public void Exec()
	{
		if( m_IsReq )
		{
			m_IsReq = false;
			m_Callback(m_Mode, ActMode.eActID.Exit);
			m_PrevMode = m_Mode;
			m_Mode = m_NextMode;
			m_Callback(m_Mode, ActMode.eActID.Init);
		}
		m_Callback(m_Mode, ActMode.eActID.Check);
		// A ChangeReq made inside the Check callback skips this call's Exec phase. When several
		// requests come before a switch, only the last is kept.
		if( !m_IsReq )
		{
			m_Callback(m_Mode, ActMode.eActID.Exec);
		}
	}

	public void ChangeReq(T mode)
	{
		m_NextMode = mode;
		m_IsReq = true;
	}

	public T GetPrevMode()
	{
		return m_PrevMode;
	}
}
