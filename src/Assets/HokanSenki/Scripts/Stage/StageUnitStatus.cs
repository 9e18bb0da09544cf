/*
 * Holds the combat stats of one unit during a stage, filled by one of three initializers before
 * use. InitPlayer scales master HP and attack by the unit level (via StageUtil.CalcLevelRate) and
 * by its additive level, InitEnemy copies master values directly, and InitTower sets only type,
 * HP, gain and the tower flag. AddDamage is the only code here that lowers hp, and it reports each
 * hit through onDamage, whose getter is private so only this class can invoke it.
 */
using UnityEngine;

/// <summary>
/// ステージ内ユニットデータ
/// </summary>
public class StageUnitStatus : MonoBehaviour {
    /// <summary>ユニット種別</summary>
    public enum Type {
        Player,
        Enemy,
    }

    /// <summary>レベルごとに加算される影響度</summary>
    private const float ADDITIVE_LEVEL_SCALE = 0.04f;

    /// <summary>種別</summary>
    public Type type;
    /// <summary>体力最大値</summary>
    public int hpMax;
    /// <summary>体力</summary>
    public int hp;
    /// <summary>ノックバック回数</summary>
    public int kb;
    /// <summary>攻撃力</summary>
    public int attack;
    /// <summary>攻撃射程距離</summary>
    public int attackReach;
    /// <summary>攻撃範囲</summary>
    public int attackArea;
    /// <summary>最初の攻撃にかかる時間</summary>
    public float attackDelay;
    /// <summary>次の攻撃までの時間</summary>
    public float attackInterval;
    /// <summary>サイズ</summary>
    public float size;
    /// <summary>移動スピード</summary>
    public float speed;
    /// <summary>特殊</summary>
    public int special;
    /// <summary>倒したときの獲得コイン</summary>
    public int gain;
    /// <summary>タワー設定か</summary>
    public bool isTower;
    /// <summary>ダメージが入ったときのコールバック</summary>
    public UnityEngine.Events.UnityAction<bool, bool> onDamage { private get; set; }

    /// <summary>
    /// 味方ユニットで初期化
    /// </summary>
    public void InitPlayer(PlayerUnitMast status, int level, int additiveLevel) {
        // Level 1 gives 0 and level 10 gives 1, e.g. level 5 gives 4/9 ≈ 0.444; Mathf.Lerp clamps
        // t, so levels past 10 act like 10.
        float rate = StageUtil.CalcLevelRate(level);
        // Each additive level adds 4 percent on top of the level curve, e.g. additiveLevel 5 gives
        // 1.2.
        float additiveRate = 1.0f + additiveLevel * ADDITIVE_LEVEL_SCALE;
        type = Type.Player;
        // Example: hpMin 100, hpMax 1000, level 10, additiveLevel 5 gives 1000 * 1.2 = 1200 after
        // rounding.
        hpMax = Mathf.RoundToInt(Mathf.Lerp(status.hpMin, status.hpMax, rate) * additiveRate);
        // Units start at full health.
        hp = hpMax;
        kb = status.kb;
        attack = Mathf.RoundToInt(Mathf.Lerp(status.attackMin, status.attackMax, rate) * additiveRate);
        attackReach = status.attackReach;
        attackArea = status.attackArea;
        // Master timing and speed values are stored at 100 times scale, so 150 becomes 1.5 here,
        // the same as in InitEnemy.
        attackDelay = status.attackDelay * 0.01f;
        attackInterval = status.attackInterval * 0.01f;
        size = status.size;
        speed = status.speed * 0.01f;
        special = status.special;
        // Player units award no coins when defeated.
        gain = 0;
        isTower = false;
    }

    /// <summary>
    /// 敵ユニットで初期化
    /// </summary>
    public void InitEnemy(EnemyUnitMast status) {
        type = Type.Enemy;
        hpMax = status.hp;
        hp = status.hp;
        kb = status.kb;
        attack = status.attack;
        attackReach = status.attackReach;
        attackArea = status.attackArea;
        attackDelay = status.attackDelay * 0.01f;
        attackInterval = status.attackInterval * 0.01f;
        size = status.size;
        speed = status.speed * 0.01f;
        special = status.special;
        gain = status.gain;
        isTower = false;
    }

    /// <summary>
    /// タワー設定で初期化
    /// </summary>
    public void InitTower(Type type, int hp) {
        // Only these four fields are set; attack, reach and the other stats keep whatever values
        // the component already held.
        this.type = type;
        hpMax = hp;
        this.hp = hp;
        gain = 0;
        isTower = true;
    }

    /// <summary>
    /// ユニットへのダメージ加算
    /// </summary>
    /// <param name="attack">与えるダメージ</param>
    /// <param name="forceKB">必ずノックバックするか</param>
    public void AddDamage(int attack, bool forceKB) {
        hp -= attack;
        // Clamp so hp never goes below 0, keeping hpMax minus hp within the real damage taken.
        if (hp < 0) {
            hp = 0;
        }
        // The callback is optional; its first argument is true whenever hp is 0 after the hit,
        // including further hits on a unit already at 0.
        if (onDamage != null) {
            onDamage(hp <= 0, forceKB);
        }
    }

    /// <summary>
    /// 体力が0になっているか
    /// </summary>
    public bool IsDead() {
        // Uses <= to agree with the death flag passed to onDamage.
        return (hp <= 0);
    }
}
