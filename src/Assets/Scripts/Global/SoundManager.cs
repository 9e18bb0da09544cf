/*
 * Plays music and sound effects through two AudioSources added to its own object, which is kept
 * across scenes, loading clips from Resources by the file names MasterDBManager gives for tags.
 * StopBGM can fade music out in Update. A PlayBGM made during that fade only records the tag and
 * loop flag, and Update starts it when the fade ends. Start takes the volumes from the save data,
 * and m_VolumeBGM keeps the music level that fades and new tracks scale from.
 */
using UnityEngine;

/// <summary>
/// サウンド管理
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	private AudioSource m_SourceBGM;
	private AudioSource m_SourceSE;
	private CommonTimer m_FadeTimer;
	private string m_BGMTag;		// 鳴っているBGM (フェード中はフェード後に鳴らすBGM)
	private bool m_IsLoop;
	private bool m_IsFade;
	private float m_VolumeBGM;

	protected override void Awake_()
	{
		DontDestroyOnLoad();
		m_SourceBGM = gameObject.AddComponent<AudioSource>();
		m_SourceSE = gameObject.AddComponent<AudioSource>();
		m_FadeTimer = new CommonTimer();
		m_BGMTag = string.Empty;
	}

	private void Start()
	{
		// 保存されている音量
		SaveData save = SaveDataManager.GetSaveData();
		SetVolumeBGM(save.volumeBGM);
		SetVolumeSE(save.volumeSE);
	}

	private void Update()
	{
		if( !m_IsFade )
		{
			return;
		}
		bool end = m_FadeTimer.Update();
		// Volume falls linearly from the stored level: halfway through a 2 s fade at 0.8, it is
		// 0.4.
		m_SourceBGM.volume = m_VolumeBGM * m_FadeTimer.GetInvNrmSec();
		if( end )
		{
			m_IsFade = false;
			m_SourceBGM.Stop();
			if( m_BGMTag != string.Empty )
			{
				// フェード中に頼まれたBGM
				PlayBGM_();
			}
		}
	}

	public static void PlaySE(string tag)
	{
		SoundManager self = GetInstance();
		self.m_SourceSE.PlayOneShot(Resources.Load<AudioClip>("Sound/SE/" + MasterDBManager.GetSoundSEFileName(tag)));
	}

	public static void PlayBGM(string tag, bool loop = true)
	{
		SoundManager self = GetInstance();
		// This skips only when the same tag is audible and no fade is pending. During a fade the
		// tag is overwritten, so the last request wins.
		if( !self.m_IsFade && tag == self.m_BGMTag && self.m_SourceBGM.isPlaying )
		{
			// 同じBGMはそのまま
			return;
		}
		self.m_BGMTag = tag;
		self.m_IsLoop = loop;
		if( !self.m_IsFade )
		{
			self.PlayBGM_();
		}
	}

	private void PlayBGM_()
	{
		m_SourceBGM.clip = Resources.Load<AudioClip>("Sound/BGM/" + MasterDBManager.GetSoundBGMFileName(m_BGMTag));
		m_SourceBGM.loop = m_IsLoop;
		m_SourceBGM.volume = m_VolumeBGM;
		m_SourceBGM.Play();
	}

	public static void StopBGM(float fadeSec)
	{
		SoundManager self = GetInstance();
		// Clearing the tag makes a fade end in silence unless PlayBGM comes before it finishes.
		self.m_BGMTag = string.Empty;
		if( fadeSec <= 0.0f || !self.m_SourceBGM.isPlaying )
		{
			self.m_IsFade = false;
			self.m_SourceBGM.Stop();
		}
		else if( !self.m_IsFade )
		{
			// A fade already running keeps its first duration, because a second StopBGM does not
			// restart the timer.
			self.m_IsFade = true;
			self.m_FadeTimer.Init(fadeSec);
		}
	}

	public static string GetCurrentBGMTag()
	{
		return GetInstance().m_BGMTag;
	}

	public static void SetVolumeBGM(float volume)
	{
		SoundManager self = GetInstance();
		self.m_VolumeBGM = volume;
		// Set during a fade, this level lasts only until the next Update scales it again.
		self.m_SourceBGM.volume = volume;
	}

	public static void SetVolumeSE(float volume)
	{
		GetInstance().m_SourceSE.volume = volume;
	}
}
