/*
 * Runs one fighting unit, on a stage or as a home display model, as a three-state machine stepped
 * in FixedUpdate. The unit walks along GetDirection, stops to attack while something on the
 * opposing damage layer overlaps its attack box, and slides back during knockback. InitPlayer or
 * InitEnemy must run first: they set up the sibling StageUnitStatus, the layers and the attack
 * box, and they hook OnDamage into the status.
 */
using UnityEngine;

/// <summary>
/// ステージ内を移動して戦うユニット
/// </summary>
public class StageUnitMover : MonoBehaviour {
    /// <summary>状態</summary>
    private enum Mode {
        /// <summary>
        /// Each value doubles as the index into MOTION, so the enum and that array must stay in the
        /// same order.
        /// </summary>
        Walk,
        Attack,
        KB,
    }

    /// <summary>状態ごとのモーション名</summary>
    private static readonly string[] MOTION = { "Walk", "Attack", "Damage" };
    /// <summary>ノックバックの時間</summary>
    private const float KB_SEC = 0.5f;
    /// <summary>ノックバックの距離</summary>
    private const float KB_LENGTH = 1.0f;
    /// <summary>ボスの大きさ</summary>
    private const float BOSS_SCALE = 1.5f;

    /// <summary>
    /// Init_ rewrites its x offset and width from attackReach; its height and y offset stay as set
    /// on the prefab.
    /// </summary>
    [SerializeField] private BoxCollider2D m_AttackColl;
    [SerializeField] private BoxCollider2D m_DamageColl;

    private StageUnitStatus m_Status;
    private Animator m_Animator;
    /// <summary>
    /// One timer serves both the attack cooldown and the knockback length, and ChangeMode reloads
    /// it on every state change.
    /// </summary>
    private CommonTimer m_Timer = new CommonTimer();
    private Mode m_Mode;
    private int m_TargetMask;
    private int m_KBStep;
    private bool m_IsStage;
    private float m_Length;

    /// <summary>
    /// 味方ユニットで初期化
    /// </summary>
    public void InitPlayer(PlayerUnitMast status, int level, int additiveLevel) {
        m_Status = GetComponent<StageUnitStatus>();
        m_Status.InitPlayer(status, level, additiveLevel);
        Init_("PlayerDamage", "EnemyDamage");
    }

    /// <summary>
    /// 敵ユニットで初期化
    /// </summary>
    public void InitEnemy(EnemyUnitMast status) {
        m_Status = GetComponent<StageUnitStatus>();
        m_Status.InitEnemy(status);
        Init_("EnemyDamage", "PlayerDamage");
    }

    /// <summary>
    /// Needs m_Status initialised beforehand, since it reads attackReach, kb and, through
    /// GetDirection, the unit type.
    /// </summary>
    private void Init_(string damageLayer, string targetLayer) {
        m_Status.onDamage = OnDamage;
        m_Animator = GetComponentInChildren<Animator>();
        m_DamageColl.gameObject.layer = LayerMask.NameToLayer(damageLayer);
        m_TargetMask = 1 << LayerMask.NameToLayer(targetLayer);

        // 攻撃判定は進行方向へ射程の分だけ
        float reach = m_Status.attackReach;
        // The box starts at the unit and reaches forward by attackReach. Reach 4 gives offset x 2
        // and width 4 for a player, and offset x -2 for an enemy.
        m_AttackColl.offset = new Vector2(reach * 0.5f * GetDirection(), m_AttackColl.offset.y);
        m_AttackColl.size = new Vector2(reach, m_AttackColl.size.y);
        // Starting at kb, the top step, means the first HP step crossed triggers a knockback.
        m_KBStep = m_Status.kb;

        // ホームの表示用モデルにはステージが無い
        m_IsStage = (GetComponentInParent<StageMain>() != null);
        if (m_IsStage) {
            m_Length = MasterDBManager.GetStageMast(SaveDataManager.GetSaveData().stageID).length;
        }
        ChangeMode(Mode.Walk);
    }

    public BoxCollider2D GetAttackCollision() {
        return m_AttackColl;
    }

    public BoxCollider2D GetDamageCollision() {
        return m_DamageColl;
    }

    public StageUnitStatus GetUnitStatus() {
        return m_Status;
    }

    /// <summary>
    /// 進行方向 (味方:右 敵:左)
    /// </summary>
    public int GetDirection() {
        return (m_Status.type == StageUnitStatus.Type.Player) ? 1 : -1;
    }

    public void SetBoss() {
        m_Animator.transform.localScale = Vector3.one * BOSS_SCALE;
    }

    public void SetPosition(float x) {
        Vector3 pos = transform.position;
        pos.x = x;
        transform.position = pos;
    }

    private void FixedUpdate() {
        if (m_Status == null || m_Status.IsDead()) {
            return;
        }
        float delta = GameTime.fixedDeltaTime;
        switch (m_Mode) {
        case Mode.Walk:
            if (SearchTarget().Length > 0) {
                ChangeMode(Mode.Attack);
            } else {
                Move(m_Status.speed * delta);
            }
            break;
        case Mode.Attack:
            // 射程内に相手がいる間は止まって攻撃
            Collider2D[] targets = SearchTarget();
            if (targets.Length == 0) {
                ChangeMode(Mode.Walk);
            } else if (m_Timer.FixedUpdate()) {
                Attack(targets);
                m_Timer.Init(m_Status.attackInterval);
                m_Animator.Play(MOTION[(int)Mode.Attack]);
            }
            break;
        case Mode.KB:
            // Moves against GetDirection at KB_LENGTH / KB_SEC = 2 units per second, so about 1
            // unit over the knockback, ignoring targets until it ends.
            Move(-KB_LENGTH / KB_SEC * delta);
            if (m_Timer.FixedUpdate()) {
                ChangeMode(Mode.Walk);
            }
            break;
        }
    }

    private void ChangeMode(Mode mode) {
        m_Mode = mode;
        m_Timer.Init((mode == Mode.KB) ? KB_SEC : m_Status.attackDelay);
        m_Animator.Play(MOTION[(int)mode]);
    }

    private void Move(float length) {
        Vector3 pos = transform.position;
        pos.x += length * GetDirection();
        if (m_IsStage) {
            pos.x = Mathf.Clamp(pos.x, 0.0f, m_Length);
        }
        transform.position = pos;
    }

    private Collider2D[] SearchTarget() {
        Vector2 center = (Vector2)m_AttackColl.transform.position + m_AttackColl.offset;
        return Physics2D.OverlapBoxAll(center, m_AttackColl.size, 0.0f, m_TargetMask);
    }

    /// <summary>
    /// 範囲攻撃なら射程内の全員、そうでなければ一番近い相手に攻撃
    /// </summary>
    private void Attack(Collider2D[] targets) {
        // With attackArea > 0, every found unit is hit and nearest stays null. Otherwise only the
        // unit at the smallest horizontal distance is hit, and the first one found wins a tie.
        StageUnitStatus nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (Collider2D coll in targets) {
            StageUnitStatus target = coll.GetComponentInParent<StageUnitStatus>();
            if (target == null) {
                continue;
            }
            if (m_Status.attackArea > 0) {
                target.AddDamage(m_Status.attack, false);
                continue;
            }
            float distance = Mathf.Abs(target.transform.position.x - transform.position.x);
            if (distance < nearestDistance) {
                nearestDistance = distance;
                nearest = target;
            }
        }
        if (nearest != null) {
            nearest.AddDamage(m_Status.attack, false);
        }
    }

    private void OnDamage(bool isDead, bool forceKB) {
        SoundManager.PlaySE(SETag.SE_BATTLE_DAMAGE_UNIT001);
        if (isDead) {
            Dead();
            return;
        }
        // 体力がkb等分の区切りを越えたらノックバック
        int step = (m_Status.kb > 0) ? Mathf.CeilToInt((float)m_Status.hp * m_Status.kb / m_Status.hpMax) : 0;
        bool isKB = forceKB || (step < m_KBStep);
        m_KBStep = step;
        if (isKB) {
            ChangeMode(Mode.KB);
        }
    }

    private void Dead() {
        // Unhooking and disabling the damage box take the unit out of further hits and out of
        // opposing SearchTarget results at once.
        m_Status.onDamage = null;
        m_DamageColl.enabled = false;
        SoundManager.PlaySE(SETag.SE_BATTLE_DEAD);
        // Only enemies killed on a stage give the player their gain.
        if (m_IsStage && m_Status.type == StageUnitStatus.Type.Enemy) {
            StageMain.AddPlayerResource(m_Status.gain);
        }
        Util.SafeDestroy(gameObject);
    }
}
