/*
 * Moves the stage-select character icon between anchor points, one per stage. Init creates an
 * empty TargetList, which must be filled from outside before use. SetChara jumps to a stage's
 * anchor at once, while MoveStage stores the start point and Update lerps to the anchor over
 * MOVE_SEC. An unknown stage ID leaves the previous target in place.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージ選択画面のキャラアイコン
/// </summary>
public class StageSelectCharaIcon : MonoBehaviour
{
	private const float MOVE_SEC = 0.5f;	// 移動にかかる秒数

	/// <summary>ステージ順の立ち位置</summary>
	public List<RectTransform> TargetList { get; private set; }

	private CommonTimer m_Timer;
	private Vector3 m_From;
	private RectTransform m_Target;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		TargetList = new List<RectTransform>();
		m_Timer = new CommonTimer();
		m_Timer.Init(0f);
	}

	/// <summary>
	/// ステージの位置に置く
	/// </summary>
	public void SetChara(int stageID)
	{
		m_Target = GetTarget(stageID);
		if (m_Target == null) { return; }
		m_Timer.Init(0f);
		transform.position = m_Target.position;
	}

	/// <summary>
	/// ステージの位置へ移動する
	/// </summary>
	public void MoveStage(int stageID)
	{
		m_Target = GetTarget(stageID);
		if (m_Target == null) { return; }
		m_From = transform.position;
		m_Timer.Init(MOVE_SEC);
	}

	void Update()
	{
		if (m_Target == null || m_Timer.IsEnd()) { return; }
		m_Timer.Update();
		transform.position = Vector3.Lerp(m_From, m_Target.position, m_Timer.GetNrmSec());
	}

	private RectTransform GetTarget(int stageID)
	{
		int idx = stageID - 1;
		// Stage ID 1 maps to index 0; ID 0 or one past the list's end gives null.
		if (idx < 0 || idx >= TargetList.Count) { return null; }
		return TargetList[idx];
	}
}
