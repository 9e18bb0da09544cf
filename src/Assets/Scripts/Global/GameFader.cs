/*
 * Covers and uncovers the screen in one of two ways: by playing a fade-in or fade-out animator
 * instantiated from prefabs (Main), or by ramping the alpha of a single Image with a timer
 * (Simple). In, Out, InSimple and OutSimple set the mode and direction. Update then advances the
 * running fade each frame and sets m_Type back to None when it finishes. IsEnd reports that, which
 * is how GameSceneManager waits for a fade. After a fade-out the covering object stays active;
 * after a fade-in it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameFader : Singleton<GameFader>
{
    private enum FadeType
    {
        None,
        In,
        Out,
    }
    
    private enum FadeAnimType
    {
        Main,
        Simple,
    }

    /// <summary>
    /// Default Simple fade length; GameSceneManager also passes it as the BGM stop time during a
    /// fade-out.
    /// </summary>
    public const float DEFAULT_FADE_SEC = 0.25f;

    [SerializeField] private GameObject m_PrefFaderIn;
    [SerializeField] private GameObject m_PrefFaderOut;

    private CommonTimer m_Timer;
    private FadeType m_Type;
    private FadeAnimType m_AnimType;
    private Image m_Image;
    private Animator m_AnimFaderIn;
    private Animator m_AnimFaderOut;

    protected override void Awake_()
    {
        DontDestroyOnLoad();
        m_Type = FadeType.None;
        m_Timer = new CommonTimer();
        // Looked up before the prefabs are instantiated below, so it finds the fader's own Image,
        // active or not, and never one inside the prefabs.
        m_Image = gameObject.GetComponentInChildren<Image>(true);
        m_Image.gameObject.SetActive(false);
        Canvas cv = gameObject.GetComponentInChildren<Canvas>();
        m_AnimFaderIn = Util.Instantiate(m_PrefFaderIn, cv.transform, false).GetComponentInChildren<Animator>();
        m_AnimFaderOut = Util.Instantiate(m_PrefFaderOut, cv.transform, false).GetComponentInChildren<Animator>();
        m_AnimFaderIn.gameObject.SetActive(false);
        m_AnimFaderOut.gameObject.SetActive(false);
    }

    private void Update()
    {
        if( m_Type == FadeType.None )
        {
            return;
        }

        switch(m_AnimType)
        {
        case FadeAnimType.Main:
            {
                Animator anim = (m_Type == FadeType.In) ? m_AnimFaderIn : m_AnimFaderOut;
                // The fade counts as done once the state's normalized time reaches 1, the end of
                // its first play.
                if( anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f )
                {
                    // A fade-out leaves its animator object active, so the screen stays covered
                    // until a fade-in replaces it.
                    anim.gameObject.SetActive(m_Type == FadeType.Out);
                    m_Type = FadeType.None;
                }
            }
            break;
        case FadeAnimType.Simple:
            m_Timer.Update();
            Color col = m_Image.color;
            // A fade-in drives alpha with the inverse normalized time and a fade-out with the
            // normalized time, starting from the alphas 1 and 0 set in InSimple and OutSimple.
            col.a = (m_Type == FadeType.In) ? m_Timer.GetInvNrmSec() : m_Timer.GetNrmSec();
            m_Image.color = col;
            if( m_Timer.IsEnd() )
            {
                m_Image.gameObject.SetActive(m_Type == FadeType.Out);
                m_Type = FadeType.None;
            }
            break;
        }
    }

    public static void In()
    {
        GameFader instance = Singleton<GameFader>.GetInstance();
        instance.m_AnimFaderIn.gameObject.SetActive(true);
        instance.m_AnimFaderOut.gameObject.SetActive(false);
        instance.m_AnimFaderIn.Play("fadein");
        instance.m_Type = FadeType.In;
        instance.m_AnimType = FadeAnimType.Main;
    }

    public static void Out()
    {
        GameFader instance = Singleton<GameFader>.GetInstance();
        instance.m_AnimFaderIn.gameObject.SetActive(false);
        instance.m_AnimFaderOut.gameObject.SetActive(true);
        instance.m_AnimFaderOut.Play("fadeout");
        instance.m_Type = FadeType.Out;
        instance.m_AnimType = FadeAnimType.Main;
    }

    public static void InSimple(float sec = DEFAULT_FADE_SEC)
    {
        GameFader instance = Singleton<GameFader>.GetInstance();
        instance.m_Timer.Init(sec);
        Color col = instance.m_Image.color;
        // Only alpha is reset; the RGB set by SetFadeColor is kept.
        col.a = 1.0f;
        instance.m_Image.color = col;
        instance.m_Image.gameObject.SetActive(true);
        instance.m_Type = FadeType.In;
        instance.m_AnimType = FadeAnimType.Simple;
    }

    public static void OutSimple(float sec = DEFAULT_FADE_SEC)
    {
        GameFader instance = Singleton<GameFader>.GetInstance();
        instance.m_Timer.Init(sec);
        Color col = instance.m_Image.color;
        col.a = 0.0f;
        instance.m_Image.color = col;
        instance.m_Image.gameObject.SetActive(true);
        instance.m_Type = FadeType.Out;
        instance.m_AnimType = FadeAnimType.Simple;
    }

    public static bool IsEnd()
    {
        GameFader instance = Singleton<GameFader>.GetInstance();
        // Also true before any fade has started.
        return (instance.m_Type == FadeType.None);
    }

    /// <summary>
    /// Sets the whole color of the Simple image, alpha included; a later InSimple or OutSimple
    /// overrides only the alpha.
    /// </summary>
    public static void SetFadeColor(Color col)
    {
        GameFader instance = Singleton<GameFader>.GetInstance();
        instance.m_Image.color = col;
    }
}
