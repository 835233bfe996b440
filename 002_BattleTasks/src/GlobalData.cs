/*
 * Keeps game-wide state in one MonoBehaviour whose Awake publishes it through the static instance
 * field, next to many static fields that hold no per-object state. Update runs a five-second
 * cooldown for friend invites. It uses ltTimer and ltFriendId as paired lists plus
 * dicFriendItemInvitePanel, which maps a friend id to its list item. When a cooldown ends, Update
 * restores that item's UI and drops the pair. ClearOnChangeScene empties this cooldown state and
 * sets firstBlood back to true.
 */
using UnityEngine;
using System.Collections.Generic;
using Protocols;
using Google.Protobuf.Collections;
using UnityEngine.UI;

public class GlobalData : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it is null until a GlobalData object has woken; a later instance replaces
	/// an earlier one.
	/// </summary>
	public static GlobalData instance;
    [HideInInspector]
    public string currentLevelId;
    [HideInInspector]
    public CampaignConfig currentLevelConfig;
    [HideInInspector]
    public bool isWin;
    [HideInInspector]
    public Toggle shopTog;
    [HideInInspector]
    public RepeatedField<PlayerInfo> friendList;
    [HideInInspector]
    public static readonly int emojiMaxCount = 6;
    [HideInInspector]
    public static readonly int perpetual = -10;
    [HideInInspector]
    public static WindowType windowType = WindowType.MainPanel;
    [HideInInspector]
    public static long teamId;
    [HideInInspector]
    public static List<Aircraft> customModePlayerLt = new List<Aircraft>();
    [HideInInspector]
    public static int sceneTimes = 1;
    [HideInInspector]
    public static Dictionary<long, long> customGameScore = new Dictionary<long, long>();
    [HideInInspector]
    public static Toggle setPanelLabel;
    [HideInInspector]
    public static ShootType shootType;
    [HideInInspector]
    public static bool isGun;
    [HideInInspector]
    public static bool isLostConnectinBattle = false;
    /// <summary>
    /// A separate static from teamId above; nothing here keeps the two in step.
    /// </summary>
    [HideInInspector]
    public static long TeamID = 0;
    [HideInInspector]
    public static string FacebookUsername = string.Empty;
    [HideInInspector]
    public static Texture2D FacebookAvatar = null;
    [HideInInspector]
    public float timer;
    [HideInInspector]
    public List<float> ltTimer = new List<float>();
    [HideInInspector]
    public RepeatedField<PlayerInfo> ltFriendId = new RepeatedField<PlayerInfo>();
    public Dictionary<long, GameObject> dicFriendItemInvitePanel = new Dictionary<long, GameObject>();

    public bool firstBlood;

    void Awake()
    {
        instance = this;
    }
    void Start () {

    }

    void OnDestroy () {
        
    }

    /// <summary>
    /// The timer counts seconds only while invites are pending, and each ltTimer entry is the timer
    /// value when its invite was recorded.
    /// </summary>
    void Update()
    {     
        // ltTimer[i] and ltFriendId[i] must refer to the same invite, because the loop reads both
        // with one index.
        if (ltTimer.Count > 0) {
            timer += Time.deltaTime;
            for (int i = 0; i < ltFriendId.Count; i++) {
                // For example, an invite stamped at 2.0 expires once the timer reaches 7.0,
                // because 7.0 - 2.0 = 5.
                if (timer - ltTimer[i] >= 5) {
                    // Clears the item's status text and shows its button area again, finding the
                    // item by the friend's id.
                    if (dicFriendItemInvitePanel.Count > 0) {
                        (dicFriendItemInvitePanel[ltFriendId[i].id].transform.Find("BackGround/GetText/Text").GetComponent<Text>()).text = string.Empty;
                        (dicFriendItemInvitePanel[ltFriendId[i].id].transform.Find("BackGround/BtnArea").gameObject).SetActive(true);
                    }
                    ltFriendId.Remove(ltFriendId[i]);
                    ltTimer.Remove(ltTimer[i]);
                }
            }
        } else {
            // With nothing pending, the timer starts again from zero for the next batch of
            // invites.
            timer = 0;
        }
    }

    /// <summary>
    /// 傳遞機型Data用
    /// </summary>
    public void GetAirPlaneLt(List<Aircraft> lt)
    {
        // Refills the existing static list rather than replacing it, so code holding a reference
        // to customModePlayerLt sees the new contents.
        customModePlayerLt.Clear();
        for (int i = 0; i < lt.Count; i++)
        {
            customModePlayerLt.Add(lt[i]);
        }
    }

    /// <summary>
    /// Drops pending invite cooldowns and panel references, so Update no longer touches items from
    /// the previous scene, and the timer resets on the next frame.
    /// </summary>
    public void ClearOnChangeScene() {
        ltTimer.Clear();
        ltFriendId.Clear();
        dicFriendItemInvitePanel.Clear();
        firstBlood = true;
    }

    
}
