/*
 * Static helpers for stage calculations that read master data and the current save data. Spawn
 * position and stage experience use simple formulas, while most tower stats take one level from
 * the saved tower, turn it into a 0 to 1 rate with CalcLevelRate and interpolate between fixed
 * bounds. The text helpers build localization keys from IDs or enum values and look them up
 * through MasterDBManager.
 */
using UnityEngine;

/// <summary>
/// ステージ関連便利ツール
/// </summary>
public static class StageUtil {
    /// <summary>
    /// ユニットの生成位置を計算
    /// </summary>
    public static Vector3 CalcUnitPosition() {
        // With int arguments Random.Range returns 0 to 49, upper bound excluded.
        float z = Random.Range(0, 50);
        // Deeper units sit slightly lower: z = 10 gives y 0.15 and z -11.
        return new Vector3(0.0f, 0.25f - z * 0.01f, -1.0f - z);
    }

    /// <summary>
    /// ステージの取得経験値量を計算
    /// </summary>
    /// <param name="stageID">ステージID</param>
    public static int CalcStageExp(int stageID) {
        StageMast stageMast = MasterDBManager.GetStageMast(stageID);
        SaveData saveData = SaveDataManager.GetSaveData();
        SaveData.Stage stage = saveData.GetStage(stageID);
        // Base experience is the master value times the save's ratio, rounded up.
        int origin = Mathf.CeilToInt(stageMast.exp * saveData.GetStageExpRatio());
        // Integer division floors: origin 15 gives minimum 1.
        int minimum = origin / 10;
        // Repeat clears lower the reward linearly until 49 clears, after which it stays at the
        // minimum.
        float rate = Mathf.Clamp(stage.clearCount, 0, 49) / 49.0f;
        // Example: origin 100, minimum 10, clearCount 24 gives rate ≈ 0.49 and 100 - 90 * 0.49 ≈
        // 55.9, rounded up to 56.
        return Mathf.CeilToInt(Mathf.Lerp(origin, minimum, rate));
    }

    /// <summary>
    /// レベル進行度を計算する
    /// </summary>
    /// <param name="level">レベル</param>
    public static float CalcLevelRate(int level) {
        // Maps level 1 to 0 and level 10 to 1; nothing is clamped here, so callers rely on
        // Mathf.Lerp clamping t.
        return (level - 1) / 9.0f;
    }

    /// <summary>
    /// プレイヤータワーのHPを算出
    /// </summary>
    public static int CalcPlayerTowerHP() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // Level 1 gives 1000, level 4 gives 4000 and level 10 gives 10000.
        return Mathf.FloorToInt(Mathf.Lerp(1000.0f, 10000.0f, CalcLevelRate(tower.hpMax)));
    }

    /// <summary>
    /// プレイヤータワーの攻撃力を算出
    /// </summary>
    public static int CalcPlayerTowerAttack() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // Ranges from 100 at level 1 to 300 at level 10, floored.
        return Mathf.FloorToInt(Mathf.Lerp(100.0f, 300.0f, CalcLevelRate(tower.attack)));
    }

    /// <summary>
    /// プレイヤータワーの攻撃射程距離を算出
    /// </summary>
    public static float CalcPlayerTowerAttackReach() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // Unrounded, unlike HP and attack; ranges from 5 to 30.
        return Mathf.Lerp(5.0f, 30.0f, CalcLevelRate(tower.attackReach));
    }

    /// <summary>
    /// プレイヤータワーの攻撃間隔を算出
    /// </summary>
    public static float CalcPlayerTowerAttackInterval() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // The bounds run downward, so higher levels shorten the interval from 90 to 60.
        return Mathf.Lerp(90.0f, 60.0f, CalcLevelRate(tower.attackInterval));
    }

    /// <summary>
    /// プレイヤータワーの生産間隔を算出する
    /// </summary>
    public static float CalcPlayerTowerMakeInterval() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // Rises from 1 to 2 as the level goes from 1 to 10.
        return Mathf.Lerp(1.0f, 2.0f, CalcLevelRate(tower.makeInterval));
    }

    /// <summary>
    /// タワーの資源最大数のアップグレード値を計算する
    /// </summary>
    /// <param name="level">最大数レベル</param>
    public static int CalcPlayerTowerResourceMax(int level) {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        int resourceMaxLevel = tower.resourceMax;
        // The level argument is separate from the saved resourceMax level; e.g. resourceMax 2 and
        // level 3 give 200 + 2 * 100 = 400.
        return (resourceMaxLevel * 100) + ((level - 1) * (resourceMaxLevel * 50));
    }

    /// <summary>
    /// 資源最大数レベルが上がるのに必要なアップグレードポイントを計算する
    /// </summary>
    /// <param name="level">現在のレベル</param>
    public static int CalcPlayerTowerResourceUpgrade(int level) {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        int resourceMaxLevel = tower.resourceMax;
        // Example: level 3 with resourceMax 2 gives 3 * (40 + 10) = 150; each saved resourceMax
        // level raises the cost per level by 10.
        return level * (40 + (10 * (resourceMaxLevel - 1)));
    }

    /// <summary>
    /// タワーの資源生産時間を計算する
    /// </summary>
    public static float CalcPlayerTowerResourceInterval() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // Rises from 10 to 50 as the level goes up.
        return Mathf.Lerp(10.0f, 50.0f, CalcLevelRate(tower.resourceInterval));
    }

    /// <summary>
    /// タワーの資源生産数を計算する
    /// </summary>
    public static float CalcPlayerTowerResourceGet() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // Multiplier from 1.0 at level 1 to 1.5 at level 10.
        return Mathf.Lerp(1.0f, 1.5f, CalcLevelRate(tower.resourceGet));
    }

    /// <summary>
    /// タワーの経験値取得量を計算する
    /// </summary>
    public static float CalcPlayerTowerExpGet() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // Multiplier from 1.0 to 1.25.
        return Mathf.Lerp(1.0f, 1.25f, CalcLevelRate(tower.expGet));
    }

    /// <summary>
    /// タワーの配置上限を計算する
    /// </summary>
    public static int CalcPlayerTowerStamina() {
        SaveData.Tower tower = SaveDataManager.GetSaveData().GetTower();
        // From 100 at level 1 to 200 at level 10, floored.
        return Mathf.FloorToInt(Mathf.Lerp(100.0f, 200.0f, CalcLevelRate(tower.stamina)));
    }

    /// <summary>
    /// ユニットの表示名を取得
    /// </summary>
    /// <param name="id">表示したいユニットID</param>
    public static string GetTextPlayerUnitName(int id) {
        PlayerUnitMast playerUnitMast = MasterDBManager.GetPlayerUnitMast(id);
        // Unknown IDs return an empty string, so a localized text lookup only happens for IDs with
        // a master record.
        if (playerUnitMast == null) {
            return string.Empty;
        }
        // The ID is zero padded to four digits, e.g. 7 gives UNIT_PLAYER_NAME_0007.
        return MasterDBManager.GetLocalText(string.Format("UNIT_PLAYER_NAME_{0:0000}", id));
    }

    /// <summary>
    /// ユニットの説明文を取得
    /// </summary>
    /// <param name="id">表示したいユニットID</param>
    public static string GetTextPlayerUnitDescription(int id) {
        PlayerUnitMast playerUnitMast = MasterDBManager.GetPlayerUnitMast(id);
        if (playerUnitMast == null) {
            return string.Empty;
        }
        return MasterDBManager.GetLocalText(string.Format("UNIT_PLAYER_DESCRIPTION_{0:0000}", id));
    }

    /// <summary>
    /// ユニットの表示名を取得
    /// </summary>
    /// <param name="id">表示したいユニットID</param>
    public static string GetTextEnemyUnitName(int id) {
        EnemyUnitMast enemyUnitMast = MasterDBManager.GetEnemyUnitMast(id);
        if (enemyUnitMast == null) {
            return string.Empty;
        }
        return MasterDBManager.GetLocalText(string.Format("UNIT_ENEMY_NAME_{0:0000}", id));
    }

    /// <summary>
    /// ユニットの説明文を取得
    /// </summary>
    /// <param name="id">表示したいユニットID</param>
    public static string GetTextEnemyUnitDescription(int id) {
        EnemyUnitMast enemyUnitMast = MasterDBManager.GetEnemyUnitMast(id);
        if (enemyUnitMast == null) {
            return string.Empty;
        }
        return MasterDBManager.GetLocalText(string.Format("UNIT_ENEMY_DESCRIPTION_{0:0000}", id));
    }

    /// <summary>
    /// 拠点パラメータの表示名を取得
    /// </summary>
    /// <param name="type">拠点パラメータ</param>
    public static string GetTextTowerParamName(SaveData.Tower.Type type) {
        // Enum values are shifted by one and padded to three digits, so the first value gives
        // HOME_MENU_UPGRADE_TOWER001.
        return MasterDBManager.GetLocalText(string.Format("HOME_MENU_UPGRADE_TOWER{0:000}", (int)type + 1));
    }

    /// <summary>
    /// 拠点パラメータの説明文を取得
    /// </summary>
    /// <param name="type">拠点パラメータ</param>
    public static string GetTextTowerParamDescription(SaveData.Tower.Type type) {
        return MasterDBManager.GetLocalText(string.Format("HOME_MENU_UPGRADE_TOWER{0:000}_DESCRIPTION", (int)type + 1));
    }

    /// <summary>
    /// ユニットのレベルのテキストを取得
    /// </summary>
    /// <param name="unit">ユニット情報</param>
    public static string GetTextUnitLevel(SaveData.Unit unit) {
        // The additive level is shown only when it is above 0; level and additive level are passed
        // as format arguments in that order.
        if (unit.additiveLevel > 0) {
            // 通常のレベルに加えて加算レベルも表示する
            return string.Format(MasterDBManager.GetLocalText(TextTag.COMMON_UI_UNIT_THUMB_LEVEL_AND_ADDITIVELEVEL), unit.level, unit.additiveLevel);
        } else {
            return string.Format(MasterDBManager.GetLocalText(TextTag.COMMON_UI_UNIT_THUMB_LEVEL), unit.level);
        }
    }
}
