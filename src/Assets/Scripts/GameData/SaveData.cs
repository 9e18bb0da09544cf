/*
 * Holds the player's whole saved game state as one serializable object, along with the rules that
 * change it. Init builds a fresh state whose units, stages, enemies and stories come from the
 * MasterDBManager lists. Set then merges a loaded SaveData into that skeleton by matching ids, so
 * Init must run before Set. Gameplay code goes through the methods here: PlayStage spends stamina
 * and marks the current stage, ClearStage raises evaluations, opens the next stage and adds exp,
 * and the unlock methods grant units. Stamina and the ad wait are stored as tick timestamps and
 * are worked out against DateTime.Now on every read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SaveData
{
    /// <summary>
    /// Stamina is not stored as a count: m_StaminaRestoreTicks is the moment stamina becomes full,
    /// and each missing point stands for this many seconds of that wait.
    /// </summary>
    private const int STAMINA_RESTORE_SEC = 60; // 1消費にかかる秒数.
    private const int ADS_WAIT_SEC = 900; // 広告まで待機する秒.

    /// <summary>
    /// Shared by Unit.IsLevelMax, Tower.IsLevelMax and the growth curve in Unit.GetUnitAccumExp.
    /// </summary>
    public const int LEVEL_CAP = 10;
    /// <summary>
    /// Checked by Unit.IsAdditiveLevelMax before Powerup raises an additive level.
    /// </summary>
    private const int ADDITIVE_LEVEL_CAP = 99;
    private const int LEVEL_DEFAULT = 1;

    public const int STAGE_PLAY_EXP_COUNT = 50; // ステージをプレイ数する毎のタワーレベルアップに必要な経験値.
    public const int STAGE_PLAY_EXP_MIN = 10;   // ステージ経験値の下限.


    [SerializeField] private int m_CurrAreaID = 1;
    [SerializeField] private int m_CurrStageID = 1;
    [SerializeField] private int m_Exp = 0;
    [SerializeField] private int m_Gold = 0;
    /// <summary>
    /// Read back with new DateTime(ticks) and compared with DateTime.Now; a value at or before now
    /// means stamina is full.
    /// </summary>
    [SerializeField] private long m_StaminaRestoreTicks = 0; // 回復完了するUTCのTicks.
    /// <summary>
    /// Ads are allowed once DateTime.Now reaches this tick value; SetAdsWait moves it ADS_WAIT_SEC
    /// ahead.
    /// </summary>
    [SerializeField] private long m_AdsWaitTicks = 0;   // サジェスト表示可能なUTCのTicks.
    /// <summary>
    /// Index into m_Party; ChangePartyIndexPrev and ChangePartyIndexNext keep it in 0 to 2 by
    /// wrapping.
    /// </summary>
    [SerializeField] private int m_CurrPartyIdx = 0;
    [SerializeField] private int m_CurrStageSelectIdx = 0;
    [SerializeField] private float m_VolumeBGM = 1;
    [SerializeField] private float m_VolumeSE = 1;

    [SerializeField] private Tower m_Tower;
    /// <summary>
    /// Nothing in this class adds to it; Set copies entries from loaded data into it.
    /// </summary>
    [SerializeField] private List<int> m_GachaResultList;  // multiple.

    [SerializeField] private List<Unit> m_Unit;
    [SerializeField] private List<Party> m_Party;
    [SerializeField] private List<Stage> m_Stage;
    [SerializeField] private List<Enemy> m_Enemy;
    [SerializeField] private List<Story> m_Story;
    [SerializeField] private Tutorial m_Tutorial;

    [SerializeField] private DebugData m_DebugData;


    //==============================================
    // Properties.
    //==============================================

    /// <summary>経験値.</summary>
    public int exp
    {
        get { return m_Exp; }
        set { m_Exp = value; }
    }
    /// <summary>お金.</summary>
    public int gold
    {
        get { return m_Gold; }
        set { m_Gold = value; }
    }

    /// <summary>現在の.</summary>
    public int areaID
    {
        get { return m_CurrAreaID; }
    }
    public int stageID
    {
        get { return m_CurrStageID; }
    }
    public int partyIdx
    {
        get { return m_CurrPartyIdx; }
    }
    public int stageSelectIdx
    {
        get { return m_CurrStageSelectIdx; }
        set { m_CurrStageSelectIdx = value; }
    }
    /// <summary>
    /// Returns the live list, so changes made by the caller go straight into the save data.
    /// </summary>
    public List<int> gachaResultList
    {
        get { return m_GachaResultList; }
    }

    /// <summary> BGM サウンド音量.</summary>
    public float volumeBGM
    {
        get { return m_VolumeBGM;}
        set { m_VolumeBGM = value; }
    }
    /// <summary> SE サウンド音量.</summary>
    public float volumeSE
    {
        get { return m_VolumeSE; }
        set { m_VolumeSE = value; }
    }


    //==============================================
    // Public methods.
    //==============================================

    public void Init()
    {
        // ユーザ基本データ.
        m_Exp = 0;
        m_Gold = 0;
        // Setting both timestamps to now makes stamina full and ads available at once.
        m_StaminaRestoreTicks = System.DateTime.Now.Ticks;
        m_AdsWaitTicks = System.DateTime.Now.Ticks;
        m_CurrAreaID = 1;
        m_CurrStageID = 1;
        m_CurrPartyIdx = 0;
        m_CurrStageSelectIdx = 0;

        // 音声設定.
        m_VolumeBGM = 1;
        m_VolumeSE = 1;

        // タワーデータ.
        m_Tower = new Tower();

        // ガチャ結果.
        m_GachaResultList = new List<int>();

        // チュートリアルの進行状況.
        m_Tutorial = new Tutorial();


        // 所持ユニット.
        var unitMastList = MasterDBManager.GetPlayerUnitMastList();
        int unitMastListNum = unitMastList.Count;
        m_Unit = new List<Unit>(unitMastListNum);
        for (int i = 0; i < unitMastListNum; i++)
        {
            var mast = unitMastList[i];
            m_Unit.Add(new Unit(mast.id));
        }
        // Needs a non-empty unit master list; the first master unit becomes the starting unit at
        // level 1 and is not flagged as new.
        m_Unit[0].Unlock();   // Lvを1にする.
        m_Unit[0].isNew = false;


        // パーティ設定.
        const int PARTY_NUM = 3;    // パーティの数.
        m_Party = new List<Party>(PARTY_NUM);
        // Each of the three parties starts with the starting unit in slot 0 and its other four
        // slots at 0, which Party treats as empty.
        for (int i = 0; i < PARTY_NUM; i++)
        {
            m_Party.Add(new Party());
            m_Party[i].SetUnitID(0, m_Unit[0].id);
        }


        // ステージ.
        var stageMastList = MasterDBManager.GetStageMastList();
        int stageMastListNum = stageMastList.Count;
        m_Stage = new List<Stage>(stageMastListNum);
        for (int i = 0; i < stageMastListNum; i++)
        {
            var mast = stageMastList[i];
            m_Stage.Add(new Stage(mast.id, mast.areaID));
        }
        // Sorts by ascending stageID, so index 0 is the lowest id and GetAreaStageList returns
        // each area's stages in id order, which ClearStage relies on to find the next stage.
        m_Stage.Sort(
            (a, b) => { return a.stageID - b.stageID; }
        );
        // Every other stage keeps Eval.None and stays locked until ClearStage opens it.
        m_Stage[0].eval = Stage.Eval.Unrated;   // テスト用、最初のステージだけ解放する.


        // 未確認の敵.
        var enemyMastList = MasterDBManager.GetEnemyUnitMastList();
        int enemyMastListNum = enemyMastList.Count;
        m_Enemy = new List<Enemy>(enemyMastListNum);
        for (int i = 0; i < enemyMastListNum; i++)
        {
            var mast = enemyMastList[i];
            m_Enemy.Add(new Enemy(mast.id));
        }


        // ストーリー.
        var storyMastList = MasterDBManager.GetStoryMastList();
        int storyMastListNum = storyMastList.Count;
        m_Story = new List<Story>(storyMastListNum);
        for (int i = 0; i < storyMastListNum; i++)
        {
            var mast = storyMastList[i];
            m_Story.Add(new Story(mast.id));
        }


        // DEBUG情報.
        m_DebugData = new DebugData();
        // One play counter per stage master entry; Set later copies saved counts into this array.
        m_DebugData.levelPlayCount = new int[MasterDBManager.GetStageMastList().Count];
    }

    /// <summary>
    /// Merges loaded data into the state built by Init; it dereferences m_Tower, m_Tutorial and the
    /// lists without null checks on this side.
    /// </summary>
    public void Set(SaveData src)
    {
        // ユーザ基本データ.
        m_Exp = src.m_Exp;
        m_Gold = src.m_Gold;
        m_StaminaRestoreTicks = src.m_StaminaRestoreTicks;
        m_AdsWaitTicks = src.m_AdsWaitTicks;
        m_CurrAreaID = src.m_CurrAreaID;
        m_CurrStageID = src.m_CurrStageID;

        m_CurrPartyIdx = src.m_CurrPartyIdx;
        m_CurrStageSelectIdx = src.m_CurrStageSelectIdx;

        // 音声設定.
        m_VolumeBGM = src.m_VolumeBGM;
        m_VolumeSE = src.m_VolumeSE;


        // Both of these copy from src without a null check here, so the loaded data must contain a
        // tower and a tutorial.
        m_Tower.Init(src.m_Tower);
        m_Tutorial.Init(src.m_Tutorial);


        // When the loaded data has no gacha list, the current one is kept unchanged.
        if (src.gachaResultList != null)
        {
            m_GachaResultList.Clear();
            for (int i = 0, n = src.gachaResultList.Count; i < n; i++)
            {
                m_GachaResultList.Add(src.gachaResultList[i]);
            }
        }


        // Walks the master-built list, not the loaded one. Loaded units whose id is no longer in
        // the master are dropped, and units new to the master keep their defaults because
        // Unit.Init returns on null.
        int unitNum = m_Unit.Count;
        for (int i = 0; i < unitNum; i++)
        {
            m_Unit[i].Init( src.m_Unit.Find(x => x.id == m_Unit[i].id) );
        }
        // Parties are copied by position, one for each loaded party, instead of being matched by
        // id.
        for (int i = 0, n = src.m_Party.Count; i < n; i++)
        {
            m_Party[i].Init(src.m_Party[i]);
        }


        // Stages are matched by stageID in the same way as units, so loaded stages missing from
        // the master are dropped.
        int stageNum = m_Stage.Count;
        for (int i = 0; i < stageNum; i++)
        {
            m_Stage[i].Init(src.m_Stage.Find(x => x.stageID == m_Stage[i].stageID));
        }


        // 未確認の敵.
        int enemyNum = m_Enemy.Count;
        for (int i = 0; i < enemyNum; i++)
        {
            m_Enemy[i].Init(src.m_Enemy.Find(x => x.id == m_Enemy[i].id));
        }


        int storyNum = m_Story.Count;
        for (int i = 0; i < storyNum; i++)
        {
            m_Story[i].Init(src.m_Story.Find(x => x.id == m_Story[i].id));
        }


        // DEBUG情報.
        if (src.m_DebugData != null)
        {
            m_DebugData.currLevel = src.m_DebugData.currLevel;
            m_DebugData.totalPlayTimeTick = src.m_DebugData.totalPlayTimeTick;
            // Copies only the overlapping part: with 12 stages now and 10 saved counters, the
            // first 10 are copied and the last two stay 0. tmpTick is not copied.
            int levelPlayCountNum = m_DebugData.levelPlayCount.Length;
            if (src.m_DebugData.levelPlayCount != null)
            {
                levelPlayCountNum = Mathf.Min(levelPlayCountNum, src.m_DebugData.levelPlayCount.Length);
                for (int i = 0; i < levelPlayCountNum; i++)
                {
                    m_DebugData.levelPlayCount[i] = src.m_DebugData.levelPlayCount[i];
                }
            }
        }
    }


    // ステージ周り.--------------------

    /// <summary> ステージ情報を取得する.</summary>
    public Stage GetStage(int stageID)
    {
        // Returns null when no stage has that id.
        return m_Stage.Find(x => x.stageID == stageID);
    }

    /// <summary> エリアのステージリストを取得する.</summary>
    public List<Stage> GetAreaStageList(int areaID)
    {
        // The result keeps m_Stage order, which Init sorted by stageID.
        return m_Stage.FindAll(x => x.areaID == areaID);
    }

    /// <summary> 指定したステージをプレイする. </summary>
    public bool PlayStage(int stageID)
    {
        // Stamina is checked before anything changes, so a false return leaves the play count,
        // current stage and stamina untouched.
        var mast = MasterDBManager.GetStageMast(stageID);

        // スタミナが足りなければ失敗.
        if (!IsStaminaOK(mast.stamina)) { return false; }

        var stage = GetStage(stageID);
        stage.AddPlayCount();   // プレイ回数を加算.
        m_CurrStageID = stageID;    // プレイ中のステージを設定.

        // スタミナを消費.
        UseStamina(mast.stamina);

        return true;
    }

    /// <summary> ステージのクリアし、獲得経験値を返す.</summary>
    public int ClearStage(int stageID, Stage.Eval eval)
    {
        var stage = GetStage(stageID);
        // Relies on the Eval declaration order None < Unrated < C < B < A, so a worse result never
        // lowers a stored evaluation.
        if (stage.eval < eval) { stage.eval = eval; }  // キャンペーン評価を更新.

        // 次のステージを解放する.
        var stageList = GetAreaStageList(stage.areaID);
        int currStageIdx = stageList.FindIndex(x => x.stageID == stageID);
        // The cleared stage is in its own area list, so FindIndex finds it; when it is the last
        // stage of the area, nothing is unlocked.
        if (currStageIdx < stageList.Count - 1)
        {
            var nextStage = stageList[currStageIdx + 1];
            if (nextStage.eval <= Stage.Eval.None)
            {
                nextStage.eval = SaveData.Stage.Eval.Unrated;
                // The select index moves forward only when a stage is newly opened, so replaying a
                // cleared stage does not move it.
                m_CurrStageSelectIdx += 1;
            }
        }

        // 獲得経験値を取得する.
        int givenExp = StageUtil.CalcStageExp(stageID);

        // タワーに経験値を加算.
        m_Exp += givenExp;

        // クリア回数を加算.
        stage.AddClearCount();

        return givenExp;
    }

    public float GetStageExpRatio()
    {
        // Passes the value straight through from StageUtil.CalcPlayerTowerExpGet.
        return StageUtil.CalcPlayerTowerExpGet();
    }


    public void DebugTimeSave()
    {
    }

    /// <summary> テスト用、すべてのステージを解放する. </summary>
    public void DebugAllStageUnlock()
    {
        // ステージをすべて最初にして、スタミナ不足を回避する.
        foreach (var stage in m_Stage)
        {
            // Only locked stages are raised to Unrated; stages that already hold a grade keep it.
            if (stage.eval <= Stage.Eval.None)
            {
                stage.eval = Stage.Eval.Unrated;
            }
            stage.AddClearCount();
        }

        // ストーリーをすべて既読にする.
        foreach (var story in m_Story)
        {
            story.SetEnd();
        }

        // チュートリアルの進行状況.
        m_Tutorial.SetTutorialEnd();
    }


    public string GetDebugPlayLogText()
    {
        return string.Empty;
    }


    // パーティ情報.--------------------
    public Party GetCurrentParty()
    {
        // Valid only while m_CurrPartyIdx is 0 to 2, which the two change methods below keep.
        return m_Party[m_CurrPartyIdx];
    }

    public void ChangePartyIndexPrev()
    {
        // Adding 3 before the modulo keeps the result non-negative: from 0 it gives (0 - 1 + 3) %
        // 3 = 2.
        m_CurrPartyIdx = (m_CurrPartyIdx - 1 + 3) % 3;
    }

    public void ChangePartyIndexNext()
    {
        m_CurrPartyIdx = (m_CurrPartyIdx + 1) % 3;
    }

    public int GetCurrentPartyIndex()
    {
        return m_CurrPartyIdx;
    }

    /// <summary> 指定したユニットIDがパーティに存在するか? </summary>
    public bool IsPartyUnit(int id)
    {
        // Checks only the currently selected party, not all three.
        return GetCurrentParty().HasUnit(id);
    }


    // プレイヤーユニット情報.--------------------
    public Unit GetUnit(int id)
    {
        return m_Unit.Find(x => x.id == id);
    }

    /// <summary> ユニットリストLvが最低値の物はは載せない.</summary>
    public List<Unit> GetUnitList()
    {
        // Level 0 means locked, so only unlocked units are returned.
        const int destLv = 0;
        int num = m_Unit.Count;
        List<Unit> ret = new List<Unit>(num);
        for (int i = 0; i < num; i++)
        {
            if (m_Unit[i].level <= destLv) { continue; }
            ret.Add(m_Unit[i]);
        }
        return ret;
    }

    /// <summary> 未解放も含めて返す. </summary>
    public List<Unit> GetUnitListIncludeClosed()
    {
        // Returns the internal list itself, so changes made by callers go into the save data.
        return m_Unit;
    }

    /// <summary> ステージクリアを条件にとして開放する. </summary>
    public bool UnlockUnitStageClear()
    {
        bool ret = false;

        // プレイしたキャンペーンから解放可能なユニットを取得する.
        int stageNum = m_Stage.Count;
        for (int i = 0; i < stageNum; i++)
        {
            var stage = m_Stage[i];
            // Only stages graded C, B or A count; Unrated stages have been opened but not graded.
            if (stage.eval <= Stage.Eval.Unrated) { continue; }

            var list = MasterDBManager.GetStageUnitUnlockMastList(stage.stageID);
            int n = list.Count;
            for (int k = 0; k < n; k++)
            {
                // Unlock returns true only for a unit that was locked, so ret reports whether any
                // unit was newly unlocked across all stages.
                ret |= GetUnit(list[k].playerUnitID).Unlock();
            }
        }

        return ret;
    }

    /// <summary> レベルを最大まで達成していれば進化版のユニットを開放する. </summary>
    public bool UnlockUnitEvolution()
    {
        bool ret = false;

        // レベル最大のユニットから進化先のユニットを取得する.
        int n_unit = m_Unit.Count;
        for (int i = 0; i < n_unit; i++)
        {
            var unit = m_Unit[i];
            // Only units at LEVEL_CAP open their evolution targets.
            if (!unit.IsLevelMax()) { continue; }

            var list = MasterDBManager.GetPlayerUnitEvolutionMastList(unit.id);
            int n = list.Count;
            for (int k = 0; k < n; k++)
            {
                ret |= GetUnit(list[k].nextPlayerUnitID).Unlock();
            }
        }

        return ret;
    }

    public bool HasNewUnit()
    {
        // Returns on the first unit still flagged as new.
        for (int i = 0, n = m_Unit.Count; i < n; i++)
        {
            if (m_Unit[i].isNew) { return true; }
        }
        return false;
    }


    // タワー情報.--------------------
    public Tower GetTower()
    {
        return m_Tower;
    }


    // 図鑑データ.--------------------
    public Enemy GetEnemy(int id)
    {
        return m_Enemy.Find(x => x.id == id);
    }
    /// <summary> 未解放も含めて返す. </summary>
    public List<Enemy> GetEnemyListIncludeClosed()
    {
        return m_Enemy;
    }


    // ストーリー.--------------------

    public Story GetStory(int id)
    {
        // Returns null when no story has that id.
        return m_Story.Find(x => x.id == id);
    }

    /// <summary> ステージに紐づくストーリーを取得する. </summary>
    public Story GetStory(int stageID, bool isAfterClearing)
    {
        // A null master means the stage has no story for that timing, and null is passed on to the
        // caller.
        var mast = MasterDBManager.GetStoryMast(stageID, isAfterClearing);
        if (mast == null) { return null; }
        return GetStory(mast.id);
    }


    // スタミナ.--------------------
    /// <summary> 現在のスタミナ値を取得する. </summary>
    public int GetStamina()
    {
        TimeSpan timeLeft = GetStaminaRestoreTimeSpan();
        int max = GetStaminaMax();
        // Each started 60 seconds still left counts as one missing point. With max 20 and 150 s
        // left, CeilToInt(2.5) = 3 gives 17. A past restore time gives a value above max, which
        // the clamp brings back to max.
        int stamina = max - Mathf.CeilToInt((float)(timeLeft.TotalSeconds / STAMINA_RESTORE_SEC));
        return Mathf.Clamp(stamina, 0, max);
    }

    /// <summary> スタミナのMAXを取得する. </summary>
    public int GetStaminaMax()
    {
        return StageUtil.CalcPlayerTowerStamina();
    }

    /// <summary> スタミナの回復までに必要な時間を取得する. </summary>
    public TimeSpan GetStaminaRestoreTimeSpan()
    {
        var restoreTime = new DateTime(m_StaminaRestoreTicks);
        return restoreTime.Subtract(DateTime.Now);
    }

    /// <summary> スタミナを消費する. </summary>
    public bool UseStamina(int num)
    {
        // スタミナが足りているか確認.
        int stamina = GetStamina();
        if (stamina < num) { return false; }

        int max = GetStaminaMax();
        // At full stamina the stored time lies in the past, so the wait must start from now;
        // otherwise the cost is added to the wait still pending.
        if (stamina >= max)
        {
            // With full stamina and num 5, restore becomes now + 300 s, so GetStamina reads max -
            // 5.
            m_StaminaRestoreTicks = DateTime.Now.AddSeconds(num * STAMINA_RESTORE_SEC).Ticks;
        }
        else
        {
            // If 120 s were still left and num is 3, the restore time moves 180 s later, giving
            // 300 s left.
            m_StaminaRestoreTicks = new DateTime(m_StaminaRestoreTicks).AddSeconds(num * STAMINA_RESTORE_SEC).Ticks;
        }

        return true;
    }

    /// <summary> スタミナを回復する. </summary>
    public void RestoreStamina()
    {
        // Moves the restore time to now, which makes GetStamina return the full max.
        m_StaminaRestoreTicks = System.DateTime.Now.Ticks;
    }

    /// <summary> スタミナが規定値に到達しているか? </summary>
    public bool IsStaminaOK(int num)
    {
        return GetStamina() >= num;
    }


    // アドの待機チェック.--------------------
    public TimeSpan GetAdsWaitTimeSpan()
    {
        var waitEndTime = new DateTime(m_AdsWaitTicks);
        return waitEndTime.Subtract(DateTime.Now);
    }

    public bool IsAdsWaitOK()
    {
        // True once the stored wait end is now or in the past.
        return GetAdsWaitTimeSpan().TotalSeconds <= 0f;
    }

    public void SetAdsWait()
    {
        m_AdsWaitTicks = DateTime.Now.AddSeconds(ADS_WAIT_SEC).Ticks;
    }

    public Tutorial GetTutorial()
    {
        return m_Tutorial;
    }


    //==============================================
    // Nested classes.
    //==============================================

    /// <summary> デバッグ情報.</summary>
    [System.Serializable]
    public class DebugData
    {
        /// <summary>
        /// Sized in Init to the stage master count and indexed by stage position.
        /// </summary>
        public int[] levelPlayCount;    // レベルの種類 x プレイ回数.
        public int currLevel;        // ゲーム開始時のレベル.
        public long tmpTick;            // 実行時間計測用.
        public long totalPlayTimeTick;  // 実行時間記録用.
    }

    /// <summary> タワークラス.</summary>
    [System.Serializable]
    public class Tower
    {
        /// <summary>
        /// Each value before Max is an index into m_Level, and Max is the number of tower stats.
        /// </summary>
        public enum Type { HPMax, Attack, AttackReach, AttackInterval, MakeInterval, ResourceMax, ResourceInterval, ResourceGet, ExpGet, Stamina, Max }
        [SerializeField] private int[] m_Level;

        public int hpMax
        {
            get { return m_Level[(int)Type.HPMax]; }
        }
        public int attack
        {
            get { return m_Level[(int)Type.Attack]; }
        }
        public int attackReach
        {
            get { return m_Level[(int)Type.AttackReach]; }
        }
        public int attackInterval
        {
            get { return m_Level[(int)Type.AttackInterval]; }
        }
        public int makeInterval
        {
            get { return m_Level[(int)Type.MakeInterval]; }
        }
        public int resourceMax
        {
            get { return m_Level[(int)Type.ResourceMax]; }
        }
        public int resourceInterval
        {
            get { return m_Level[(int)Type.ResourceInterval]; }
        }
        public int resourceGet
        {
            get { return m_Level[(int)Type.ResourceGet]; }
        }
        public int expGet
        {
            get { return m_Level[(int)Type.ExpGet]; }
        }
        public int stamina
        {
            get { return m_Level[(int)Type.Stamina]; }
        }

        public Tower()
        {
            int typeNum = (int)Type.Max;
            m_Level = new int[typeNum];
            // Every tower stat starts at level 1.
            for(int i = 0; i < typeNum; i++) { m_Level[i] = 1; }
        }

        public void Init(Tower src)
        {
            int n = src.m_Level.Length;
            for (int i = 0; i < n; i++)
            {
                // Saved levels below 1 are skipped, so those stats keep their current level.
                if (src.m_Level[i] < 1) { continue; }
                m_Level[i] = src.m_Level[i];
            }
        }

        public int GetLevel(Type type)
        {
            return m_Level[(int)type];
        }

        public int GetNextLevelExp(Type type)
        {
            // Cost grows linearly with the current level: level 3 needs 3 * 2500 = 7500 exp.
            return m_Level[(int)type] * 2500;
        }

        public bool IsLevelMax(Type type)
        {
            return m_Level[(int)type] >= LEVEL_CAP;
        }

        /// <summary> レベルアップを実行する.</summary>
        public void Levelup(Type type)
        {
            // Stops at LEVEL_CAP, so a stat never goes above 10.
            if (IsLevelMax(type)) { return; }
            ++m_Level[(int)type];
        }
    }

    /// <summary>プレイヤーのステージ情報クラス.</summary>
    [System.Serializable]
    public class Stage
    {
        /// <summary> プレイヤーの評価. </summary>
        public enum Eval { None = 0, Unrated, C, B, A };

        [SerializeField] private int m_StageID = 1;
        [SerializeField] private int m_AreaID = 1;
        /// <summary>
        /// Defaults to None, which the rest of SaveData treats as locked.
        /// </summary>
        [SerializeField] private Eval m_Eval;
        [SerializeField] private int m_PlayCount;
        [SerializeField] private int m_ClearCount;


        public Stage(int stageID, int areaID)
        {
            m_StageID = stageID;
            m_AreaID = areaID;
        }

        public int stageID
        {
            get { return m_StageID; }
        }
        public int areaID
        {
            get { return m_AreaID; }
        }
        public Eval eval
        {
            get { return m_Eval; }
            set { m_Eval = value; }
        }
        public int playCount
        {
            get { return m_PlayCount; }
        }
        public int clearCount
        {
            get { return m_ClearCount; }
        }

        public void Init(Stage src)
        {
            if (src == null) { return; }
            // Loaded data for a different stage id is ignored.
            if (src.m_StageID != m_StageID) { return; }
            m_Eval = src.m_Eval;
            m_PlayCount = src.m_PlayCount;
            m_ClearCount = src.m_ClearCount;
        }

        public void AddPlayCount()
        {
            ++m_PlayCount;
        }

        public void AddClearCount()
        {
            ++m_ClearCount;
        }
    }


    /// <summary> プレイヤーユニットのパーティ情報クラス.</summary>
    [System.Serializable]
    public class Party
    {
        private const int UNIT_MAX_NUM = 5;    // パーティに登録できるユニットの数.

        /// <summary>
        /// Five unit ids; 0 or less marks an empty slot.
        /// </summary>
        [SerializeField] private int[] m_ID;


        public Party()
        {
            m_ID = new int[UNIT_MAX_NUM];
        }

        public void Init(Party src)
        {
            for (int i = 0; i < UNIT_MAX_NUM; i++)
            {
                // Copies all five slots from src by position.
                m_ID[i] = src.m_ID[i];
            }
        }

        public int GetUnitID(int idx)
        {
            // An index outside 0 to 4 returns -1 instead of throwing.
            if (idx < 0 || idx >= UNIT_MAX_NUM) { return -1; }
            return m_ID[idx];
        }

        public void SetUnitID(int idx, int id)
        {
            if (idx < 0 || idx >= UNIT_MAX_NUM) { return; }
            m_ID[idx] = id;
        }

        /// <summary> パーティに登録しているユニットの数を取得する. </summary>
        public int GetUnitNum()
        {
            int num = 0;
            for (int i = 0; i < UNIT_MAX_NUM; i++)
            {
                // Empty slots, id 0 or less, are not counted.
                if (m_ID[i] <= 0) { continue; }
                ++num;
            }
            return num;
        }

        /// <summary> ユニットIDがパーティに登録済か? </summary>
        public bool HasUnit(int id)
        {
            for (int i = 0; i < UNIT_MAX_NUM; i++)
            {
                if (m_ID[i] <= 0) { continue; }
                if (m_ID[i] == id) { return true; }
            }
            return false;
        }
    }

    /// <summary> プレイヤーユニット情報クラス.</summary>
    [System.Serializable]
    public class Unit
    {
        [SerializeField] private int m_ID = 0;                  // ユニットID.
        [SerializeField] private int m_Level = 0;               // 現在のレベル.
        [SerializeField] private int m_AdditiveLevel = 0;       // このユニットを素材扱いとして、進化後のユニットにボーナスを加算するレベル
        [SerializeField] private bool m_IsNew = false;          // 新規解放されたユニットか?
        /// <summary>
        /// These two fields are not marked for serialization; the constructor fills them from the
        /// unit master.
        /// </summary>
        private int m_Cost = 0;             // キャッシュ用.
        private int m_Rank = 0;             // キャッシュ用.


        public Unit(int id)
        {
            m_ID = id;
            m_Level = 0;
            m_AdditiveLevel = 0;
            m_IsNew = false;
            // Builds each unit from its master entry, so the master must contain this id.
            var mast = MasterDBManager.GetPlayerUnitMast(m_ID);
            m_Cost = mast.makeCost;
            m_Rank = mast.rank;
        }

        // 公開.
        public int id { get { return m_ID; } }
        public int level { get { return m_Level; } }
        public int additiveLevel { get { return m_AdditiveLevel; } }
        public bool isNew
        {
            get { return m_IsNew; }
            set { m_IsNew = value; }
        }
        public int cost { get { return m_Cost; } }
        public int rank { get { return m_Rank; } }


        public void Init(Unit src)
        {
            if (src == null) { return; }
            // Loaded data for a different unit id is ignored.
            if (src.m_ID != m_ID) { return; }

            m_Level = src.m_Level;
            m_AdditiveLevel = src.m_AdditiveLevel;
            m_IsNew = src.isNew;
        }


        /// <summary> 経過レベルからNexLvUPに必要な経験値を取得する.</summary>
        public int GetNextLevelExp()
        {
            // Gives the exp from the current level to the next. With an assumed accumExp of 8100,
            // level 1 gives 100 - 0 = 100.
            if (m_Level < 0) { return 0; }
            int currExp = GetUnitAccumExp(m_Level);
            int nextExp = GetUnitAccumExp(m_Level + 1);
            return nextExp - currExp;
        }

        /// <summary> 累積経験値を取得する.</summary>
        private int GetUnitAccumExp(int lv)
        {
            // 経過レベルから経験値を取得.
            --lv;
            // The curve is quadratic over levels 1 to LEVEL_CAP: accumExp * (lv - 1)^2 / 81. With
            // accumExp 8100, level 2 gives 100 and level 10 gives the full 8100.
            int maxLv = LEVEL_CAP - 1;
            var mast = MasterDBManager.GetPlayerUnitMast(m_ID);
            return Mathf.FloorToInt(mast.accumExp * ((float)(lv * lv) / (maxLv * maxLv)));
        }

        public bool IsLevelMax()
        {
            return m_Level >= LEVEL_CAP;
        }

        public void Levelup()
        {
            if (IsLevelMax()) { return; }
            ++m_Level;
        }


        /// <summary> ユニットを解放する.</summary>
        public bool Unlock()
        {
            // Only a locked unit changes, so the return value tells callers whether it was newly
            // unlocked.
            if (m_Level >= 1) { return false; }
            m_Level = 1;
            m_IsNew = true;
            return true;
        }

        /// <summary> ユニットが解放済か?</summary>
        public bool IsUnlock()
        {
            return m_Level >= 1;
        }


        // 限界突破.--------------
        /// <summary>追加レベルが最大か? </summary>
        public bool IsAdditiveLevelMax()
        {
            return m_AdditiveLevel >= ADDITIVE_LEVEL_CAP;
        }

        public bool Powerup()
        {
            // A locked unit is just unlocked and not powered up.
            if (Unlock()) { return true; }   // 同じユニットを持っておらず、Lvが0だったら、Lvを1にしてフラグを立てる.

            // The cap is checked on the first evolution unit of this chain, and its additive level
            // is read through SaveDataManager.GetSaveData() rather than the enclosing instance.
            int evoUnitID = MasterDBManager.CalcFirstEvolutionPlayerUnitID(m_ID);
            var currUnit = SaveDataManager.GetSaveData().GetUnit(evoUnitID);
            if (currUnit.IsAdditiveLevelMax()) { return false; }

            // 同じユニットを持っている場合はAdditiveLvを追加する.
            ++m_AdditiveLevel;
            // Copies this unit's new additive level onto the units along the evolution chain,
            // starting from evoUnitID.
            SetAdditiveLevelRecursive(evoUnitID, m_AdditiveLevel);   // 関連する進化元のユニットを取得して加算していく.
            return true;
        }

        /// <summary> 指定したユニットに関連する進化先のユニットのAdditiveLevelを再起で設定していく.</summary>
        private void SetAdditiveLevelRecursive(int id, int additiveLevel)
        {
            // A null list ends the recursion; for each entry, the unit with currPlayerUnitID gets
            // the value, then the recursion follows nextPlayerUnitID.
            var list = MasterDBManager.GetPlayerUnitEvolutionMastList(id);
            if (list == null) { return; }   // 先がなかったら再起終了.

            foreach (var mast in list)
            {
                // Units are looked up in the global save data from SaveDataManager, not in the
                // SaveData holding this unit.
                var unit = SaveDataManager.GetSaveData().GetUnit(mast.currPlayerUnitID);
                unit.m_AdditiveLevel = additiveLevel;   // 指定の値を入れる.

                // 再帰.
                SetAdditiveLevelRecursive(mast.nextPlayerUnitID, additiveLevel);
            }
        }



    }

    /// <summary> 敵ユニットデータクラス.</summary>
    [System.Serializable]
    public class Enemy
    {
        [SerializeField] private int m_ID;
        /// <summary>
        /// False until Open is called; Init copies the saved value.
        /// </summary>
        [SerializeField] private bool m_IsOpen;

        public Enemy(int id)
        {
            m_ID = id;
            m_IsOpen = false;
        }

        public int id { get { return m_ID; } }
        public bool isOpen { get { return m_IsOpen; } }

        public void Init(Enemy src)
        {
            if (src == null) { return; }
            if (src.m_ID != m_ID) { return; }
            m_IsOpen = src.m_IsOpen;
        }

        public void Open()
        {
            m_IsOpen = true;
        }
    }

    /// <summary> ストーリーデータクラス.</summary>
    [System.Serializable]
    public class Story
    {
        [SerializeField] private int m_ID;
        /// <summary>
        /// False until SetEnd marks the story as read; Init copies the saved value.
        /// </summary>
        [SerializeField] private bool m_IsEnd;

        public Story(int id)
        {
            m_ID = id;
            m_IsEnd = false;
        }

        // 公開.
        public int id { get { return m_ID; } }
        public bool isEnd { get { return m_IsEnd; } }

        public void Init(Story src)
        {
            if (src == null) { return; }
            if (src.m_ID != m_ID) { return; }
            m_IsEnd = src.m_IsEnd;
        }

        public void SetEnd()
        {
            m_IsEnd = true;
        }
    }

    /// <summary> チュートリアルデータクラス.</summary>
    [System.Serializable]
    public class Tutorial
    {
        public enum Progress {
            Tutorial01 = 0,
            Tutorial02,
            Tutorial03,
            Tutorial04,
            Tutorial05,
            Tutorial06,
            Max,
        }

        /// <summary>
        /// Stored as an int, where 0 is Tutorial01 and Max, which is 6, means finished.
        /// </summary>
        [SerializeField] private int m_Progress;    // チュートリアルの進行状況.


        public Tutorial()
        {
        }

        public Progress progress { get { return (Progress)m_Progress; } }
        public bool isTutorialEnd { get { return m_Progress >= (int)Progress.Max;} }

        public void Init(Tutorial src)
        {
            if (src == null) { return; }
            m_Progress = src.m_Progress;
        }

        /// <summary> 次のチュートリアルに進行させる.</summary>
        public void AddProgress()
        {
            ++m_Progress;
            // Keeps progress from going past Max, so repeated calls stay in the finished state.
            if (m_Progress > (int)Progress.Max)
            {
                m_Progress = (int)Progress.Max;
            }
        }

        /// <summary> チュートリアルを終了状態にする.</summary>
        public void SetTutorialEnd()
        {
            // Jumps straight to the finished state, which isTutorialEnd reports as true.
            m_Progress = (int)Progress.Max;
        }
    }

}
