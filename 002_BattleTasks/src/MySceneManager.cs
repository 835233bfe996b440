/*
 * Switches the game between its Login, Main and Battle scenes and builds each scene once Unity has
 * loaded it. LoadScene records the new scene type, shows a loading screen, resets the static
 * battle objects, clears the UI and managers, and then asks Unity to load the scene. The InitScene
 * coroutine then sets the scene up. For Battle it loads the map, its environment, terrain, path,
 * effects, turrets and aircraft, and reports progress through LoadingAnim. For Main it builds the
 * home background and panels. StartPvP and StartPVE must set mapID, distance, seed and mode before
 * they call LoadScene, because ShowSceneLoading and InitScene read those fields. Update and
 * LateUpdate tick the battle managers and push shared rotation matrices to shaders every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;
using Configs;
using DG.Tweening;
using Protocols;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngineExt;
using AssetManager = UnityEngineExt.AssetManager;
using Google.Protobuf.Collections;
using UnityEngine.Rendering;

/// <summary>
/// A single shared instance obtained through SingletonTemplate, whose fields carry battle
/// parameters from the Start methods across the scene load into InitScene.
/// </summary>
public class MySceneManager : SingletonTemplate<MySceneManager>
{
    /// <summary>
    /// The scene type that was current before the last change; ShowSceneLoading uses it to pick
    /// which loading screen to show.
    /// </summary>
    public SceneType m_lastType;
    public SceneType m_currentSceneType;
    public static Vector3 MainLightDirection;
    public static float MainLightIntensity;
    /// <summary>
    /// These statics are set to null on every LoadScene and rebuilt only in the Battle branch of
    /// InitScene, so Update ticks the managers only while a battle scene is built.
    /// </summary>
    public static Transform PathRoot;
    public static RacePathNew RacePath;
    public static PowerUpManager PowerUpManager;
    public static ArmorPackManager ArmorPackManager;
    public static Cubemap Cubemap;
    /// <summary>
    /// Unity scene name taken from sceneTypeDic; a scene type missing from the dictionary keeps the
    /// previous name.
    /// </summary>
    string m_mapPath;
    public CampaignConfig m_campaignConfig;
    public MapConfig currentMapConfig;
    public string mapID;
    public string mapName;
    public RepeatedField<PlayerBattleInfo> playerList;
    /// <summary>
    /// Distance passed to EndlessTerrain.Mosaic; StartPvP takes it from the server and StartPVE
    /// derives it from BaseSpeed and the campaign round time.
    /// </summary>
    int m_distance;
    /// <summary>
    /// The race path's MaxDistance truncated to int; it is sent with each PvP load report.
    /// </summary>
    public int roundDistance;
    /// <summary>
    /// Seed for the terrain mosaic: the server time in PvP, a fixed value in guidance, otherwise
    /// the clock.
    /// </summary>
    public int randomSeed;
    /// <summary>
    /// The last progress value LoadingAnim received; it lets the final 1.0 report be sent once even
    /// inside the one-second throttle.
    /// </summary>
    public float m_BattleProgress;

    /// <summary>
    /// Recomputed from Time.time in every LateUpdate.
    /// </summary>
    public static Quaternion ItemRotation;
    public static Quaternion DiamondRotation;

    public float BaseSpeed;
    /// <summary>
    /// Maps a scene type to the Unity scene name that LoadScene passes to SceneManager.LoadScene.
    /// </summary>
    public Dictionary<SceneType, string> sceneTypeDic = new Dictionary<SceneType, string>
    {
        { SceneType.Login, "Login" }, { SceneType.Main, "Main" }, { SceneType.Battle, "Battle" }
    };

    /// <summary>
    /// Together with TestOver, decides whether StartPVETest may start a run.
    /// </summary>
    public bool Test;
    public bool TestOver;

    /// <summary>
    /// Time.time of the last PvP load report; reports are throttled to one per second.
    /// </summary>
    float m_lastLoadReportTime;
    /// <summary>
    /// Planet asset requests keyed by map id, filled by LoadPlanets; the map id it skips is never
    /// added.
    /// </summary>
    public Dictionary<string, AssetRequest> m_dicPlanets = new Dictionary<string, AssetRequest>();
    /// <summary>
    /// Planet shown behind the battle loading screen; it is marked DontDestroyOnLoad, so
    /// ShowSceneLoading destroys it by hand on the next scene change.
    /// </summary>
    public UnityEngine.GameObject m_planetGameobject;
    public GameObject m_homeMap;
    public bool Reverse;
    /// <summary>
    /// Start times used only for the timing messages in the debug log.
    /// </summary>
    float m_loadSceneStartTime;
    float m_loadingStartTime;

    /// <summary>
    /// AI difficulty. In PVE it is the campaign's Difficulty cast to int, or 0 when no campaign is
    /// set. In any other game type it comes from BattleRoom.PVPAI.
    /// </summary>
    public int AI
    {
        [System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            if (GameInfo.gameType == GameType.PVE)
            {
                if (m_campaignConfig != null) { return (int)SingletonTemplate<MySceneManager>.Inst().m_campaignConfig.Difficulty; }
                else { return 0; }

            }
            else { return Singleton<BattleRoom>.Instance.PVPAI; }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void LoadScene(SceneType sceneType)
    {
        m_loadSceneStartTime = Time.realtimeSinceStartup;
        // Asking for the scene that is already current is ignored, except for Login and Battle,
        // which can be reloaded, for example one battle straight after another.
        if (m_currentSceneType == sceneType && sceneType != SceneType.Login && sceneType != SceneType.Battle)
        {
            Debug.LogWarningFormat("Scene {0} is already loaded", sceneType);
            return;
        }

        if (sceneTypeDic.ContainsKey(sceneType))
        {
            m_mapPath = sceneTypeDic[sceneType];
        }

        // A Battle-to-Battle reload leaves m_lastType alone, so after Main, Battle, Battle the
        // previous type is still Main.
        if (sceneType != SceneType.Battle || m_currentSceneType != SceneType.Battle)
        {
            m_lastType = m_currentSceneType;
            m_currentSceneType = sceneType;
        }

        // Must run after m_currentSceneType is updated, because it picks the screen from the new
        // type. For Battle it also loads the planet from mapID.
        ShowSceneLoading();

        // Nulling these stops Update from ticking the old scene's managers during the switch.
        PathRoot = null;
        RacePath = null;
        PowerUpManager = null;
        ArmorPackManager = null;
        Cubemap = null;

        if (sceneType == SceneType.Login)
        {
            Singleton<PlayerManager>.Instance.LoginAfterDisconnect();
        }

        // All cleanup runs before the scene load is requested, so no coroutine or UI from the old
        // scene outlives it.
        GameMain.Instance.StopAllCoroutines();
        UIManager.Instance.DestroyAll();
        Singleton<BattleRoom>.Instance.Clear();
        GlobalData.instance.ClearOnChangeScene();
        ShadowManager.Clear();
        IndirectLightManager.Clear();
        Singleton<EffectManager>.Instance.Clear();

        Debug.Log("Scene cleanup time: " + (Time.realtimeSinceStartup - m_loadSceneStartTime));
        SceneManager.LoadScene(m_mapPath);
    }

    /// <summary>
    /// Picks the loading screen from the new and previous scene types. Login shows one only when
    /// coming from a real scene, so the first start has none. Main shows Loading after Login and
    /// LoadingForPve otherwise. Battle shows the PVE or PVP screen, or none for other game types,
    /// after loading the planet.
    /// </summary>
    void ShowSceneLoading()
    {
        // Refreshes the language before any loading text is shown.
        StringManager.Language = PlayerPrefData.Language;
        // Destroys the planet left from an earlier battle load, because DontDestroyOnLoad keeps it
        // alive across scenes.
        if (m_planetGameobject)
        {
            UnityEngine.Object.Destroy(m_planetGameobject);
        }

        if (m_currentSceneType == SceneType.Login)
        {
            if (m_lastType != SceneType.None && m_lastType != SceneType.Login)
            {
                UIManager.ShowLoading(LoadingType.Loading);
            }
        }
        else if (m_currentSceneType == SceneType.Main)
        {
            if (m_lastType == SceneType.Login)
            {
                UIManager.ShowLoading(LoadingType.Loading);
            }
            else
            {
                UIManager.ShowLoading(LoadingType.LoadingForPve);
            }
            UIManager.Instance.m_StartUpPanel.gameObject.SetActive(false);
        }
        else if (m_currentSceneType == SceneType.Battle)
        {
            LoadPlanet();
            if (GameInfo.gameType == GameType.PVE)
            {
                UIManager.ShowLoading(LoadingType.LoadingForPve);
            }
            else if (GameInfo.gameType == GameType.PVP)
            {
                UIManager.ShowLoading(LoadingType.LoadingForPvp);
            }
            UIManager.Instance.m_StartUpPanel.gameObject.SetActive(false);
            // InitScene measures the time the loading screen was shown from here.
            m_loadingStartTime = Time.realtimeSinceStartup;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IEnumerator InitScene()
    {
        // Shows the planet child that LoadPlanet hid and scales it from 0.8 up to 1 with an
        // elastic ease.
        if (m_currentSceneType == SceneType.Battle && m_planetGameobject)
        {
            Debug.Log("Loading screen time: " + (Time.realtimeSinceStartup - m_loadingStartTime));
            float planetStartTime = Time.realtimeSinceStartup;
            m_planetGameobject.transform.GetChild(0).gameObject.SetActive(true);
            Debug.Log("Planet show time: " + (Time.realtimeSinceStartup - planetStartTime));
            m_planetGameobject.transform.GetChild(0).DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutElastic, 1.1f);
        }

        Debug.Log("Scene switch time: " + (Time.realtimeSinceStartup - m_loadSceneStartTime));
        float fromTime = Time.realtimeSinceStartup;
        // Resets sleep, time scale and gravity to defaults; the Battle branch later overrides
        // gravity and sleep.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        Time.timeScale = 1f;
        Physics.gravity = Vector3.down * 10f;
        GC.Collect();
        Singleton<EffectManager>.Instance.Clear();
        GameInfo.PreviewMode = false;

        List<string> allBundles = new List<string>();
        allBundles.AddRange(new[] { "assets/maps/doghouse.unity3d", "assets/maps/doghouse_electron_fade.unity3d",
        "assets/maps/doghouse_electron_difference.unity3d","assets/maps/homescene_plane.unity3d"});
        if (Singleton<PlayerManager>.Instance.PlayerInfo != null) allBundles.Add("assets/aircraft/doghouse_common_elem_" + Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id);

        AssetManager.CleanUp(allBundles.ToArray(), 0f);
        Resources.UnloadUnusedAssets();

        if (m_currentSceneType == SceneType.Login)
        {
            UIManager.Instance.loadingProgress.Invoke(1f, 0.5f);
            // A login left pending is resumed instead of showing the login panel, and the flag is
            // cleared so it resumes only once.
            if (SingletonTemplate<LoginManager.PendingLogin>.Instance.hasPending)
            {
                SingletonTemplate<LoginManager.PendingLogin>.Instance.Resume();
                SingletonTemplate<LoginManager.PendingLogin>.Instance.hasPending = false;
            }
            else
            {
                UIManager.ShowUI(UIInfo.LoginPanel, true);
            }
            UIManager.Instance.LoadLoadingPanel();
        }
        else if (m_currentSceneType == SceneType.Battle)
        {
            if (PlayerPrefData.DebugMgr == "1")
            {
                Camera.main.GetComponent<ShowFPS>().enabled = false;
            }
            // A culling mask of 0 draws nothing while the battle loads; it is set back to -1,
            // every layer, once progress reaches 1.
            Camera.main.cullingMask = 0;
            CameraControl cameraControl = CameraControl.Instance;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Set one second back so the first PvP LoadingAnim call sends a report at once.
            m_lastLoadReportTime = Time.time - 1f;
            yield return LoadingAnim(0.1f);

            currentMapConfig = ConfigManager.GetMapConfig(mapID);
            // Drops the first four characters, so "abcdXYZ" gives "XYZ"; a mapID shorter than four
            // characters makes Substring throw.
            mapName = mapID.Substring(4);
            // The map's own gravity replaces the default set above.
            Physics.gravity = Vector3.down * (float)currentMapConfig.Gravity;
            SetMapEnvironment();
            yield return LoadingAnim(0.15f);

            string mapPath = currentMapConfig.MapPath + "map.prefab";
            AssetRequest rs = AssetManager.LoadAsync(mapPath);
            // While the map prefab loads, progress moves from 0.15 to 0.3 by request progress; a
            // request half done shows 0.225.
            while (!rs.isDone)
            {
                yield return new WaitForSeconds(0.1f);
                yield return LoadingAnim(Mathf.Lerp(0.15f, 0.3f, rs.progress));
            }
            yield return rs;
            yield return LoadingAnim(0.3f);

            GameObject mapGameObject = UnityEngine.Object.Instantiate(rs.asset) as GameObject;
            // Puts each kind of special map object on its physics layer; ground decals share
            // SpeedUpLayer.
            UnityEngineExt.EndlessTerrain.SetLayer(mapGameObject, MapSpecialType.Solid, GameLayers.SolidLayer);
            UnityEngineExt.EndlessTerrain.SetLayer(mapGameObject, MapSpecialType.SpeedUp, GameLayers.SpeedUpLayer);
            //地面投影
            UnityEngineExt.EndlessTerrain.SetLayer(mapGameObject, MapSpecialType.GroundDecal, GameLayers.SpeedUpLayer);
            UnityEngineExt.EndlessTerrain.SetLayer(mapGameObject, MapSpecialType.PowerUp, GameLayers.PowerUpLayer);
            UnityEngineExt.EndlessTerrain.SetLayer(mapGameObject, MapSpecialType.Bound, GameLayers.BoundLayer);
            UnityEngineExt.EndlessTerrain.SetLayer(mapGameObject, MapSpecialType.Turret, GameLayers.TurretLayer);

            TextAsset shadowMapBytes = AssetManager.Load<TextAsset>(currentMapConfig.MapPath + "Shadowmap_Obstacle.bytes");
            IndirectLightManager.Load(shadowMapBytes);
            TextAsset mosaicBytes = AssetManager.Load<TextAsset>(currentMapConfig.MapPath + "Mosaic.bytes");
            // The fifth argument falls as Quality rises: 2 at quality 0, 1.5 at 1, 1 at 2. The
            // mask of special types depends on the sub mode.
            UnityEngineExt.EndlessTerrain.Mosaic(mapGameObject, mosaicBytes, randomSeed, m_distance,
                2f - (int)PlayerPrefData.Quality * 0.5f, 1f, GetMosaicSpecialType(), Reverse);

            // The light is found by a fixed child path; if it is missing, mainLight is null and
            // the next line throws.
            Transform mainLight = mapGameObject.transform.Find("1_hero_shuzhuoqing/Directional Light");
            MainLightDirection = mainLight.forward;
            var light__ = mainLight.GetComponent<Light>();
            // 隐藏Obstacle的正常显示
            light__.cullingMask = ~LayerMask.GetMask("Obstacle");
            MainLightIntensity = light__.intensity;

            PathRoot = mapGameObject.transform.Find("PathRoot");
            BaseDynamic.SetServerTime(0L);
            // Waits one frame before RacePathNew reads the path nodes under PathRoot.
            yield return new WaitForEndOfFrame();

            RacePath = new RacePathNew(PathRoot, null, 1);
            // Truncated, so a MaxDistance of 1234.9 becomes 1234.
            roundDistance = (int)RacePath.MaxDistance;
            Debug.Log("Round distance: " + roundDistance);
            PowerUpManager = new PowerUpManager(RacePath.PowerUps);
            Cubemap = AssetManager.Load<Cubemap>(currentMapConfig.MapPath + "sky01_Cubemap.exr");
            yield return LoadingAnim(0.5f);

            // The map bundle is unloaded only after the prefab is instantiated and the bytes,
            // textures and cubemap are loaded from it.
            AssetManager.UnloadBundle(currentMapConfig.MapPath);
            Resources.UnloadUnusedAssets();
            yield return Singleton<EffectManager>.Instance.Init();
            yield return LoadingAnim(0.55f);

            MapMaterialManager.Init(mapGameObject.transform);
            yield return LoadingAnim(0.58f);

            //预加载
            yield return Singleton<BattleRoom>.Instance.PreloadSkills();
            yield return LoadingAnim(0.6f);

            yield return Singleton<BattleRoom>.Instance.SpawnTurrets();

            // Finds the local player's camp; if the player is not in the list, the camp stays 0.
            int count1 = SingletonTemplate<MySceneManager>.Inst().playerList.Count;
            long playerCamp = 0;
            for (int i = 0; i < count1; i++)
            {
                if (SingletonTemplate<MySceneManager>.Inst().playerList[i].id == Singleton<PlayerManager>.Instance.PlayerID)
                {
                    playerCamp = SingletonTemplate<MySceneManager>.Inst().playerList[i].camp;
                    break;
                }
            }

            // Spawns each player as an enemy when its camp differs from the local one. Progress
            // runs from 0.6 to 0.9, so with 4 players the second spawn reports 0.6 + 0.3*2/4 =
            // 0.75. An empty list skips the loop.
            for (int i = 0; i < count1; i++)
            {
                yield return Singleton<BattleRoom>.Instance.SpawnAircraft(i, playerList[i].camp != playerCamp, playerList[i]);
                Resources.UnloadUnusedAssets();
                yield return LoadingAnim(0.6f + 0.3f * (i + 1) / count1);
            }

            yield return Singleton<BattleRoom>.Instance.SpawnKeeper();

            // Only the guidance mode adds BattleGuidance to the player's own aircraft.
            if (GameInfo.subMode == GameSubMode.SgGuidance)
            {
                Aircraft.Self.gameObject.AddComponent<BattleGuidance>();
            }
            yield return LoadingAnim(1f);

            Camera.main.cullingMask = -1;
            yield return UIManager.ShowUI(UIInfo.BattlePanel, true);
            UIManager.ShowUI(UIInfo.MedalTipPopup, true);
            ArmorPackManager = new ArmorPackManager();
            // Only PVE starts the game here, delayed from the current server time by
            // StartWaitTime; PvP does not start it in this method.
            if (GameInfo.gameType == GameType.PVE)
            {
                SingletonTemplate<PVEGameModeManager>.Inst().Init();
                Singleton<BattleRoom>.Instance.StartGame(Singleton<PlayerManager>.Instance.ServerTime + GlobalVar.Const.StartWaitTime, -1L);
                GameAnalytics.StartLevel(m_campaignConfig.ID);
            }
            Resources.UnloadUnusedAssets();
        }
        else if (m_currentSceneType == SceneType.Main)
        {
            Shader.SetGlobalFloat("_fogCurvatureRangeZ", 1000f);
            yield return LoadMainScene();
        }

        Debug.LogFormat("InitScene {0} finished in {1}s", m_currentSceneType.ToString(), Time.realtimeSinceStartup - fromTime);
    }

    /// <summary>
    /// Loads the rotating home background, then the title and main panels, then reopens the panel
    /// kept in GlobalData.windowType. Loading progress moves from 0.3 to 0.9 and then 1.
    /// </summary>
    IEnumerator LoadMainScene()
    {
        float fromTime = Time.realtimeSinceStartup;
        UIManager.Instance.loadingProgress.Invoke(0.3f, 0.5f);
        AssetRequest rs = AssetManager.LoadAsync("assets/art/models/scene/doghouse_sky_bg.prefab");
        while (!rs.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return rs;

        m_homeMap = UnityEngine.Object.Instantiate(rs.asset) as GameObject;
        Transform rotateTrans = m_homeMap.transform.Find("rotate");
        // With an infinite incremental loop, each 30-second loop adds the same rotation again, so
        // the background keeps turning.
        rotateTrans.DOLocalRotate(new Vector3(rotateTrans.eulerAngles.x, rotateTrans.eulerAngles.y, 1f), 30f, RotateMode.Fast)
            .SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        Light homeLight = m_homeMap.GetComponentInChildren<Light>();
        homeLight.cullingMask = ~LayerMask.GetMask("Obstacle");
        Debug.Log("Home map load time: " + (Time.realtimeSinceStartup - fromTime));

        UIManager.ShowUI(UIInfo.TitlePanel, true);
        // Moves the title panel to the first sibling so panels opened after it draw on top.
        UIManager.Instance.m_currentController.transform.SetAsFirstSibling();
        UIManager.ShowUI(UIInfo.MainPanel, true);
        // Only the first rank award is shown, placed at sibling index 1.
        if (Singleton<PlayerManager>.Instance.RankAwardList.Count > 0)
        {
            UIManager.ShowUI(UIInfo.RankAwardPopup, true);
            RankAwardPopup rankAwardPopup = UIManager.Instance.m_currentController.GetComponent<RankAwardPopup>();
            rankAwardPopup.GetData(Singleton<PlayerManager>.Instance.RankAwardList[0].id, Singleton<PlayerManager>.Instance.RankAwardList[0].rating);
            rankAwardPopup.transform.SetSiblingIndex(1);
        }
        UIManager.ShowUI(UIInfo.MedalTipPopup, true);

        switch (GlobalData.windowType)
        {
            case WindowType.PersonalGamePanel:
                if (GlobalData.instance.isWin)
                {
                    UIManager.ShowUI(UIInfo.PersonalGamePanel, false);
                }
                else
                {
                    UIManager.ShowUI(UIInfo.PersonalGamePanel, true);
                    UIManager.ShowUI(UIInfo.PersonalReadyPanel, true);
                    PersonalReadyPanel readyPanel = UIManager.Instance.m_currentController.GetComponent<PersonalReadyPanel>();
                    readyPanel.InitData(GlobalData.instance.currentLevelConfig);
                }
                break;
            case WindowType.MultiplayerReadyPanel:
                // The PVE-to-PVP flag is cleared before the ready panel is filled from the stored
                // join-team data. Otherwise the panel opens only when team info exists.
                if (Singleton<PlayerManager>.Instance.IsPVEToPVP)
                {
                    Singleton<PlayerManager>.Instance.IsPVEToPVP = false;
                    AckJoinTeam joinTeamInfo = Singleton<PlayerManager>.Instance.JoinTeamInfo;
                    yield return UIManager.ShowUI(UIInfo.MultiplayerReadyPanel, true);
                    MultiplayerReadyPanel multiplayerPanel = UIManager.Instance.m_currentController.GetComponent<MultiplayerReadyPanel>();
                    multiplayerPanel.GetTeamData(joinTeamInfo.teamID, joinTeamInfo.owner, joinTeamInfo.battle_info, joinTeamInfo.gameSubMode);
                }
                else
                {
                    NtfTeamInfoChange teamInfo = Singleton<PlayerManager>.Instance.TeamInfo;
                    if (teamInfo != null)
                    {
                        yield return UIManager.ShowUI(UIInfo.MultiplayerReadyPanel, true);
                        MultiplayerReadyPanel multiplayerPanel = UIManager.Instance.m_currentController.GetComponent<MultiplayerReadyPanel>();
                        multiplayerPanel.GetTeamData(teamInfo.teamID, teamInfo.owner, teamInfo.battle_info, teamInfo.gameSubMode);
                    }
                }
                break;
        }

        Debug.Log("Main panels time: " + (Time.realtimeSinceStartup - fromTime));
        UIManager.Instance.loadingProgress.Invoke(0.9f, 0.5f);
        GameMain.PlayBackgroundMusic(GlobalVar.AudioId.Intro, true);
        UIManager.Instance.loadingProgress.Invoke(1f, 0.5f);

        // After losing connection in battle, a create-team request is sent with the current sub
        // mode; the flag is cleared so it is sent only once.
        if (GlobalData.isLostConnectinBattle)
        {
            ReqCreateTeam request = new ReqCreateTeam();
            request.gameSubMode = GameInfo.subMode;
            Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqCreateTeam, AckCreateTeam>(request, OnCreateTeam, 5f);
            GlobalData.isLostConnectinBattle = false;
        }
        DeepLink.Instance.InviteStart();
    }

    /// <summary>
    /// Reply handler for the create-team request. It opens the ready panel, reading it from
    /// m_NoPopcurrentController, and fills it from the reply and the current sub mode.
    /// </summary>
    static void OnCreateTeam(AckCreateTeam ack)
    {
        UIManager.ShowUI(UIInfo.MultiplayerReadyPanel, true);
        MultiplayerReadyPanel multiplayerPanel = UIManager.Instance.m_NoPopcurrentController.GetComponent<MultiplayerReadyPanel>();
        multiplayerPanel.GetTeamData(ack.teamID, ack.owner, ack.battle_info, GameInfo.subMode);
    }

    /// <summary>
    /// Preloads the planet asset of every map except "Space.Space1". It exits early when the
    /// dictionary already holds that many entries. Progress is 0.5 + 0.3/(n-1)*i, so with 5 ids and
    /// i = 2 it is 0.65. An id already in the dictionary keeps its old request.
    /// </summary>
    IEnumerator LoadPlanets()
    {
        string[] allbundle = ConfigManager.GetMapIds();
        if (m_dicPlanets.Count == allbundle.Length - 1)
        {
            yield break;
        }
        for (int i = 0; i < allbundle.Length; i++)
        {
            string item = allbundle[i];
            if (item == "Space.Space1") continue;
            MapConfig mapConfig = ConfigManager.GetMapConfig(item);
            AssetRequest rs = AssetManager.LoadAsync(mapConfig.PlanetPath);
            while (!rs.isDone)
            {
                yield return new WaitForSeconds(0.1f);
                UIManager.Instance.loadingProgress.Invoke(0.5f + 0.3f / (allbundle.Length - 1) * i, 0.5f);
            }
            if (!m_dicPlanets.ContainsKey(item))
            {
                m_dicPlanets.Add(item, rs);
            }
        }
    }

    /// <summary>
    /// Loads the battle map's planet synchronously and hides its first child until InitScene
    /// reveals it. It marks the planet DontDestroyOnLoad so it stays on screen through the scene
    /// switch. The start camera gets a field of view of 50 in PVE, where it also moves 5 units down
    /// its local Y axis, and 60 in PVP. The planet then spins without end.
    /// </summary>
    void LoadPlanet()
    {
        float fromTime = Time.realtimeSinceStartup;
        MapConfig mapConfig = ConfigManager.GetMapConfig(mapID);
        GameObject planetPrefab = AssetManager.Load<GameObject>(mapConfig.PlanetPath);
        Debug.Log("Planet asset load time: " + (Time.realtimeSinceStartup - fromTime));

        m_planetGameobject = UnityEngine.Object.Instantiate(planetPrefab);
        m_planetGameobject.transform.GetChild(0).gameObject.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(m_planetGameobject);
        m_planetGameobject.transform.GetChild(0).localScale = new Vector3(0.8f, 0.8f, 0.8f);

        Camera camera = m_planetGameobject.transform.Find("Camera_start/Camera03").GetComponent<Camera>();
        float fieldOfView = 0f;
        Vector3 position = camera.transform.position;
        if (GameInfo.gameType == GameType.PVE)
        {
            fieldOfView = 50f;
            position = camera.transform.TransformPoint(new Vector3(0f, -5f, 0f));
        }
        else if (GameInfo.gameType == GameType.PVP)
        {
            fieldOfView = 60f;
        }
        camera.fieldOfView = fieldOfView;
        camera.transform.position = position;

        Transform planet = m_planetGameobject.transform.GetChild(0);
        planet.DOLocalRotate(new Vector3(planet.eulerAngles.x, -5f, planet.eulerAngles.z), 1f, RotateMode.Fast)
            .SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        Debug.Log("Planet init time: " + (Time.realtimeSinceStartup - fromTime));
    }

    /// <summary>
    /// Updates the loading bar and waits one frame. In PvP it also reports progress to BattleRoom
    /// at most once a second, except that 1.0 is always sent when the previous value was not 1.
    /// Calls at 0.1 and then 0.15 within the same second send only 0.1.
    /// </summary>
    IEnumerator LoadingAnim(float progress)
    {
        if (GameInfo.gameType == GameType.PVP)
        {
            if (Time.time - m_lastLoadReportTime >= 1f || (progress == 1f && m_BattleProgress != progress))
            {
                Singleton<BattleRoom>.Instance.RequireLoad(Singleton<PlayerManager>.Instance.PlayerID, progress, roundDistance);
                m_lastLoadReportTime = Time.time;
            }
        }
        UIManager.Instance.loadingProgress.Invoke(progress, 0.5f);
        m_BattleProgress = progress;
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Applies the skybox material and the SetEnvironment.xml file from the map folder. The XML
    /// needs an EnvSetting root with fog, fogMode, fogDensity, fogcurvatureRangeZ and
    /// ambientIntensity attributes, plus fogColor and Ambient children that carry r, g, b and a. If
    /// the file is missing, fog and ambient settings are left as they were.
    /// </summary>
    private void SetMapEnvironment()
    {
        string skyboxPath = string.Format("{0}skybox.mat", currentMapConfig.MapPath);
        Material skybox = AssetManager.Load(skyboxPath) as Material;
        if (skybox)
        {
            RenderSettings.skybox = skybox;
        }
        else
        {
            Debug.LogError("地图元素获取失败");
        }

        string mapDatEvnironmentPath = string.Format("{0}SetEnvironment.xml", currentMapConfig.MapPath);
        TextAsset textAsset = AssetManager.Load(mapDatEvnironmentPath) as TextAsset;
        if (textAsset)
        {
            XmlDocument xml = new XmlDocument();
            // Setting no resolver stops the XML loader from fetching external DTDs or entities.
            xml.XmlResolver = null;
            using (Stream ms = new MemoryStream())
            {
                ms.Write(textAsset.bytes, 0, textAsset.bytes.Length);
                ms.Position = 0;
                xml.Load(ms);
            }

            XmlElement envSetting = (XmlElement)xml.SelectSingleNode("EnvSetting");
            RenderSettings.fog = bool.Parse(envSetting.Attributes["fog"].Value);
            // Parsed by enum name, so the attribute must be a FogMode member name such as "Linear"
            // in matching case.
            RenderSettings.fogMode = (FogMode)Enum.Parse(typeof(FogMode), envSetting.Attributes["fogMode"].Value);
            // Invariant culture makes "0.5" parse the same way whatever the device's locale.
            RenderSettings.fogDensity = float.Parse(envSetting.Attributes["fogDensity"].Value, CultureInfo.InvariantCulture);
            XmlElement fogColor = (XmlElement)envSetting.SelectSingleNode("fogColor");
            Color fogcolor = new Color(float.Parse(fogColor.Attributes["r"].Value, CultureInfo.InvariantCulture), float.Parse(fogColor.Attributes["g"].Value, CultureInfo.InvariantCulture), float.Parse(fogColor.Attributes["b"].Value, CultureInfo.InvariantCulture), float.Parse(fogColor.Attributes["a"].Value, CultureInfo.InvariantCulture));
            RenderSettings.fogColor = fogcolor;

            float fogcurvatureRangeZ = float.Parse(envSetting.Attributes["fogcurvatureRangeZ"].Value, CultureInfo.InvariantCulture);
            Shader.SetGlobalFloat("_fogCurvatureRangeZ", fogcurvatureRangeZ);

            RenderSettings.ambientMode = AmbientMode.Flat;
            float ambientintensity = float.Parse(envSetting.Attributes["ambientIntensity"].Value, CultureInfo.InvariantCulture);
            XmlElement ambient = (XmlElement)envSetting.SelectSingleNode("Ambient");
            Color ambientColor = new Color(float.Parse(ambient.Attributes["r"].Value, CultureInfo.InvariantCulture), float.Parse(ambient.Attributes["g"].Value, CultureInfo.InvariantCulture), float.Parse(ambient.Attributes["b"].Value, CultureInfo.InvariantCulture), float.Parse(ambient.Attributes["a"].Value, CultureInfo.InvariantCulture));
            // Intensity scales every channel, so a color of (0.5, 0.5, 0.5, 1) at intensity 2
            // gives (1, 1, 1, 2).
            RenderSettings.ambientLight = ambientColor * ambientintensity;
        }
    }

    /// <summary>
    /// Returns the set of special map objects that the terrain mosaic builds for the current sub
    /// mode. While recording, the race modes drop TeachBox and GroundDecal. An unlisted sub mode
    /// logs an error and returns None.
    /// </summary>
    private MapSpecialType GetMosaicSpecialType()
    {
        MapSpecialType specialType = MapSpecialType.None;
        switch (GameInfo.subMode)
        {
            case GameSubMode.SgRace:
            case GameSubMode.MgDropBoxTimeRace:
            case GameSubMode.MgRace:
                specialType = MapSpecialType.Solid | MapSpecialType.PowerUp | MapSpecialType.Bound | MapSpecialType.TeachBox
                    | MapSpecialType.Obstacle | MapSpecialType.Decoration | MapSpecialType.GroundDecal;
                if (GameInfo.Recoding)
                {
                    specialType = MapSpecialType.Solid | MapSpecialType.PowerUp | MapSpecialType.Bound
                        | MapSpecialType.Obstacle | MapSpecialType.Decoration;
                }
                break;
            case GameSubMode.SgTimeRace:
                specialType = MapSpecialType.Solid | MapSpecialType.PowerUp;
                break;
            case GameSubMode.SgBaseDeath:
                specialType = MapSpecialType.Solid | MapSpecialType.Bound | MapSpecialType.SpeedUp | MapSpecialType.Obstacle;
                break;
            case GameSubMode.MgBattleTrash:
                specialType = MapSpecialType.Solid | MapSpecialType.PowerUp | MapSpecialType.Bound | MapSpecialType.TeachBox
                    | MapSpecialType.Decoration | MapSpecialType.GroundDecal;
                break;
            case GameSubMode.MgTeamRace:
                specialType = MapSpecialType.Solid | MapSpecialType.PowerUp | MapSpecialType.Bound | MapSpecialType.TeachBox
                    | MapSpecialType.Obstacle | MapSpecialType.Decoration | MapSpecialType.GroundDecal;
                break;
            case GameSubMode.SgSurvival:
                specialType = MapSpecialType.Solid | MapSpecialType.Bound | MapSpecialType.TeachBox | MapSpecialType.Turret | MapSpecialType.Obstacle;
                break;
            case GameSubMode.SgGuidance:
            case GameSubMode.SgBattle:
                specialType = MapSpecialType.Solid | MapSpecialType.Bound | MapSpecialType.TeachBox;
                break;
            case GameSubMode.MgBattle:
                specialType = MapSpecialType.Solid | MapSpecialType.Bound | MapSpecialType.TeachBox | MapSpecialType.Turret;
                break;
            default:
                Debug.LogErrorFormat("Unsupported sub mode: {0}", GameInfo.subMode);
                break;
        }
        return specialType;
    }

    [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void LateUpdate()
    {
        // Items spin at 180 degrees a second about Y, and diamonds at 45 about X and 90 about Y.
        // The matrices are pushed as shader globals so every item shares one rotation.
        ItemRotation = Quaternion.Euler(0f, Time.time * 180f, 0f);
        Shader.SetGlobalMatrix("_MatrixItemModel", Matrix4x4.TRS(Vector3.zero, ItemRotation, Vector3.one));
        DiamondRotation = Quaternion.Euler(Time.time * 45f, Time.time * 90f, 0f);
        Shader.SetGlobalMatrix("_MatrixDiamondModel", Matrix4x4.TRS(Vector3.zero, DiamondRotation, Vector3.one));

        ShadowManager.Update();
        IndirectLightManager.Update();
    }

    [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Update()
    {
        // The PVE game mode manager is updated in every battle scene, PvP included.
        if (m_currentSceneType == SceneType.Battle)
        {
            SingletonTemplate<PVEGameModeManager>.Inst().Update();
        }
        if (PowerUpManager != null)
        {
            PowerUpManager.Update();
        }    
        if (ArmorPackManager != null)
        {
            ArmorPackManager.Update();
        }
    }

    /// <summary>
    /// Copies the server's battle parameters and then loads the battle. Team play is used only for
    /// MgDropBoxTimeRace. AI players are renamed to their aircraft's show name. Clearing
    /// m_campaignConfig makes the AI property read the PvP value. mapID is set before LoadScene
    /// because the planet is loaded from it.
    /// </summary>
    public void StartPvP(NtfBattleLoad ack)
    {
        m_distance = ack.distance;
        randomSeed = ack.server_time;
        GameInfo.subMode = ack.gameSubMode;
        GameInfo.teamType = GameInfo.subMode == GameSubMode.MgDropBoxTimeRace ? TeamType.Team : TeamType.Solo;
        GameInfo.gameType = GameType.PVP;
        BaseSpeed = GlobalVar.Const.BaseSpeed;
        Reverse = ack.mapReverse;
        m_campaignConfig = null;
        playerList = ack.player_list;
        foreach (PlayerBattleInfo player in playerList)
        {
            if (player.isAI) player.name = ConfigManager.GetAircraftConfig(player.aircraft_info.aircraft_id).ShowName;
        }
        mapID = ack.map_id;
        LoadScene(SceneType.Battle);
        GameAnalytics.PVPCount(true);
    }

    [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void StartGuidance()
    {
        // Starts the guidance campaign "1001", which StartPVE gives a fixed seed.
        StartPVE(ConfigManager.GetCampaignConfig("1001"));
    }

    [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void StartPVE(CampaignConfig campaignConfig)
    {
        BaseSpeed = GlobalVar.Const.BaseSpeed;
        // Truncates BaseSpeed before multiplying, so a speed of 20.7 with no round time gives 20 *
        // 150 = 3000.
        if (campaignConfig.RoundTime == 0) m_distance = (int)BaseSpeed * 150;
        else m_distance = (int)BaseSpeed * (int)campaignConfig.RoundTime;
        m_campaignConfig = campaignConfig;
        GameInfo.subMode = (GameSubMode)Enum.Parse(typeof(GameSubMode), m_campaignConfig.SubMode);
        GameInfo.teamType = GameInfo.subMode == GameSubMode.MgDropBoxTimeRace ? TeamType.Team : TeamType.Solo;
        GameInfo.gameType = GameType.PVE;
        Reverse = m_campaignConfig.Reverse == 1;
        mapID = m_campaignConfig.Map;
        // PVE starts from an empty player list; Campaign.Init gets the campaign and the value 8.
        SingletonTemplate<MySceneManager>.Inst().playerList = new RepeatedField<PlayerBattleInfo>();
        SingletonTemplate<Campaign>.Instance.Init(campaignConfig, 8);

        // Guidance uses a fixed seed so its terrain comes out the same each time; other campaigns
        // seed from the clock's file time cast to int.
        if (GameInfo.subMode == GameSubMode.SgGuidance) randomSeed = 5436;
        else randomSeed = (int)DateTime.Now.ToFileTime();
        LoadScene(SceneType.Battle);
    }

    public void StartPVETest()
    {
        // A run starts when TestOver is set, or when no test is running and the current scene is
        // Login.
        if (!TestOver)
        {
            if (Test)
            {
                return;
            }
            if (m_currentSceneType != SceneType.Login)
            {
                return;
            }
        }
        Test = true;
        TestOver = false;
        StartPVE(ConfigManager.GetCampaignConfig("10011"));
        // mapID is replaced after LoadScene has already loaded the planet for the campaign map, so
        // InitScene builds the map from PlayerPrefData.MapID.
        mapID = PlayerPrefData.MapID;
    }

    /// <summary>
    /// Reacts only to the ShowGuidance preference. In battle it shows TeachBox objects when the
    /// value is 1 and hides them otherwise.
    /// </summary>
    private void OnPlayerPrefChanged(PlayerPrefKey eventId)
    {
        if (eventId != PlayerPrefKey.ShowGuidance)
        {
            return;
        }
        int show = PlayerPrefData.ShowGuidance;
        if (m_currentSceneType == SceneType.Battle)
        {
            UnityEngineExt.EndlessTerrain.SetSpecialVisiblity(MapSpecialType.TeachBox, show == 1);
        }
    }
}
