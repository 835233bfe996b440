using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Configs;
using Protocols;
using DG.Tweening;
using UnityEngineExt;

public partial class BattleOverPanel : UIControllerBase
{
    #region Component
    /// <summary>
    /// 胜利标题
    /// </summary>
    private Transform winTitle;
    /// <summary>
    /// 确定按钮
    /// </summary>
    private Button okBtn;
    /// <summary>
    /// 胜利标题
    /// </summary>
    private Transform winTitleTwo;
    /// <summary>
    /// 失败标题
    /// </summary>
    private Transform failureTitle;
    /// <summary>
    /// 失败标题
    /// </summary>
    private Transform failureTitleTwo;
    private Button failureOkBtn;
    /// <summary>
    /// 评星标题
    /// </summary>
    private Transform starTitle;
    /// <summary>
    /// 评星滑动条
    /// </summary>
    private Slider startSlider;
    /// <summary>
    /// 评星滑动条数值
    /// </summary>
    private Text textValue;
    /// <summary>
    /// 中部评星滑动条数值
    /// </summary>
    private Text textValue2;
    /// <summary>
    /// 底部评星滑动条数值
    /// </summary>
    private Text textValue1;
    private Text textValue3;
    /// <summary>
    /// 评分等级
    /// </summary>
    private List<Transform> starImages = new List<Transform>();

    /// <summary>
    /// 成绩界面
    /// </summary>
    private Transform resultInfo;
    /// <summary>
    /// 成绩分享按钮
    /// </summary>
    private Button resultShareBtn;
    /// <summary>
    /// 获得经验
    /// </summary>
    private Button resultRewardBtn;
    /// <summary>
    /// 成绩界面确定按钮
    /// </summary>
    private Button resultOkBtn;

    /// <summary>
    /// 评分界面滑动条
    /// </summary>
    private Transform levelInfo;
    /// <summary>
    /// 确定按钮
    /// </summary>
    private Button resultStartOkBtn;
    /// <summary>
    /// 滑动条界面
    /// </summary>
    private Transform resultStartRT;

    /// <summary>
    /// 成绩界面位置
    /// </summary>
    private List<float> posX = new List<float>();

    /// <summary>
    /// 返回的转圈条
    /// </summary>
    private Transform loadingInfo;
    private Text loadingText;

    private Transform popupInfo;
    private Button popupOkBtn;
    private Button popupCloseBtn;
    private Transform expInfo;
    private Transform awardInfo;
    private Transform mvpInfo;

    #region 资源成绩界面
    private List<Transform> posRT = new List<Transform>();
    #endregion
    #endregion
    /// <summary>
    /// 胜利图片
    /// </summary>
    private List<Sprite> winIcon = new List<Sprite>();
    /// <summary>
    /// 等级img
    /// </summary>
    private List<GameObject> itemIcon = new List<GameObject>();
    /// <summary>
    /// resultCounts
    /// </summary>
    private Dictionary<string, GameObject> resultCounts = new Dictionary<string, GameObject>();
    /// <summary>
    /// resultCountsMax
    /// </summary>
    private Dictionary<string, int> resultCountsMax = new Dictionary<string, int>();
    private GameObject airDestory;
    private GameObject airDestory3;
    private GameObject itemAir;
    /// <summary>
    /// 消耗道具prefab
    /// </summary>
    private GameObject currencyPrefab;
    private GameObject AwardAirplaneFieldItem;
    private GameObject AwardCurrencyItem;
    private GameObject SkillItem;

    /// <summary>
    /// 是否退出 - 注:防止多次点击调用多次
    /// </summary>
    private bool isOut = false;
    private AckSingleGameEnd oldMsg;                           // 战斗结束数据包
    private NtfBattleEnd newMsg;
    private int index;
    private bool isCultrue;
    private long curExp;
    private long newExp;
    private GameObject mvpEffect;
    private bool isRank = false;
    private Aircraft aircraft;
    #region 刷新资源数组
    private List<BattleAwardConfig> battleAwardConfigs = new List<BattleAwardConfig>();
    #endregion

    private List<Aircraft> aircrafts;
    private List<long> battleValueAward;
    private Dictionary<string, int> itemCountDic;
    private BattleResult oldBattleResult;                      // 界面上显示的数据
    private BattleAward battleAward;

    #region 动画集合
    private List<Tween> myTween = new List<Tween>();
    private List<Tween> myTween1 = new List<Tween>();
    #endregion

    // State the other parts keep, typed as they use it.
    // Award panels: the gold, three-star, total-stars and single-gold layouts, the stars, the
    // experience slider and its texts.
    private Transform goldAwardRoot, threeStarsAwardRoot, totalStarsRoot, singleGoldRoot, singleStarsRoot;
    private Slider expSlider;
    private Text adTipText, levelText, nextLevelText, gainedExpText, expProgressText;
    // The retry panel and its buttons and actions.
    private Transform retryPanel;
    private Button retryBgButton, retryButton, anotherButton;
    private UnityEngine.Events.UnityAction closeAction, retryAction, anotherAction;
    // The countdown label, the confirm button and its frame, the stars group, the rank rows, the
    // level-up panel and the prize items.
    private Transform countDownLabel, confirmButtonFrame, starsGroup, levelUpPanel;
    private Button confirmButton;
    private List<Transform> rankRows = new List<Transform>();
    private List<Transform> prizeItems = new List<Transform>();
    private List<GameObject> clearedObjects1 = new List<GameObject>(), clearedObjects2 = new List<GameObject>(), clearedObjects3 = new List<GameObject>(), clearedObjects4 = new List<GameObject>(), clearedObjects5 = new List<GameObject>();
    // Countdown may enable the button, stars were earned, stars shown, team won, next view after
    // the bar, experience left as it is, the panel is ready.
    private bool canConfirmOnCountDown, hasStars, starsShown, teamWon, showNextViewAfterExp, isNotUpdateExp, isViewReady;
    private Aircraft singleAircraft;
    private int singleRank;
    // The standings view (UpdateRank).
    private bool _isSingleMode, _isMyTeamWin;
    private List<Transform> _ranks = new List<Transform>();
    private GameObject _resultTitle, _loseTitlePrefab, _winTitlePrefab;
    private Transform _resultTitleRoot, _waitingTip;
    private List<Sprite> _rankImgs = new List<Sprite>();
    private Sprite _rankImg, _enemyRankImg;
    private List<Aircraft> _scoredAircrafts = new List<Aircraft>();
    private Aircraft _selfAircraft;
    private int _selfRank;
    private long PartyScore, TeamScore;
    private Text GoldText;
    private Transform speedUpRoot;

    // One step of the experience bar: OnLevelFilled goes on to the next level once the bar is full, OnExpFilled
    // ends the run once the leftover experience is in.
    private class ExpBarStep
    {
        public BattleOverPanel panel;
        public long beforeLv;
        public int lvNum;
        public long exp;
        public ColorTune colorTune;
        public Image img;
        public Transform boxenabled;

        public void OnLevelFilled()
        {
            panel.expSlider.value = 0f;
            panel.SetValueLvData(lvNum - 1, exp, beforeLv + 1);
        }

        public void OnExpFilled()
        {
            if (panel.showNextViewAfterExp)
            {
                panel.ShowNextView();
            }
        }
    }

    // Keeps a picture of the result screen for sharing.
    private void ShareResult()
    {
        isShare = true;
        ScreenCapture.CaptureScreenshot(Application.persistentDataPath + "/BattleResult.png");
    }

    private bool isMax = false;
    private int oldLevel;
    private Sprite box2;
    private Sprite box;
    private bool isShare;

    /// <summary>
    /// Finds the result-screen parts, slides the rating icons in, loads the prefabs and sprites,
    /// and wires the buttons. For PVP it also records the match, and it ends by finding the highest
    /// level number.
    /// </summary>
    public override void Create()
    {
        base.Create();
        //游戏结束确认按钮
        okBtn = this.transform.Find(49180.Lang()).GetComponent<Button>();
        //提示窗口大小
        winTitle = this.transform.Find(49180.Lang());
        //提示窗口大小-结算
        winTitleTwo = this.transform.Find(49204.Lang());

        //提示窗口大小-失败
        failureTitle = this.transform.Find(49270.Lang());
        //提示窗口大小-失败-结算
        failureTitleTwo = this.transform.Find(49314.Lang());
        // failureTitleTwo must exist and carry a Text component, or this line throws.
        failureTitleTwo.GetComponent<Text>().text = StringManager.GetString(49378.Lang());

        resultStartRT = this.transform.Find(49432.Lang());
        // The rating panel's confirm Button is on the panel's own transform, not on a child.
        resultStartOkBtn = resultStartRT.GetComponent<Button>();

        resultInfo = this.transform.Find(49454.Lang());
        resultShareBtn = resultInfo.Find(49482.Lang()).GetComponent<Button>();
        resultOkBtn = resultInfo.Find(49500.Lang()).GetComponent<Button>();

        //评分等级
        starImages = new List<Transform>();
        // Team matches use one icon container and every other team type uses the other. Only the
        // chosen one is shown, and its children fill starImages.
        if (GameInfo.teamType != TeamType.Team)
        {
            this.transform.Find(49522.Lang()).gameObject.SetActive(false);
            this.transform.Find(49600.Lang()).gameObject.SetActive(true);
            // Exactly eight icons are expected under this container. If one is missing, Find
            // returns null and the next line throws, which stops the rest of Create.
            for (int i = 0; i < 8; i++)
            {
                Transform trans = this.transform.Find(49780.Lang() + i);
                Vector3 pos = trans.localPosition;
                posX.Add(pos.x);
                // Each icon starts 1760 units to the right of where it was placed and tweens back
                // to the x recorded in posX, so posX[i] must be stored before the offset is
                // applied.
                trans.localPosition = pos + new Vector3(1760f, 0f, 0f);
                starImages.Add(trans);
                // Icons are staggered by 0.1 s per index and each slide takes 0.2 s, so icon 0
                // starts at once and icon 7 starts at 0.7 s and settles at 0.9 s.
                starImages[i].DOLocalMoveX(posX[i], 0.2f, false).SetDelay(0.1f * i);
            }
        }
        else
        {
            this.transform.Find(49522.Lang()).gameObject.SetActive(true);
            this.transform.Find(49600.Lang()).gameObject.SetActive(false);
            for (int i = 0; i < 8; i++)
            {
                Transform trans = this.transform.Find(49670.Lang() + i);
                Vector3 pos = trans.localPosition;
                posX.Add(pos.x);
                trans.localPosition = pos + new Vector3(1760f, 0f, 0f);
                starImages.Add(trans);
                starImages[i].DOLocalMoveX(posX[i], 0.2f, false).SetDelay(0.1f * i);
            }
        }

        for (int i = 0; i < 3; i++)
        {
            // Loads three victory sprites whose names end in 1, 2 and 3, at indices 0 to 2.
            winIcon.Add(AtlasManager.LoadSprite(49882.Lang() + (i + 1)));
        }

        //结算界面预设
        airDestory = UnityEngineExt.AssetManager.Load(ResourcePath.UIItemPath + (49932.Lang())) as GameObject;
        airDestory3 = UnityEngineExt.AssetManager.Load(ResourcePath.UIItemPath + (49978.Lang())) as GameObject;
        //资源行prefab
        itemAir = UnityEngineExt.AssetManager.Load(ResourcePath.UIItemPath + (50030.Lang())) as GameObject;

        box2 = AtlasManager.LoadSprite(ResourcePath.BattleIco(50078.Lang()));
        box = AtlasManager.LoadSprite(ResourcePath.BattleIco(50100.Lang()));

        // Listeners are added only after Create has found every button above, because a missing
        // button would throw here.
        RegBtnsLsn();
        if (GameInfo.gameType == GameType.PVP)
        {
            // Each time Create runs for a PVP match, the global match count goes up by one and the
            // room's aircraft list is passed to GlobalData.
            GlobalData.sceneTimes += 1;
            GlobalData.instance.GetAirPlaneLt(Singleton<BattleRoom>.Instance.m_aircrafts);
        }

        // Scans every level id for the highest number. For ids whose numbers are 3, 12 and 7,
        // oldLevel ends at 12.
        string[] names = ConfigManager.GetLevelIds();
        int j = 0;
        foreach (string item in names)
        {
            string barrierId = item.Replace(50128.Lang(), string.Empty);

            // int.Parse throws a FormatException if the id is not an integer once the text is
            // removed, so every level id must follow that pattern.
            j = int.Parse(barrierId);
            // oldLevel starts at 0, so with no ids, or only ids of zero or below, it stays 0.
            if (j > oldLevel)
            {

                oldLevel = j;
            }
        }
    }

    private void RegBtnsLsn()
    {
        // okBtn sits on the same path as winTitle, so the win title itself acts as the confirm
        // button.
        okBtn.onClick.AddListener(WinBtn_onClick);
        //评分页面的确认按钮
        resultStartOkBtn.onClick.AddListener(WinCloseBtn_onClick);
        //分享按钮
        //result info
        resultShareBtn.onClick.AddListener(ShareResult);
        // 确认按钮 - 黄色-结算界面
        //result info
        resultOkBtn.onClick.AddListener(WinHomeBtn_onClick);
    }
}
