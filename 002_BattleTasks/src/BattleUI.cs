/*
 * Drives the in-battle HUD for the player's own aircraft (`Aircraft.Self`). `Create` looks up the
 * widgets, loads the tip prefabs and fonts, and shows or hides parts by game sub-mode. `Show`
 * subscribes to the aircraft's buffer, state, rank and tracking events, and `Hide` unsubscribes.
 * Each time `UpdateChild` runs it refreshes speed, kill or rank text, the four-slot rank list, the
 * boost and HP bars, missile tip directions, distance, the debug panel and the radar offset. The
 * rank list relies on `m_rankPlayers` and `m_rankDirty` being shared between `UpdateRankList` and
 * `RefreshRankPlayers`. The boost flash relies on `m_tween`, `flashTween` and the
 * `allowChangeShake` gate being shared between `UpdateBoostAndHp` and `PlayBoostFlash`.
 */
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngineExt;

public class BattleUI : UIControllerBase
{
    private Transform m_topRight;
    private Transform m_skillBtnGroup;
    private Text m_distanceText;
    private Text m_maxDistanceText;
    private Text m_killText;
    private Text m_deathText;
    private Text m_firstRankName;
    private Text m_secondRankName;
    private Text m_thirdRankName;
    private Text m_fourthRankName;
    private Text m_speedText;
    private Text m_rankText;
    private Text m_bottomText;
    private Vector2 m_trackTipDefaultSize;
    private GameObject m_trackEnemyTip;
    private GameObject m_nearEnemyTip;
    private GameObject m_trackMissileTip;
    private Transform m_hpFG;
    private Transform m_maxHpFG;
    private Text m_hpText;
    private Transform m_boostFG;
    private Transform m_boostNormalFG;
    private Transform m_boostLevelUpFG;
    private Text m_boostText;
    private Button m_pauseBtn;
    private Button m_lookBillboardBtn;
    private Transform m_infoBoard;
    private Camera m_uiCamera;
    private Transform m_radarBase;
    private Transform m_rankMarks;

    /// <summary>
    /// Lap count seen on the last update; `UpdateChild` only copies the new value into it.
    /// </summary>
    int m_oldLapCount = 0;
    long m_activeMask;
    /// <summary>
    /// Missiles currently tracking the player. Index i here lines up with `m_trackTips`,
    /// `m_trackTipScreenYsPool` and `m_trackTipBars`, and `HandleTracked` adds to and removes from
    /// all four lists at the same index.
    /// </summary>
    List<FXBase> m_targetMissiles = new List<FXBase>();
    BattleState m_battleState = BattleState.Fly;
    /// <summary>
    /// The three tip prefabs, in the order enemy, near enemy and missile. `HandleTracked` picks one
    /// by how many missiles are tracked.
    /// </summary>
    List<GameObject> m_trackTipPool = new List<GameObject>();
    /// <summary>
    /// Starting local y of each tip's bar, captured when the tip is created so later lerps always
    /// start from the same base.
    /// </summary>
    List<float> m_trackTipScreenYsPool = new List<float>();
    List<Image> m_trackTipBars = new List<Image>();

    /// <summary>
    /// HP shown on the last refresh; any difference triggers the bar tweens. A death resets it to
    /// zero so the next HP value is treated as a change.
    /// </summary>
    float m_lastHp = 0.0f;

    /// <summary>
    /// Energy shown on the last refresh. It is used to spot a change and to spot energy dropping
    /// from full.
    /// </summary>
    float m_lastEnergy = 0.0f;

    /// <summary>
    /// Brightness flash on the current boost bar; it is killed before a new flash starts.
    /// </summary>
    Tween m_tween;

    /// <summary>
    /// Tween durations for the HP and boost bars; the HP tweens use fractions of `m_hpTweenTime`.
    /// </summary>
    float m_hpTweenTime;
    float m_boostTweenTime;

    /// <summary>
    /// Reference to `BattleRoom`'s `m_aircrafts` list. The rank code treats index i as place i and
    /// compares `m_rankPlayers[i]` against it.
    /// </summary>
    List<Aircraft> m_playerSorter;
    List<GameObject> m_trackTips = new List<GameObject>();
    CameraControl m_cameraControl;
    /// <summary>
    /// Radar base's local position at creation. The camera bias is added to this stored value on
    /// each update, so the offset never builds up.
    /// </summary>
    Vector3 m_dashboardPos;

    /// <summary>
    /// Up to four aircraft shown in the rank panel, one per slot. When the player's rank is above
    /// 3, the last slot is pinned to the player.
    /// </summary>
    List<Aircraft> m_rankPlayers = new List<Aircraft>();
    List<Transform> m_rankNameTrans = new List<Transform>();
    /// <summary>
    /// Set by `RefreshRankPlayers` when a slot's aircraft or the player's rank changed.
    /// `UpdateRankList` rewrites names and icons only while it is set.
    /// </summary>
    bool m_rankDirty;
    /// <summary>
    /// Player rank from the last refresh; `RefreshRankPlayers` compares it with the last slot's
    /// rank to force a repaint.
    /// </summary>
    long m_lastSelfRank;
    Font m_selfFont;
    Font m_normalFont;

    /// <summary>
    /// Gate so only one boost flash runs at a time. It is cleared when a flash starts and reopened
    /// by the flash's completion, by `Show`, or when energy drops from full.
    /// </summary>
    bool allowChangeShake;

    /// <summary>
    /// Warning overlay on the radar. Its `CanvasGroup` alpha pulses only while the endless boost
    /// flash runs.
    /// </summary>
    Transform m_radarWarning;
    Tween flashTween;

    /// <summary>
    /// Eight debug rows found by `InitSkillTabs`. `UpdateDebugInfo` writes row i for aircraft i of
    /// the unsorted list.
    /// </summary>
    Transform[] m_skillTabs = new Transform[8];

    public override void Create()
    {
        base.Create();
        // The guidance sub-mode gets an extra component on this object before the widgets are
        // read.
        if (GameInfo.subMode == GameSubMode.GSM_Guidance)
        {
            gameObject.AddComponent<BattleUiGuidance>();
        }

        m_topRight = transform.Find(ConstPathManager.BATTLEUI_SKILLTABBAR);
        m_skillBtnGroup = transform.Find(ConstPathManager.BATTLEUI_SKILLBTNGROUP);
        m_radarBase = transform.Find(ConstPathManager.BATTLEUI_RADARBASE);
        m_radarWarning = m_radarBase.Find(ConstPathManager.BATTLEUI_RADARWARNING);
        // Stores the radar's layout position before any camera bias is applied.
        m_dashboardPos = m_radarBase.localPosition;
        m_distanceText = transform.Find(ConstPathManager.BATTLEUI_DISTANCETEXT).GetComponent<Text>();
        m_maxDistanceText = m_distanceText.transform.Find(ConstPathManager.BATTLEUI_MAXDISTANCETEXT).GetComponent<Text>();
        m_killText = transform.Find(ConstPathManager.BATTLEUI_KNOCKCOUNTTEXT).GetComponent<Text>();
        m_deathText = transform.Find(ConstPathManager.BATTLEUI_DEATHCOUNTTEXT).GetComponent<Text>();
        m_rankMarks = transform.Find(ConstPathManager.BATTLEUI_RANKMARKS);

        // Each name's transform is added in slot order 0 to 3. `UpdateRankList` reaches slot i's
        // background as `m_rankNameTrans[i].parent`, so this order must match the slots.
        m_firstRankName = transform.Find(ConstPathManager.BATTLEUI_FIRSTRANKNAME).GetComponent<Text>();
        m_rankNameTrans.Add(m_firstRankName.transform);
        m_secondRankName = transform.Find(ConstPathManager.BATTLEUI_SECONDRANKNAME).GetComponent<Text>();
        m_rankNameTrans.Add(m_secondRankName.transform);
        m_thirdRankName = transform.Find(ConstPathManager.BATTLEUI_THIRDRANKNAME).GetComponent<Text>();
        m_rankNameTrans.Add(m_thirdRankName.transform);
        m_fourthRankName = transform.Find(ConstPathManager.BATTLEUI_FOURTHRANKNAME).GetComponent<Text>();
        m_rankNameTrans.Add(m_fourthRankName.transform);

        m_speedText = transform.Find(ConstPathManager.BATTLEUI_SPEEDTEXT).GetComponent<Text>();
        m_rankText = transform.Find(ConstPathManager.BATTLEUI_RANKTEXT).GetComponent<Text>();
        m_bottomText = transform.Find(ConstPathManager.BATTLEUI_BOTTOMTEXT).GetComponent<Text>();

        // The load order sets the pool order that `HandleTracked` indexes into: enemy, near enemy,
        // missile.
        m_trackEnemyTip = (AssetManager.Load(ResourcePath.UIItemPath + UIItem.TrackEnemyTip) as GameObject);
        m_nearEnemyTip = (AssetManager.Load(ResourcePath.UIItemPath + UIItem.NearEnemyTip) as GameObject);
        m_trackMissileTip = (AssetManager.Load(ResourcePath.UIItemPath + UIItem.TrackMissileTip) as GameObject);
        m_trackTipPool.Add(m_trackEnemyTip);
        m_trackTipPool.Add(m_nearEnemyTip);
        m_trackTipPool.Add(m_trackMissileTip);

        m_hpFG = transform.Find(ConstPathManager.BATTLEUI_HPFG);
        m_maxHpFG = transform.Find(ConstPathManager.BATTLEUI_MAXHPFG);
        m_hpText = transform.Find(ConstPathManager.BATTLEUI_HPTEXT).GetComponent<Text>();
        m_boostNormalFG = transform.Find(ConstPathManager.BATTLEUI_BOOSTFG);
        m_boostLevelUpFG = transform.Find(ConstPathManager.BATTLEUI_BOOSTLEVELUPFG);
        // The boost bar starts as the normal one; `UpdateBoostAndHp` swaps it when the speed-up
        // level reaches 2.
        m_boostFG = m_boostNormalFG;
        m_boostText = transform.Find(ConstPathManager.BATTLEUI_BOOSTTEXT).GetComponent<Text>();
        m_pauseBtn = transform.Find(ConstPathManager.BATTLEUI_PAUSEBTN).GetComponent<Button>();
        m_lookBillboardBtn = transform.Find(ConstPathManager.BATTLEUI_BILLBOARDBTN).GetComponent<Button>();
        m_infoBoard = transform.Find(ConstPathManager.BATTLEUI_BILLBOARD);
        m_uiCamera = GameObject.Find(ConstPathManager.BATTLEUI_UICAMERA).transform.GetComponent<Camera>();
        m_cameraControl = Camera.main.GetComponent<CameraControl>();
        m_selfFont = AssetManager.Load<Font>(ConstPathManager.BATTLEUI_SELFFONT);
        m_normalFont = AssetManager.Load<Font>(ConstPathManager.BATTLEUI_NORMALFONT);
        m_playerSorter = Singleton<BattleRoom>.Instance.m_aircrafts;
        m_skillBtnGroup.gameObject.AddComponent<WeaponIntroduce>();

        // In strafe mode the rank label gets a fixed text and the bottom line shows a kill total
        // starting at 0. Otherwise the label shows the player's 1-based rank and the bottom line
        // shows every aircraft in the room as remaining.
        if (GameInfo.StrafeMode)
        {
            m_rankText.text = ConstPathManager.BATTLEUI_STRAFERANKTEXT;
            m_bottomText.text = string.Format(StringManager.GetString(ConstPathManager.BATTLEUI_KILLTOTALKEY), 0);
        }
        else
        {
            m_rankText.text = (Aircraft.Self.Rank + 1).ToString();
            m_bottomText.text = string.Format(StringManager.GetString(ConstPathManager.BATTLEUI_REMAINKEY), m_playerSorter.Count);
        }

        m_pauseBtn.onClick.AddListener(OnPauseClick);
        m_lookBillboardBtn.onClick.AddListener(OnLookBillboardClick);

        // PVP adds a radar and hides both distance labels. Other modes show distance and hide the
        // kill and death counts, and training and endless also hide the rank marks.
        if (GameInfo.subMode == GameSubMode.GSM_PVP)
        {
            gameObject.AddComponent<Radar>();
            m_distanceText.gameObject.SetActive(false);
            m_maxDistanceText.gameObject.SetActive(false);
        }
        else
        {
            m_distanceText.gameObject.SetActive(true);
            m_maxDistanceText.gameObject.SetActive(true);
            m_killText.gameObject.SetActive(false);
            m_deathText.gameObject.SetActive(false);
            if (GameInfo.subMode == GameSubMode.GSM_Training || GameInfo.subMode == GameSubMode.GSM_Endless)
            {
                m_rankMarks.gameObject.SetActive(false);
            }
        }

        InitSkillTabs();
        seqSetAircraftName();
        // The skill tab bar starts fully transparent; `SetSkillPanelVisible` fades it in once the
        // aircraft reaches the `Fly` state.
        m_topRight.GetComponent<CanvasGroup>().alpha = 0f;
    }

    /// <summary>
    /// Fills the kill, death and speed labels with placeholders until `UpdateChild` writes real
    /// values. The loop leaves the first rank name holding the name of the last aircraft in the
    /// room.
    /// </summary>
    void seqSetAircraftName()
    {
        m_killText.text = "？？？？";
        m_deathText.text = "？？？？";
        for (int i = 0; i < Singleton<BattleRoom>.Instance.m_aircrafts.Count; i++)
        {
            m_firstRankName.text = Singleton<BattleRoom>.Instance.m_aircrafts[i].Name;
        }
        m_speedText.text = "？？？？";
    }

    public override void Show()
    {
        base.Show();
        // Reopens the flash gate so the first energy change can flash the boost bar.
        allowChangeShake = true;
        Aircraft.Self.onBuferStateChanged.AddListener(HandleBuferState);
        Aircraft.Self.onStateChanged.AddListener(HandleAircraftStateChanged);
        Aircraft.Self.onRankChanged.AddListener(HandleOnRankChanged);
        Aircraft.Self.onTracked.AddListener(HandleTracked);
    }

    public override void Hide()
    {
        base.Hide();
        // With no player aircraft there is nothing to unsubscribe from.
        if (Aircraft.Self == null)
        {
            return;
        }

        Aircraft.Self.onBuferStateChanged.RemoveListener(HandleBuferState);
        Aircraft.Self.onStateChanged.RemoveListener(HandleAircraftStateChanged);
        Aircraft.Self.onRankChanged.RemoveListener(HandleOnRankChanged);
        Aircraft.Self.onTracked.RemoveListener(HandleTracked);
    }

    public override void UpdateChild()
    {
        // All refreshes below read `Aircraft.Self`, so nothing runs until it exists.
        if (Aircraft.Self == null)
        {
            return;
        }

        // Multiplies by 3.6, the metres-per-second to kilometres-per-hour factor, then truncates:
        // a speed of 50 shows as 180.
        m_speedText.text = string.Concat(string.Empty, (int)(Aircraft.Self.Speed * 3.6f));

        if (GameInfo.subMode == GameSubMode.GSM_PVP)
        {
            m_killText.text = Aircraft.Self.Kills.ToString();
            m_deathText.text = Aircraft.Self.Deaths.ToString();
        }
        else if (GameInfo.StrafeMode)
        {
            // The old text is compared before it is overwritten, so the pop effect plays only when
            // the kill count actually changes.
            if (m_rankText.text != SingletonTemplate<PVEGameModeManager>.Instance.KillCount.ToString())
            {
                PlayRankEffect(m_rankText.transform);
            }
            m_rankText.text = SingletonTemplate<PVEGameModeManager>.Instance.KillCount.ToString();
            m_bottomText.text = string.Format(StringManager.GetString(ConstPathManager.BATTLEUI_KILLTOTALKEY), SingletonTemplate<PVEGameModeManager>.Instance.TotalCount);
        }

        UpdateRankList();
        UpdateBoostAndHp();
        UpdateTrackTipDirections();

        // The label is active only outside PVP, as set in `Create`.
        if (m_maxDistanceText.gameObject.activeSelf)
        {
            bool unknownDistance = GameInfo.subMode == GameSubMode.GSM_Endless || GameInfo.subMode == GameSubMode.GSM_Guidance;
            if (unknownDistance)
            {
                m_maxDistanceText.text = string.Format(StringManager.GetString(ConstPathManager.BATTLEUI_MAXDISTANCEKEY), ConstPathManager.BATTLEUI_UNKNOWNDISTANCE);
            }
            else
            {
                // The maximum is shown in whole thousands, truncated: 12800 shows as 12.
                m_maxDistanceText.text = string.Format(StringManager.GetString(ConstPathManager.BATTLEUI_MAXDISTANCEKEY), ((int)MySceneManager.RacePath.MaxDistance / 1000).ToString());
            }

            // Away from the last thousand-unit block, distance shows one decimal: 12345 gives 123
            // / 10f = 12.3. Inside the final block (for example 12345 against a maximum of 12800,
            // both giving 12) it shows a whole 12, so the reading stops at the maximum's value.
            // Endless and guidance always use the decimal form.
            if ((int)Aircraft.Self.Distance / 1000 != (int)MySceneManager.RacePath.MaxDistance / 1000 || unknownDistance)
            {
                m_distanceText.text = string.Format(ConstPathManager.BATTLEUI_DISTANCEFORMAT, (int)Aircraft.Self.Distance / 100 / 10f);
            }
            else
            {
                m_distanceText.text = string.Format(ConstPathManager.BATTLEUI_DISTANCEFORMAT, (int)(Aircraft.Self.Distance / 1000f));
            }
        }

        if (m_oldLapCount != Aircraft.Self.LapCount)
        {
            m_oldLapCount = Aircraft.Self.LapCount;
        }

        UpdateDebugInfo();

        // The radar follows the camera's dashboard bias and roll, always measured from the stored
        // base position.
        Vector2 bias = m_cameraControl.DasdboardBias;
        m_radarBase.localPosition = new Vector3(m_dashboardPos.x + bias.x, m_dashboardPos.y + bias.y, m_dashboardPos.z);
        m_radarBase.rotation = Quaternion.Euler(new Vector3(0f, 0f, m_cameraControl.DashboardAngleZ));
    }

    /// <summary>
    /// Keeps the four rank marks and slots in step with `BattleRoom`'s list. The first call fills
    /// `m_rankPlayers`, and later calls recolour the bars, refresh the slots, and rewrite names
    /// only when a slot or the player's rank changed.
    /// </summary>
    private void UpdateRankList()
    {
        m_playerSorter = Singleton<BattleRoom>.Instance.m_aircrafts;
        int activeCount = m_playerSorter.Count;
        // Any aircraft whose state is at or past `Die` in the enum order is not counted as active.
        for (int i = 0; i < m_playerSorter.Count; i++)
        {
            if (m_playerSorter[i].State >= BattleState.Die)
            {
                activeCount--;
            }
        }

        // With fewer than four active aircraft, marks 0 to activeCount-1 are shown and the rest
        // hidden. With four or more, the marks are left as they were, and `m_rankMarks` needs at
        // least four children.
        if (activeCount < 4)
        {
            for (int i = 0; i < activeCount; i++)
            {
                m_rankMarks.GetChild(i).gameObject.SetActive(true);
            }
            for (int i = activeCount; i < 4; i++)
            {
                m_rankMarks.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Icon colours are set using the flag from the previous call, before `RefreshRankPlayers`
        // recomputes it, so they are applied on the update after the names change.
        if (m_rankPlayers.Count != 0)
        {
            for (int i = 0; i < m_rankPlayers.Count; i++)
            {
                Transform item = m_rankNameTrans[i].parent;
                Aircraft aircraft = m_rankPlayers[i];
                if (m_rankDirty)
                {
                    if (aircraft.IdentID == Aircraft.Self.IdentID)
                    {
                        SetRankIcon(item, ConstPathManager.BATTLEUI_RANKSELFBG, ConstPathManager.BATTLEUI_RANKSELFBAR);
                    }
                    else if (aircraft.IsMyEnemy())
                    {
                        SetRankIcon(item, ConstPathManager.BATTLEUI_RANKENEMYBG, ConstPathManager.BATTLEUI_RANKENEMYBAR);
                    }
                    else if (aircraft.TeamID == Aircraft.Self.TeamID)
                    {
                        SetRankIcon(item, ConstPathManager.BATTLEUI_RANKTEAMBG, ConstPathManager.BATTLEUI_RANKTEAMBAR);
                    }
                }

                // A lead point of exactly zero hides the slot background and empties its bar; any
                // other value becomes the bar's fill amount.
                if (m_rankPlayers[i].LeadPoint == 0f)
                {
                    item.GetComponent<Image>().enabled = false;
                    item.Find(ConstPathManager.BATTLEUI_RANKBAR).GetComponent<Image>().fillAmount = 0f;
                }
                else
                {
                    item.GetComponent<Image>().enabled = true;
                    item.Find(ConstPathManager.BATTLEUI_RANKBAR).GetComponent<Image>().fillAmount = m_rankPlayers[i].LeadPoint;
                }
            }
            RefreshRankPlayers();
        }

        // First fill: count is the room size capped at 4. If the player's rank is above 3, the top
        // count-1 aircraft are taken and the player goes last. For example, with 6 aircraft and
        // the player ranked 5, the slots hold places 0, 1 and 2 followed by the player.
        // `m_rankDirty` starts false, so names are first written only after `RefreshRankPlayers`
        // marks a change.
        if (m_rankPlayers.Count == 0)
        {
            int count = m_playerSorter.Count >= 4 ? 4 : m_playerSorter.Count;
            if (Aircraft.Self.Rank > 3)
            {
                for (int i = 0; i < count - 1; i++)
                {
                    m_rankPlayers.Add(m_playerSorter[i]);
                }
                m_rankPlayers.Add(Aircraft.Self);
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    m_rankPlayers.Add(m_playerSorter[i]);
                }
            }
        }

        if (!m_rankDirty)
        {
            return;
        }

        for (int i = 0; i < m_rankPlayers.Count; i++)
        {
            SetRankItem(m_rankPlayers[i], i);
        }
    }

    /// <summary>
    /// Recomputes `m_rankDirty` from scratch by copying any changed entries from the sorted list
    /// into the slots.
    /// </summary>
    private void RefreshRankPlayers()
    {
        m_rankDirty = false;
        int last = m_rankPlayers.Count - 1;
        // While the player is in the top four, slot i mirrors `m_playerSorter[i]`, which needs the
        // list to be at least as long as `m_rankPlayers`.
        if (Aircraft.Self.Rank <= 3)
        {
            for (int i = 0; i < m_rankPlayers.Count; i++)
            {
                if (m_rankPlayers[i].IdentID != m_playerSorter[i].IdentID)
                {
                    m_rankPlayers[i] = m_playerSorter[i];
                    m_rankDirty = true;
                }
            }
        }
        else
        {
            // Otherwise all slots but the last mirror the sorted list and the last is forced back
            // to the player.
            for (int i = 0; i < last; i++)
            {
                if (m_rankPlayers[i].IdentID != m_playerSorter[i].IdentID)
                {
                    m_rankPlayers[i] = m_playerSorter[i];
                    m_rankDirty = true;
                }
            }

            if (m_rankPlayers[last].IdentID != Aircraft.Self.IdentID)
            {
                m_rankPlayers[last] = Aircraft.Self;
                m_rankDirty = true;
            }
        }

        // A change in the last slot's rank also repaints, because slot 3 shows a rank number.
        // `m_lastSelfRank` then takes the player's rank for the next comparison.
        if (m_lastSelfRank != m_rankPlayers[last].Rank)
        {
            m_rankDirty = true;
        }
        m_lastSelfRank = Aircraft.Self.Rank;
    }

    /// <summary>
    /// Writes one slot. Slot 0 also picks a self, enemy or team icon, using a team-ID test rather
    /// than `IsMyEnemy`. Slot 3 also writes the 1-based rank number. Indexes outside 0 to 3 change
    /// nothing.
    /// </summary>
    private void SetRankItem(Aircraft aircraft, int index)
    {
        bool isSelf = aircraft.IdentID == Aircraft.Self.IdentID;
        switch (index)
        {
            case 0:
                m_firstRankName.text = aircraft.Name;
                m_firstRankName.font = m_normalFont;
                SetNameColor(aircraft, m_firstRankName);
                Image nameIcon = m_firstRankName.transform.Find(ConstPathManager.BATTLEUI_RANKNAMEICON).GetComponent<Image>();
                if (isSelf)
                {
                    m_firstRankName.font = m_selfFont;
                    nameIcon.overrideSprite = AtlasManager.LoadSprite(ResourcePath.BattleCommon(ConstPathManager.BATTLEUI_RANKSELFICON));
                }
                else if (aircraft.TeamID != Aircraft.Self.TeamID)
                {
                    nameIcon.overrideSprite = AtlasManager.LoadSprite(ResourcePath.BattleCommon(ConstPathManager.BATTLEUI_RANKENEMYICON));
                }
                else
                {
                    nameIcon.overrideSprite = AtlasManager.LoadSprite(ResourcePath.BattleCommon(ConstPathManager.BATTLEUI_RANKTEAMICON));
                }
                break;
            case 1:
                SetRankName(m_secondRankName, aircraft, isSelf);
                break;
            case 2:
                SetRankName(m_thirdRankName, aircraft, isSelf);
                break;
            case 3:
                Text rankNum = m_fourthRankName.transform.Find(ConstPathManager.BATTLEUI_RANKNUMTEXT).GetComponent<Text>();
                m_fourthRankName.text = aircraft.Name;
                m_fourthRankName.font = m_normalFont;
                if (isSelf)
                {
                    m_fourthRankName.font = m_selfFont;
                }
                rankNum.text = (aircraft.Rank + 1).ToString();
                SetNameColor(aircraft, m_fourthRankName);
                SetNameColor(aircraft, rankNum);
                break;
        }
    }

    /// <summary>
    /// Writes the name with the player's own font when it is the player, and colours both the name
    /// and its rank-number child. The number's text is not written here.
    /// </summary>
    private void SetRankName(Text nameText, Aircraft aircraft, bool isSelf)
    {
        nameText.text = aircraft.Name;
        nameText.font = m_normalFont;
        if (isSelf)
        {
            nameText.font = m_selfFont;
        }
        Text rankNum = nameText.transform.Find(ConstPathManager.BATTLEUI_RANKNUMTEXT).GetComponent<Text>();
        SetNameColor(aircraft, nameText);
        SetNameColor(aircraft, rankNum);
    }

    /// <summary>
    /// The player is white, other teams are light red, and the player's team is light blue.
    /// </summary>
    private void SetNameColor(Aircraft aircraft, Text text)
    {
        if (aircraft.IdentID == Aircraft.Self.IdentID)
        {
            text.color = Utility.UIColor(Palette.White);
        }
        else if (aircraft.TeamID != Aircraft.Self.TeamID)
        {
            text.color = Utility.UIColor(Palette.lightRad_Battle);
        }
        else
        {
            text.color = Utility.UIColor(Palette.Lightblue_Battle);
        }
    }

    /// <summary>
    /// The background sprite goes on the slot's own image and the bar sprite on its bar child.
    /// </summary>
    private void SetRankIcon(Transform item, string background, string bar)
    {
        item.GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(ResourcePath.BattleCommon(background));
        item.Find(ConstPathManager.BATTLEUI_RANKBAR).GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(ResourcePath.BattleCommon(bar));
    }

    private void UpdateBoostAndHp()
    {
        float energyRatio = Aircraft.Self.Energy / Aircraft.Self.MaxEnergy;

        // Below speed-up level 2 the normal bar is used, and at 2 and above the level-up bar. On a
        // swap, the newly shown bar copies the hidden bar's fill so the value does not jump.
        if (Aircraft.Self.GetSpeedUpLevel() < 2)
        {
            m_boostFG = m_boostNormalFG;
            if (!m_boostNormalFG.gameObject.activeSelf)
            {
                m_boostNormalFG.gameObject.SetActive(true);
                m_boostLevelUpFG.gameObject.SetActive(false);
                m_boostFG.GetComponent<Image>().fillAmount = m_boostLevelUpFG.GetComponent<Image>().fillAmount;
            }
        }
        else
        {
            m_boostFG = m_boostLevelUpFG;
            if (!m_boostLevelUpFG.gameObject.activeSelf)
            {
                m_boostNormalFG.gameObject.SetActive(false);
                m_boostLevelUpFG.gameObject.SetActive(true);
                m_boostFG.GetComponent<Image>().fillAmount = m_boostNormalFG.GetComponent<Image>().fillAmount;
            }
        }

        // Energy rises are tweened toward the new ratio, and in PVE so are falls. In PVP, falls
        // are instead drained frame by frame further down.
        if (m_lastEnergy != Aircraft.Self.Energy)
        {
            if (energyRatio > m_boostFG.GetComponent<Image>().fillAmount || GameInfo.gameType == GameType.PVE)
            {
                DOTween.To(new DOGetter<float>(GetBoostFill), new DOSetter<float>(SetBoostFill), energyRatio, m_boostTweenTime)
                    .OnUpdate(OnBoostTweenUpdate);
            }

            m_boostText.text = string.Concat((int)Aircraft.Self.Energy, "/", Aircraft.Self.MaxEnergy);

            // Computed before `m_lastEnergy` is overwritten, because it needs the previous value:
            // true only when energy was exactly full and no longer is.
            bool leaveFull = m_lastEnergy == Aircraft.Self.MaxEnergy && Aircraft.Self.Energy != Aircraft.Self.MaxEnergy;
            m_lastEnergy = Aircraft.Self.Energy;
            // Dropping from full stops the endless flash and the radar pulse, reopens the gate,
            // and plays a short flash. Below full, a two-loop flash plays (one rise and fall). At
            // full, the flash loops forever.
            if (leaveFull)
            {
                if (m_tween != null)
                {
                    m_tween.Kill(false);
                    flashTween.Kill(false);
                    allowChangeShake = true;
                    PlayBoostFlash(m_boostTweenTime, 2);
                }
            }
            else if (m_lastEnergy < Aircraft.Self.MaxEnergy)
            {
                PlayBoostFlash(m_boostTweenTime, 2);
            }
            else
            {
                PlayBoostFlash(m_boostTweenTime, -1);
            }
        }

        Image boostImage = m_boostFG.GetComponent<Image>();
        // PVP drain: consumeRatio is one second's consumption as a share of max energy. A gap
        // larger than 0.3 of that snaps the bar. Otherwise the bar drains at 1.1 times the
        // consumption rate and is clamped at the target. For example, with max 100 and 20 per
        // second the ratio is 0.2: a fill of 0.5 against 0.45 gives 0.25, so it drains, while 0.5
        // against 0.4 gives 0.5, so it snaps.
        if (energyRatio < boostImage.fillAmount && GameInfo.gameType == GameType.PVP)
        {
            long consume = Aircraft.Self.GetSpeedUpLevel() < 2
                ? GlobalVar.Const.BoostEnergyConsumPerSecond1
                : GlobalVar.Const.BoostEnergyConsumPerSecond2;
            float consumeRatio = (float)consume / (float)Aircraft.Self.MaxEnergy;
            if ((boostImage.fillAmount - energyRatio) / consumeRatio > 0.3f)
            {
                boostImage.fillAmount = energyRatio;
            }
            else
            {
                boostImage.fillAmount -= consumeRatio * 1.1f * Time.smoothDeltaTime;
                if (boostImage.fillAmount <= energyRatio)
                {
                    boostImage.fillAmount = energyRatio;
                }
            }
        }

        if (m_lastHp != Aircraft.Self.HP)
        {
            // Read before `m_lastHp` is overwritten. The front HP bar tweens in half the time. The
            // trailing max-HP bar takes the full time on damage and a quarter on healing, so
            // damage leaves a lagging strip behind.
            bool healed = m_lastHp < Aircraft.Self.HP;
            m_lastHp = Aircraft.Self.HP;
            float hpRatio = Aircraft.Self.HP / Aircraft.Self.MaxHP;
            m_hpText.text = string.Concat((int)Aircraft.Self.HP, "/", Aircraft.Self.MaxHP);
            DOTween.To(new DOGetter<float>(GetHpFill), new DOSetter<float>(SetHpFill), hpRatio, m_hpTweenTime / 2f);
            DOTween.To(new DOGetter<float>(GetMaxHpFill), new DOSetter<float>(SetMaxHpFill), hpRatio, !healed ? m_hpTweenTime : m_hpTweenTime / 4f);
        }
    }

    /// <summary>
    /// Pulses the boost bar's brightness between 1 and 1.5 as a linear yoyo. With loops = -1,
    /// `OnComplete` never fires, so the gate stays closed until `UpdateBoostAndHp` sees energy drop
    /// from full and reopens it.
    /// </summary>
    private void PlayBoostFlash(float duration, int loops)
    {
        if (!allowChangeShake)
        {
            return;
        }

        allowChangeShake = false;
        if (m_tween != null)
        {
            m_tween.Kill(false);
        }

        ColorTune colorTune = m_boostFG.GetComponent<ColorTune>();
        colorTune.Brightness = 1f;
        m_tween = DOTween.To(() => colorTune.Brightness, x => colorTune.Brightness = x, 1.5f, duration)
            .SetLoops(loops, LoopType.Yoyo).SetEase(Ease.Linear)
            .OnComplete(() => allowChangeShake = true);

        // Finite flashes hide the radar warning. Only the endless flash pulses it, stored in
        // `flashTween` so it can be killed when energy drops.
        if (loops != -1)
        {
            m_radarWarning.GetComponent<CanvasGroup>().alpha = 0f;
            return;
        }

        CanvasGroup canvasGroup = m_radarWarning.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;
        flashTween = DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1f, duration)
            .SetLoops(loops, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Shrinks the target to 0.7 and clones it behind itself. The target scales back to 1 in 0.3 s
    /// while the clone grows to 1.5 and fades out after 0.2 s, and the clone is destroyed when its
    /// fade ends. Both need a `CanvasGroup`.
    /// </summary>
    private void PlayRankEffect(Transform target)
    {
        target.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        target.GetComponent<CanvasGroup>().alpha = 1f;
        Transform copy = Object.Instantiate(target);
        copy.SetParent(target.parent, false);
        copy.SetAsFirstSibling();
        target.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
        copy.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.6f);
        copy.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).SetDelay(0.2f).OnComplete(() => Object.Destroy(copy.gameObject));
    }

    private void HandleOnRankChanged()
    {
        m_rankText.text = (Aircraft.Self.Rank + 1).ToString();
        // Counts every aircraft not in the `Knockout` state. This differs from `UpdateRankList`,
        // which drops anything at or past `Die`.
        int remain = 0;
        for (int i = 0; i < m_playerSorter.Count; i++)
        {
            if (m_playerSorter[i].State != BattleState.Knockout)
            {
                remain++;
            }
        }
        m_bottomText.text = string.Format(StringManager.GetString(ConstPathManager.BATTLEUI_REMAINKEY), remain);
        PlayRankEffect(m_rankText.transform);
    }

    /// <summary>
    /// Only the `Imprisoned` buffer matters: the skill panel hides while it is on and shows when it
    /// clears.
    /// </summary>
    void HandleBuferState(BufferState state, bool value)
    {
        if (state != BufferState.Imprisoned)
        {
            return;
        }

        SetSkillPanelVisible(!value);
    }

    /// <summary>
    /// Entering `Fly` shows the skill panel and, if a PVE invite is pending, clears it and pauses
    /// the game once. Any other state hides the panel.
    /// </summary>
    void HandleAircraftStateChanged(Aircraft ac, BattleState oldState, BattleState newState)
    {
        m_battleState = newState;
        if (m_battleState == BattleState.Fly)
        {
            SetSkillPanelVisible(true);
            if (Singleton<PlayerManager>.Instance.InvitedInPVE && GameInfo.gameType == GameType.PVE)
            {
                Singleton<PlayerManager>.Instance.InvitedInPVE = false;
                GameMain.OnPauseGame();
            }
        }
        else
        {
            SetSkillPanelVisible(false);
        }

        if (m_battleState != BattleState.Die)
        {
            return;
        }

        // After a death, zeroing `m_lastHp` forces the next HP value to refresh the bars. The
        // boost display is also put back on the normal bar, which copies the level-up bar's fill.
        m_lastHp = 0f;
        if (m_boostFG == m_boostLevelUpFG)
        {
            m_boostNormalFG.gameObject.SetActive(true);
            m_boostLevelUpFG.gameObject.SetActive(false);
            m_boostFG = m_boostNormalFG;
            m_boostFG.GetComponent<Image>().fillAmount = m_boostLevelUpFG.GetComponent<Image>().fillAmount;
        }
    }

    /// <summary>
    /// Both groups fade over 0.5 s. Raycast blocking on the tab bar switches at once, so the bar
    /// stops taking input as soon as hiding starts.
    /// </summary>
    void SetSkillPanelVisible(bool show)
    {
        if (show)
        {
            m_topRight.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
            m_topRight.GetComponent<CanvasGroup>().blocksRaycasts = true;
            m_skillBtnGroup.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
        }
        else
        {
            m_topRight.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
            m_topRight.GetComponent<CanvasGroup>().blocksRaycasts = false;
            m_skillBtnGroup.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
        }
    }

    /// <summary>
    /// Rotates each missile tip around the player's screen position to point toward its missile.
    /// Entries whose missile is null are skipped but stay in the lists until `HandleTracked`
    /// removes them.
    /// </summary>
    private void UpdateTrackTipDirections()
    {
        for (int i = 0; i < m_targetMissiles.Count; i++)
        {
            if (m_targetMissiles[i] == null)
            {
                continue;
            }

            // The player's world position goes to screen space through the main camera, then into
            // the UI camera's world space.
            Vector2 screenPos = m_uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(Aircraft.Self.transform.position));
            Transform tip = m_trackTips[i].transform;
            tip.position = screenPos;

            // The camera's up vector and the missile offset are both projected onto the screen
            // plane. `Vector3.Angle` gives an unsigned angle, and it is negated when the missile
            // lies to the camera's right.
            Transform cam = Camera.main.transform;
            Vector3 up = Vector3.ProjectOnPlane(cam.up, cam.forward);
            Vector3 offset = m_targetMissiles[i].transform.position - Aircraft.Self.transform.position;
            Vector3 dir = Vector3.ProjectOnPlane(offset, cam.forward);
            float angle;
            if (Vector3.Dot(cam.right, offset) > 0f)
            {
                angle = Vector3.Angle(up, dir) * -1f;
            }
            else
            {
                angle = Vector3.Angle(up, dir);
            }

            // The tip eases 10 percent of the way toward angle + 180 on each call. When the gap
            // exceeds 180 degrees, the start is shifted by 360 so the turn takes the short way.
            // For example, a current z of 350 with a target of 10 has a gap of 340, so it starts
            // from -10 and moves to -8.
            Vector3 euler = tip.eulerAngles;
            if (Mathf.Abs(euler.z - angle - 180f) <= 180f)
            {
                tip.rotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Lerp(euler.z, angle + 180f, 0.1f)));
            }
            else
            {
                float start = euler.z + ((euler.z - angle - 180f > 0f) ? -360f : 360f);
                tip.rotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Lerp(start, angle + 180f, 0.1f)));
            }
        }
    }

    /// <summary>
    /// Keeps the four parallel tip lists in step with tracking events. `Intercepted`, or seconds at
    /// or below zero, removes the missile's entry and destroys its tip. A positive time adds a tip
    /// or updates its arc and bar.
    /// </summary>
    void HandleTracked(Aircraft attacker, TrackState state, float seconds, FXBase fx)
    {
        int index;

        if (state == TrackState.Intercepted)
        {
            if (!m_targetMissiles.Contains(fx))
            {
                return;
            }

            index = m_targetMissiles.IndexOf(fx);
            m_targetMissiles.RemoveAt(index);
            m_trackTipScreenYsPool.RemoveAt(index);
            m_trackTipBars.RemoveAt(index);
            Object.Destroy(m_trackTips[index]);
            m_trackTips.RemoveAt(index);
            return;
        }

        // ratio is 0.05 beyond the maximum time, otherwise 1 - (seconds - `NearAttackTime`) /
        // `TrackTipMaxLongTime`, then it is halved. If the maximum were 10 and the near time 2, 6
        // seconds would give 0.6 and then 0.3. That would turn the circle to `Lerp(-90, 90, 0.6)`
        // = 18 degrees, the base to 162 degrees, and move the bar 60 percent toward -height/2.
        if (seconds > 0f)
        {
            float ratio;
            if (seconds > GlobalVar.TrackTipMaxLongTime)
            {
                ratio = 0.05f;
            }
            else
            {
                ratio = 1f - (seconds - GlobalVar.NearAttackTime) / GlobalVar.TrackTipMaxLongTime;
            }
            ratio /= 2f;

            // Fixed RGBA colour applied to both arcs of a new tip.
            Color tipColor = new Color(1f, 0.29803923f, 0.41304347f, 0.72156864f);

            if (!m_targetMissiles.Contains(fx))
            {
                m_targetMissiles.Add(fx);
                // The first and second missiles use the enemy and near-enemy prefabs; the third
                // and later ones all use the missile prefab.
                int tipIndex = m_targetMissiles.Count - 1;
                if (tipIndex > 2)
                {
                    tipIndex = 2;
                }

                GameObject tipGameObject = Object.Instantiate(m_trackTipPool[tipIndex]);
                // Tips are parented under the skill tab bar, so they fade and hide with it.
                tipGameObject.transform.SetParent(m_topRight, false);
                tipGameObject.transform.position = Utility.WordToUIWordPoint(Aircraft.Self.transform.position);
                m_trackTipDefaultSize = tipGameObject.GetComponent<RectTransform>().sizeDelta;
                m_trackTips.Add(tipGameObject);

                Transform circle = tipGameObject.transform.Find(ConstPathManager.BATTLEUI_TRACKCIRCLE);
                Transform trackBase = tipGameObject.transform.Find(ConstPathManager.BATTLEUI_TRACKBASE);
                circle.GetComponent<Image>().fillAmount = ratio;
                trackBase.GetComponent<Image>().fillAmount = ratio;
                circle.GetComponent<Image>().color = tipColor;
                trackBase.GetComponent<Image>().color = tipColor;
                circle.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(-90f, 90f, ratio / 0.5f));
                trackBase.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(270f, 90f, ratio / 0.5f));

                Image barImage = tipGameObject.transform.Find(ConstPathManager.BATTLEUI_TRACKBAR).GetComponent<Image>();
                // The bar's untouched starting y is stored so later updates lerp from it rather
                // than from a position already moved.
                m_trackTipScreenYsPool.Add(barImage.transform.localPosition.y);
                m_trackTipBars.Add(barImage);

                float height = barImage.rectTransform.sizeDelta.y;
                Vector3 barPos = barImage.transform.localPosition;
                barImage.transform.localPosition = new Vector3(barPos.x, Mathf.Lerp(barPos.y, -height / 2f, ratio * 2f), barPos.z);
            }
            else
            {
                index = m_targetMissiles.IndexOf(fx);
                Transform circle = m_trackTips[index].transform.Find(ConstPathManager.BATTLEUI_TRACKCIRCLE);
                Transform trackBase = m_trackTips[index].transform.Find(ConstPathManager.BATTLEUI_TRACKBASE);
                // Arc fill and rotation freeze while time scale is zero. The bar position and the
                // tip positions still update.
                if (Time.timeScale != 0f)
                {
                    circle.GetComponent<Image>().fillAmount = ratio;
                    trackBase.GetComponent<Image>().fillAmount = ratio;
                    circle.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(-90f, 90f, ratio / 0.5f));
                    trackBase.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(270f, 90f, ratio / 0.5f));
                }

                Image barImage = m_trackTipBars[index];
                float height = barImage.rectTransform.sizeDelta.y;
                Vector3 barPos = barImage.transform.localPosition;
                barImage.transform.localPosition = new Vector3(barPos.x, Mathf.Lerp(m_trackTipScreenYsPool[index], -height / 2f, ratio * 2f), barPos.z);

                Vector3 tipPos = Utility.WordToUIWordPoint(Aircraft.Self.transform.position);
                // Every tip, not only this one, is moved to the player's current UI position.
                for (int i = 0; i < m_trackTips.Count; i++)
                {
                    m_trackTips[i].transform.position = tipPos;
                }
            }
        }
        else
        {
            if (!m_targetMissiles.Contains(fx))
            {
                return;
            }

            index = m_targetMissiles.IndexOf(fx);
            m_targetMissiles.RemoveAt(index);
            m_trackTipScreenYsPool.RemoveAt(index);
            m_trackTipBars.RemoveAt(index);
            Object.Destroy(m_trackTips[index]);
            m_trackTips.RemoveAt(index);
        }
    }

    /// <summary>
    /// Opens the guidance-over panel, and only in the guidance sub-mode.
    /// </summary>
    private void ShowGuidanceOver()
    {
        if (GameInfo.subMode == GameSubMode.GSM_Guidance)
        {
            UIManager.ShowUI(UIInfo.GuidanceOverPanel, false);
        }
    }

    private void InitSkillTabs()
    {
        // Rows are found by appending the index 0 to 7 to the debug item path.
        for (int i = 0; i < m_skillTabs.Length; i++)
        {
            m_skillTabs[i] = transform.Find(string.Concat(ConstPathManager.BATTLEUI_DEBUGITEM, i));
        }
    }

    /// <summary>
    /// F12 toggles the debug panel, which is looked up on every call. While it is shown, row i
    /// lists name, rank, HP, energy, speed and both skill IDs for aircraft i of the unsorted list.
    /// </summary>
    private void UpdateDebugInfo()
    {
        Transform debugPanel = transform.Find(ConstPathManager.BATTLEUI_DEBUGPANEL);
        if (Input.GetKeyDown(KeyCode.F12))
        {
            debugPanel.gameObject.SetActive(!debugPanel.gameObject.activeSelf);
        }

        if (!debugPanel.gameObject.activeSelf)
        {
            return;
        }

        List<Aircraft> aircrafts = Singleton<BattleRoom>.Instance.m_aircraftsUnsorted;
        for (int i = 0; i < aircrafts.Count; i++)
        {
            Transform item = m_skillTabs[i];
            item.GetComponent<Text>().text = aircrafts[i].Name;
            item.Find(ConstPathManager.BATTLEUI_DEBUGRANK).GetComponent<Text>().text =
                string.Concat(ConstPathManager.BATTLEUI_DEBUGRANKLABEL, aircrafts[i].Rank);
            item.Find(ConstPathManager.BATTLEUI_DEBUGHP).GetComponent<Text>().text =
                string.Concat(new object[] { ConstPathManager.BATTLEUI_DEBUGHPLABEL, aircrafts[i].HP, "/", aircrafts[i].MaxHP });
            item.Find(ConstPathManager.BATTLEUI_DEBUGENERGY).GetComponent<Text>().text =
                string.Concat(new object[] { ConstPathManager.BATTLEUI_DEBUGENERGYLABEL, (int)aircrafts[i].Energy, "/", aircrafts[i].MaxEnergy });
            item.Find(ConstPathManager.BATTLEUI_DEBUGSPEED).GetComponent<Text>().text =
                string.Concat(ConstPathManager.BATTLEUI_DEBUGSPEEDLABEL, (int)aircrafts[i].Speed);

            // A skill ID is shown only when the slot's count is above zero; otherwise only the
            // label appears.
            SkillSlot leftSlot = aircrafts[i].LeftSkillSlot;
            item.Find(ConstPathManager.BATTLEUI_DEBUGLEFTSKILL).GetComponent<Text>().text = leftSlot.Count > 0
                ? ConstPathManager.BATTLEUI_DEBUGLEFTSKILLLABEL + aircrafts[i].LeftSkillSlot.Id
                : ConstPathManager.BATTLEUI_DEBUGLEFTSKILLLABEL;

            SkillSlot rightSlot = aircrafts[i].RightSkillSlot;
            item.Find(ConstPathManager.BATTLEUI_DEBUGRIGHTSKILL).GetComponent<Text>().text = rightSlot.Count > 0
                ? ConstPathManager.BATTLEUI_DEBUGRIGHTSKILLLABEL + aircrafts[i].RightSkillSlot.Id
                : ConstPathManager.BATTLEUI_DEBUGRIGHTSKILLLABEL;
        }
    }

    /// <summary>
    /// Does nothing while time scale is zero, which is treated as already paused. Otherwise it
    /// opens the pause UI and plays a sound.
    /// </summary>
    private static void OnPauseClick()
    {
        if (Time.timeScale == 0f)
        {
            return;
        }

        UIManager.ShowUI(UIInfo.GamePause, false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    private void OnLookBillboardClick()
    {
        m_infoBoard.gameObject.SetActive(!m_infoBoard.gameObject.activeSelf);
    }

    /// <summary>
    /// Getter and setter for the boost tweens. They read `m_boostFG` on every call, so a running
    /// tween writes to whichever bar is current after a swap.
    /// </summary>
    private float GetBoostFill()
    {
        return m_boostFG.GetComponent<Image>().fillAmount;
    }

    private void SetBoostFill(float value)
    {
        m_boostFG.GetComponent<Image>().fillAmount = value;
    }

    private static void OnBoostTweenUpdate()
    {
    }

    /// <summary>
    /// Front HP bar accessors for the faster HP tween.
    /// </summary>
    private float GetHpFill()
    {
        return m_hpFG.GetComponent<Image>().fillAmount;
    }

    private void SetHpFill(float value)
    {
        m_hpFG.GetComponent<Image>().fillAmount = value;
    }

    /// <summary>
    /// Accessors for the trailing max-HP bar, whose tween lags behind on damage.
    /// </summary>
    private float GetMaxHpFill()
    {
        return m_maxHpFG.GetComponent<Image>().fillAmount;
    }

    private void SetMaxHpFill(float value)
    {
        m_maxHpFG.GetComponent<Image>().fillAmount = value;
    }
}
