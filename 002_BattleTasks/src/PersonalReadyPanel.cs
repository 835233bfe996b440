/*
 * Prepares and shows the readiness panel for a single campaign before the player starts it. Create
 * looks up every child node by path, wires the start and close buttons and parks the title off its
 * resting height. InitData then fills the map, mode, enemy and skill texts and the three objective
 * rows from the campaign config and the player's saved campaign records, and sets whether the
 * start button can be pressed. Show replays the fly-in tweens and re-checks the button against the
 * stored config. InitData must run before the start button is clicked, because StartMatch reads
 * the config it stores.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;

using Protocols;

using UnityEngine;
using UnityEngine.UI;

using UnityEngineExt;


/// <summary>
/// 战役准备页
/// </summary>
public class PersonalReadyPanel : UIControllerBase
{
    #region 参数

    /// <summary>
    /// Root of the top bar; it holds the start and close buttons and is the node the title
    /// animation moves.
    /// </summary>
    Transform Red_Top;                       //标题节点

    Button btStartGame;                        //开始按钮
    Button btClose;                     //关闭按钮

    Image icon;                  //关卡图标
    Text campainName;                  //战役名
    Transform rightTrans;                //右边列表切换按钮的节点
    Transform topTrans;                     //上边战役主页面节点
    Text time;                    //时间
    Text mode;                   //模式

    Transform Red_BG_Pick;
    Transform Red_BG_Tips;
    Transform Red_BG_Ship;
    Transform Red_Top_Ship;
    Transform Aircraft_Skill1;
    Transform Aircraft_Skill2;
    Transform Aircraft_Skill3;
    Transform Top_Skill1;
    Transform Top_Skill2;
    Transform Top_Skill3;
    Transform starsRoot;
    Text tipText;
    Text tipText_2;

    /// <summary>
    /// World-space y of the title bar, captured in Create before the bar is moved away, so Show can
    /// bring it back to this height.
    /// </summary>
    float titlePosY;
    /// <summary>
    /// Set by InitData and read later by Show and StartMatch; it stays null until InitData has run
    /// once.
    /// </summary>
    CampaignConfig campaignConfig;

    //获得三个列表节点
    List<Transform> list_panel1 = new List<Transform>();

    //获得每个列表下的孙子节点(该关卡增加的星星所有)
    List<Image> list_extraStars = new List<Image>();

    long lastCheckTime = 0;

    #endregion

    #region 方法

    #region 创建及初始化

    /// <summary>
    /// 创建
    /// </summary>
    public override void Create()
    {
        #region 赋值

        // The aspect fitter on the upper panel is switched on before the base class setup runs.
        var rt = transform.Find("UpPanel").GetComponent<AspectRatioFitter>();
        rt.enabled = true;

        base.Create();

        Red_Top = this.transform.Find("Red_Top");
        btStartGame = Red_Top.Find("Button_Start").GetComponent<Button>();
        btClose = Red_Top.Find("Button_Close").GetComponent<Button>();

        topTrans = transform.Find("Red_Top");
        rightTrans = topTrans.Find("RightTrans");
        campainName = rightTrans.Find("campainName").GetComponent<Text>();
        icon = rightTrans.Find("icon").GetComponent<Image>();

        Red_BG_Pick = transform.Find("Red_BG_Pick");

        Red_BG_Tips = Red_BG_Pick.Find("Red_BG_Tips");
        time = Red_BG_Tips.Find("battletime").GetComponent<Text>();
        mode = Red_BG_Tips.Find("battlemode").GetComponent<Text>();
        tipText_2 = Red_BG_Tips.Find("Text1").GetComponent<Text>();
        tipText = Red_BG_Tips.Find("Text").GetComponent<Text>();
        starsRoot = Red_BG_Tips.Find("Title");

        Red_BG_Ship = Red_BG_Pick.Find("Red_BG_Ship");
        Aircraft_Skill1 = Red_BG_Ship.Find("Aircraft_Skill1");
        Aircraft_Skill2 = Red_BG_Ship.Find("Aircraft_Skill2");
        Aircraft_Skill3 = Red_BG_Ship.Find("Aircraft_Skill3");

        Red_Top_Ship = topTrans.Find("Red_BG_Ship");
        Top_Skill1 = Red_Top_Ship.Find("Aircraft_Skill1");
        Top_Skill2 = Red_Top_Ship.Find("Aircraft_Skill2");
        Top_Skill3 = Red_Top_Ship.Find("Aircraft_Skill3");

        // Slots are named Image0 to Image2 under the stars root; index i in the list is the inner
        // icon of slot i, and its parent is the slot object that InitData shows or hides.
        for (int i = 0; i < 3; i++)
        {
            list_extraStars.Add(starsRoot.Find("Image" + i).Find("Image").GetComponent<Image>());
        }

        #endregion

        btStartGame.onClick.AddListener(OnClick_StartGameButton);
        // Closing goes back to the hangar panel by hiding this panel, then plays the appear sound.
        btClose.onClick.AddListener(() =>
        {
            UIManager.ShowUI(UIInfo.HangarPanel, false);
            //Sound
            GameMain.PlaySound(GlobalVar.AudioId.Appear);

        });

        // The resting height has to be read before the next call shifts the bar to -34, or Show
        // would restore the shifted value.
        titlePosY = Red_Top.transform.position.y;//原位置
        Utility.PanelTitleAnimation(Red_Top, -34f, false);
    }
    #endregion

    #region 飞入动画
    /// <summary>
    /// 出场动画
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator StartMove()
    {
        // The tips block jumps 35 units left of its laid-out spot and slides back over 0.3 s.
        Vector3 tips_Vec = Red_BG_Tips.transform.position;
        Red_BG_Tips.transform.position = new Vector3(tips_Vec.x - 35, tips_Vec.y, tips_Vec.z);
        Red_BG_Tips.transform.DOMoveX(tips_Vec.x, .3f).SetEase(Ease.OutQuart);

        // Each skill node also starts 23 units left; all three are moved at once so none is seen
        // at its final spot during the pause.
        Vector3 skill1_Vec = Aircraft_Skill1.transform.position;
        Aircraft_Skill1.transform.position = new Vector3(skill1_Vec.x - 23, skill1_Vec.y, skill1_Vec.z);
        Vector3 skill2_Vec = Aircraft_Skill2.transform.position;
        Aircraft_Skill2.transform.position = new Vector3(skill2_Vec.x - 23, skill2_Vec.y, skill2_Vec.z);
        Vector3 skill3_Vec = Aircraft_Skill3.transform.position;
        Aircraft_Skill3.transform.position = new Vector3(skill3_Vec.x - 23, skill3_Vec.y, skill3_Vec.z);

        // The skill slides begin 0.25 s after the tips slide, while it is still running.
        yield return new WaitForSeconds(0.25f);

        // Durations grow from 0.3 to 0.5 s, so skill 3 arrives first and skill 1 last, giving a
        // staggered entry.
        Aircraft_Skill3.transform.DOMoveX(skill3_Vec.x, .3f).SetEase(Ease.OutQuart);
        Aircraft_Skill2.transform.DOMoveX(skill2_Vec.x, .4f).SetEase(Ease.OutQuart);
        Aircraft_Skill1.transform.DOMoveX(skill1_Vec.x, .5f).SetEase(Ease.OutQuart);
    }

    /// <summary>
    /// 上方出场动画
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator TopStartMove()
    {
        // Mirror of StartMove for the top area: nodes start to the right (+35 and +23) and slide
        // left to their saved positions.
        Vector3 rigth = rightTrans.transform.position;
        rightTrans.transform.position = new Vector3(rigth.x + 35, rigth.y, rigth.z);
        rightTrans.transform.DOMoveX(rigth.x, .3f).SetEase(Ease.OutQuart);

        Vector3 skill1_Pos = Top_Skill1.transform.position;
        Top_Skill1.transform.position = new Vector3(skill1_Pos.x + 23, skill1_Pos.y, skill1_Pos.z);
        Vector3 skill2_Pos = Top_Skill2.transform.position;
        Top_Skill2.transform.position = new Vector3(skill2_Pos.x + 23, skill2_Pos.y, skill2_Pos.z);
        Vector3 skill3_Pos = Top_Skill3.transform.position;
        Top_Skill3.transform.position = new Vector3(skill3_Pos.x + 23, skill3_Pos.y, skill3_Pos.z);

        yield return new WaitForSeconds(0.25f);

        // Here the order is reversed from StartMove: top skill 1 takes 0.3 s and arrives first,
        // skill 3 takes 0.5 s.
        Top_Skill1.transform.DOMoveX(skill1_Pos.x, .3f).SetEase(Ease.OutQuart);
        Top_Skill2.transform.DOMoveX(skill2_Pos.x, .4f).SetEase(Ease.OutQuart);
        Top_Skill3.transform.DOMoveX(skill3_Pos.x, .5f).SetEase(Ease.OutQuart);
    }
    #endregion

    #region 重新显示
    /// <summary>
    /// 再次显示
    /// </summary>
    public override void Show()
    {
        // Both fly-in coroutines start in the same frame, so the lower and upper parts animate
        // together.
        base.Show();
        StartCoroutine(StartMove());
        StartCoroutine(TopStartMove());
        Utility.PanelTitleAnimation(Red_Top, titlePosY, true);
        // The button state is evaluated again because the Hard rule reads the player's current
        // vehicle, which can differ from when InitData ran.
        if (campaignConfig != null)
        {
            SetCampaignButton(campaignConfig);
        }
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public override void Hide()
    {
        // The title is sent back to -34 before hiding so the next Show can animate it from there.
        Utility.PanelTitleAnimation(Red_Top, -34f, false);
        base.Hide();
    }
    #endregion

    /// <summary>
    /// 根据开始按钮是否可用设置文字颜色，可用为黑色，不可用为红色
    /// </summary>
    void SetActorsColor()
    {
        if (btStartGame.interactable)
            time.color = Color.black;
        else
            time.color = Color.red;

    }

    #region 战役
    /// <summary>
    /// 设置Campaign按钮状态
    /// </summary>
    void SetCampaignButton(CampaignConfig config)
    {
        bool find = false;
        string[] skills = new string[3];
        // Star rating of the player's current vehicle; only the Hard stage uses it.
        var size = ConfigManager.GetAircraftConfig(Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id).Star;
        if (config.Stage == "Heroism")
        {
            for (int i = 0; i < skills.Length; i++)
            {
                if (ConfigManager.GetSkillConfig(skills[i]).Damage > 0)
                {
                    find = true;
                }
            }
            if (find)
            {
                btStartGame.interactable = false;
            }
            else
            {
                btStartGame.interactable = true;
            }
        }
        else if (config.Stage == "Tournament")
        {
            // Tournament stages always disable the start button.
            btStartGame.interactable = false;
        }
        else if (config.Stage == "Hard")
        {
            // Hard stages need a vehicle with at least 3 stars: a vehicle with 2 stars gets a
            // disabled button, one with 3 or more an enabled one.
            if (size < 3)
            {
                btStartGame.interactable = false;
            }
            else
            {
                btStartGame.interactable = true;
            }
        }
        else
        {
            // Any stage name not matched above leaves the button usable.
            btStartGame.interactable = true;
        }
    }

    /// <summary>
    /// 战役开始按钮
    /// </summary>
    void OnClick_StartGameButton()
    {
        StartMatch();
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    void StartCountdown()
    {
        SingletonTemplate<MySceneManager>.Inst().StartPVE(campaignConfig);
    }

    /// <summary>
    /// 点击战斗开始按钮
    /// </summary>
    void StartMatch()
    {
        // The game type is set to PVE before either branch starts, so both the guidance flow and a
        // normal campaign see it.
        GameInfo.gameType = GameType.PVE;
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
        // This single campaign ID is sent to the guidance scene instead of a normal campaign
        // start.
        if (campaignConfig.ID == "Guidance08Campaign")
        {
            SingletonTemplate<MySceneManager>.Inst().StartGuidance();
        }
        else
        {
            Singleton<BattleRoom>.Instance.StartCampaign(campaignConfig);
        }
    }

    /// <summary>
    /// 把战役的信息赋值到界面上
    /// </summary>
    /// <param name="campaignConfig"></param>
    public void InitData(CampaignConfig campaignConfig)
    {
        this.campaignConfig = campaignConfig;
        MapConfig mapConfig = ConfigManager.GetMapConfig(campaignConfig.Map);//地图
        icon.overrideSprite = AtlasManager.LoadSprite(mapConfig.MapIcon);
        campainName.text = mapConfig.ShowName;

        GameSubModeConfig subModeConfig = ConfigManager.GetGameSubModeConfig(campaignConfig.SubMode);//模式

        // The player's saved records are indexed by campaign ID so the star rows below can look up
        // progress for this campaign.
        var starsList = Singleton<PlayerManager>.Instance.CampaignDataList;

        Dictionary<string, CampaignData> starsDict = new Dictionary<string, CampaignData>();
        for (int index = 0; index < starsList.Count; index++)
        {
            // Dictionary.Add throws ArgumentException if two saved records share an ID.
            starsDict.Add(starsList[index].id, starsList[index]);
        }

        //隐藏敌人和技能说明
        tipText_2.gameObject.SetActive(false);
        // Both tip texts start hidden and are only shown by the enemy or skill branches below, so
        // a campaign without either shows neither.
        tipText.gameObject.SetActive(false);

        //enemy
        if (campaignConfig.EnemyTeam != 0)
        {
            tipText_2.gameObject.SetActive(true);
            string str = StringManager.GetString("RuningFormula");
            tipText_2.text = string.Format(str, campaignConfig.EnemyTeam);
        }

        //Campaign飞机技能
        if (string.IsNullOrEmpty(campaignConfig.SelfSkills))
        {
            starsRoot.gameObject.SetActive(false);
        }
        else
        {
            starsRoot.gameObject.SetActive(true);
            tipText.gameObject.SetActive(true);

            // Skills are a comma-separated list; at most three slots exist, so the loop count is
            // clamped to 3.
            string[] selfSkills = campaignConfig.SelfSkills.Split(',');
            int supplementary;
            if (selfSkills.Length > 3)
                supplementary = 3;
            else
                supplementary = selfSkills.Length;

            for (int i = 0; i < supplementary; i++)
            {
                list_extraStars[i].transform.parent.gameObject.SetActive(true);
                // Skills are shown from the end of the list: for "a,b,c,d" slot 0 gets d, slot 1
                // gets c, slot 2 gets b.
                SkillConfig skillConfig = ConfigManager.GetSkillConfig(selfSkills[selfSkills.Length - 1 - i]);
                list_extraStars[i].overrideSprite = AtlasManager.LoadSprite(skillConfig.Icon);
            }
            tipText.text = StringManager.GetString("New_RoomBtn3");

            string moreSkills = string.Empty;
            if (selfSkills.Length > 3)
            {
                // With more than three skills all three slots stay visible and a text carrying the
                // total count is shown, for example 5 for five skills.
                moreSkills = string.Format(StringManager.GetString("FormulaFinished"), selfSkills.Length);
            }
            else
            {
                // With fewer than three skills the leftover slots are hidden: two skills hide slot
                // 2 only.
                for (int i = selfSkills.Length; i < 3; i++)
                {
                    list_extraStars[i].transform.parent.gameObject.SetActive(false);
                }
            }
            // The extra-count text is cleared to empty whenever three or fewer skills exist.
            starsRoot.Find("Text").GetComponent<Text>().text = moreSkills;
        }

        //关卡星星
        list_panel1.Clear();
        // The list is cleared and refilled on each call so it always holds exactly three rows, all
        // hidden until the branch below turns them on.
        for (int i = 0; i < 3; i++)
        {
            list_panel1.Add(Red_BG_Pick.Find("Grid/Prefab_Star" + i));
            list_panel1[i].gameObject.SetActive(false);
        }

        // Enum.Parse throws if SubMode is not a GameSubMode name. Guidance AI campaigns hide the
        // whole objective grid through the rows' shared parent.
        if ((GameSubMode)Enum.Parse(typeof(GameSubMode), campaignConfig.SubMode) == GameSubMode.GuidanceAI)
        {
            //隐藏难度和图标
            list_panel1[0].parent.gameObject.SetActive(false);
        }
        else
        {
            list_panel1[0].parent.gameObject.SetActive(true);

            list_panel1[0].gameObject.SetActive(true);
            // Row 0 is the basic objective, described by Star1 and Value1.
            list_panel1[0].Find("Text").GetComponent<Text>().text = Find_Panelstars(campaignConfig.Star1, campaignConfig.Value1);
            if (starsDict.ContainsKey(campaignConfig.ID))
            {
                int star = starsDict[campaignConfig.ID].basic_stars;
                // The first basic_stars markers are lit: a value of 2 lights stars 0 and 1 and
                // leaves star 2 dark. Values above 3 leave the markers as they were.
                if (star <= 3)
                {
                    for (int i = 0; i < 3; i++)//显示亮的星星数量
                    {
                        list_panel1[0].Find("Image_Star" + i).Find("GameObject").gameObject.SetActive(i < star);
                    }
                }
            }
            else
            {
                // With no saved record for this campaign, all three stars are dark.
                for (int i = 0; i < 3; i++)
                {
                    list_panel1[0].Find("Image_Star" + i).Find("GameObject").gameObject.SetActive(false);
                }
            }

            // Rows 1 and 2 are the extra objectives from Star4/Value4 and Star5/Value5; each
            // lights its single marker only when the matching extra_stars count is above zero.
            list_panel1[1].gameObject.SetActive(true);
            list_panel1[1].Find("Text").GetComponent<Text>().text = Find_Panelstars(campaignConfig.Star4, campaignConfig.Value4);
            if (starsDict.ContainsKey(campaignConfig.ID))
                list_panel1[1].Find("Image").Find("GameObject").gameObject.SetActive(starsDict[campaignConfig.ID].extra_stars1 > 0);
            else
                list_panel1[1].Find("Image").Find("GameObject").gameObject.SetActive(false);

            list_panel1[2].gameObject.SetActive(true);
            list_panel1[2].Find("Text").GetComponent<Text>().text = Find_Panelstars(campaignConfig.Star5, campaignConfig.Value5);
            if (starsDict.ContainsKey(campaignConfig.ID))
                list_panel1[2].Find("Image").Find("GameObject").gameObject.SetActive(starsDict[campaignConfig.ID].extra_stars2 > 0);
            else
                list_panel1[2].Find("Image").Find("GameObject").gameObject.SetActive(false);
        }

        // The time text takes the sub-mode tips string, and the mode text takes the mode name.
        mode.text = subModeConfig.ModeName;
        time.text = subModeConfig.Tips;

        // The button is set last, once the stored config and all texts are in place.
        SetCampaignButton(campaignConfig);
    }

    #endregion

    /// <summary>
    /// 计算星星数量显示文字
    /// </summary>
    /// <param name="star"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    string Find_Panelstars(string star, long value)
    {
        string content = "";
        // Picks the localized template by objective type and formats the value into it; a type not
        // listed returns an empty string.
        switch (star)
        {
            case "None":
                content = string.Format(StringManager.GetString("New_CampaignStar1"), value);
                break;
            case "Damage":
                content = string.Format(StringManager.GetString("New_CampaignStar2"), value);
                break;
            case "Time":
                content = string.Format(StringManager.GetString("New_CampaignStar3"), value);
                break;
            case "Fragile":
                content = string.Format(StringManager.GetString("New_CampaignStar4"), value);
                break;
            case "Capture":
                // Capture with a value of 0 uses a separate template that takes no argument; any
                // other value is formatted into New_CampaignStar10.
                if (value == 0)
                {
                    content = string.Format(StringManager.GetString("New_CampaignStar11"), new object[] { });
                }
                else
                {
                    content = string.Format(StringManager.GetString("New_CampaignStar10"), value);
                }
                break;
            case "DestoryBase":
                content = string.Format(StringManager.GetString("New_CampaignStar12"), value);
                break;
        }

        return content;
    }
    #endregion
}
