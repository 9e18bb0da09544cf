/// <summary>
/// Shows the current party as five unit thumbnails, with three page dots and arrows to switch
/// between the parties kept in the save data. Awake builds the panel, places one thumbnail under
/// each slot tmb_01 to tmb_05 and creates the page dots. Init stores the thumbnail handlers and
/// calls UpdateList, which reloads thumbnails, dot colors and the party number from the save data.
/// Arrow clicks change the current party index, refresh the list, then notify a handler set by
/// SetOnClickArrow. InitStageConfirmWindow reuses the same panel as a stage confirmation showing
/// stage name, stamina and experience.
/// </summary>
public class HomeUIPartySelectList : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject prefUIPartyList;
	public UnityEngine.GameObject prefUIPagePoint;
	public UnityEngine.GameObject prefThumbnail;
	private UISetupObject m_UISetupList;

	private System.Collections.Generic.List<CommonUIUnitThumbnail> m_Thumbnail;
	private System.Collections.Generic.List<UnityEngine.UI.Image> m_PagePoint;
	private UnityEngine.Color m_PageColor;

	private UnityEngine.UI.Text m_TextNo;

	private UnityEngine.Events.UnityAction<CommonUIUnitThumbnail> m_OnClick;
	private UnityEngine.Events.UnityAction<CommonUIUnitThumbnail> m_OnPointerEnter;
	private UnityEngine.Events.UnityAction<CommonUIUnitThumbnail> m_OnPointerExit;

	private UnityEngine.Events.UnityAction<string> m_OnClickArrow;

	/// <summary>
	/// Replaces the handler set in Awake with one that still runs OnClick first, so arrows keep
	/// switching parties, then passes every value on to callback.
	/// </summary>
	public void InitStageConfirmWindow(int stageID, UnityEngine.Events.UnityAction<string> callback)
	{
		m_UISetupList.button.onClick = (value) => 
		{
			OnClick(value); callback(value);
		};

		// Title and stamina texts are format patterns from the master text, filled with the stage
		// ID and the stage's stamina cost.
		m_UISetupList.text.FindWithKey("text_title").GetComponent<UnityEngine.UI.Text>().text =
			string.Format(MasterDBManager.GetLocalText(TextTag.STAGE_NAME),stageID);

		StageMast sm = MasterDBManager.GetStageMast(stageID);

		m_UISetupList.text.FindWithKey("text_stamina").GetComponent<UnityEngine.UI.Text>().text =
			string.Format(MasterDBManager.GetLocalText(TextTag.HOME_MENU_STAGESELECT_STAMINA_TEXT),sm.stamina);

		m_UISetupList.text.FindWithKey("text_exp").GetComponent<UnityEngine.UI.Text>().text =
			StageUtil.CalcStageExp(stageID).ToString();
	}

	public UnityEngine.Animator GetStageConfirmWindowAnimator()
	{
		return m_UISetupList.root.GetComponent<UnityEngine.Animator>();
	}

	public void SetOnClickArrow(UnityEngine.Events.UnityAction<string> callback)
	{
		m_OnClickArrow = callback;
	}

	private void Awake()
	{
		m_UISetupList = Util.Instantiate(prefUIPartyList, transform, false).GetComponent<UISetupObject>();
		m_UISetupList.button.onClick = OnClick;
		m_TextNo = m_UISetupList.text.FindWithKey("text_no").GetComponent<UnityEngine.UI.Text>();

		m_Thumbnail = new System.Collections.Generic.List<CommonUIUnitThumbnail>();

		for(int i = 0; i < 5; i++)
		{
			// Slot names are numbered from 1, so i = 0 finds tmb_01.
			var thumbparent = Util.Find(m_UISetupList.root, string.Format("tmb_{0:00}", i + 1));
			m_Thumbnail.Add(Util.Instantiate(prefThumbnail, thumbparent, false).GetComponent<CommonUIUnitThumbnail>());
		}

		m_PagePoint = new System.Collections.Generic.List<UnityEngine.UI.Image>();
		var pagetra = Util.Find(m_UISetupList.root, "page");
		for (int i = 0; i < 3; i++) {
			UISetupObject setup =
				Util.Instantiate(prefUIPagePoint, pagetra, false).GetComponent<UISetupObject>();
			m_PagePoint.Add(setup.root.GetComponentInChildren<UnityEngine.UI.Image>());
		}
		// The first dot's prefab color is kept as the inactive color that UpdateList restores.
		m_PageColor = m_PagePoint[0].color;
	}

	public void Init(UnityEngine.Events.UnityAction<CommonUIUnitThumbnail> onClick,
		UnityEngine.Events.UnityAction<CommonUIUnitThumbnail> onPointerEnter,
		UnityEngine.Events.UnityAction<CommonUIUnitThumbnail> onPointerExit)
	{
		m_OnClick = onClick;
		m_OnPointerEnter = onPointerEnter;
		m_OnPointerExit = onPointerExit;
		UpdateList();
	}

	public void UpdateList()
	{
		SaveData sd = SaveDataManager.GetSaveData();
		SaveData.Party party = sd.GetCurrentParty();
		for (int i = 0; i < 5; i++) {
			// Each slot is reloaded from party slot i with the handlers given to Init, which may
			// be null.
			m_Thumbnail[i].Init(party.GetUnitID(i), m_OnClick, m_OnPointerEnter, m_OnPointerExit,false);
			m_Thumbnail[i].SetTextDetail(CommonUIUnitThumbnail.Detail.Level);
		}
		int currentPartyIndex = sd.GetCurrentPartyIndex();
		for (int i = 0; i < 3; i++) {
			// Only the dot for the current party turns white; the others go back to the kept
			// color.
			if (i == currentPartyIndex) {
				m_PagePoint[i].color = UnityEngine.Color.white;
			}else{
				m_PagePoint[i].color = m_PageColor;
			}
		}
		// The party index is zero-based, so index 0 is shown as number 1.
		m_TextNo.text = string.Format(MasterDBManager.GetLocalText(TextTag.HOME_MENU_PARTY_NO),currentPartyIndex + 1);
	}

	public int GetThumbnailIndex(int id)
	{
		for(int i = 0; i < 5; i++)
		{
			if(id == m_Thumbnail[i].GetPlayerUnitID()) return i;
		}
		// -1 means no slot shows that unit.
		return -1;
	}

	public int GetThumbnailIndex(CommonUIUnitThumbnail thumb)
	{
		for(int i = 0; i < 5; i++)
		{
			if(thumb == m_Thumbnail[i]) return i;
		}
		return -1;
	}

	public System.Collections.Generic.List<CommonUIUnitThumbnail> GetThumbnailList()
	{
		return m_Thumbnail;
	}

	private void OnClick(string value)
	{
		SoundManager.PlaySE("SE_TAP001");

		SaveData sd = SaveDataManager.GetSaveData();
		switch(value)
		{
		case "left" :
			sd.ChangePartyIndexPrev();
			break;
		case "right" :
			sd.ChangePartyIndexNext();
			break;
		}

		// The list refreshes after any button value, not only the arrows.
		UpdateList();

		if(m_OnClickArrow != null)
		{
			m_OnClickArrow(value);
		}
	}
}
