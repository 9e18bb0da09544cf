/*
 * Runs the enemy side of a battle. Init places the enemy tower at x = stage length and builds a
 * spawn time table from the stage master. Exec steps that table, which calls OnCreateUnit for each
 * unit due, and then updates the tower's HP. The first time the stage's boss unit is created, it
 * starts the boss event. Helpers let StageMain kill all units, move them back to the tower on a
 * continue, or collect their status components.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageEnemy : MonoBehaviour
{
    public GameObject prefUnitTower;
    public GameObject prefUnitMover;
    public GameObject prefEffAppearBoss;

    private StageUnitTower m_Tower;
    private StageEnemyTimeTable m_TimeTable;
    private StageMast m_StageMast;
    private bool m_IsAppearBoss;

    public bool IsDead()
    {
        // The enemy side counts as beaten once the tower's hp is zero or below.
        return (m_Tower.hp <= 0);
    }

    public bool IsAppearBoss()
    {
        return m_IsAppearBoss;
    }

    public void Init(int stageID, Canvas canvas)
    {
        var stageMast = MasterDBManager.GetStageMast(stageID);

        m_Tower = Util.Instantiate(prefUnitTower, new Vector3(stageMast.length, 0), Quaternion.identity, transform).GetComponent<StageUnitTower>();
        m_Tower.InitEnemy(stageID, canvas);

        m_TimeTable = new StageEnemyTimeTable(stageID, OnCreateUnit);
        // The stage's enemyMax replaces the table's default cap of 5.
        m_TimeTable.m_UnitMax = stageMast.enemyMax;

        m_StageMast = stageMast;
    }

    public List<StageUnitStatus> GetStageUnitStatusAll()
    {
        // This collects every StageUnitStatus under this object at any depth.
        return new List<StageUnitStatus>(gameObject.GetComponentsInChildren<StageUnitStatus>());
    }

    public void Exec()
    {
        m_TimeTable.UpdateTimeTable(m_Tower, transform);
        m_Tower.UpdateHP();
    }

    private void OnCreateUnit(int id)
    {
        var mast = MasterDBManager.GetEnemyUnitMast(id);
        // Each unit spawns at the tower position plus the offset from StageUtil.CalcUnitPosition.
        var mover = Util.Instantiate(prefUnitMover, m_Tower.transform.position + StageUtil.CalcUnitPosition(), Quaternion.identity, transform).GetComponent<StageUnitMover>();
        mover.InitEnemy(mast);

        // m_IsAppearBoss makes the boss event run at most once. Later spawns of the same boss id
        // are treated as normal units.
        if (!m_IsAppearBoss && id == m_StageMast.bossEnemyUnitID)
        {
            // フラグ無し　かつ　ボスユニットを作成した場合、ボスの登場イベントを行う

            SoundManager.PlaySE("SE_BATTLE_APPEAR_BOSS");
            SoundManager.StopBGM(0.25f);
            // The boss BGM starts one second later, after the 0.25-second fade-out of the current
            // music.
            Util.DelayMethod(
                1f,
                () =>
                {
                    SoundManager.PlayBGM(m_StageMast.bossBGMTag, true);
                });

            m_IsAppearBoss = true;

            Util.DelaySafeDestroyGameObject(1.0f, Util.Instantiate(prefEffAppearBoss, m_Tower.transform.position, Quaternion.identity, transform));
            StageMain.AppearBoss();
            mover.SetBoss();
        }

        // クリエイトされた時に図鑑に登録する事にする
        var save = SaveDataManager.GetSaveData();
        // The enemy entry is opened each time a unit is created, not only on the first spawn.
        save.GetEnemy(id).Open();
    }

    public void DestroyUnitAll()
    {
        var movers = gameObject.GetComponentsInChildren<StageUnitMover>();
        for (var i = 0; i < movers.Length; i++)
        {
            var stageUnitStatus = movers[i].GetComponent<StageUnitStatus>();
            // Dealing int.MaxValue damage kills every mover regardless of its HP. The tower is
            // left alone.
            stageUnitStatus.AddDamage(int.MaxValue, false);
        }
    }

    public void Continue()
    {
        var movers = gameObject.GetComponentsInChildren<StageUnitMover>();
        for (var i = 0; i < movers.Length; i++)
        {
            // On a continue, each unit is moved back to the tower's x.
            movers[i].SetPosition(m_Tower.transform.position.x);
        }
    }
}
