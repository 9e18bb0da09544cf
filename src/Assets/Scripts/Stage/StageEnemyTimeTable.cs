/*
 * Decides which enemy units spawn on each fixed step. It keeps one TimeTable per master row for
 * the stage. Each row waits out a start delay and spawns nothing while the unit cap is reached. It
 * also needs the tower HP ratio to drop to its trigger, and it keeps an interval between spawns.
 * UpdateTimeTable asks every row each step and calls the callback for each id it returns, so
 * several units can spawn in one step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class StageEnemyTimeTable
{
    [Serializable]
    private class TimeTable
    {
        private int m_EnemyUnitID;
        private int m_AppearCount;
        private float m_AppearBeginTime;
        private float m_AppearInterval;
        private float m_AppearTriggerHP;
        private float m_AppearIntervalTime;

        public TimeTable(StageTimeTableMast mast)
        {
            m_EnemyUnitID = mast.enemyUnitID;
            m_AppearCount = mast.appearCount;
            // The master start delay and trigger HP are stored in hundredths. For example,
            // appearTriggerHP 50 becomes a ratio of 0.5.
            m_AppearBeginTime = mast.appearBeginTime * 0.01f;
            m_AppearTriggerHP = mast.appearTriggerHP * 0.01f;
            m_AppearInterval = mast.appearInterval;
            m_AppearIntervalTime = 0.0f;
        }

        /// <summary>
        /// The checks run in order, and -1 means no spawn. The start delay counts down first, even
        /// while the cap is reached. After that, a row is held back by the cap, by an HP ratio
        /// still above its trigger, by count 0, or by a running interval. The first spawn happens
        /// on the step after all of these checks pass, because m_AppearIntervalTime starts at 0.
        /// </summary>
        public int CheckAppearEnemy(float hpRatio, bool limit)
        {
            var deltaTime = GameTime.fixedDeltaTime;

            if (m_AppearBeginTime > 0)
            {
                m_AppearBeginTime -= deltaTime;
                return -1;
            }

            if (limit)
            {
                return -1;
            }

            if (m_AppearTriggerHP < hpRatio)
            {
                return -1;
            }

            if (m_AppearCount == 0)
            {
                return -1;
            }

            if (m_AppearIntervalTime > 0f)
            {
                m_AppearIntervalTime -= deltaTime;
                return -1;
            }

            // Only a positive count is decremented. A negative appearCount never reaches 0, so
            // that row never runs out.
            if (m_AppearCount > 0)
            {
                m_AppearCount--;
            }

            // The interval is also in hundredths. For example, appearInterval 150 waits 1.5
            // seconds of fixed time before the next spawn.
            m_AppearIntervalTime = m_AppearInterval * 0.01f;

            return m_EnemyUnitID;
        }
    }

    private List<TimeTable> m_TimeTableList;

    private UnityAction<int> m_OnCreateUnit;
    public int m_UnitMax;

    public StageEnemyTimeTable(int stageID, UnityAction<int> onCreateUnit)
    {
        var masts = MasterDBManager.GetStageTimeTableMastList(stageID);
        var max = masts.Count;
        m_TimeTableList = new List<TimeTable>(max);
        for (int i = 0; i < max; i++)
        {
            m_TimeTableList.Add(new TimeTable(masts[i]));
        }

        m_OnCreateUnit = onCreateUnit;
        // This default is overwritten by StageEnemy.Init with the stage's enemyMax.
        m_UnitMax = 5; // 地獄の様な状況になってしまう可能性があるので、制限
    }

    public void UpdateTimeTable(StageUnitTower tower, Transform transform)
    {
        var hpRatio = tower.hp / (float)tower.hpMax;

        var max = m_TimeTableList.Count;
        for (var i = 0; i < max; i++)
        {
            // One child of the transform is subtracted for the tower, so only spawned units count
            // toward the cap. For example, with a cap of 5 and 6 children, no row spawns.
            var id = m_TimeTableList[i].CheckAppearEnemy(hpRatio, m_UnitMax <= (transform.childCount - 1));
            if (id < 0)
            {
                continue;
            }
            m_OnCreateUnit(id);
        }
    }
}
