/*
 * Pause panel for battles. Create picks one of two child layouts by game type (the campaign one
 * with a restart button, the PVP one without), hides the other, and wires continue, settings and
 * exit on the chosen layout. Show pauses the game only in a campaign, while Hide always resumes
 * it. Exit either acknowledges guidance or leaves the battle, then loads the main scene. Restart
 * asks the server to start the same campaign again.
 */
using UnityEngine;
using UnityEngine.UI;
using Google.Protobuf;
using Proto = Protocols;

public class GamePause : UIControllerBase
{
    /// <summary>
    /// Bit mask tested against the player's flags in OnExitBtnClick; a clear bit sends the guidance
    /// acknowledgement path.
    /// </summary>
    private const long GuidanceFinishedFlag = 2L;

    Button continueButton;
    Button setButton;
    Button exitButton;
    Button guidanceButton;
    Transform noGuidanceTrans;
    Transform yesGuidanceTrans;
	Transform myTrans;
	
    public GamePause() : base()
    {
    }
	
    public override void Create()
    {
        base.Create();

        noGuidanceTrans = transform.Find(Localization.Get(59168));
        yesGuidanceTrans = transform.Find(Localization.Get(59182));
        // Only CAMPAIGN and PVP assign myTrans; the lookups below depend on it being set.
        if (GameInfo.gameType == GameType.CAMPAIGN)
        {
            myTrans = yesGuidanceTrans;
            guidanceButton = myTrans.Find(Localization.Get(59196)).GetComponent<Button>();
            guidanceButton.onClick.AddListener(OnRestartBtnClick);
            noGuidanceTrans.gameObject.SetActive(false);
        }
        else if (GameInfo.gameType == GameType.PVP)
        {
            myTrans = noGuidanceTrans;
            yesGuidanceTrans.gameObject.SetActive(false);
        }
        myTrans.gameObject.SetActive(true);

        // These are looked up under the chosen layout, so both layouts need children with these
        // localized names.
        continueButton = myTrans.Find(Localization.Get(59220)).GetComponent<Button>();
        setButton = myTrans.Find(Localization.Get(59246)).GetComponent<Button>();
        exitButton = myTrans.Find(Localization.Get(59270)).GetComponent<Button>();
        continueButton.onClick.AddListener(OnContinueBtnClick);
        setButton.onClick.AddListener(OnSetBtnClick);
        exitButton.onClick.AddListener(OnExitBtnClick);
    }

    public override void Show()
    {
        base.Show();
        if (GameInfo.gameType == GameType.CAMPAIGN)
        {
            GameMain.OnPauseGame();
        }
    }

    public override void Hide()
    {
        base.Hide();
        // Resumes whatever the game type, though Show only pauses in a campaign.
        GameMain.OnResumeGame();
    }

    private void OnContinueBtnClick()
    {
        UIManager.CloseUI(panelInfo);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    private void OnSetBtnClick()
    {
        UIManager.ShowUI(UIInfo.InsideSettingPanel);
        // Deactivates its own object instead of closing through UIManager.
        base.gameObject.SetActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

	private void OnExitBtnClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);

        // While the guidance bit is unset, exit only sends the acknowledgement and loads the main
        // scene, without leaving the battle room or stopping the campaign.
        if ((Singleton<PlayerManager>.Instance.PlayerData.flags & GuidanceFinishedFlag) != GuidanceFinishedFlag)
        {
            Proto.ReqAckGuidance req = new Proto.ReqAckGuidance();
            req.guidance_finshed = true;
            Singleton<PlayerManager>.Instance.RequestMessage(req);
            SingletonTemplate<MySceneManager>.Instance.LoadScene(SceneType.Main);
        }
        else
        {
            if (GameInfo.gameType == GameType.PVP)
            {
                // The battle is marked ended before LeaveBattle is called.
                Singleton<BattleRoom>.Instance.IsBattleEnd = true;
                Singleton<BattleRoom>.Instance.LeaveBattle();
                GlobalData.windowType = WindowType.MainPanel;
            }
            else if (GameInfo.gameType == GameType.CAMPAIGN)
            {
                Singleton<BattleRoom>.Instance.StopCampaign(false, true);
            }
            SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Main);
        }
    }

    private void OnRestartBtnClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
        if (GameInfo.gameType == GameType.CAMPAIGN)
        {
            // Reports the current level as not finished before requesting a restart.
            GameAnalytics.FinishLevel(SingletonTemplate<MySceneManager>.Instance.m_campaignConfig.ID, false);

            Proto.ReqSingleGameStart req = new Proto.ReqSingleGameStart();
            req.campaign_id = SingletonTemplate<MySceneManager>.Instance.m_campaignConfig.ID;
            Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<Proto.ReqSingleGameStart, Proto.AckSingleGameStart>(req, (a) => 
            {
                // Only BATTLE_OK reloads the battle scene; any other error code leaves the pause
                // panel as it is.
                if(a.error_code == Proto.BattleError.BATTLE_OK)
                    SingletonTemplate<MySceneManager>.Instance.LoadScene(SceneType.Battle);
            }, 5.0f);
        }
    }
}
