/*
 * Moves the stage camera along x, either by dragging a touch with inertia or by easing toward one
 * end of the stage. It also adds a decaying shake offset on top. Init sets the x limits from the
 * stage length. StageMain switches between the forced and touch modes. Each Update applies the
 * chosen movement to m_RelPos, then writes m_RelPos plus the shake offset to the transform.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class StageCamera : MonoBehaviour
{
    private Camera m_Camera;

    private float m_Left;
    private float m_Right;

    private float m_Vel;
    private float m_Pos;
    private float m_PrevPos;

    private float m_ForceMovePos;
    private bool m_IsForceMove;

    private Vector3 m_RelPos;

    private Vector2 m_ShakePos;
    private Vector2 m_ShakeVel;

    private bool m_TouchOK;

    /// <summary>
    /// The camera x is kept one unit inside both stage ends, in the range [1, length-1].
    /// </summary>
    public void Init(float length)
    {
        m_Left = 1f;
        m_Right = length - 1f;
    }

    public void SetForceMoveLeft()
    {
        m_ForceMovePos = m_Left;
        m_IsForceMove = true;
    }

    public void SetForceMoveRight()
    {
        m_ForceMovePos = m_Right;
        m_IsForceMove = true;
    }

    public void SetMouseMove()
    {
        m_IsForceMove = false;
    }

    /// <summary>
    /// The shake starts at a random offset of length 0.5. It gets a velocity at right angles to
    /// that offset, so the spring in Update swings it around instead of only back and forth.
    /// </summary>
    public void Shake()
    {
        m_ShakePos = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * 0.5f;
        m_ShakeVel += new Vector2(-m_ShakePos.y, m_ShakePos.x);
    }

    private void Awake()
    {
        m_Camera = gameObject.GetComponent<Camera>();
    }

    private void Start()
    {
        m_Vel = 0;
        m_Pos = 0;
        m_PrevPos = 0;

        m_RelPos = transform.position;
    }

    private void Update()
    {
        if (m_IsForceMove)
        {
            ForceMove();
        }
        else
        {
            MouseMove();
        }

        // This is a damped spring pulling the offset back toward zero. Velocity keeps 75% each
        // frame, so the shake dies out after a few frames.
        m_ShakeVel *= 0.75f;
        m_ShakePos += m_ShakeVel;
        m_ShakeVel += (Vector2.zero - m_ShakePos) * 0.8f;

        transform.position = m_RelPos + new Vector3(m_ShakePos.x, m_ShakePos.y);
    }

    private void ForceMove()
    {
        m_RelPos.x += (m_ForceMovePos - m_RelPos.x) * 0.1f;
    }

    private void MouseMove()
    {
        // The touch point is made relative to the camera x, so dragging compares positions in the
        // camera's own frame.
        var touchPos = GameInput.GetTouchWorldPosition(m_Camera, -transform.position.z);
        touchPos.x -= transform.position.x;
        var touchScreenPos = GameInput.GetTouchPosition();

        // Without a touch, the 0.95 per-frame decay gives the camera coasting inertia after a
        // release.
        m_Vel *= 0.95f;

        if (GameInput.GetTouchDown())
        {
            // A touch counts only if it starts above 20% of the screen height. A drag that began
            // outside that area never moves the camera.
            m_TouchOK = touchScreenPos.y > Screen.height * 0.2f;
            if (m_TouchOK)
            {
                m_Vel = 0;
                m_Pos = touchPos.x;
                m_PrevPos = touchPos.x;
            }
        }
        else if (GameInput.GetTouchHold())
        {
            if (m_TouchOK)
            {
                m_PrevPos = m_Pos;
                m_Pos = touchPos.x;
                // Velocity is the previous point minus the current one, so the camera moves
                // against the finger and the stage appears to follow the drag.
                m_Vel = m_PrevPos - m_Pos;
            }
        }

        m_RelPos.x = Mathf.Clamp(m_RelPos.x + m_Vel, m_Left, m_Right);
    }
}
