/*
 * Runs the home screen: it builds the background, header and footer once, then swaps full-screen
 * menu prefabs through a four-state machine driven from Update. The static ChangeMenu records the
 * title, background colour and target prefab, and sets m_IsMenuChange. The Wait state sees that
 * flag and walks through MenuClose, MenuCreate and MenuOpen before returning to Wait. Raycasts on
 * the header, footer and existing menus stay off from the request until Wait is entered again.
 * Each entry into Wait re-checks tutorial progress, limits the footer buttons, shows at most one
 * pending notice and sets the home BGM.
 */
using UnityEngine;

/// <summary>
/// ホームメニュー全般を切り替えたりする
/// </summary>
public class HomeMain : Singleton<HomeMain> 
{
    /// <summary>
    /// Prefabs assigned in the Inspector; ChangeMenu maps each Menu value to one of the prefMenu
    /// fields, while prefBG, prefHeader and prefFooter are instantiated once in Start.
    /// </summary>
    public GameObject prefBG;
    public GameObject prefHeader;
    public GameObject prefFooter;
    public GameObject prefMenuStageSelect;
    public GameObject prefMenuParty;
    public GameObject prefMenuUpgradeUnit;
    public GameObject prefMenuUpgradeTower;
    public GameObject prefMenuDictionaryPlayer;
    public GameObject prefMenuDictionaryEnemy;
    public GameObject prefMenuShop;
    public GameObject prefMenuGacha;
    public GameObject prefMenuStory;
    public GameObject prefMenuOther;

	/// <summary>
	/// Created in Start; ChangeMenu_, SetAllBlocksRaycasts_ and the visibility setters use them
	/// without null checks, so none of them may run before Start.
	/// </summary>
	private HomeBG		m_BG;
    private HomeHeader  m_Header;
    private HomeFooter  m_Footer;
    
    // モード管理
    private ActMode<Mode> m_ActMode;
    /// <summary>
    /// Switch cycle: Wait until a change is flagged, MenuClose until the old menu's close animation
    /// ends, MenuCreate to instantiate the next one, MenuOpen until its open animation ends, then
    /// Wait again.
    /// </summary>
    private enum Mode
    {
        Wait = 0,
		MenuClose,
		MenuCreate,
		MenuOpen,
    }

    // 選択肢
    public enum Menu
    {
        None = 0,
        StageSelect,
        Party,
        UpgradeUnit,
        UpgradeTower,
        DictionaryPlayer,
        DictionaryEnemy,
        Shop,
        Gacha,
        Story,
        Other,
    }
    /// <summary>
    /// Static, so a value set through SetStartupMenuSetting before the scene loads is read by
    /// Start; Start and TutorialCheck can also overwrite it, and that overwrite outlives this
    /// instance.
    /// </summary>
    private static Menu startupMenu = Menu.StageSelect;
    private static bool startupFooterVisible = true;

	// 表示するメニュー
	private HomeMenuTransition[] m_Menu;
	/// <summary>
	/// Two slots used alternately: MenuClose destroys the menu in slot m_MenuIdx, then MenuCreate
	/// flips the index with 1 - m_MenuIdx (0 becomes 1, 1 becomes 0) and fills that slot.
	/// </summary>
	private int m_MenuIdx;

    // タイトル
    private TextTag     m_MenuTitle;

    // 次のメニュー
    private GameObject  m_MenuPrefab;
    
    // 切り替え途中か
    private bool m_IsMenuChange;

    /// <summary>
    /// スタートアップメニュー設定
    /// </summary>
    public static void SetStartupMenuSetting(Menu menu, bool isFooterVisible)
    {
        startupMenu = menu;
        startupFooterVisible = isFooterVisible;
    }

    /// <summary>
    /// Restores the values the static fields start with: stage select, with the footer shown.
    /// </summary>
    public static void SetStartupMenuDefaultSetting()
    {
        startupMenu = Menu.StageSelect;
        startupFooterVisible = true;
    }

    /// <summary>
    /// 初期化
    /// </summary>
	void Start()
	{
        // 背景の初期化
		m_BG = Util.Instantiate(prefBG, transform, false).GetComponent<HomeBG>();
		m_BG.transform.position = m_BG.transform.position + new Vector3(100f,0);

		// ヘッダー、フッターの初期化
		Transform canvas_tr = GameCanvas.canvas.transform;
		// Header and footer are parented to the game canvas rather than this object, which is why
		// OnDestroy destroys them explicitly; the background is a child of this transform.
		m_Header = Util.Instantiate(prefHeader, canvas_tr, false).GetComponent<HomeHeader>();
		m_Footer = Util.Instantiate(prefFooter, canvas_tr, false).GetComponent<HomeFooter>();
		m_Header.Init(OnClickHeader);
		m_Footer.Init(OnClickFooter);
        m_Footer.SetVisible(startupFooterVisible);

		// メニュー群の初期化
		m_Menu = new HomeMenuTransition[2];
		m_MenuIdx = 0;

		// チュートリアル
		TutorialCheck();
        // The first TutorialCheck may already have advanced progress, so this test sees the
        // updated step; at steps 02 and 03 the home screen opens on the gacha menu, and because
        // startupMenu is static this choice persists into later scene loads until something resets
        // it.
        SaveData save_data = SaveDataManager.GetSaveData();
        if (save_data.GetTutorial().progress == SaveData.Tutorial.Progress.Tutorial02 || 
            save_data.GetTutorial().progress == SaveData.Tutorial.Progress.Tutorial03)
        {
            startupMenu = Menu.Gacha;
        }

		// モード管理
		m_ActMode = new ActMode<Mode>(ActExec);
		// Must be created before ChangeMenu below, because that call only raises a flag that this
		// state machine acts on when Update calls Exec.
		m_ActMode.Init(Mode.Wait);

        // メニュー初期化
        ChangeMenu(startupMenu);

        // フェードイン
        GameFader.In();

		// Second pass after the startup menu is requested; progress may have moved in the first
		// pass, so the conditions are evaluated again and saved.
		TutorialCheck();
    }

    /// <summary>
    /// チュートリアルのチェック
    /// </summary>
    void TutorialCheck()
    {
        SaveData save_data =  SaveDataManager.GetSaveData();
        SaveData.Tutorial tutorial = save_data.GetTutorial();
        // A finished tutorial enables every footer button and returns before the progress checks
        // and the save below.
        if (tutorial.isTutorialEnd)
        {
            m_Footer.SetEnableButton(HomeFooter.ButtonFlag.All);
            return;
        }
        // Calls AddProgress once when the current step's goal is met in save data: stage 1 cleared
        // for 01, unit 2 unlocked for 03, story 3 ended for 04, stage 2 cleared for 05. Step 02
        // advances only in CheckMessage, and step 06 just points the startup menu at stage select.
        switch (tutorial.progress)
        {
        case SaveData.Tutorial.Progress.Tutorial01:
            if (save_data.GetStage(1).clearCount > 0)
            {
                tutorial.AddProgress();
            }
            break;
        case SaveData.Tutorial.Progress.Tutorial02:
            break;
        case SaveData.Tutorial.Progress.Tutorial03:
            if (save_data.GetUnit(2).IsUnlock())
            {
                tutorial.AddProgress();
            }
            break;
        case SaveData.Tutorial.Progress.Tutorial04:
            if (save_data.GetStory(3).isEnd)
            {
                tutorial.AddProgress();
            }
            break;
        case SaveData.Tutorial.Progress.Tutorial05:
            if (save_data.GetStage(2).clearCount > 0)
            {
                tutorial.AddProgress();
            }
            break;
        case SaveData.Tutorial.Progress.Tutorial06:
            startupMenu = Menu.StageSelect;
            break;
        }

        // Reads the step again after the first switch, so the footer buttons match whatever step
        // AddProgress produced, not the one the method started with.
        switch (tutorial.progress)
        {
        case SaveData.Tutorial.Progress.Tutorial01:
            m_Footer.SetEnableButton(HomeFooter.ButtonFlag.Home);
            break;
        case SaveData.Tutorial.Progress.Tutorial02:
        case SaveData.Tutorial.Progress.Tutorial03:
            m_Footer.SetEnableButton(HomeFooter.ButtonFlag.Gacha);
            break;
        case SaveData.Tutorial.Progress.Tutorial04:
            m_Footer.SetEnableButton(HomeFooter.ButtonFlag.Home | HomeFooter.ButtonFlag.Party | HomeFooter.ButtonFlag.Option);
            break;
        case SaveData.Tutorial.Progress.Tutorial05:
            m_Footer.SetEnableButton(HomeFooter.ButtonFlag.All);
            break;
        case SaveData.Tutorial.Progress.Tutorial06:
            m_Footer.SetEnableButton(HomeFooter.ButtonFlag.All);
            break;
        default:
            m_Footer.SetEnableButton(HomeFooter.ButtonFlag.All);
            break;
        }

        // Saved on every call that gets this far, whether or not progress changed.
        SaveDataManager.Save();
    }

    /// <summary>
    /// 表示するメッセージのチェック
    /// </summary>
    void CheckMessage()
    {
        // Opens at most one window per call; the checks run in priority order and each return
        // skips the rest.
        SaveData save_data = SaveDataManager.GetSaveData();

        // チュートリアル
        SaveData.Tutorial tutorial = save_data.GetTutorial();
        if (tutorial.progress == SaveData.Tutorial.Progress.Tutorial02)
        {
            tutorial.AddProgress();
            SaveDataManager.Save();
            CommonUIManager.OpenNoticeWindow
            (
                MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_GACHA_TUTORIAL_TITLE),
                MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_GACHA_TUTORIAL_TEXT),
				null
            );
            return;
        }
        if (tutorial.progress == SaveData.Tutorial.Progress.Tutorial06)
        {
            tutorial.AddProgress();
            // Finishes the tutorial with a 100 gold bonus; progress is advanced before saving, so
            // a later call no longer matches this step.
            save_data.gold += 100;
            SaveDataManager.Save();
            CommonUIManager.OpenNoticeWindow
                (
                MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_TUTORIAL_END_TITLE),
                MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_TUTORIAL_END_TEXT),
                null
                );
            return;
        }

        // 新ユニット開放メッセージ
        bool unlockUnit = SaveDataManager.GetSaveData().UnlockUnitStageClear();
        if (unlockUnit)
        {
            CommonUIManager.OpenNoticeWindow
            (
                MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_NEW_UNIT_TITLE),
                MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_NEW_UNIT_TEXT),
				null
            );
            return;
        }

        // 「モンエボガチャ」をやり直すかのメッセージ
        if (m_MenuPrefab != prefMenuGacha && startupMenu != Menu.Gacha && save_data.gachaResultList.Count > 0)
        {
            CommonUIManager.OpenConfirmWindowOK
            (
                MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_GACHA_RETRY_TITLE),
                MasterDBManager.GetLocalText(TextTag.HOME_NOTICE_GACHA_RETRY_TEXT),
                () =>
                {
                    ChangeMenu(Menu.Gacha);
                }
            );
            return;
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
        // Menus, header and footer live under the canvas rather than this object, so they are
        // destroyed here; the menu slots may be null when passed.
        for(int i = 0; i < 2; ++i)
        {
            Util.SafeDestroyGameObject(m_Menu[i]);
        }

        Util.SafeDestroyGameObject(m_Header);
        Util.SafeDestroyGameObject(m_Footer);
    }

    /// <summary>
    /// 実行
    /// </summary>
    void Update()
    {
        // The header refreshes every frame, before the state machine advances.
        m_Header.UpdateUI();
        m_ActMode.Exec();
    }

    /// <summary>
    /// 実行内容
    /// </summary>
    void ActExec(Mode mode, ActMode.eActID act)
    {
        // Dispatches on mode; each handler then branches on the phase id (Init, Check, Exec) that
        // ActMode passes in.
        switch(mode)
        {
            case Mode.Wait:
                ActExec_Wait(act);
                break;
            case Mode.MenuClose:
                ActExec_MenuClose(act);
                break;
            case Mode.MenuCreate:
                ActExec_MenuCreate(act);
                break;
            case Mode.MenuOpen:
                ActExec_MenuOpen(act);
                break;
        }
    }

    /// <summary>
    /// 待機
    /// </summary>
    void ActExec_Wait(ActMode.eActID act)
    {
        switch(act)
        {
            case ActMode.eActID.Init:
                // Entering Wait ends any switch: the flag is cleared and raycasts are turned back
                // on, then tutorial state, footer buttons and pending messages are refreshed.
                EndChangeMenu();
				TutorialCheck();
                m_Footer.UpdateVisibleButtonNew();
                CheckMessage();
                
				// BGM
				if (m_MenuPrefab != prefMenuStory)
				{
					// The story menu keeps whatever BGM is playing; other menus stop a different
					// track, passing 0.25f, before PlayBGM, which is called even when the home
					// track is already current.
					string bgmTag = "BGM_HOME";
					if (bgmTag != SoundManager.GetCurrentBGMTag())
					{
						SoundManager.StopBGM(0.25f);
					}
					SoundManager.PlayBGM(bgmTag, true);
				}
                break;

            case ActMode.eActID.Check:
                // Polls the flag set by ChangeMenu_; because ChangeMenu_ rejects requests while
                // the flag is set, only one switch runs at a time.
                if(m_IsMenuChange)
                {
                    m_ActMode.ChangeReq(Mode.MenuClose);
                }
                break;

            case ActMode.eActID.Exec:
                // Android back returns to stage select only when the footer is visible with its
                // Home button enabled, no confirm or notice window is open, and stage select is
                // not already the target.
                if ( GameInput.GetKeyDownAndroidBack() && m_Footer.IsVisible() && m_Footer.GetEnableButton(HomeFooter.ButtonType.Home) 
					&& !CommonUIManager.IsOpenConfirmWindow() && !CommonUIManager.IsOpenNoticeWindow() && m_MenuPrefab != prefMenuStageSelect)
                {
                    // HOMEに戻る
                    ChangeMenu(Menu.StageSelect);
                }
                break;
        }
    }

	/// <summary>
	/// メニュー閉める
	/// </summary>
	void ActExec_MenuClose(ActMode.eActID act)
	{
		switch(act)
		{
            case ActMode.eActID.Init:
			    // 退く
				if (m_Menu[m_MenuIdx] != null)
				{
					// Exit runs before Close on the outgoing menu; when there is no current menu,
					// as on the first switch, the Check branch moves straight on.
					m_Menu[m_MenuIdx].Exit();
					m_Menu[m_MenuIdx].Close();
				}
                break;

			case ActMode.eActID.Check:
				// 閉じ終わった
				if (m_Menu[m_MenuIdx] != null)
				{
					// The old menu is destroyed only after its close animation reports done, and
					// only then does creation start.
					if (m_Menu[m_MenuIdx].IsAnimEnd())
					{
						Destroy(m_Menu[m_MenuIdx].gameObject);
						m_ActMode.ChangeReq(Mode.MenuCreate);
					}
				}
                else
                {
                    m_ActMode.ChangeReq(Mode.MenuCreate);
                }
				break;
		}
	}

	/// <summary>
	/// メニュー作る
	/// </summary>
	void ActExec_MenuCreate(ActMode.eActID act)
	{
		switch(act)
		{
            case ActMode.eActID.Init:
				// タイトル
				m_Header.SetTitle(MasterDBManager.GetLocalText(m_MenuTitle));
					
				// Idxを変える
				m_MenuIdx = 1 - m_MenuIdx;

				// インスタンス化
                if (m_MenuPrefab != null)
                {
                    // Runs only for a non-null target prefab; the new menu is parented to the
                    // canvas and moved to sibling index 0, so it renders behind the header, footer
                    // and any later canvas children.
                    m_Menu[m_MenuIdx] = Util.Instantiate(m_MenuPrefab, GameCanvas.canvas.transform, false).GetComponent<HomeMenuTransition>();
                    m_Menu[m_MenuIdx].transform.SetSiblingIndex(0);
                    m_Menu[m_MenuIdx].Enter();

                    // DisplayObjectが非アクティブなのは各画面で
                    m_Menu[m_MenuIdx].gameObject.SetActive(false);
                }
                break;

			case ActMode.eActID.Check:
				// Creation takes a single pass: Check requests MenuOpen at once.
				m_ActMode.ChangeReq(Mode.MenuOpen);
				break;
		}
	}

	/// <summary>
	/// メニュー開く
	/// </summary>
	void ActExec_MenuOpen(ActMode.eActID act)
	{
		switch(act)
		{
            case ActMode.eActID.Init:
                if (m_Menu[m_MenuIdx] != null)
                {
                    // Activated only now, so the menu stays hidden between creation and its open
                    // animation.
                    m_Menu[m_MenuIdx].gameObject.SetActive(true);
                    m_Menu[m_MenuIdx].Open();
                }
			    break;

			case ActMode.eActID.Check:
				// 開き終わった
				if (m_Menu[m_MenuIdx] != null)
				{
					// Wait is requested once the open animation ends, or at once when no menu was
					// created.
					if (m_Menu[m_MenuIdx].IsAnimEnd())
					{
						m_ActMode.ChangeReq(Mode.Wait);
					}
				}
				else
				{
					m_ActMode.ChangeReq(Mode.Wait);
				}
                break;
		}
	}

    /// <summary>
    /// ボタン押した時のコールバック
    /// </summary>
    void OnClickHeader(string value)
    {
        switch (value)
        {
            case "exp":
                break;
            case "gold":
                break;
            case "stamina":
                break;
        }
    }

    /// <summary>
    /// ボタン押した時のコールバック
    /// </summary>
    void OnClickFooter(string value)
    {
		SoundManager.PlaySE("SE_TAP001");

        // The upgrade button opens the unit upgrade menu and the dictionary button opens the
        // player side; an unknown value only plays the tap sound.
        switch (value)
        {
            case "home":
                ChangeMenu(Menu.StageSelect);
                break;
            case "party":
                ChangeMenu(Menu.Party);
                break;
            case "upgrade":
                ChangeMenu(Menu.UpgradeUnit);
                break;
            case "shop":
                ChangeMenu(Menu.Shop);
                break;
            case "dictionary":
                ChangeMenu(Menu.DictionaryPlayer);
                break;
            case "gacha":
                ChangeMenu(Menu.Gacha);
                break;
            case "option":
                ChangeMenu(Menu.Other);
                break;
        }
    }

    /// <summary>
    /// メニューを変える
    /// </summary>
    public static void ChangeMenu(Menu type, bool forceChange = false)
    {
        // Looks up the singleton on each call, so a HomeMain must exist and have run Start. Each
        // case picks a title tag, prefab and background colour; for example, Gacha passes
        // Color32(255, 208, 58, 255), which converts implicitly to Color as about (1.0, 0.82,
        // 0.23, 1). Story reuses the home title and colour.
        HomeMain instance = Singleton<HomeMain>.GetInstance();
        switch(type)
        {
            case Menu.StageSelect:
                instance.ChangeMenu_(TextTag.HOME_TITLE_HOME, instance.prefMenuStageSelect, new Color32(246, 206, 142, 255), forceChange);
                break;
            case Menu.Party:
                instance.ChangeMenu_(TextTag.HOME_TITLE_PARTY, instance.prefMenuParty, new Color32(182, 238, 224, 255), forceChange);
                break;
            case Menu.UpgradeUnit:
                instance.ChangeMenu_(TextTag.HOME_TITLE_UPGRADE_UNIT, instance.prefMenuUpgradeUnit, new Color32(208, 228, 137, 255), forceChange);
                break;
            case Menu.UpgradeTower:
                instance.ChangeMenu_(TextTag.HOME_TITLE_UPGRADE_TOWER, instance.prefMenuUpgradeTower, new Color32(208, 228, 137, 255), forceChange);
                break;
            case Menu.DictionaryPlayer:
                instance.ChangeMenu_(TextTag.HOME_TITLE_DICTIONARY_PLAYER, instance.prefMenuDictionaryPlayer, new Color32(231, 189, 199, 255), forceChange);
                break;
            case Menu.DictionaryEnemy:
                instance.ChangeMenu_(TextTag.HOME_TITLE_DICTIONARY_ENEMY, instance.prefMenuDictionaryEnemy, new Color32(231, 189, 199, 255), forceChange);
                break;
            case Menu.Shop:
                instance.ChangeMenu_(TextTag.HOME_TITLE_SHOP, instance.prefMenuShop, new Color32(164, 210, 174, 255), forceChange);
                break;
            case Menu.Gacha:
                instance.ChangeMenu_(TextTag.HOME_TITLE_GACHA, instance.prefMenuGacha, new Color32(255, 208, 58, 255), forceChange);
                break;
            case Menu.Story:
                instance.ChangeMenu_(TextTag.HOME_TITLE_HOME, instance.prefMenuStory, new Color32(246, 206, 142, 255), forceChange);
                break;
            case Menu.Other:
                instance.ChangeMenu_(TextTag.HOME_TITLE_OPTION, instance.prefMenuOther, new Color32(246, 206, 142, 255), forceChange);
                break;
        }
    }
    /// <summary>
    /// A request is dropped while a switch is running, when its prefab equals the current target
    /// unless forceChange is set, or when a non-null prefab lacks HomeMenuTransition; a null prefab
    /// passes and leads to a switch that shows no menu.
    /// </summary>
    void ChangeMenu_(TextTag title, GameObject prefMenu, Color color, bool forceChange)
    {
        // 切り替え中は弾く
        if (m_IsMenuChange)
        {
            return;
        }

        // 一緒は弾く
        if (!forceChange && prefMenu == m_MenuPrefab)
        {
            return;
        }

        // コンポーネントがないときは弾く
        if (prefMenu != null)
        {
            if (prefMenu.GetComponent<HomeMenuTransition>() == null)
            {
                return;
            }
        }

        // 背景の色変える
		m_BG.SetColor(color);

        // タイトル
        m_MenuTitle = title;

        // メニューをセット
        m_MenuPrefab = prefMenu;

        // 移動開始
        BeginChangeMenu();
    }
    /// <summary>
    /// Turns off raycasts on the header, footer and existing menus, then raises the flag that Wait
    /// polls; EndChangeMenu reverses both when Wait is entered again.
    /// </summary>
    void BeginChangeMenu()
    {
        SetAllBlocksRaycasts(false);
        m_IsMenuChange = true;
    }
    void EndChangeMenu()
    {
        SetAllBlocksRaycasts(true);
        m_IsMenuChange = false;
    }

    /// <summary>
    /// 全部の入力
    /// </summary>
    public static void SetAllBlocksRaycasts(bool tf)
    {
        HomeMain instance = Singleton<HomeMain>.GetInstance();
        instance.SetAllBlocksRaycasts_(tf);
    }
    /// <summary>
    /// Header and footer must exist, while empty menu slots are skipped; the static wrapper lets
    /// other code toggle this through the singleton.
    /// </summary>
    public void SetAllBlocksRaycasts_(bool tf)
    {
        m_Header.SetBlocksRaycasts(tf);
        m_Footer.SetBlocksRaycasts(tf);
		for (int i = 0; i < 2; ++i)
        {
			if (m_Menu[i] != null)
			{
				m_Menu[i].SetBlockRaycasts(tf);
			}
        }
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public static void SetMenuVisible(bool tf)
    {
        // Toggles header and footer together; both need a live instance that has run Start.
        SetHeaderVisible(tf);
        SetFooterVisible(tf);
    }

    /// <summary>
    /// ヘッダーの表示を切り替え
    /// </summary>
    public static void SetHeaderVisible(bool tf)
    {
        HomeMain instance = Singleton<HomeMain>.GetInstance();
        instance.m_Header.SetVisible(tf);
    }

    /// <summary>
    /// フッターの表示を切り替え
    /// </summary>
    public static void SetFooterVisible(bool tf)
    {
        HomeMain instance = Singleton<HomeMain>.GetInstance();
        instance.m_Footer.SetVisible(tf);
    }
}
