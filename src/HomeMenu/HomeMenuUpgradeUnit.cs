/*
 * Unit upgrade screen. OnEnter fills the selection list from the saved units, selects unit id 1
 * and refreshes. Each refresh updates the panel texts and places the unit model at the panel's
 * model anchor. Upgrade checks the level cap and exp, levels the unit up, subtracts the cost and
 * refreshes. It then tries an evolution unlock and rebuilds the list if one happened. OnExit
 * removes the model and saves.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent( typeof( HomeMenuTransition ) )]
public class HomeMenuUpgradeUnit : MonoBehaviour
{
	public GameObject				prefUnitSelectList;
	public GameObject				prefUpgrade;
	public GameObject				prefUnitModel;

	private HomeUIUnitSelectList	m_UnitSelectList;
	private HomeUIUpgrade			m_Upgrade;
	private HomeUIUnitModel			m_UnitModel;

	/// <summary>
	/// This holds a player unit id, not a list index.
	/// </summary>
	private int						m_CurrPlayerUnitID;


	private void Awake()
	{
		// 編成リストを生成.
		m_UnitSelectList = Util.Instantiate( prefUnitSelectList, transform, false ).GetComponent<HomeUIUnitSelectList>();

		// 強化を生成.
		m_Upgrade = Util.Instantiate( prefUpgrade, transform, false ).GetComponent<HomeUIUpgrade>();
		m_UnitModel = Util.Instantiate( prefUnitModel, transform, false ).GetComponent<HomeUIUnitModel>();

		// コールバックの登録.
		gameObject.GetComponent<HomeMenuTransition>().Init( OnEnter, OnExit );
	}

	private void OnEnter()
	{
		var save = SaveDataManager.GetSaveData();

		// 編成リストを初期化.
		m_UnitSelectList.Init( save.GetUnitList(), OnClickUnitSelectList, null );

		// 強化の初期化.
		m_Upgrade.Init( OnClickUpgrade, OnClickChange );
		m_Upgrade.SetEnableButtonChangeUnit( false );
		m_Upgrade.SetEnableButtonChangeTower( true );
		// Every entry starts on unit id 1, regardless of the previous selection.
		m_CurrPlayerUnitID = 1;
		UpdateUpgradeButton( m_CurrPlayerUnitID );
	}

	private void OnExit()
	{
		m_UnitModel.DeleteModel();

		SaveDataManager.Save();
	}

	private void Update()
	{
	}


	private void OnClickUnitSelectList( CommonUIUnitThumbnail thumb )
	{
		SoundManager.PlaySE( "SE_TAP001" );

		m_CurrPlayerUnitID = thumb.GetPlayerUnitID();
		UpdateUpgradeButton( m_CurrPlayerUnitID );
	}

	private void OnClickUpgrade()
	{
		Upgrade( m_CurrPlayerUnitID );
	}

	private void OnClickChange()
	{
		HomeMain.ChangeMenu( HomeMain.Menu.UpgradeTower, false );
	}

	private void UpdateUpgradeButton( int id )
	{
		var save = SaveDataManager.GetSaveData();
		var saveUnit = save.GetUnit( id );
		// Read before any level-up, so Upgrade subtracts the cost of the level being bought.
		var exp = saveUnit.GetNextLevelExp();

		// アップグレードボタンの有効設定.
		m_Upgrade.SetVisibleButtonUpgrade( ! saveUnit.IsLevelMax() );
		m_Upgrade.SetEnableButtonUpgrade( exp <= save.exp );

		m_Upgrade.SetTextExp( exp );
		// Both the base level and the additive level are passed for display.
		m_Upgrade.SetTextLevel( saveUnit.level, saveUnit.additiveLevel );
		m_Upgrade.SetTextName( id );

		// The world position of the model anchor is converted to the canvas camera's viewport
		// coordinates (0 to 1). CreateModelPlayer runs on every refresh.
		Vector3 viewportPos = GameCanvas.canvasCamera.WorldToViewportPoint( m_Upgrade.GetModelNull().position );
		m_UnitModel.CreateModelPlayer( id, viewportPos );
	}

	private void Upgrade( int id )
	{
		var save = SaveDataManager.GetSaveData();
		var saveUnit = save.GetUnit( id );
		var exp = saveUnit.GetNextLevelExp();

		if ( saveUnit.IsLevelMax() )
		{
			// レベルMAXなのでアップグレード出来ない.
			return;
		}
		// As on the tower screen, the cap and exp checks are repeated here rather than trusting
		// the button state.
		if ( save.exp < exp )
		{
			// 経験値が足りてないのでアップグレード出来ない.
			return;
		}

		// レベルアップ.
		saveUnit.Levelup();

		// 経験値を消費.
		save.exp -= exp;

		// アップグレードボタンを更新する.
		UpdateUpgradeButton( id );


		//============================================
		// 進化ユニット解放処理.
		//============================================
		bool isUnlock = save.UnlockUnitEvolution();
		// An evolution unlock is attempted after every successful level-up. When it reports true,
		// a notice is shown and the list is rebuilt so new entries appear. UpdateDetail runs in
		// every case so thumbnails reflect the new stats.
		if ( isUnlock )
		{
			CommonUIManager.OpenNoticeWindow(
				MasterDBManager.GetLocalText( TextTag.HOME_NOTICE_UPGRADE_UNIT_EVOLUTION_TITLE ),
				MasterDBManager.GetLocalText( TextTag.HOME_NOTICE_UPGRADE_UNIT_EVOLUTION_TEXT ),
				null
			);

			// リストを更新する.
			m_UnitSelectList.Init( save.GetUnitList(), OnClickUnitSelectList, null );
		}
		// LvUPでステータスの変わるモデルについて、リストを更新する.
		m_UnitSelectList.UpdateDetail();
	}
}
