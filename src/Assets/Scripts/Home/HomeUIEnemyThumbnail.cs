/// <summary>
/// One selectable enemy icon in a list. Awake builds the thumbnail from its prefab, hides the cost,
/// detail, gauge and shadow parts, and routes its button to OnClick. Init picks the icon sprite and
/// enables the button only for an enemy that has master data and is marked open in the save data.
/// OnClick passes this thumbnail to the handler given to Init, which can then read GetEnemyUnitID.
/// </summary>
public class HomeUIEnemyThumbnail : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject prefUIThumbnail;
	private UISetupObject m_UISetupThumb;
	private UnityEngine.UI.Image m_Thumb;
	private UnityEngine.UI.Button m_Button;
	private int m_EnemyUnitID;
	private UnityEngine.Events.UnityAction<HomeUIEnemyThumbnail> m_OnClick;

	private void Awake()
	{
		m_UISetupThumb = Util.Instantiate(prefUIThumbnail, transform, false).GetComponent<UISetupObject>();
		m_Thumb = m_UISetupThumb.root.Find("btn/mask/chara").GetComponent<UnityEngine.UI.Image>();
		m_Button = m_UISetupThumb.root.Find("btn").GetComponent<UnityEngine.UI.Button>();
		m_Thumb = m_UISetupThumb.root.Find("btn/mask/chara").GetComponent<UnityEngine.UI.Image>();
		m_UISetupThumb.text.FindWithKey("text_cost").gameObject.SetActive(false);
		m_UISetupThumb.text.FindWithKey("text_detail").gameObject.SetActive(false);
		m_UISetupThumb.root.Find("btn/gauge/base/bar").gameObject.SetActive(false);
		m_UISetupThumb.root.Find("btn/gauge").gameObject.SetActive(false);
		m_UISetupThumb.root.Find("btn/shadow").gameObject.SetActive(false);

		m_UISetupThumb.button.onClick = OnClick;
	}

	public void Init(int id,UnityEngine.Events.UnityAction<HomeUIEnemyThumbnail> onClick)
	{
		EnemyUnitMast eum = MasterDBManager.GetEnemyUnitMast(id);
		SaveData.Enemy ed = SaveDataManager.GetSaveData().GetEnemy(id);
		// Unknown or not yet opened enemies get the placeholder icon unit_icon0000 and a disabled
		// button.
		if (eum == null || !ed.isOpen) {
			m_Thumb.sprite =
				UnityEngine.Resources.Load<UnityEngine.Sprite>("Stage/Icon/unit_icon0000");
			SetButtonInteractable(false);
		} else {
			m_Thumb.sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>(
				string.Format("Stage/Icon/unit_icon{0:0000}",eum.modelID));
			SetButtonInteractable(true);
		}

		m_EnemyUnitID = id;
		m_OnClick = onClick;
	}

	public void OnClick(string value)
	{
		if(m_OnClick == null) return;

		m_OnClick(this);
	}

	public int GetEnemyUnitID()
	{
		return m_EnemyUnitID;
	}

	public void SetButtonInteractable(bool tf)
	{
		m_Button.interactable = tf;
	}
}
