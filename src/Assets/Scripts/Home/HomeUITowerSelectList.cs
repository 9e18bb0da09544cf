/*
 * Fills a scrolling list with one HomeUITowerIcon per tower type and lets callers freeze or resume
 * its scrolling. Awake instantiates the list prefab and finds its ScrollRect and content, and Init
 * rebuilds the icons, each wired to the same click callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HomeUITowerSelectList : MonoBehaviour
{
	public GameObject	prefUIList;
	public GameObject	prefUIIcon;

	//----------------------------------------
	private UISetupObject	m_UISetupList;
	private ScrollRect		m_ScrollRect;
	private Transform		m_Content;

	private UnityAction<int> m_OnClick;

	//------------------------------------------------------------

	void Awake()
	{
		m_UISetupList = Util.Instantiate(prefUIList, transform, false).GetComponent<UISetupObject>();
		m_ScrollRect  = m_UISetupList.root.Find("base_list/list_mask").GetComponent<ScrollRect>();
		m_Content	  = m_UISetupList.root.Find("base_list/list_mask/view/list");
	}

	public void Init(UnityAction<int> onClick)
	{
		// 全て削除
		int size = m_Content.childCount;
		for (int i = 0; i < size; i++)
		{
			// Destroy is deferred to the end of the frame, so childCount and the child indices
			// stay stable during this loop.
			Destroy(m_Content.GetChild(i).gameObject);
		}
		
		const int TYPE_MAX = (int)SaveData.Tower.Type.Max;
		// Types run from 0 up to but not including Max; e.g. a Max of 3 gives icons for 0, 1 and
		// 2.
		for (int i = 0; i < TYPE_MAX; i++)
		{
			var icon = Util.Instantiate(prefUIIcon, m_Content, false).GetComponent<HomeUITowerIcon>();
			icon.Init((SaveData.Tower.Type)i, onClick);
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
}
