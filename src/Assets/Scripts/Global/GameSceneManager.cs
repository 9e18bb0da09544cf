/*
 * Switches between a fixed set of game scenes, either at once or by loading in the background
 * while the screen fades out. LoadSceneAsyncFadeOut starts a held-back async load, a GameFader
 * fade-out and a BGM stop. Update then activates the new scene once the fade has ended and the
 * load has reached its ready point. The previous and current scene types are recorded when a load
 * starts, not when it finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneManager : Singleton<GameSceneManager>
{
	public enum GameSceneType
	{
		Boot,
		Demo,
		Title,
		Home,
		Stage,
		Max,
	}
	private enum State
	{
		None,
		Out,
	}

	// @attention この順番を変えてはならない
	private static readonly string[] gameSceneName =
	{
		"Boot",
		"Demo",
		"Title",
		"Home",
		"Stage",
	};
	
	/// <summary>
	/// Last async load; it is kept after activation, when its progress reaches 1 and IsSceneLoaded
	/// stays true.
	/// </summary>
	private AsyncOperation m_AsyncOP;
	/// <summary>
	/// Max means no scene has been loaded through this class yet.
	/// </summary>
	private GameSceneType m_CurrScene = GameSceneType.Max;
	private GameSceneType m_PrevScene = GameSceneType.Max;
	private State m_State;
	
	private static void SetSceneType(GameSceneType type)
	{
		GameSceneManager instance = Singleton<GameSceneManager>.GetInstance();
		instance.m_PrevScene = instance.m_CurrScene;
		instance.m_CurrScene = type;
	}
	
	public static GameSceneType GetPrevSceneType()
	{
		return Singleton<GameSceneManager>.GetInstance().m_PrevScene;
	}
	
	public static GameSceneType GetCurrSceneType()
	{
		return Singleton<GameSceneManager>.GetInstance().m_CurrScene;
	}
	
	protected override void Awake_()
	{
		DontDestroyOnLoad();
		m_State = State.None;
	}
	
	private void Update()
	{
		switch(m_State)
		{
		case State.Out:
			// フェードが終わって、ロードも終わっていたら、シーンを切り替える
			if( GameFader.IsEnd() && IsSceneLoaded() )
			{
				ChangeScene();
				m_State = State.None;
			}
			break;
		}
	}

	public static bool LoadScene(GameSceneType type)
	{
		if( type < 0 || type >= GameSceneType.Max )
		{
			return false;
		}
		SetSceneType(type);
		SceneManager.LoadScene(gameSceneName[(int)type]);
		return true;
	}

	public static bool LoadSceneAsync(GameSceneType type)
	{
		if( type < 0 || type >= GameSceneType.Max )
		{
			return false;
		}
		// A new async load is refused while the previous one is still loading or a fade-out switch
		// is pending.
		if( IsSceneLoaded() == false )
		{
			return false;
		}
		GameSceneManager instance = Singleton<GameSceneManager>.GetInstance();
		if( instance.m_State != State.None )
		{
			return false;
		}
		SetSceneType(type);
		instance.m_AsyncOP = SceneManager.LoadSceneAsync(gameSceneName[(int)type]);
		// With activation held, Unity stops progress at 0.9 until allowSceneActivation is set,
		// which ChangeScene does.
		instance.m_AsyncOP.allowSceneActivation = false;
		return true;
	}
	
	public static bool IsSceneLoaded()
	{
		GameSceneManager instance = Singleton<GameSceneManager>.GetInstance();
		if( instance.m_AsyncOP == null )
		{
			return true;
		}
		return (instance.m_AsyncOP.progress >= 0.9f);
	}
	
	public static void ChangeScene()
	{
		GameSceneManager instance = Singleton<GameSceneManager>.GetInstance();
		if( instance.m_AsyncOP == null )
		{
			return;
		}
		instance.m_AsyncOP.allowSceneActivation = true;
	}

	public static bool LoadSceneAsyncFadeOut(GameSceneType type)
	{
		bool is_ok = LoadSceneAsync(type);
		if( is_ok )
		{
			GameFader.Out();
			GameSceneManager instance = Singleton<GameSceneManager>.GetInstance();
			instance.m_State = State.Out;
			SoundManager.StopBGM(GameFader.DEFAULT_FADE_SEC);
		}
		return is_ok;
	}
}
