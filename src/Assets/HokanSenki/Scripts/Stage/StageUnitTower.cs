/*
 * Sets up one of the two towers at the stage ends. Init_ prepares its StageUnitStatus as a tower
 * with the given HP (from the caller for the player, from the stage master data for the enemy). It
 * puts the damage box on that side's damage layer so opposing units can target it, and it spawns
 * an HP label above the tower on the given canvas. A hit only plays a sound here; the label
 * changes only through UpdateHP or RecoverHP.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージ両端のタワー
/// </summary>
public class StageUnitTower : MonoBehaviour {
    /// <summary>体力表示の位置 (タワーからの相対)</summary>
    private static readonly Vector3 TEXT_HP_OFFSET = new Vector3(0.0f, 2.5f, 0.0f);

    public GameObject prefTextHP;

    [SerializeField] private BoxCollider2D m_DamageColl;

    private StageUnitStatus m_Status;
    private Text m_TextHP;

    public int hp {
        get { return m_Status.hp; }
    }

    public int hpMax {
        get { return m_Status.hpMax; }
    }

    /// <summary>
    /// 味方タワーで初期化
    /// </summary>
    public void InitPlayer(int hp, Canvas canvas) {
        Init_(StageUnitStatus.Type.Player, hp, "PlayerDamage", canvas);
    }

    /// <summary>
    /// 敵タワーで初期化
    /// </summary>
    public void InitEnemy(int stageID, Canvas canvas) {
        Init_(StageUnitStatus.Type.Enemy, MasterDBManager.GetStageMast(stageID).hp, "EnemyDamage", canvas);
    }

    private void Init_(StageUnitStatus.Type type, int hp, string damageLayer, Canvas canvas) {
        m_Status = GetComponent<StageUnitStatus>();
        m_Status.InitTower(type, hp);
        m_Status.onDamage = (isDead, forceKB) => SoundManager.PlaySE(SETag.SE_BATTLE_DAMAGE_TOWER);
        m_DamageColl.gameObject.layer = LayerMask.NameToLayer(damageLayer);
        m_TextHP = Util.Instantiate(prefTextHP, transform.position + TEXT_HP_OFFSET, Quaternion.identity, canvas.transform).GetComponent<Text>();
        UpdateHP();
    }

    public void UpdateHP() {
        // The localized format receives hp as {0} and hpMax as {1}.
        m_TextHP.text = string.Format(MasterDBManager.GetLocalText(TextTag.STAGE_TOWER_HP), hp, hpMax);
    }

    public void RecoverHP() {
        m_Status.hp = m_Status.hpMax;
        UpdateHP();
    }
}
