using System;
using System.Collections;
using NFCoreEx;
using SharpServer;
using UnityEngine;
using UnityEngineExt;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameMain : MonoBehaviour
{
    public static GameMain Instance;
    
    private static AudioSourcePool s_audioSourcePool;       // 音效播放
    private static AudioSource s_music;
    public static string Channel => k_channel;
    private float m_countDownBackSceneByKey = 1;
    private int m_countDownBackSceneCount = 0;
    private Resolution m_currentResolution;
    
    [HideInInspector]
    public long m_maintainingTime = 0L;               // 维护倒计时
    [HideInInspector]
    public int m_durationTime;                      // 维护持续时间
    [HideInInspector]
    public bool m_isForeshow = false;                 // 是否提前更新  
    [HideInInspector]
    public bool m_startcountDown;                  // 是否开始倒计时
    [HideInInspector]
    public Transform m_startUpPanel;
    [HideInInspector]
    public bool m_nullOfConfig = false;
    private DebugMgr m_debugMgr;
    private ModeSwitch m_modeSwitch;
    private AssetManager.Source m_source = AssetManager.Source.AssetBundles;
    private string m_platform = "Android";
    private static string k_channel = "bm";         // 渠道
    private bool m_prepare = false;   
    
    private void Awake() {
#if UNITY_ANDROID
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = jo.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject applicationInfo = packageManager.Call<AndroidJavaObject>("getApplicationInfo", Application.identifier, 128);
        AndroidJavaObject metaData = applicationInfo.Get<AndroidJavaObject>("metaData");
        k_channel = metaData.Call<string>("getString", "CHANNEL");
#endif
        InitResource();
        PlayerPrefData.Init();
        m_debugMgr = GetComponentInChildren<DebugMgr>();
        
        if (m_debugMgr)
        {
            if (PlayerPrefData.DebugMgr == "off")
            {
                m_debugMgr.gameObject.SetActive(false);
            }
            else
            {
                m_debugMgr.gameObject.SetActive(true);
                m_debugMgr.GetComponent<CanvasGroup>().alpha = 1;
            }
        }

        m_modeSwitch = GetComponentInChildren<ModeSwitch>();
        if (m_modeSwitch && m_debugMgr)
        {
            m_modeSwitch.GetData(m_debugMgr.transform);
        }

        Debug.Log("DeviceId---DeviceId---DeviceId-->"+ SystemInfo.deviceUniqueIdentifier);
        Debug.Log("ShaderLevel---->" + SystemInfo.graphicsShaderLevel);
        Debug.Log("xxx--cpu---->" + Utility.GetprocessorFrequency()); // 获取CPU频率
        Debug.Log("显存大小---->" + SystemInfo.graphicsMemorySize);
        Debug.Log("系统内存---->" + SystemInfo.systemMemorySize);

        GameAnalytics.Init(k_channel);
        UnityEngine.Debug.Log("k_channel="+k_channel);
        Application.targetFrameRate = 60;
        m_currentResolution = Screen.currentResolution;

        Instance = this;
        DontDestroyOnLoad(gameObject);
        SharpServerConfig.MessageTable = Protocols.MessageTable.Get();
        SingletonTemplate<MySceneManager>.Inst();
        
        s_audioSourcePool = new AudioSourcePool(20, false, gameObject);
        // 初始化播放背景音乐的对象
        s_music = gameObject.AddComponent<AudioSource>();
        s_music.spatialBlend = 0;
        s_music.ignoreListenerVolume = true;
        s_music.volume = PlayerPrefData.BackgroundMusicVolume / 100.0f;
        AudioListener.volume = PlayerPrefData.SoundEffetVolume / 100.0f;
        
        ApplyUserSetting(PlayerPrefKey.Resolution);
        ApplyUserSetting(PlayerPrefKey.Quality);
        PlayerPrefData.onChanged.AddListener(ApplyUserSetting);
        // 初始化本地化字符串
        StringManager.Language = PlayerPrefData.Language;
        
        m_startUpPanel = transform.Find("StartUpPanel");
        Image logo = m_startUpPanel.Find("Logo").GetComponent<Image>();
        logo.overrideSprite = Resources.Load<Sprite>(StringManager.GetString("StartUpLogo"));
        logo.type = Image.Type.Simple;
        logo.SetNativeSize();
    }
        
    // 初始化资源管理器
    private void InitResource()
    {
        string path = Application.streamingAssetsPath + "/" + m_platform + "/";
        string platform = "Android";
        m_source = AssetManager.Source.AssetBundles;
        
        AssetManager.Init(m_source, platform, path, null);
        NFCElementManager.Instance.Load(string.Empty, LoadConfigText);
    }
    
    private void Start()
    {
        SingletonTemplate<Server>.Instance.Register(false);
    }
    
    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private static string LoadConfigText(object a)
    {
        string path = (string)a;
        if (path.IndexOf("/Server/") > 0)
        {
            return string.Empty;
        }
        TextAsset textAsset = AssetManager.Load(path) as TextAsset;
        return textAsset.text;
    }
    
    /// <summary>
    /// 更新资源
    /// </summary>
    /// <returns></returns>
    public IEnumerator UpdataAssets()
    {
        if (m_prepare)
        {
            yield break;
        }
        m_prepare = true;

        if (m_source == AssetManager.Source.AssetBundles)
        {
            string dataPath = Application.persistentDataPath + "/";
            string streamingAssetsPath = Application.streamingAssetsPath + "/" + m_platform + "/";
            string url = string.Format(ConfigManager.GetChannelConfig(k_channel).UpdateDomain + "/files/{0}/", m_platform);

            Slider slider = m_startUpPanel.Find("Progress").GetComponent<Slider>();
            Text description = m_startUpPanel.Find("Description").GetComponent<Text>();
            Text version =  m_startUpPanel.Find("VersionText").GetComponent<Text>();
            Text debugInfo = m_startUpPanel.Find("DebugInfo").GetComponent<Text>();
            description.gameObject.SetActive(true);
            slider.gameObject.SetActive(true);
            version.gameObject.SetActive(true);
            debugInfo.gameObject.SetActive(true);

            var updater = AssetUpdater.Update(streamingAssetsPath, dataPath, url, StringManager.GetString);
            while (updater.isDone == false)
            {
                debugInfo.text = updater.version;
                slider.value = updater.progress;
                version.text = (int)(slider.value * 100) + "%";
                description.text = updater.message;
                yield return new WaitForEndOfFrame();
            }

            slider.value = updater.progress;
            version.text = (int)(slider.value * 100) + "%";
            description.text = updater.message;
            debugInfo.text = updater.version;
            if (updater.success == false)
            {
                description.color = Color.red;
                yield break;
            }
            yield return new WaitForEndOfFrame();

            description.gameObject.SetActive(false);
            slider.gameObject.SetActive(false);
            version.gameObject.SetActive(false);
            debugInfo.gameObject.SetActive(false);
            AssetManager.Reinit(dataPath);
        }

        NFCElementManager.Instance.Load(string.Empty, LoadConfigText);
        m_nullOfConfig = false;
        GlobalVar.Init();

        // -------------------加载所有shader的variant----------
        ShaderVariantCollection svc = AssetManager.Load<ShaderVariantCollection>(GlobalDefine.ShaderVariantCollectionPath);
        svc.WarmUp();//加载

        gameObject.AddComponent<UIManager>();
        gameObject.AddComponent<GlobalData>();
        SingletonTemplate<uLinkEx>.Instance.Register();
        Singleton<PlayerManager>.Instance.Init();
        Singleton<BattleRoom>.Instance.Init();
        SingletonTemplate<MySceneManager>.Instance.LoadScene(SceneType.Login);
        gameObject.AddComponent<DeepLink>();        //深度连接
    }
    
    /// <summary>
    /// 每帧调用的计时器，如果一直检测到esc按键，执行退出操作
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F6))
        {
            SingletonTemplate<MySceneManager>.Inst().StartPVETest();
        }
        SingletonTemplate<MySceneManager>.Inst().Update();
        Key_CountDownBackScene();
    }
    
    private void FixedUpdate()
    {
        
    }
    
    private void LateUpdate()
    {
        SingletonTemplate<MySceneManager>.Inst().LateUpdate();
    }
    
    private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1) 
    {
        s_audioSourcePool.StopAll();
        SetBackgroundMusicVolume(1);
        
        StartCoroutine(SingletonTemplate<MySceneManager>.Inst().InitScene());
    }


    #region 声音管理
    public static int PlaySound(string soundPath, bool loop = false)
    {
        return s_audioSourcePool.Play(soundPath, loop);
    }
    public static void StopSound(int id, float fadetime = 0f)
    {
        s_audioSourcePool.Stop(id, fadetime);
    }

    public static void PlayBackgroundMusic(string soundPath, bool loop = false)
    {
        if (GameInfo.Recoding)
        {
            s_music.Stop();
            return;
        }
        Instance.StartCoroutine(Cr_PlayBackgroundMusic(soundPath, loop));
    }

    public static void SetBackgroundMusicVolume(float vol)
    {
        vol = Mathf.Clamp01(vol);
        s_music.volume = vol * PlayerPrefData.BackgroundMusicVolume / 100.0f;
    }

    private static IEnumerator Cr_PlayBackgroundMusic(string soundPath, bool loop)
    {
        //load music
        var req = AssetManager.LoadAsync(soundPath);
        yield return req;
        if (s_music.isPlaying)
        {
            float fadetime = 0.3f;
            float end = Time.time + fadetime;
            float backgroundMusicVolume = s_music.volume;
            while (Time.time <= end)
            {
                var delta = end - Time.time;
                s_music.volume = Mathf.Lerp(0, backgroundMusicVolume, delta / fadetime);
                yield return new WaitForEndOfFrame();
            }
            s_music.Stop();
            s_music.volume = backgroundMusicVolume;
        }
        s_music.clip = req.asset as AudioClip;
        s_music.loop = loop;
        s_music.Play();
    }
    
    #endregion        

    #region 游戏设置修改
    void ApplyUserSetting(PlayerPrefKey key)
    {
        switch (key)
        {
            case PlayerPrefKey.Quality:
                var quality = PlayerPrefData.Quality;
                QualitySettings.SetQualityLevel((int) quality, true);
                if (quality >= QualityLevel.Good)
                {
                    Camera.main.depthTextureMode = DepthTextureMode.Depth;
                    Shader.EnableKeyword("_DEPTH_TEXTURE_ON");
                }
                else
                {
                    Camera.main.depthTextureMode = DepthTextureMode.None;
                    Shader.DisableKeyword("_DEPTH_TEXTURE_ON");
                }
                if (quality == QualityLevel.Fantastic)
                {
                    Shader.SetGlobalInt("_MaximumLOD", 8);
                }
                else if (quality == QualityLevel.Good)
                {
                    Shader.SetGlobalInt("_MaximumLOD", 6);
                }
                else
                {
                    Shader.SetGlobalInt("_MaximumLOD", 3);
                }
                break;
            case PlayerPrefKey.Resolution:
                var resolution = PlayerPrefData.Resolution;
                var targetResolution = m_currentResolution;
                if (resolution == ResolutionLevel.Div1_5)
                {
                    targetResolution.width = Mathf.RoundToInt(targetResolution.width / 1.5f);
                    targetResolution.height = Mathf.RoundToInt(targetResolution.height / 1.5f);
                }
                else if (resolution == ResolutionLevel.Div1_25)
                {
                    targetResolution.width = Mathf.RoundToInt(targetResolution.width / 1.25f);
                    targetResolution.height = Mathf.RoundToInt(targetResolution.height / 1.25f);
                }
                Debug.LogFormat("当前分辨率：width:{0} height:{1}", m_currentResolution.width, m_currentResolution.height);
                Debug.LogFormat("目标分辨率：width:{0} height:{1}", targetResolution.width, targetResolution.height);
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    return;
                }
                Screen.SetResolution(targetResolution.width, targetResolution.height, true);
                break;
            case PlayerPrefKey.BackgroundMusicVolume:
                s_music.volume = PlayerPrefData.BackgroundMusicVolume / 100.0f;
                break;
            case PlayerPrefKey.SoundEffectVolume:
                AudioListener.volume = PlayerPrefData.SoundEffetVolume / 100.0f;
                break;
        }
    }

    #endregion

    #region 暂停、恢复
    public static void OnPauseGame()
    {
        Time.timeScale = 0;
        AudioListener.pause = true;
    }
    
    public static void OnResumeGame()
    {
        Time.timeScale = 1;
        AudioListener.pause = false;
    }
    #endregion
    
    /// <summary>
    /// 安卓主界面退出计时器
    /// </summary>
    private void Key_CountDownBackScene()
    {
        if (m_countDownBackSceneCount == 1)
        {
            if (m_countDownBackSceneByKey > 0)
            {
                m_countDownBackSceneByKey -= Time.smoothDeltaTime;
            }
            else
            {
                ResetCountDown();
            }
        }

        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }

        // 战斗场景时任何界面不响应
        if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
        {
            return;
        }

        m_countDownBackSceneCount++;
        if (m_countDownBackSceneCount != 1)
        {
            return;
        }

        ResetCountDown();
        string str = StringManager.GetString("ExitNotice");
        UIManager.ShowPopup(PopupType.Error, str, QuitApplication, null, true);
    }
    
    private void ResetCountDown()
    {
        m_countDownBackSceneByKey = 1; 
        m_countDownBackSceneCount = 0;
    }
    
    private static void QuitApplication()
    {
        Application.Quit();
    }
}
