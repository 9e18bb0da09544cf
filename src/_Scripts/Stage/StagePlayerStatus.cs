/*
 * Holds the numbers behind the player's tower: resource and its cap, tower level, attack charge,
 * and a cooldown for each party slot. The constructor reads the current party and the StageUtil
 * values, and UpdateStatus advances resource, attack charge and cooldowns by one fixed step. Other
 * classes read it through properties and change it only through its methods.
 */
using UnityEngine;

public class StagePlayerStatus
{
	//============================================================
	// Define
	//============================================================
	public const int TOWER_LEVEL_MAX	= 8;

	//============================================================
	// Public
	//============================================================
	public class Unit
	{
		public PlayerUnitMast status;
		public int level;
		public int additiveLevel;
		/// <summary>
		/// Seconds left before the unit can spawn; 0 means ready, and new units start ready.
		/// </summary>
		public float interval;

		public Unit(int id)
		{
			PlayerUnitMast status = MasterDBManager.GetPlayerUnitMast(id);
			SaveData.Unit punit = SaveDataManager.GetSaveData().GetUnit(id);

			this.status			= status;
			this.level			= punit.level;
			this.additiveLevel	= punit.additiveLevel;
			this.interval		= 0.0f;
		}

		public void Update(float sec)
		{
			// Whether it was counting before this step, so the ready sound plays once, on the step
			// that reaches zero.
			bool old = (interval > 0.0f);

			interval -= sec;
			if(interval < 0.0f)
			{
				interval = 0.0f;
			}

			if(old == true && interval <= 0.0f)
			{
				SoundManager.PlaySE("SE_BATTLE_UNIT_MAKE_OK");
			}
		}

		public bool IsMakeOK()
		{
			return(interval <= 0.0f);
		}

		public void SetMakeOK()
		{
			interval = 0.0f;
		}

		public void ResetMakeInterval()
		{
			// makeInterval is in hundredths of a second: 250 gives 2.5 s.
			interval = status.makeInterval * 0.01f;
		}

		public float GetIntervalRatio()
		{
			// Goes from 0 right after a reset to 1 when ready: with 250 and 1.0 s left, 1 - 1/2.5
			// = 0.6.
			return(1.0f - (interval / (status.makeInterval * 0.01f)));
		}
	}

	//============================================================
	// Private
	//============================================================
	private Unit[] m_Unit;
	private int m_Resource;
	private int m_ResourceMax;
	private float m_ResourceInterval;
	private float m_ResourceGet;
	private int m_ResourceUpgrade;
	private float m_ResourceSec;
	private int m_Attack;
	private float m_AttackReach;
	private float m_AttackSec;
	private float m_AttackInterval;

	private float m_MakeInterval;

	//============================================================
	// 関数.
	//============================================================
	public StagePlayerStatus()
	{
		//------------------------------
		// 編成されているユニットを生成.
		//------------------------------
		SaveData.Party party = SaveDataManager.GetSaveData().GetCurrentParty();

		// Five slots; a slot whose id is 0 or less stays null.
		m_Unit = new Unit[5];
		for(int i = 0; i < 5; i++)
		{
			if(party.GetUnitID(i) <= 0)
			{
				continue;
			}
			m_Unit[i] = new Unit(party.GetUnitID(i));
		}

		//------------------------------
		// その他のステータス.
		//------------------------------
		m_Resource			= 0;
		m_ResourceUpgrade	= 1;
		m_ResourceSec		= 0.0f;
		m_ResourceMax		= StageUtil.CalcPlayerTowerResourceMax(m_ResourceUpgrade);
		m_ResourceInterval	= StageUtil.CalcPlayerTowerResourceInterval();
		m_ResourceGet		= StageUtil.CalcPlayerTowerResourceGet();
		m_Attack			= StageUtil.CalcPlayerTowerAttack();
		m_AttackReach		= StageUtil.CalcPlayerTowerAttackReach();
		m_AttackSec			= 0.0f;
		m_AttackInterval	= StageUtil.CalcPlayerTowerAttackInterval();

		m_MakeInterval		= StageUtil.CalcPlayerTowerMakeInterval();
	}

	public int resource
	{
		get { return(m_Resource); }
	}

	public int resourceMax
	{
		get { return(m_ResourceMax); }
	}

	public int resourceUpgradeLevel
	{
		get { return(m_ResourceUpgrade); }
	}

	public int resourceUpgradeCost
	{
		get { return(StageUtil.CalcPlayerTowerResourceUpgrade(m_ResourceUpgrade)); }
	}

	public bool isResourceUpgradeOK
	{
		// Also true at the top level, so the button stays enabled there; Levelup then returns
		// false.
		get { return(resource >= resourceUpgradeCost || resourceUpgradeLevel >= TOWER_LEVEL_MAX); }
	}

	public int attack
	{
		get { return(m_Attack); }
	}

	public float attackReach
	{
		get { return(m_AttackReach); }
	}
		
	public float attackSec
	{
		get { return(m_AttackSec); }
	}

	public float attackSecMax
	{
		get { return(m_AttackInterval); }
	}

	public float attackSecRatio
	{
		get { return(m_AttackSec / m_AttackInterval); }
	}

	public bool isAttackOK
	{
		get { return(m_AttackSec >= m_AttackInterval); }
	}

	public void AddResource(int gain)
	{
		// The gain is scaled and rounded up before clamping: 5 × 1.5 = 7.5 adds 8.
		m_Resource = Mathf.Clamp(m_Resource + Mathf.CeilToInt(gain * m_ResourceGet), 0, m_ResourceMax);
	}

	public void ConsumeResource(int cost)
	{
		m_Resource -= cost;
		if(m_Resource < 0)
		{
			m_Resource = 0;
		}
	}

	public void IncreaseResource(float sec)
	{
		// m_ResourceInterval is units per second: 4 gives one unit every 0.25 s, so 0.6 s
		// accumulated adds 2 and carries 0.1.
		float interval = 1.0f / m_ResourceInterval;

		m_ResourceSec += sec;

		int add = 0;
		while(m_ResourceSec >= interval)
		{
			m_ResourceSec -= interval;
			add++;
		}

		// Capped at the maximum, while the leftover time is still carried.
		m_Resource = Mathf.Min(m_Resource + add, m_ResourceMax);
	}

	public bool Levelup()
	{
		if(m_ResourceUpgrade >= TOWER_LEVEL_MAX)
		{
			return(false);
		}

		// Charges the cost of the current level before raising it; the resource floors at zero.
		ConsumeResource(resourceUpgradeCost);

		m_ResourceUpgrade++;
		m_ResourceMax = StageUtil.CalcPlayerTowerResourceMax(m_ResourceUpgrade);

		return(true);
	}

	public void AddAttackSec(float sec)
	{
		m_AttackSec += sec;
		if(m_AttackSec > m_AttackInterval)
		{
			m_AttackSec = m_AttackInterval;
		}
	}

	public void ResetAttackSec()
	{
		m_AttackSec = 0.0f;
	}

	public void AddPlayerUnitMakeIntervalSec(float sec)
	{
		for(int i = 0; i < 5; i++)
		{
			if(m_Unit[i] == null)
			{
				continue;
			}
			// Time is scaled by a shared factor before each slot counts down.
			m_Unit[i].Update(sec * m_MakeInterval);
		}
	}

	public void UpdateStatus()
	{
		// 経過時間を取得.
		float sec = GameTime.fixedDeltaTime;

		// 資源の増減.
		IncreaseResource(sec);

		// 攻撃力.
		AddAttackSec(sec);

		// ユニットの生成間隔を更新.
		AddPlayerUnitMakeIntervalSec(sec);
	}

	public Unit GetPlayerUnit(int idx)
	{
		// idx must be 0 to 4.
		return(m_Unit[idx]);
	}

	public void ResetUnitMakeInterval()
	{
		if(m_Unit == null)
		{
			return;
		}

		for(int i = 0; i < 5; i++)
		{
			if(m_Unit[i] == null)
			{
				continue;
			}

			m_Unit[i].SetMakeOK();
		}
	}
}
