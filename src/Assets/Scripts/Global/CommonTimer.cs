/*
 * Counts game time up to a set duration, stepped by GameTime's frame or fixed step, and gives
 * progress as a ratio.
 */
using UnityEngine;

/// <summary>
/// 汎用タイマー
/// </summary>
public class CommonTimer
{
	private float m_Sec;
	private float m_Time;

	public void Init(float sec)
	{
		m_Sec = sec;
		m_Time = 0.0f;
	}

	// 進める (終わっていたら true)
	public bool Update()
	{
		return Add(GameTime.deltaTime);
	}

	public bool FixedUpdate()
	{
		return Add(GameTime.fixedDeltaTime);
	}

	private bool Add(float sec)
	{
		// Clamped at the duration: with sec 2 and steps of 0.8, time goes 0.8, 1.6, then 2.0.
		m_Time = Mathf.Min(m_Time + sec, m_Sec);
		return IsEnd();
	}

	// 0 → 1
	public float GetNrmSec()
	{
		// A zero or negative duration counts as finished.
		return (m_Sec <= 0.0f) ? 1.0f : m_Time / m_Sec;
	}

	// 1 → 0
	public float GetInvNrmSec()
	{
		return 1.0f - GetNrmSec();
	}

	public bool IsEnd()
	{
		return m_Time >= m_Sec;
	}
}
