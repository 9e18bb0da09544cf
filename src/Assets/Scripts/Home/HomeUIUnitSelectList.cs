/*
 * Shows the player's units as a sortable, scrolling grid of thumbnails. Init stores the caller's
 * list and callbacks and sorts by ID. Each Sort clears the thumbnails, reorders the list in place,
 * rewinds the scroll and picks the detail text the thumbnails show. Update then creates one
 * thumbnail per frame from the sorted list until all exist, so options set through the SetEnable
 * methods reach only thumbnails created after the call. A button in the list prefab steps to the
 * next sort type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HomeUIUnitSelectList : MonoBehaviour
{
	public enum SortType
	{
		ID,
		New,
		Level,
		Cost,
		Rank,
		Evolution,

		Max
	}

	public GameObject prefUIList;
	public GameObject prefThumbnail;

	//----------------------------------------
	private static string[]	sortTypeText;

	private UISetupObject			m_UISetupList;
	private ScrollRect				m_ScrollRect;
	private Transform				m_Content;
	private Text					m_TextSort;
	private List<SaveData.Unit>		m_UnitList;
	/// <summary>
	/// Index of the next unit to make a thumbnail for; Sort resets it to 0.
	/// </summary>
	private int						m_UnitListIdx;

	private UnityAction<CommonUIUnitThumbnail> m_OnClick;
	private UnityAction<CommonUIUnitThumbnail> m_OnPointerExit;

	private SortType				m_SortType;
	private CommonUIUnitThumbnail.Detail m_UnitDetail;

	private bool					m_IsPartyCheck;
	private bool					m_IsDispDetail		= true;

	private bool					m_IsPurchaseItem;			// SETのアイテム購入を行うかどうか

	//------------------------------------------------------------

	void Awake()
	{
		m_UISetupList = Util.Instantiate(prefUIList, transform, false).GetComponent<UISetupObject>();
		m_ScrollRect  = m_UISetupList.root.Find("unit_list/list_mask").GetComponent<ScrollRect>();
		m_Content	  = m_UISetupList.root.Find("unit_list/list_mask/view/list");
		m_TextSort    = m_UISetupList.text.FindWithKey("text_sort").GetComponent<Text>();

		m_UISetupList.button.onClick = OnClick;

		// Indexed by (int)SortType, so the entries must stay in the enum's order, and Max has no
		// entry; the static array is rebuilt in each Awake.
		sortTypeText = new string[]
		{
			MasterDBManager.GetLocalText(TextTag.HOME_UI_UNIT_SELECT_SORT_ID),
			MasterDBManager.GetLocalText(TextTag.HOME_UI_UNIT_SELECT_SORT_NEW),
			MasterDBManager.GetLocalText(TextTag.HOME_UI_UNIT_SELECT_SORT_LEVEL),
			MasterDBManager.GetLocalText(TextTag.HOME_UI_UNIT_SELECT_SORT_COST),
			MasterDBManager.GetLocalText(TextTag.HOME_UI_UNIT_SELECT_SORT_RANK),
			MasterDBManager.GetLocalText(TextTag.HOME_UI_UNIT_SELECT_SORT_EVOLUTION)
		};
	}

	public void Init(List<SaveData.Unit> playerUnitList,
					 UnityAction<CommonUIUnitThumbnail> onClick = null,
					 UnityAction<CommonUIUnitThumbnail> onPointerExit = null)
	{
		// The list is kept by reference, so sorting also reorders the caller's list.
		m_UnitList = playerUnitList;
		m_OnClick = onClick;
		m_OnPointerExit = onPointerExit;
		Sort(SortType.ID);
		m_SortType = SortType.ID;
	}

	public void SetEnablePartyCheck(bool tf)
	{
		m_IsPartyCheck = tf;
	}

	public void SetEnableDispDetail(bool tf)
	{
		m_IsDispDetail = tf;
	}

	// SETアイテムの表示を行うかどうか
	public void SetEnablePurchaseItem(bool tf)
	{
		m_IsPurchaseItem = tf;
	}

	public void Sort(SortType type)
	{
		DeleteAllElement();

		m_UnitListIdx = 0;
		m_SortType = type;
		m_TextSort.text = sortTypeText[(int)type];
		m_ScrollRect.normalizedPosition = Vector2.zero;

		switch (type)
		{
		case SortType.ID:
			m_UnitList.Sort(Compare_ID);
			m_UnitDetail = CommonUIUnitThumbnail.Detail.Level;
			break;
		case SortType.New:
			m_UnitList.Sort(Compare_New);
			m_UnitDetail = CommonUIUnitThumbnail.Detail.Level;
			break;
		case SortType.Level:
			m_UnitList.Sort(Compare_Level);
			m_UnitDetail = CommonUIUnitThumbnail.Detail.Level;
			break;
		case SortType.Cost:
			m_UnitList.Sort(Compare_Cost);
			m_UnitDetail = CommonUIUnitThumbnail.Detail.Level;
			break;
		case SortType.Rank:
			m_UnitList.Sort(Compare_Rank);
			m_UnitDetail = CommonUIUnitThumbnail.Detail.Level;
			break;
		case SortType.Evolution:
			m_UnitList.Sort(Compare_Evolution);
			m_UnitDetail = CommonUIUnitThumbnail.Detail.Evolution;
			break;
		}
	}

	private int Compare_ID(SaveData.Unit a, SaveData.Unit b)
	{
		// Ascending by id; every other comparer falls back to it on a tie.
		return a.id - b.id;
	}

	private int Compare_New(SaveData.Unit a, SaveData.Unit b)
	{
		// New units map to 0 and the rest to 1, so new units come first; e.g. a new and b not
		// gives -1, and a sorts earlier.
		int diff = (a.isNew ? 0 : 1) - (b.isNew ? 0 : 1);
		if (diff == 0)
		{
			diff = Compare_ID(a, b);
		}
		return diff;
	}

	private int Compare_Cost(SaveData.Unit a, SaveData.Unit b)
	{
		int diff = a.cost - b.cost;
		if (diff == 0)
		{
			diff = Compare_ID(a, b);
		}
		return diff;
	}

	public int Compare_Level(SaveData.Unit a, SaveData.Unit b)
	{
		// 一番進化段階が高いもの＋最も追加Lvが大きい物を一番上に表示するように
		int diff = b.level - a.level;
		// b minus a sorts descending: a at level 5 and b at level 3 give -2, so a comes first;
		// equal levels fall back to additiveLevel, then id.
		if (diff == 0)
		{
			diff = b.additiveLevel - a.additiveLevel;
		}
		if (diff == 0)
		{
			diff = Compare_ID(a, b);
		}
		return diff;
	}

	public int Compare_Rank(SaveData.Unit a, SaveData.Unit b)
	{
		int diff = b.rank - a.rank;		// ReverseOrder
		if (diff == 0)
		{
			diff = Compare_ID(a, b);
		}
		return diff;
	}

	public int Compare_Evolution(SaveData.Unit a, SaveData.Unit b)
	{
		// Orders exactly like ID; for this sort type Sort differs only in showing evolution
		// details on the thumbnails.
		return Compare_ID(a, b);
	}

	void Update()
	{
		// At most one thumbnail is created per frame, and once the index reaches the list count
		// nothing more happens until Sort resets it.
		if (m_UnitListIdx >= m_UnitList.Count)
		{
			return;
		}

		var thumbnail = Util.Instantiate(prefThumbnail, m_Content, false).GetComponent<CommonUIUnitThumbnail>();
		thumbnail.Init(m_UnitList[m_UnitListIdx].id, m_OnClick, null, m_OnPointerExit, m_IsPurchaseItem);
		thumbnail.SetTextDetail(m_UnitDetail);
		if (m_IsPartyCheck)
		{
			UpdatePartyCheck(thumbnail);
		}
		thumbnail.SetEnableHoldDetailMessage(m_IsDispDetail);
		
		m_UnitListIdx++;
	}

	public void UpdateDetail()
	{
		// Reapplies the current detail mode to the thumbnails that already exist; inactive ones
		// are not included.
		var thumbnails = m_Content.GetComponentsInChildren<CommonUIUnitThumbnail>();
		if (thumbnails == null)
		{
			return;
		}

		for (int i = 0; i < thumbnails.Length; i++)
		{
			thumbnails[i].SetTextDetail(m_UnitDetail);
		}
	}

	private void UpdatePartyCheck(CommonUIUnitThumbnail thumb)
	{
		var saveData = SaveDataManager.GetSaveData();
		thumb.SetVisibleCheck(saveData.IsPartyUnit(thumb.GetPlayerUnitID()));
	}
	
	public void UpdatePartyCheckAll()
	{
		if (!m_IsPartyCheck)
		{
			return;
		}

		// Unlike UpdateDetail, this also covers inactive thumbnails, and it does nothing unless
		// party checking is enabled.
		var thumbnails = m_Content.GetComponentsInChildren<CommonUIUnitThumbnail>(true);
		for (int i = 0, num = thumbnails.Length; i < num; i++)
		{
			UpdatePartyCheck(thumbnails[i]);
		}
	}

	public void StopMovement()
	{
		m_ScrollRect.enabled = false;
	}

	public void StartMovement()
	{
		m_ScrollRect.enabled = true;
		// OnDrag中にスクロールを停止されるとOnEndDrag()が呼ばれずにアイコンが動いてしまわないように
		// OnEndDrag()の補完
		m_ScrollRect.OnEndDrag(new PointerEventData(GameCanvas.eventSystem));
	}

	//------------------------------------------------------------

	private void DeleteAllElement()
	{
		// Destroy is deferred to the end of the frame, so the children keep their indices during
		// this loop.
		int size = m_Content.childCount;
		for (int i = 0; i < size; i++)
		{
			Destroy(m_Content.GetChild(i).gameObject);
		}
	}
	
	//------------------------------------------------------------
	private void OnClick(string value)
	{
		SoundManager.PlaySE("SE_TAP001");

		// Steps through the sort types and wraps: Evolution (5) plus 1 is 6, and 6 mod Max (6) is
		// 0, which is ID again; the button value is ignored.
		m_SortType = (SortType)(((int)m_SortType + 1) % (int)SortType.Max);
		Sort(m_SortType);
	}
}
