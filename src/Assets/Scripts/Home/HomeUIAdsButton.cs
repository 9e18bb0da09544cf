/// <summary>
/// Shows a button that plays a video advertisement in exchange for 5 gold, then locks itself for a
/// wait period kept in the save data. Start builds the button from its prefab and routes clicks to
/// OnClick, which asks for confirmation and, on Android or iOS with an ad ready, shows the ad. The
/// ad result only sets m_State; Update then pays the reward, starts the wait, saves and shows a
/// result window. LateUpdate calls SetReady every frame, so the label and the interactable state
/// follow the wait timer.
/// </summary>
public class HomeUIAdsButton : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject prefUIAdsButton;
	
	private UISetupObject m_UISetupAdsButton;
	private UnityEngine.UI.Button m_AdsButton;
	private UnityEngine.UI.Text m_AdsButtonText;

	/// <summary>
	/// -1 means idle; ShowCallback sets 0 after a finished or skipped ad, and Update turns that
	/// into the reward.
	/// </summary>
	private int m_State = -1;

	private void Awake()
	{
	}

	private void Start()
	{
		m_UISetupAdsButton = Util.Instantiate(prefUIAdsButton, transform, false).GetComponent<UISetupObject>();
		m_UISetupAdsButton.button.onClick = OnClick;

		m_AdsButton = m_UISetupAdsButton.root.gameObject.GetComponentInChildren<UnityEngine.UI.Button>();
		m_AdsButtonText = m_UISetupAdsButton.text.FindWithKey("text_time").GetComponent<UnityEngine.UI.Text>();

		SetReady();
	}

	private void SetReady()
	{
		SaveData sd = SaveDataManager.GetSaveData();

		if(sd.IsAdsWaitOK())
		{
			m_AdsButton.interactable = UnityEngine.Advertisements.Advertisement.IsReady();
			m_AdsButtonText.text = MasterDBManager.GetLocalText(TextTag.HOME_MENU_SHOP_BUTTON_ADS);
		}
		else
		{
			var span = sd.GetAdsWaitTimeSpan();
			// Whole seconds are split into minutes and seconds for the label, e.g. 125 s gives m =
			// 2 and s = 5.
			int m = ((int)span.TotalSeconds)/60;
			int s = ((int)span.TotalSeconds) - (60 * m);
			m_AdsButtonText.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_HEADER_STAMINA_TIME), m, s);
			m_AdsButton.interactable = false;
		}
	}

	private void Update()
	{
		if(m_State < 0) return;

		if(m_State == 0)
		{
			m_State = 1;
		}

		if(m_State == 1)
		{
			SaveData sd = SaveDataManager.GetSaveData();

			sd.gold += 5;
			sd.SetAdsWait();
			SaveDataManager.Save();

			CommonUIManager.OpenConfirmWindowOK(MasterDBManager.GetLocalText(TextTag.HOME_MENU_STAGESELECT_ADS_BUTTON_RESULT_TITLE), 
				MasterDBManager.GetLocalText(TextTag.HOME_MENU_STAGESELECT_ADS_BUTTON_RESULT_TEXT), null);

			// State goes back to idle before refreshing, so one ad result pays out only once.
			m_State = -1;
			
			SetReady();
		}
	}

	private void LateUpdate()
	{
		SetReady();
	}

	private void OnClick(string value)
	{
		CommonUIManager.OpenConfirmWindowNoYes(
		MasterDBManager.GetLocalText(TextTag.HOME_MENU_STAGESELECT_ADS_BUTTON_TITLE),
		MasterDBManager.GetLocalText(TextTag.HOME_MENU_STAGESELECT_ADS_BUTTON_TEXT),
		(tf) =>
		{
			if(tf)
			{
				if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android ||
					UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
				{
					if(UnityEngine.Advertisements.Advertisement.IsReady())
					{
						var options = new UnityEngine.Advertisements.ShowOptions();
						options.resultCallback = ShowCallback;
						UnityEngine.Advertisements.Advertisement.Show(null, options);
					}
				}
			}
			else
			{
				SetReady();
			}
		}
		);
	}

	private void ShowCallback(UnityEngine.Advertisements.ShowResult res)
	{
		if(res == UnityEngine.Advertisements.ShowResult.Failed)
		{
			m_State = -1;
		}
		else if(res == UnityEngine.Advertisements.ShowResult.Skipped)
		{
			m_State = 0;
		}
		else if(res == UnityEngine.Advertisements.ShowResult.Finished)
		{
			m_State = 0;
		}
	}
}
