/// <summary>
/// Fills a scrolling list with one enemy thumbnail per entry of a given enemy list. Init stores the
/// list and the click handler, destroys the existing children and resets the index. Update then
/// adds one thumbnail per frame until the index reaches the list's count. StopMovement and
/// StartMovement switch the scroll view off and on.
/// </summary>
public class HomeUIEnemySelectList : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject prefUIList;
	public UnityEngine.GameObject prefThumbnail;
	private UISetupObject m_UISetupList;
	private UnityEngine.UI.ScrollRect m_ScrollRect;
	private UnityEngine.Transform m_Content;

	private System.Collections.Generic.List<SaveData.Enemy> m_UnitList;
	private int m_UnitListIdx;
	private UnityEngine.Events.UnityAction<HomeUIEnemyThumbnail> m_OnClick;

	private void Awake()
	{
		m_UISetupList = Util.Instantiate(prefUIList, transform, false).GetComponent<UISetupObject>();
		m_ScrollRect = m_UISetupList.root.Find("unit_list/list_mask").GetComponent<UnityEngine.UI.ScrollRect>();

		m_Content = m_UISetupList.root.Find("unit_list/list_mask/view/list");

		m_UISetupList.root.Find("btn_sort").gameObject.SetActive(false);
		m_UISetupList.root.Find("base_deco").gameObject.SetActive(false);
	}

	public void Init(System.Collections.Generic.List<SaveData.Enemy> enemyUnitList,
		UnityEngine.Events.UnityAction<HomeUIEnemyThumbnail> onClick = null)
	{
		m_UnitList = enemyUnitList;
		m_OnClick = onClick;

		DeleteAllElement();

		m_UnitListIdx = 0;
	}

	private void Update()
	{
		// m_UnitList is only set by Init, so Init has to run before this Update reads its count.
		if(m_UnitListIdx >= m_UnitList.Count) return;

		HomeUIEnemyThumbnail t = Util.Instantiate(prefThumbnail, m_Content, false).GetComponent<HomeUIEnemyThumbnail>();
		t.Init(m_UnitList[m_UnitListIdx].id, m_OnClick);

		m_UnitListIdx++;
	}

	public void StopMovement()
	{
		m_ScrollRect.enabled = false;
	}

	public void StartMovement()
	{
		m_ScrollRect.enabled = true;
		// Sending an end-drag event after re-enabling clears the dragging state of a drag that was
		// under way when the scroll view was switched off.
		m_ScrollRect.OnEndDrag(new UnityEngine.EventSystems.PointerEventData(GameCanvas.eventSystem));
	}

	private void DeleteAllElement()
	{
		int num = m_Content.childCount;
		for (int i = 0; i < num; i++) {
			UnityEngine.Object.Destroy(m_Content.GetChild(i).gameObject);
		}
	}
}
