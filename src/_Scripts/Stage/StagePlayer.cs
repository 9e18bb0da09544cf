/*
 * Runs the player's side of a stage: it creates the tower unit, a StagePlayerStatus and the input
 * UI, then each Exec call advances the status, refreshes the UI and the tower animator, and fires
 * any pending area attack. Every button press reaches OnClick as a string, which either runs a
 * named command or, when it parses as a number, spawns the unit in that party slot. Init creates
 * every field, so it must run before Exec or any other method. An attack takes two steps: Attack
 * stores a target list and starts a short timer, and Exec later applies the damage through Attack_
 * and clears the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StagePlayer : MonoBehaviour
{
	//============================================================
	// Define
	//============================================================
	//============================================================
	// Public
	//============================================================
	// Prefab.
	public GameObject prefPlayerInput;
	public GameObject prefUnitTower;
	public GameObject prefUnitMover;
	public GameObject prefUIAttackMarker;
	public GameObject prefEffBomb;

	//============================================================
	// Private
	//============================================================
	// Object.
	private StageUnitTower m_Tower;
	private StagePlayerStatus m_Status;
	private StagePlayerInput m_Input;
	private Text m_TextHP;
	private Animator m_AnimatorTower;
	/// <summary>
	/// Shown only while the status reports the tower attack as ready.
	/// </summary>
	private GameObject m_AttackMarker;
	private CommonTimer m_AttackTimer;
	/// <summary>
	/// Attack reach limited to the stage length, used to place the marker and passed to the bomb
	/// effect; damage itself still uses the full reach.
	/// </summary>
	private float m_AttackDispReach;
	/// <summary>
	/// Non-null only between Attack and the frame its timer fires, so it doubles as the "attack
	/// pending" flag.
	/// </summary>
	private List<StageUnitStatus> m_AttackList;

	//============================================================
	// 関数.
	//============================================================
	// Function.
	public bool IsDead()
	{
		// Zero or below counts as dead, so damage that overshoots still ends the player.
		return(m_Tower.hp <= 0);
	}
	
	public void SetVisibleInputUI(bool tf)
	{
		m_Input.gameObject.SetActive(tf);
	}

	public void Init(int stageID, Canvas canvas)
	{
		//----------
		// タワーを生成.
		//----------
		m_Tower = Util.Instantiate(prefUnitTower, Vector3.zero, Quaternion.identity, transform).GetComponent<StageUnitTower>();
		m_Tower.InitPlayer(StageUtil.CalcPlayerTowerHP(), canvas);

		// The first Animator under the tower; Exec feeds it an "HP" ratio and the command methods
		// fire its triggers.
		m_AnimatorTower = m_Tower.GetComponentInChildren<Animator>();

		//----------
		// ステータスを生成.
		//----------
		m_Status = new StagePlayerStatus();

		//----------
		// 入力を生成.
		//----------
		m_Input = Util.Instantiate(prefPlayerInput, GameCanvas.canvas.transform, false).GetComponent<StagePlayerInput>();
		// The input UI sends button value strings and slot indices back through OnClick.
		m_Input.Init(stageID, OnClick);
		StageMast stage_mast = MasterDBManager.GetStageMast(stageID);
		// Example: reach 12 on a stage of length 10 puts the marker 10 units right of this object.
		float attack_disp_reach = Mathf.Min(m_Status.attackReach, stage_mast.length);
		m_AttackDispReach = attack_disp_reach;
		m_AttackMarker = Util.Instantiate(prefUIAttackMarker, transform.position + new Vector3(attack_disp_reach, 0.0f, 0.0f), Quaternion.identity, canvas.transform);
		m_AttackMarker.gameObject.SetActive(false);

		m_AttackTimer = new CommonTimer();
	}

	public List<StageUnitStatus> GetStageUnitStatusAll()
	{
		// Copies the components found under this object into a new list, so changing the list does
		// not touch the hierarchy.
		return(new List<StageUnitStatus>(gameObject.GetComponentsInChildren<StageUnitStatus>()));
	}
	
	public void Exec()
	{
		//----------
		// ステータスを更新.
		//----------
		m_Status.UpdateStatus();

		//----------
		// UIを更新.
		//----------
		m_Input.UpdateUI(m_Status);
		m_Tower.UpdateHP();

		//----------
		// タワーの状態を更新.
		//----------
		m_AnimatorTower.SetFloat("HP", (float)m_Tower.hp / m_Tower.hpMax);

		//----------
		// アタックマーカー.
		//----------
		m_AttackMarker.SetActive(m_Status.isAttackOK);

		//----------
		// キー入力.
		//----------
		if(GameInput.GetKeyDownAndroidBack() == true)
		{
			// The back key goes through OnClick like the pause button, so it is ignored once the
			// tower is dead.
			OnClick("pause");
		}
		
		//----------
		// 攻撃.
		//----------
		if(m_AttackList != null)
		{
			if(m_AttackTimer.FixedUpdate() == true)
			{
				SoundManager.PlaySE("SE_BATTLE_BOMB002");
				// Attack_ nulls the list, so the damage lands only once per Attack call.
				Attack_();

				// 画面を揺らす.
				StageMain.CameraShake();
			}
		}
	}

	private void OnClick(string value)
	{
		// 撃破されて動作不可.
		if(IsDead() == true)
		{
			// Once dead, every command, pause included, is ignored.
			return;
		}

		//============================================================
		// コマンド.
		//============================================================
		switch(value)
		{
		case "levelup":
			Levelup();
			break;
		case "bomb":
			Bomb();
			break;
		case "pause":
			Pause();
			break;
		}

		//============================================================
		// ユニットを生成.
		//============================================================
		int val = -1;
		if(int.TryParse(value, out val) == true)
		{
			if(0 <= val)
			{
				CreateUnit(val);
			}
		}
	}

	private void OnApplicationFocus()
	{
		OnClick("pause");
	}

	private void Levelup()
	{
		// Sound and light play only when the level actually rose; at the top level Levelup returns
		// false.
		if(m_Status.Levelup() == true)
		{
			SoundManager.PlaySE("SE_BATTLE_DECIDE");
			m_Input.AnimCostLight();
		}
	}
	
	private void Bomb()
	{
		SoundManager.PlaySE("SE_BATTLE_BOMB001");
		StageMain.AttackTower();

		m_AnimatorTower.SetTrigger("Attack");
	}

	private void Pause()
	{
		StageMain.Pause();
	}

	private void CreateUnit(int idx)
	{
		StagePlayerStatus.Unit punit = m_Status.GetPlayerUnit(idx);
		if(punit == null)
		{
			return;
		}
		// Only the cooldown is checked here; StagePlayerInput disables a thumbnail while resource
		// is below its cost.
		if(punit.IsMakeOK() == false)
		{
			return;
		}

		//----------
		// 生成.
		//----------
		StageUnitMover mover = Util.Instantiate(prefUnitMover, m_Tower.transform.position + StageUtil.CalcUnitPosition(), Quaternion.identity, transform).GetComponent<StageUnitMover>();
		mover.InitPlayer(punit.status, punit.level, punit.additiveLevel);

		// 生成間隔をリセット.
		punit.ResetMakeInterval();

		// リソース消費.
		m_Status.ConsumeResource(punit.status.makeCost);

		SoundManager.PlaySE("SE_BATTLE_DECIDE");
	}

	public void AddResource(int gain)
	{
		m_Status.AddResource(gain);
	}

	public void Attack(List<StageUnitStatus> list)
	{
		m_AttackList = list;

		// Damage is applied 0.425 s after this call, through Exec.
		m_AttackTimer.Init(0.425f);

		// 攻撃力が溜まるインターバル処理.
		m_Status.ResetAttackSec();
	}

	private void Attack_()
	{
		List<StageUnitStatus> status_list = m_AttackList;
		int num = status_list.Count;
		for(int i = 0; i < num; i++)
		{
			// Entries whose objects were destroyed compare equal to null in Unity and are skipped.
			if(status_list[i] == null)
			{
				continue;
			}

			// タワーは攻撃対象外.
			if(status_list[i].isTower == true)
			{
				continue;
			}

			// タワーとの距離を計算.
			float distance = Mathf.Abs(status_list[i].transform.position.x - m_Tower.transform.position.x);

			// 攻撃可能範囲.
			if(distance <= m_Status.attackReach)
			{
				status_list[i].AddDamage(m_Status.attack, true);
			}
		}

		StageEffectBomb effect = Util.Instantiate(prefEffBomb).GetComponent<StageEffectBomb>();
		effect.Init(m_AttackDispReach);

		// Clearing the list stops Exec from firing again until the next Attack.
		m_AttackList = null;
	}

	public void DestroyUnitAll()
	{
		StageUnitMover[] list = gameObject.GetComponentsInChildren<StageUnitMover>();

		int num = list.Length;
		for(int i = 0; i < list.Length; i++)
		{
			StageUnitStatus status = list[i].GetComponent<StageUnitStatus>();
			// int.MaxValue damage is enough to finish every mover, whatever its hp.
			status.AddDamage(int.MaxValue, false);
		}

		m_AnimatorTower.SetTrigger("Damage");
	}

	public void Continue()
	{
		m_Tower.RecoverHP();

		// Levels up until the maximum; each step charges its cost, but that floors at zero and the
		// resource is refilled just below.
		while(true)
		{
			if(m_Status.Levelup() == false)
			{
				break;
			}
		}

		m_Status.AddResource(m_Status.resourceMax);

		// AddAttackSec caps at the interval, so the attack is ready right away.
		m_Status.AddAttackSec(m_Status.attackSecMax);
		m_Status.ResetUnitMakeInterval();

		m_AnimatorTower.SetTrigger("Wait");
	}
}
