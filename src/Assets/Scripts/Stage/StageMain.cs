/*
 * Runs a battle scene as a mode machine stepped from FixedUpdate. Init waits for the fade-in. Main
 * advances both sides and watches for a win, a loss or a pause request. Pause, Win and Lose drive
 * their windows, and Lose can go back to Main after a continue is bought. Start builds player,
 * enemy, camera and background before the machine starts, and LateUpdate keeps the background on
 * the camera. Static helpers reach the single instance so other code can pause the battle, add
 * resources, start the boss event, attack or shake the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StageMain : Singleton<StageMain>
{
    public GameObject prefStagePlayer;
    public GameObject prefStageEnemy;
    public GameObject prefStageBG;
    public GameObject prefPauseWindow;
    public GameObject prefResultWin;
    public GameObject prefResultLose;
    public GameObject prefHomeMain;
    public GameObject prefBackButton;
    public GameObject prefUIBattleStart;

    [SerializeField] private StageCamera m_StageCamera;
    [SerializeField] private Canvas m_StageWorldCanvas;

    private int m_StageID;
    private StagePlayer m_StagePlayer;
    private StageEnemy m_StageEnemy;
    private StageBG m_StageBG;
    private StageUIPauseWindow m_PauseWindow;
    private StageUIResultWin m_ResultWin;
    private StageUIResultLose m_ResultLose;
    private HomeMain m_HomeMain;
    private CommonUIBackButton m_Backbutton;

    private enum Mode
    {
        Init,
        Main,
        Pause,
        Win,
        Lose,
    }

    private ActMode<Mode> m_ActMode;

    private bool m_IsPause;
    private bool m_IsContinue;

    private void Start()
    {
        var save = SaveDataManager.GetSaveData();
        m_StageID = save.stageID;
        // The stage is built before the mode machine exists, so the Init mode's Exec step already
        // has a player and an enemy to advance.
        CreateStage(m_StageID);

        m_ActMode = new ActMode<Mode>(ActExec);
        m_ActMode.Init(Mode.Init);
    }

    /// <summary>
    /// Mode logic and unit updates run at the physics rate, which matches the time table's use of
    /// GameTime.fixedDeltaTime.
    /// </summary>
    private void FixedUpdate()
    {
        m_ActMode.Exec();
    }

    private void ActExec(Mode mode, ActMode.eActID act)
    {
        switch (mode)
        {
            case Mode.Init:
                    ActExec_Init(act);
                break;

            case Mode.Main:
                    ActExec_Main(act);
                break;

            case Mode.Pause:
                    ActExec_Pause(act);
                break;

            case Mode.Win:
                    ActExec_Win(act);
                break;

            case Mode.Lose:
                    ActExec_Lose(act);
                break;
        }
    }

    /// <summary>
    /// This runs after the camera's Update, so the background uses the camera's final x for the
    /// frame, shake included.
    /// </summary>
    private void LateUpdate()
    {
        // BG追跡
        m_StageBG.UpdatePosition(m_StageCamera.transform.position.x);
    }

    private void ActExec_Init(ActMode.eActID act)
    {
        switch (act)
        {
            case ActMode.eActID.Init:
                GameFader.In();
                // UI input stays off during the fade-in, even though both sides already advance.
                // Exit turns input back on and shows a battle-start banner that is destroyed after
                // 3 seconds.
                GameCanvas.eventSystem.enabled = false;
                break;

            case ActMode.eActID.Check:
                if (GameFader.IsEnd())
                {
                    m_ActMode.ChangeReq(Mode.Main);
                }
                break;

            case ActMode.eActID.Exec:
                m_StagePlayer.Exec();
                m_StageEnemy.Exec();
                break;

            case ActMode.eActID.Exit:
                GameCanvas.eventSystem.enabled = true;
                Util.DelaySafeDestroyGameObject(3.0f, Util.Instantiate(prefUIBattleStart, GameCanvas.canvas.transform, false));
                break;
        }
    }

    private void ActExec_Main(ActMode.eActID act)
    {
        switch (act)
        {
            case ActMode.eActID.Init:
                m_IsPause = false;
                // Coming back from Pause keeps the current music. Entering Main from Init or after
                // a continue restarts the BGM, and it picks the boss track if the boss has already
                // appeared.
                if (m_ActMode.GetPrevMode() != Mode.Pause)
                {
                    // ポーズ以外の時にはじめるとする
                    var stageMast = MasterDBManager.GetStageMast(m_StageID);
                    SoundManager.StopBGM(0.25f);
                    if (m_StageEnemy.IsAppearBoss())
                    {
                        SoundManager.PlayBGM(stageMast.bossBGMTag, true);
                    }
                    else
                    {
                        SoundManager.PlayBGM(stageMast.stageBGMTag, true);
                    }
                    SoundManager.PlaySE("SE_BATTLE_START");
                }
                break;

            case ActMode.eActID.Check:
                // The enemy side is checked first, so if both sides fall on the same step, the
                // result is a win.
                if (m_StageEnemy.IsDead())
                {
                    m_StageEnemy.Exec(); // 倒された所までは動作させる

                    m_ActMode.ChangeReq(Mode.Win);
                }
                else if (m_StagePlayer.IsDead())
                {
                    m_StagePlayer.Exec(); // 倒された所までは動作させる

                    m_ActMode.ChangeReq(Mode.Lose);
                }
                else if (m_IsPause)
                {
                    m_ActMode.ChangeReq(Mode.Pause);
                }
                break;

            case ActMode.eActID.Exec:
                m_StagePlayer.Exec();
                m_StageEnemy.Exec();
                break;

            case ActMode.eActID.Exit:
                break;
        }
    }

    private void ActExec_Pause(ActMode.eActID act)
    {
        switch (act)
        {
            case ActMode.eActID.Init:
                // The Check step waits for OnClickPause to clear m_IsPause. It then re-enables the
                // stage, closes the window and returns to Main.
                m_PauseWindow = Util.Instantiate(prefPauseWindow, GameCanvas.canvas.transform, false).GetComponent<StageUIPauseWindow>();
                m_PauseWindow.Init(OnClickPause);
                SetPause(true);
                break;

            case ActMode.eActID.Check:
                if (!m_IsPause)
                {
                    SetPause(false);
                    m_PauseWindow.Close();
                    m_ActMode.ChangeReq(Mode.Main);
                }
                break;

            case ActMode.eActID.Exec:
                break;

            case ActMode.eActID.Exit:
                break;
        }
    }

    private void ActExec_Win(ActMode.eActID act)
    {
        switch (act)
        {
            case ActMode.eActID.Init:
                SoundManager.StopBGM(0.25f);
                SoundManager.PlayBGM("BGM_JINGLE_WIN", false);
                // On a win, all enemy units are killed and the camera eases to the enemy end. The
                // clear is saved before the result window opens, and the window is given the exp
                // it returns.
                m_StageEnemy.DestroyUnitAll();
                m_StageCamera.SetForceMoveRight();

                var save = SaveDataManager.GetSaveData();
                save.DebugTimeSave();

                var exp = Save(m_StageID);

                m_ResultWin = Util.Instantiate(prefResultWin, GameCanvas.canvas.transform, false).GetComponent<StageUIResultWin>();
                m_ResultWin.Init(exp, OnClickResultWin);
                break;

            case ActMode.eActID.Check:
                break;

            case ActMode.eActID.Exec:
                break;

            case ActMode.eActID.Exit:
                break;
        }
    }

    private void ActExec_Lose(ActMode.eActID act)
    {
        switch (act)
        {
            case ActMode.eActID.Init:
                // The flag is reset here so only a continue confirmed during this Lose mode is
                // picked up by Check.
                m_IsContinue = false;

                SoundManager.StopBGM(0.25f);
                SoundManager.PlayBGM("BGM_JINGLE_LOSE", false);
                m_StagePlayer.DestroyUnitAll();
                m_StageCamera.SetForceMoveLeft();

                var save = SaveDataManager.GetSaveData();
                save.DebugTimeSave();

                m_ResultLose = Util.Instantiate(prefResultLose, GameCanvas.canvas.transform, false).GetComponent<StageUIResultLose>();
                m_ResultLose.Init(OnClickResultLose);
                break;

            case ActMode.eActID.Check:
                // m_IsContinue is set by the OK callback in PurchaseResult. Both sides are then
                // reset, the result window leaves, and the camera goes back to touch control
                // before returning to Main.
                if (m_IsContinue)
                {
                    m_IsContinue = false;
                    m_StagePlayer.Continue();
                    m_StageEnemy.Continue();
                    m_ResultLose.SetOut();
                    m_StageCamera.SetMouseMove();
                    m_ActMode.ChangeReq(Mode.Main);
                }
                break;

            case ActMode.eActID.Exec:
                break;

            case ActMode.eActID.Exit:
                break;
        }
    }

    private void CreateStage(int stageID)
    {
        m_StagePlayer = Util.Instantiate(prefStagePlayer, transform, false).GetComponent<StagePlayer>();
        m_StagePlayer.Init(stageID, m_StageWorldCanvas);

        m_StageEnemy = Util.Instantiate(prefStageEnemy, transform, false).GetComponent<StageEnemy>();
        m_StageEnemy.Init(stageID, m_StageWorldCanvas);

        var mast = MasterDBManager.GetStageMast(stageID);
        // The camera limits come from the same stage length that places the enemy tower.
        m_StageCamera.Init(mast.length);

        m_StageBG = Util.Instantiate(prefStageBG, transform, false).GetComponent<StageBG>();
        m_StageBG.Init(stageID);
    }

    private void OnClickPause(bool isResume)
    {
        SoundManager.PlaySE("SE_TAP001");

        // Resuming only clears the flag; the Pause mode's Check does the rest. Otherwise a no/yes
        // confirm window opens, and "yes" saves the time and goes back to Home.
        if (isResume)
        {
            m_IsPause = false;
        }
        else
        {
            CommonUIManager.OpenConfirmWindowNoYes(
                MasterDBManager.GetLocalText(TextTag.STAGE_PAUSE_EXIT_TITLE),
                MasterDBManager.GetLocalText(TextTag.STAGE_PAUSE_EXIT_TEXT),
                (tf) =>
                {
                    if (tf)
                    {
                        var save = SaveDataManager.GetSaveData();
                        save.DebugTimeSave();

                        GameSceneManager.LoadSceneAsyncFadeOut(GameSceneManager.GameSceneType.Home);
                    }
              });
        }
    }

    private void OnClickResultWin(string value)
    {
        SoundManager.PlaySE("SE_TAP001");

        switch (value)
        {
            case "ok":
                GameSceneManager.LoadSceneAsyncFadeOut(GameSceneManager.GameSceneType.Home);
                break;

            // The "share" choice does nothing.
            case "share":
                break;
        }
    }

    private void OnClickResultLose(string value)
    {
        SoundManager.PlaySE("SE_TAP001");

        switch (value)
        {
            case "yes":
                // "yes" tries to buy a continue, and PurchaseResult gets the result.
                IAPManager.Purchase(IAPManager.ProductID.Max, PurchaseResult);
                break;

            case "no":
                GameSceneManager.LoadSceneAsyncFadeOut(GameSceneManager.GameSceneType.Home);
                break;

            case "shop":
                OpenHomeMenuShop();
                break;
        }
    }

    private void PurchaseResult(bool tf)
    {
        // The continue is flagged only after a successful purchase and after the player closes the
        // OK window. A failed purchase leaves the Lose screen as it is.
        if (tf)
        {
            CommonUIManager.OpenConfirmWindowOK(
                MasterDBManager.GetLocalText(TextTag.STAGE_RESULT_CONTINUE_OK_TITLE),
                MasterDBManager.GetLocalText(TextTag.STAGE_RESULT_CONTINUE_OK_TEXT),
                () =>
                {
                    m_IsContinue = true;
                });
        }
        else
        {
            // 課金失敗
        }
    }

    private void OpenHomeMenuShop()
    {
        // The shop is opened on top of the stage. Input UI and the lose window are hidden,
        // HomeMain is created with the shop as its start menu, and a back button undoes all of it
        // in OnClickShopBack.
        m_StagePlayer.SetVisibleInputUI(false);

        m_ResultLose.gameObject.SetActive(false);

        // ショップ管理メニュー画面表示
        HomeMain.SetStartupMenuSetting(HomeMain.Menu.Shop, false);
        m_HomeMain = Util.Instantiate(prefHomeMain).GetComponent<HomeMain>();

        m_Backbutton = Util.Instantiate(prefBackButton, GameCanvas.canvas.transform, false).GetComponent<CommonUIBackButton>();
        m_Backbutton.Init(OnClickShopBack);
    }

    private void OnClickShopBack()
    {
        SoundManager.PlaySE("SE_TAP001");

        // The start menu setting is reset so a later HomeMain opens with its default menu.
        HomeMain.SetStartupMenuDefaultSetting();
        Util.SafeDestroyGameObject(m_HomeMain);

        Util.SafeDestroyGameObject(m_Backbutton);

        m_StagePlayer.SetVisibleInputUI(true);

        m_ResultLose.gameObject.SetActive(true);
    }

    private int Save(int stageID)
    {
        var save = SaveDataManager.GetSaveData();
        // The clear is recorded with evaluation A and written out at once. The return value is the
        // exp from ClearStage.
        var exp = save.ClearStage(m_StageID, SaveData.Stage.Eval.A);
        SaveDataManager.Save();
        return exp;
    }

    private void SetPause(bool tf)
    {
        // The flag is inverted, so SetPause(true) disables components. Components on StageMain's
        // own object are skipped, which keeps FixedUpdate stepping the mode machine so a resume
        // can be detected. Turning off Rigidbody2D.simulated freezes physics for all child bodies.
        tf = !tf;

        var csAll = new List<MonoBehaviour>(gameObject.GetComponentsInChildren<MonoBehaviour>()).FindAll(x => x.gameObject != gameObject);
        var rbAll = new List<Rigidbody2D>(gameObject.GetComponentsInChildren<Rigidbody2D>()).FindAll(x => x.gameObject != gameObject);

        foreach (var cs in csAll)
        {
            cs.enabled = tf;
        }
        foreach (var rb in rbAll)
        {
            rb.simulated = tf;
        }
        // The camera is switched on its own, whether or not it sits under this object.
        m_StageCamera.enabled = tf;
    }

    public static void Pause()
    {
        // This only sets a request. Main's Check moves to Pause on the next fixed step.
        GetInstance().m_IsPause = true;
    }

    public static void AddPlayerResource(int gain)
    {
        GetInstance().m_StagePlayer.AddResource(gain);
    }

    public static void AppearBoss()
    {
        // 全味方をダメージさせる
        var list = GetInstance().m_StagePlayer.GetStageUnitStatusAll();
        var max = list.Count;
        for (int i = 0; i < max; i++)
        {
            // Every player unit status gets AddDamage with an amount of 0 and true as the second
            // argument.
            list[i].AddDamage(0, true);
        }

        CameraShake();
    }

    public static void AttackTower()
    {
        // The enemy side's unit statuses are passed to the player's Attack.
        var list = GetInstance().m_StageEnemy.GetStageUnitStatusAll();
        GetInstance().m_StagePlayer.Attack(list);
    }

    public static void CameraShake()
    {
        GetInstance().m_StageCamera.Shake();
    }
}
