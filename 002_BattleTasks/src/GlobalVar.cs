/*
 * Holds game-wide constants and values taken from configs and the device screen. The static
 * constructor loads ConstConfig and SoundConfig from ConfigManager and squares FarVisibleDistance.
 * Init must be called afterwards. It measures DPI and physical screen size, and it turns the
 * millisecond values in Const into seconds. The properties set in Init read 0 until it runs, and
 * because Init is a static member, the static constructor has already set Const when Init begins.
 */
using UnityEngine;


public class GlobalVar
{
    public static SoundConfig AudioId;

    // Level configs are keyed "Level" + level number.
    public const string ConfigPre_Level = "Level";

    // Skill ids (SkillConfig).
    public const string SkillID5 = "skill5";
    public const string SkillID17 = "skill17";
    public const string Zimiwei_Q1_Chemical = "Zimiwei_Q1_Chemical";
    public const string HandDeckRepair = "HandDeckRepair";

    // PlayerPrefData.NewPost value while a customer-service reply is unread (PlayerManager sets "1").
    public const string strNewInfo = "1";

    // PlayerPrefData.ServiceHint once the service panel was opened; the hub badge shows only for "1".
    public static class ServicePanelTag
    {
        public const string News = "News";
    }

    /// <summary>
    /// Private setters: Init is the only place these properties get a value.
    /// </summary>
    public static float MoveSyncInterval { get; private set; }

    public static float NearAttackTime { get; private set; }

    public static ConstConfig Const;

    public static float FinishAnimationSeconds;

    public static float StartCountDownSeconds = 3;

    public static float TrackTipMaxLongTime { get; private set; }

    public static float AssaultModeMissleCD { get; private set; }

    private static Vector2 mScreenDPI;
    private static Vector2 mScreenSize;

    public static Vector2 ScreenDPI
    {
        get { return mScreenDPI; }
    }

    public static Vector2 ScreenSize
    {
        get { return mScreenSize; }
    }

    public static void Init()
    {
        // On Android the DPI is read from the display's DisplayMetrics through JNI, with separate
        // x and y values. Other platforms use Screen.dpi for both axes.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jUnityPlayerCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            AndroidJavaObject jCurActivityObj = jUnityPlayerCls.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject jDisplayObj = new AndroidJavaObject("android.util.DisplayMetrics");

            jCurActivityObj.Call<AndroidJavaObject>("getWindowManager")
                .Call<AndroidJavaObject>("getDefaultDisplay")
                .Call("getMetrics", jDisplayObj);

            mScreenDPI.x = jDisplayObj.Get<float>("xdpi");
            mScreenDPI.y = jDisplayObj.Get<float>("ydpi");
        }
        else
        {
            mScreenDPI.x = Screen.dpi;
            mScreenDPI.y = Screen.dpi;
        }

        // Pixels divided by dots per inch gives inches, so 1080 px at 400 dpi is 2.7 inches.
        mScreenSize.x = Screen.width / mScreenDPI.x;
        mScreenSize.y = Screen.height / mScreenDPI.y;

        // Screen diagonal in inches; it is only written to the log line below and does not change
        // FarVisibleDistance.
        float screenSize = mScreenSize.magnitude;

        Debug.LogFormat("mScreenSize {0} {1} mScreenDPI {2} {3} {4}", mScreenSize.x, mScreenSize.y, mScreenDPI.x, mScreenDPI.y, Screen.dpi);

        Debug.LogFormat("FarVisibleDistance {0}", screenSize);

        // Config values are in milliseconds: a MoveSyncInterval of 200 becomes 0.2 seconds.
        MoveSyncInterval = Const.MoveSyncInterval / 1000F;
        NearAttackTime = Const.NearAttackTime / 1000F;
        TrackTipMaxLongTime = Const.TrackTipMaxLongTime / 1000F;
        AssaultModeMissleCD = Const.AssaultModeMissleCD / 1000F;
    }

    public static float FarVisibleDistance = 1000;

    /// <summary>
    /// Computed once in the static constructor, so a later change to FarVisibleDistance does not
    /// update it.
    /// </summary>
    public static float FarVisibleDistanceSqr;

    static GlobalVar()
    {
        Const = ConfigManager.GetConstConfig();

        // Field initializers run before this body, so FarVisibleDistance is already 1000 and this
        // gives 1,000,000.
        FarVisibleDistanceSqr = FarVisibleDistance * FarVisibleDistance;
        AudioId = ConfigManager.GetSoundConfig();
        FinishAnimationSeconds = 3;
    }
}
