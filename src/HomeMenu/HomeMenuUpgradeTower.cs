/*
 * Tower upgrade screen. Choosing an entry in the tower list stores its index, which is cast to
 * SaveData.Tower.Type. UpdateUpgradeButton then refreshes the level, cost, name and icon. Upgrade
 * checks the level cap and the player's exp, levels the tower up, subtracts the cost and
 * refreshes. The change button switches to the unit upgrade menu, and OnExit saves.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent( typeof( HomeMenuTransition ) )]
public class HomeMenuUpgradeTower : MonoBehaviour
{
	public GameObject					prefTowerSelectList;
	public GameObject					prefUpgrade;
	public GameObject					prefUITowerIcon;

	private HomeUITowerSelectList		m_TowerSelectList;
	private HomeUIUpgrade				m_Upgrade;

	private HomeUITowerIcon				m_TowerIcon;

	/// <summary>
	/// This is the list index, used directly as the tower type. It defaults to 0, which matches the
	/// refresh done in Awake.
	/// </summary>
	private int							m_CurrTowerParamIdx;


	private void Awake()
	{
		// 編成リストを生成.
		m_TowerSelectList = Util.Instantiate( prefTowerSelectList, transform, false ).GetComponent<HomeUITowerSelectList>();

		// 強化を生成.
		m_Upgrade = Util.Instantiate( prefUpgrade, transform, false ).GetComponent<HomeUIUpgrade>();
		// The icon is placed at the upgrade panel's icon anchor, with its local position reset to
		// the anchor itself.
		m_TowerIcon = Util.Instantiate( prefUITowerIcon, m_Upgrade.GetIconNull(), false ).GetComponent<HomeUITowerIcon>();
		m_TowerIcon.transform.localPosition = Vector3.zero;
		// Shows the first tower before any selection is made.
		UpdateUpgradeButton( 0 );

		// コールバックの登録.
		gameObject.GetComponent<HomeMenuTransition>().Init( OnEnter, OnExit );
	}

	private void OnEnter()
	{
		// 編成リストを初期化.
		m_TowerSelectList.Init( OnClickTowerSelectList );

		// 強化の初期化.
		m_Upgrade.Init( OnClickUpgrade, OnClickChange );
		// In this menu, switching to units is enabled and switching to towers is disabled.
		m_Upgrade.SetEnableButtonChangeUnit( true );
		m_Upgrade.SetEnableButtonChangeTower( false );
	}

	private void OnExit()
	{
		SaveDataManager.Save();
	}

	private void Update()
	{
	}


	private void OnClickTowerSelectList( int idx )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		m_CurrTowerParamIdx = idx;
		UpdateUpgradeButton( idx );
	}

	private void OnClickUpgrade()
	{
		Upgrade( m_CurrTowerParamIdx );
	}

	private void OnClickChange()
	{
		HomeMain.ChangeMenu( HomeMain.Menu.UpgradeUnit, false );
	}

	private void UpdateUpgradeButton( int idx )
	{
		var save = SaveDataManager.GetSaveData();
		var saveTower = save.GetTower();

		// List indices map one-to-one to tower type values.
		var type = (SaveData.Tower.Type)idx;

		// 現在レベル.
		int level = saveTower.GetLevel( type );

		// 次のレベルに必要な経験値.
		int exp = saveTower.GetNextLevelExp( type );

		// アップグレードボタンの有効設定.
		m_Upgrade.SetVisibleButtonUpgrade( ! saveTower.IsLevelMax( type ) );
		m_Upgrade.SetEnableButtonUpgrade( exp <= save.exp );

		m_Upgrade.SetTextExp( exp );
		m_Upgrade.SetTextLevel( level, 0 );
		m_Upgrade.SetTextName( type );

		m_TowerIcon.Init( type, null );
	}

	private void Upgrade( int idx )
	{
		var save = SaveDataManager.GetSaveData();
		var saveTower = save.GetTower();

		var type = (SaveData.Tower.Type)idx;

		// 次のレベルに必要な経験値.
		int exp = saveTower.GetNextLevelExp( type );

		// Upgrade checks both conditions itself instead of relying on the button state.
		if ( saveTower.IsLevelMax( type ) )
		{
			// レベルMAXなのでアップグレード出来ない.
			return;
		}
		// exp was read before Levelup, so the cost subtracted is the one for the level just
		// gained.
		if ( save.exp < exp )
		{
			// 経験値が足りてないのでアップグレード出来ない.
			return;
		}

		// レベルアップ.
		saveTower.Levelup( type );

		// 経験値を消費.
		save.exp -= exp;

		// アップグレードボタンを更新する.
		UpdateUpgradeButton( idx );
	}
}
