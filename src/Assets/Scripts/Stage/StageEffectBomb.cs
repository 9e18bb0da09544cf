/*
 * Plays a bomb effect that sweeps across the stage and then ends with a burst. Init starts a
 * 0.1-second timer and spawns the moving effect at x=0. Update lerps it toward x=length until the
 * timer ends. One second later, BombEnd swaps it for the end effect and destroys this object after
 * another second.
 */
using UnityEngine;
using UnityEngine.Events;

public class StageEffectBomb : MonoBehaviour
{
    private const float ANIM_SEC = 0.1f;

    public GameObject prefEffBomb;
    public GameObject prefEffBombEnd;

    private CommonTimer m_Timer;
    private GameObject m_EffBomb;
    private float m_BaseX;
    private float m_TargetX;
    private float m_Step;

    public void Init(float length)
    {
        m_Timer = new CommonTimer();
        m_Timer.Init(ANIM_SEC);
        m_Step = 0;

        m_BaseX = 0f;
        m_TargetX = length;
        m_EffBomb = Util.Instantiate(prefEffBomb, new Vector3(0, 0.2f, -50f), Quaternion.identity, transform);
    }

    void Update()
    {
        // m_Step only goes from 0 to 1, so the sweep runs once.
        if (m_Step == 0)
        {
            var prev = m_Timer.IsEnd();
            m_Timer.Update();
            var pos = m_EffBomb.transform.position;
            pos.x = Mathf.Lerp(m_BaseX, m_TargetX, m_Timer.GetNrmSec());
            m_EffBomb.transform.position = pos;

            // Comparing against prev catches the single frame where the timer finishes. This means
            // the delayed BombEnd is queued only once.
            if (m_Timer.IsEnd() && !prev)
            {
                m_Step++;
                Util.DelayMethod(1.0f, () =>
                {
                    BombEnd();
                });
            }
        }
    }

    private void BombEnd()
    {
        Util.SafeDestroy(m_EffBomb);
        Util.Instantiate(prefEffBombEnd, m_EffBomb.transform.position, Quaternion.identity, transform);
        Util.DelaySafeDestroyGameObject(1.0f, gameObject);
    }
}
