/*
 * Builds the settings panel. Two sliders write BGM and SE volume into the save data and the sound
 * manager on every change. On iPhone, an extra button triggers a purchase restore. The volumes
 * reach storage only through the save done in OnExit.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HomeMenuTransition))]
public class HomeMenuOther : MonoBehaviour
{
	public GameObject prefUIOther;
	public GameObject prefUIRestoreButton;

	private UISetupObject m_UISetupOther;
	private UISetupObject m_UISetupRestoreButton;
	private Slider m_SliderBGM;
	private Slider m_SliderSE;

	void Awake()
	{
		m_UISetupOther = Util.Instantiate( prefUIOther, this.transform, false ).GetComponent< UISetupObject >();

		m_SliderBGM = Util.Find( m_UISetupOther.root, "Slider_bgm" ).GetComponent< Slider >();
		m_SliderSE = Util.Find( m_UISetupOther.root, "Slider_se" ).GetComponent< Slider >();

		m_SliderBGM.onValueChanged.AddListener( ChangeBGM );
		m_SliderSE.onValueChanged.AddListener( ChangeSE );

		SaveData save = SaveDataManager.GetSaveData();

		// The listeners are attached before this, so a restored value that differs from the
		// slider's current one also pushes the volume to SoundManager.
		m_SliderBGM.normalizedValue = save.volumeBGM;
		m_SliderSE.normalizedValue = save.volumeSE;

		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			m_UISetupRestoreButton = Util.Instantiate( prefUIRestoreButton, this.transform, false ).GetComponent< UISetupObject >();
			m_UISetupRestoreButton.button.onClick = OnClickRestoreButton;
		}

		gameObject.GetComponent< HomeMenuTransition >().Init( OnEnter, OnExit );
	}

	void OnEnter()
	{
	}

	void OnExit()
	{
		SaveDataManager.Save();
	}

	void Update ()
	{

	}

	void ChangeBGM( float t )
	{
		SaveData save = SaveDataManager.GetSaveData();
		save.volumeBGM = t;
		SoundManager.SetVolumeBGM( t );
	}

	void ChangeSE( float t )
	{
		SaveData save = SaveDataManager.GetSaveData();
		save.volumeSE = t;
		SoundManager.SetVolumeSE( t );
	}

	void OnClickRestoreButton( string value )
	{
		IAPManager.Restore();
	}
}
