/*
 * Shows a PvP loading screen that lists the players of the coming battle in two columns, shows the
 * average load progress of the human players and rotates gameplay tips. OnEnable rebuilds the
 * player rows from MySceneManager's playerList and seeds progressDict with one zero entry per
 * non-AI player. Load-progress events from BattleRoom tween those entries, and Update averages
 * them into the slider and percent text every frame. When BattleRoom raises battle start, the
 * panel schedules LoadFinish, which hides itself and removes the planet object.
 */
using Configs;
using DG.Tweening;
using DG.Tweening.Core;
using Google.Protobuf.Collections;
using Google.Protobuf;
using Protocols;
using SharpServer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngineExt;

public class LoadingPanelForPvp : MonoBehaviour
{
    Transform _leftSide;
    Transform _rightSide;

    Text tipsText;
    Button toggleBtn;

    Transform _leftHead;

    Slider progressSlider;
    Text progressText;

    /// <summary>
    /// Load percent per player id, holding only the non-AI players added by ShowPlayerList. Update
    /// averages these values and the progress event tweens them.
    /// </summary>
    Dictionary<long, int> progressDict = new Dictionary<long, int>();
    /// <summary>
    /// Used both as the tween duration for progress updates and as the delay before LoadFinish. It
    /// starts at 0 and is never assigned in this class.
    /// </summary>
    float wantProgress = 0;

    GameObject enemyItem;
    GameObject playerItem;

    Image _bg;
    Transform _rightHead;
    Transform _enemyInfo;

    Text selfState;
    Text mapNameText;
    Text gameModeText;

    PlayerBattleInfo myInfo;

    /// <summary>
    /// Seconds since the tip last changed. Update rotates the tip and resets this after 5 seconds.
    /// </summary>
    float resetTimer = 0f;

    Sprite headTeamSelf;
    Sprite headTeamMate;

    Sprite headNullSelf;
    Sprite headNullEnemy;

    Sprite headRedEnemy;
    Sprite headRedSelf;
    Sprite headYellowSelf;

    Sprite battleBgEnemy;
    Sprite battleBgSelf;

    /// <summary>
    /// Caches the child UI parts by hierarchy path, loads the two row prefabs and the head and
    /// background sprites, and subscribes to BattleRoom's load-progress and battle-start events.
    /// OnEnable reads these fields, so Awake must run first.
    /// </summary>
    public void Awake()
    {
        _leftSide = transform.Find("Names/List");
        _rightSide = transform.Find("namesright_old/List");

        progressSlider = transform.Find("BgPanel/StateInfoPanel/Slider").GetComponent<Slider>();

        toggleBtn = transform.Find("BgPanel/Button").GetComponent<Button>();
        tipsText = toggleBtn.transform.Find("BgPanel/Image (3)/TipsText").GetComponent<Text>();
        progressText = toggleBtn.transform.Find("BgPanel/Image (3)/Button/Text").GetComponent<Text>();

        _bg = transform.Find("Bg").GetComponent<Image>();
        _leftHead = _bg.transform.Find("LeftHead");
        _rightHead = _bg.transform.Find("RightHead");
        _enemyInfo = _bg.transform.Find("BgPanel/RightItem/Text");

        selfState = transform.Find("BgPanel/LeftItem/Text").GetComponent<Text>();

        mapNameText = transform.Find("BgPanel/MapName/Text").GetComponent<Text>();

        gameModeText = transform.Find("ModeName/Text").GetComponent<Text>();

        enemyItem = AssetManager.Load(ResourcePath.UIItemPath + "EnemyItem7.prefab") as GameObject;
        playerItem = AssetManager.Load(ResourcePath.UIItemPath + "PlayerItem7.prefab") as GameObject;

        toggleBtn.onClick.AddListener(OnToggleClick);

        // The handlers registered here stay attached, because OnDisable is empty.
        Singleton<BattleRoom>.Instance.onLoadBattleSceneEvent.AddListener(OnLoadSceneProgressEvent);
        Singleton<BattleRoom>.Instance.onBattleStart.AddListener(OnBattleStart);

        headTeamSelf = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("bz_btmj"));
        headTeamMate = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("rtguaiwutou"));

        headNullSelf = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("pvp_bai"));
        headNullEnemy = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("pvp_hei"));

        headRedEnemy = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("pvp_item_3"));
        headRedSelf = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("pvp_item_2"));
        headYellowSelf = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("pvp_item_1"));

        battleBgEnemy = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("pvp_d3"));
        battleBgSelf = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.BattleIco("pvp_d1"));
    }

    /// <summary>
    /// Shows a random tip by choosing a uniform index into the configured tip id list. Random.Range
    /// with int arguments excludes the upper bound, so r stays within the array.
    /// </summary>
    void OnToggleClick()
    {
        string[] ids = ConfigManager.GetTipsIds();
        int r = UnityEngine.Random.Range(0, ids.Length);
        tipsText.text = ConfigManager.GetTipsConfig(ids[r]).Desc;
    }

    /// <summary>
    /// Runs each time the panel is shown. It resets the slider, sets the mode label to the current
    /// map's display name, rebuilds the rows and shows a first tip.
    /// </summary>
    public void OnEnable()
    {
        progressSlider.value = 0f;

        var font = UnityEngineExt.AssetManager.Load<Font>("Font/number_2.TTF");
        gameModeText.font = font;

        gameModeText.text = ConfigManager.GetMapConfig(SingletonTemplate<MySceneManager>.Instance.mapID).ShowName;

        ShowPlayerList();

        OnToggleClick();
    }

    public void OnDisable()
    {

    }

    /// <summary>
    /// Runs every frame while the panel is active. For example, two players at 40 and 80 give total
    /// 120 and count 2, so the slider and the text both show 60.
    /// </summary>
    public void Update()
    {
        IEnumerator<KeyValuePair<long, int>> enumerator = progressDict.GetEnumerator();

        float total = 0;

        while (enumerator.MoveNext())
        {
            KeyValuePair<long, int> current = enumerator.Current;

            // Only the local player's entry updates the own-state label. An AI local player would
            // never appear here.
            if (current.Key == Singleton<PlayerManager>.Instance.PlayerID)
            {
                selfState.text = string.Format(StringManager.GetString("LoadingProgress"), Utility.ColorText(Palette.Yellow_Progress, current.Value + "%"));
            }

            total += current.Value;
        }

        progressSlider.value = (int)(total / progressDict.Count);

        progressText.text = (int)(total / progressDict.Count) + "%";

        resetTimer += UnityEngine.Time.deltaTime;

        // Returns early until 5 seconds have built up. Once they have, a new tip is shown and the
        // counter starts again from zero.
        if (resetTimer - 5 < 0)
        {
            return;
        }

        OnToggleClick();

        resetTimer = 0f;
    }

    /// <summary>
    /// Rebuilds both player columns from scratch. It first clears the old progress entries and row
    /// objects so that a second OnEnable does not duplicate them.
    /// </summary>
    void ShowPlayerList()
    {
        progressDict.Clear();

        IEnumerator leftEnumerator = _leftSide.GetEnumerator();

        try
        {
            while (leftEnumerator.MoveNext())
            {
                Transform child = (Transform)leftEnumerator.Current;
                // Destroy is deferred to the end of the frame, so the old rows are still children
                // while the new ones are added below.
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
        finally
        {
            IDisposable disposable;

            if ((disposable = leftEnumerator as IDisposable) != null)
            {
                disposable.Dispose();
            }
        }

        IEnumerator rightEnumerator = _rightSide.GetEnumerator();

        try
        {
            while (rightEnumerator.MoveNext())
            {
                Transform child = (Transform)rightEnumerator.Current;
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
        finally
        {
            IDisposable disposable;

            if ((disposable = rightEnumerator as IDisposable) != null)
            {
                disposable.Dispose();
            }
        }

        VerticalLayoutGroup leftLayout = _leftSide.GetComponent<VerticalLayoutGroup>();
        VerticalLayoutGroup rightLayout = _rightSide.GetComponent<VerticalLayoutGroup>();

        // More than six players pack the rows tighter, with a spacing of 34 instead of 65.
        if (SingletonTemplate<MySceneManager>.Inst().playerList.Count > 6)
        {
            leftLayout.spacing = 34;
            rightLayout.spacing = 34;
        }
        else
        {
            leftLayout.spacing = 65;
            rightLayout.spacing = 65;
        }

        // This pass only finds the local player's entry. The layout loop below reads myInfo.camp,
        // and ItemFill reads myInfo.id, so the local player is expected to be in playerList.
        IEnumerator<Protocols.PlayerBattleInfo> playerEnumerator = SingletonTemplate<MySceneManager>.Inst().playerList.GetEnumerator();

        try
        {
            while (playerEnumerator.MoveNext())
            {
                Protocols.PlayerBattleInfo playerBattleInfo = playerEnumerator.Current;

                if (playerBattleInfo.id == Singleton<PlayerManager>.Instance.PlayerID)
                {
                    myInfo = playerBattleInfo;
                }
            }
        }
        finally
        {
            playerEnumerator.Dispose();
        }

        int index = 0;

        while (index < SingletonTemplate<MySceneManager>.Inst().playerList.Count)
        {
            Protocols.PlayerBattleInfo info = SingletonTemplate<MySceneManager>.Inst().playerList[index];

            // In team mode, everyone in the local player's camp goes to the left column and the
            // rest go to the right. In other modes, players alternate by list index: indices 0, 2
            // and 4 go left, and 1, 3 and 5 go right. The header and background sprites are
            // reassigned on every pass with the same values.
            if (GameInfo.teamType == TeamType.Team)
            {
                _leftHead.GetComponent<Image>().overrideSprite = headRedSelf;
                _bg.overrideSprite = battleBgEnemy;

                if (info.camp == myInfo.camp)
                {
                    ItemFill(enemyItem, info, _leftSide, true, true);
                }
                else
                {
                    ItemFill(playerItem, info, _rightSide, false, true);
                }
            }
            else
            {
                _leftHead.GetComponent<Image>().overrideSprite = headYellowSelf;
                _bg.overrideSprite = battleBgSelf;

                if (index % 2 == 0)
                {
                    ItemFill(enemyItem, info, _leftSide, true, false);
                }
                else
                {
                    ItemFill(playerItem, info, _rightSide, false, false);
                }
            }

            // AI players get no progress entry, so they do not count in the average. The
            // ContainsKey check stops a repeated id from throwing in Add.
            if (!progressDict.ContainsKey(info.id) && !info.isAI)
            {
                progressDict.Add(info.id, 0);
            }

            index++;
        }
    }

    /// <summary>
    /// Instantiates one row under the given column and fills it with the aircraft icon, name,
    /// avatar, level, rating badge and a frame sprite. The frame depends on the mode, the side and
    /// whether the row is the local player.
    /// </summary>
    private void ItemFill(GameObject prefab, PlayerBattleInfo info, Transform parent, bool isOwnSide, bool isTeamMode)
    {
        var aircraftConfig = ConfigManager.GetAircraftConfig(info.aircraft_info.aircraft_id);

        Sprite replaceSprite = null;

        // A non-empty paint id takes precedence, so its paint icon replaces the aircraft's default
        // icon.
        if (!string.IsNullOrEmpty(info.aircraft_info.paint))
        {
            var paintConfig = ConfigManager.GetPaintConfig(info.aircraft_info.paint);

            replaceSprite = UnityEngineExt.AtlasManager.LoadSprite(paintConfig.Icon);
        }
        else
        {
            replaceSprite = UnityEngineExt.AtlasManager.LoadSprite(aircraftConfig.Icon);
        }

        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab);

        // Passing false keeps the prefab's local layout instead of its world position, so the
        // layout group can place the row.
        gameObject.transform.SetParent(parent, false);

        gameObject.transform.Find("Image (2)").GetComponent<Image>().overrideSprite = replaceSprite;
        gameObject.transform.Find("Image (5)").GetComponent<Text>().text = info.name;

        var avatarConfig = ConfigManager.GetAvatarConfig(info.avatar);
        Sprite avatarSprite = null;
        avatarSprite = UnityEngineExt.AtlasManager.LoadSprite(avatarConfig.IcoPath);

        Image _avatar = gameObject.transform.Find("Image (6)").GetComponent<Image>();

        _avatar.overrideSprite = avatarSprite;

        gameObject.transform.Find("FBi/Text").GetComponent<Text>().text = info.level.ToString();

        Text _ratingText = gameObject.transform.Find("fen_bg/Text").GetComponent<Text>();

        // When the rating reads as 100 percent, the whole rating badge is hidden. Otherwise the
        // badge is shown with colored text from GetRatingText.
        if (Utility.GetPercent(info.rating) == 100f)
        {
            _ratingText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            _ratingText.transform.parent.gameObject.SetActive(true);

            Utility.SetTOPTextColor(_ratingText, Utility.GetPercent(info.rating), GetRatingText(info.rating));
        }

        Image _iconBg = gameObject.transform.Find("fen_di").GetComponent<Image>();

        // Team mode uses separate self and teammate frames on the own side and a red frame for
        // every opponent. Other modes use one sprite for the local player and another for everyone
        // else.
        if (isTeamMode)
        {
            if (isOwnSide)
            {
                if (info.id != myInfo.id)
                {
                    _iconBg.overrideSprite = headTeamMate;
                }
                else
                {
                    _iconBg.overrideSprite = headTeamSelf;
                }
            }
            else
            {
                _iconBg.overrideSprite = headRedEnemy;
            }
        }
        else
        {
            if (info.id != myInfo.id)
            {
                _iconBg.overrideSprite = headNullEnemy;
            }
            else
            {
                _iconBg.overrideSprite = headNullSelf;
            }
        }
    }

    /// <summary>
    /// Tweens the reporting player's entry from its current value to the reported percent over
    /// wantProgress. obj.id must already be a key in progressDict, because the getter uses the
    /// indexer, which throws KeyNotFoundException for a missing id.
    /// </summary>
    private void OnLoadSceneProgressEvent(NtfLoadReady obj)
    {
        Debug.Log("Player Load Progress:" + obj.progress + " ID :" + obj.id);

        DOTween.To(() => progressDict[obj.id], delegate (int x)
        {
            progressDict[obj.id] = x;
        }, obj.progress, wantProgress);
    }

    /// <summary>
    /// Starts a coroutine from UIManager.DelayToInvokeDo that calls LoadFinish after the
    /// wantProgress delay. Because it runs on this component, it only runs while the panel is
    /// active.
    /// </summary>
    void OnBattleStart()
    {
        StartCoroutine(UIManager.DelayToInvokeDo(LoadFinish, wantProgress));
    }

    /// <summary>
    /// Formats a rating value, despite the parameter name. Values of zero or more pass through
    /// Utility.GetPercent: 100 gives "1.0", and anything else gives "0." plus the integer part plus
    /// "%". Negative values show as a minus sign plus the absolute value, so -15 gives "-15".
    /// </summary>
    string GetRatingText(int percent)
    {
        string result = string.Empty;
        if (percent >= 0)
        {
            if (Utility.GetPercent(percent) == 100f)
            {
                result = "1.0";
            }
            else
            {
                result = "0." + (int)Utility.GetPercent(percent) + "%";
            }
        }
        else
        {
            result = "-" + Mathf.Abs(percent);
        }

        return result;
    }

    /// <summary>
    /// Deactivating the panel stops Update. The planet object is destroyed only if it is still
    /// present, since Unity's object truth test treats destroyed objects as false.
    /// </summary>
    void LoadFinish()
    {
        gameObject.SetActive(false);
        if (SingletonTemplate<MySceneManager>.Instance.m_planetGameobject)
        {
            UnityEngine.Object.Destroy(SingletonTemplate<MySceneManager>.Instance.m_planetGameobject);
        }
    }
}
