/// <summary>
/// Holds the dictionary panel that shows a name and a description for a player or enemy unit. Awake
/// builds the panel from its prefab and caches the model anchor and the two text fields. Init wires
/// the buttons, SetTextPlayer or SetTextEnemy fills the texts from StageUtil, and GetModelNull
/// hands out the anchor where a unit model can be placed.
/// </summary>
public class HomeUIDictionary : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject prefUIDictionary;
	private UISetupObject m_UISetupDictionary;
	private UnityEngine.Transform m_NullModel;
	private UnityEngine.UI.Text m_TextName;
	private UnityEngine.UI.Text m_TextDescription;

	private void Awake()
	{
		m_UISetupDictionary = Util.Instantiate(prefUIDictionary, transform, false).GetComponent<UISetupObject>();

		m_NullModel = m_UISetupDictionary.root.Find("info/unit_link");
		m_TextName = m_UISetupDictionary.text.FindWithKey("text_name").GetComponent<UnityEngine.UI.Text>();
		m_TextDescription = m_UISetupDictionary.text.FindWithKey("text_info").GetComponent<UnityEngine.UI.Text>();
	}

	public void Init(UnityEngine.Events.UnityAction<string> onClick, bool isEnemy)
	{
		m_UISetupDictionary.button.onClick = onClick;

		// The button for the side not on show stays clickable: while enemies are shown only
		// "player" is enabled, and the reverse.
		m_UISetupDictionary.button.FindWithValue("player").GetComponent<UnityEngine.UI.Button>().interactable = isEnemy;
		m_UISetupDictionary.button.FindWithValue("enemy").GetComponent<UnityEngine.UI.Button>().interactable = !isEnemy;
	}

	public UnityEngine.Transform GetModelNull()
	{
		return m_NullModel;
	}

	public void SetTextPlayer(int id)
	{
		m_TextName.text = StageUtil.GetTextPlayerUnitName(id);
		m_TextDescription.text = StageUtil.GetTextPlayerUnitDescription(id);
	}

	public void SetTextEnemy(int id)
	{
		m_TextName.text = StageUtil.GetTextEnemyUnitName(id);
		m_TextDescription.text = StageUtil.GetTextEnemyUnitDescription(id);
	}
}
