/*
 * Builds the scrolling list of medal entries from the medal config and the player's medal records.
 * Each enabled medal goes into one of three groups: claimable, received or locked. The entries are
 * shown in that group order. Show destroys the earlier entries, rebuilds the id-to-record lookup
 * from PlayerManager, orders the claimable and received groups by award time, and creates one
 * prefab copy per medal. Each entry gets a handler that holds its config and this panel. A
 * successful claim request calls back into the panel to swap that entry's buttons. The counters
 * for unlocked and total medals are shared by the build and setup steps.
 */
using Configs;
using Google.Protobuf.Collections;
using Protocols;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MedalPanel : UIControllerBase
{

    private Transform contentView;
    private Transform title;
    private string currentMedalId;
    /// <summary>
    /// Maps each medal ID to its instantiated entry so OnMedalClaimed can find it later; a repeated
    /// ID would make Add throw.
    /// </summary>
    private Dictionary<string, GameObject> medalItems = new Dictionary<string, GameObject>();
    private List<MedalConfig> receivedMedals = new List<MedalConfig>();
    private List<MedalConfig> claimableMedals = new List<MedalConfig>();
    private List<MedalConfig> lockedMedals = new List<MedalConfig>();
    ///key : medal_id
    private Dictionary<string, MedalData> medalDataById = new Dictionary<string, MedalData>();
    private MedalConfig selectedMedal;
    /// <summary>
    /// Counts every enabled medal seen by BuildMedalList; it is reset only in ClearMedalItems.
    /// </summary>
    private int totalCount;
    /// <summary>
    /// Counted in SetupMedalItem for claimable and claimed entries, so both count as unlocked.
    /// </summary>
    private int unlockedCount;
    private Text collectionNumText;
    private GameObject medalItemPrefab;
    /// <summary>
    /// Scratch buffer that SortByAwardTime clears and refills on each call.
    /// </summary>
    private List<SortEntry> sortEntries = new List<SortEntry>();
    private float titlePositionY;

    public override void Create()
    {
        AspectRatioFitter aspectRatioFitter;
        aspectRatioFitter = this.transform.Find("Outer/Fitter").GetComponent<AspectRatioFitter>();
        aspectRatioFitter.enabled = true;
        base.Create();
        this.contentView = this.transform.Find("Outer/Scroll View/Viewport/ContentView");
        this.collectionNumText = this.transform.Find("Outer/CollectionPage/PageTitle/collectionNum").GetComponent<Text>();
        this.title = this.transform.Find("Outer/Title/Title");
        this.medalItemPrefab = UnityEngineExt.AssetManager.Load(ResourcePath.UIItemPath + "medalItem") as GameObject;
        // Stores the title's resting height before the call below passes -32 for it, so Show can
        // pass this stored value back.
        this.titlePositionY = this.title.transform.position.y;
        Utility.PanelTitleAnimation(this.title, -32f, false);
    }

    public override void Show()
    {
        base.Show();
        Utility.PanelTitleAnimation(this.title, this.titlePositionY, true);
        PlayerPrefData.NewMedal = "false";
        // Must run before BuildMedalList, which empties medalItems without destroying the objects
        // it held.
        this.ClearMedalItems();
        this.BuildMedalList();
    }

    public override void Hide()
    {
        Utility.PanelTitleAnimation(this.title, -32f, false);
        base.Hide();
    }

    private void RefreshMedalData()
    {
        RepeatedField<MedalData> medals = Singleton<PlayerManager>.Instance.MedalDataList;
        this.medalDataById.Clear();
        for (int i = 0; i < medals.Count; i++)
        {
            // Add throws if MedalDataList holds the same id twice.
            this.medalDataById.Add(medals[i].id, medals[i]);
        }
    }

    private void BuildMedalList()
    {
        this.receivedMedals.Clear();
        this.claimableMedals.Clear();
        this.lockedMedals.Clear();
        this.medalItems.Clear();
        this.RefreshMedalData();
        string[] medalIds = ConfigManager.GetMedalIds();
        MedalConfig medalConfig;
        for (int i = 0; i < medalIds.Length; i++)
        {
            string id = medalIds[i];
            medalConfig = ConfigManager.GetMedalConfig(id);
            // A disabled medal is skipped and is not counted in the total.
            if (medalConfig.Enable == 0L)
            {
                continue;
            }
            this.totalCount++;
            // No record means locked; a record with received set means claimed; any other record
            // means claimable.
            if (!this.medalDataById.ContainsKey(id))
            {
                this.lockedMedals.Add(medalConfig);
            }
            else if (this.medalDataById[id].received)
            {
                this.receivedMedals.Add(medalConfig);
            }
            else
            {
                this.claimableMedals.Add(medalConfig);
            }
        }
        // The locked group is not sorted and keeps the order of the config ids.
        this.receivedMedals = this.SortByAwardTime(this.receivedMedals);
        this.claimableMedals = this.SortByAwardTime(this.claimableMedals);
        foreach (MedalConfig med in this.claimableMedals)
        {
            var medalInstance = GameObject.Instantiate(this.medalItemPrefab);
            this.SetupMedalItem(medalInstance, med, MedalState.Claimable);
            this.medalItems.Add(med.ID, medalInstance);
            // Run after each entry so the label shows the final count once the loop ends. For
            // example, 3 claimable, 2 received and 5 locked medals end with "5/10". If there are
            // no entries, the label is not touched.
            this.UpdateCollectionNum();
        }
        foreach (MedalConfig med in this.receivedMedals)
        {
            var medalInstance = GameObject.Instantiate(this.medalItemPrefab);
            this.SetupMedalItem(medalInstance, med, MedalState.Claimed);
            this.medalItems.Add(med.ID, medalInstance);
            this.UpdateCollectionNum();
        }
        foreach (MedalConfig med in this.lockedMedals)
        {
            var medalInstance = GameObject.Instantiate(this.medalItemPrefab);
            this.SetupMedalItem(medalInstance, med, MedalState.Locked);
            this.medalItems.Add(med.ID, medalInstance);
            this.UpdateCollectionNum();
        }
    }

    /// <summary>
    /// Returns a new list ordered by award time, newest first, using a bubble sort. It swaps only
    /// when one time is strictly smaller, so equal times keep their input order. A medal with no
    /// record gets time 0 and sinks to the end. For example, times 100, 300, 200 come out as 300,
    /// 200, 100. An empty input returns an empty list before the buffer is refilled.
    /// </summary>
    private List<MedalConfig> SortByAwardTime(List<MedalConfig> medals)
    {
        this.sortEntries.Clear();
        List<MedalConfig> medalConfigs = new List<MedalConfig>();
        if (medals.Count == 0)
        {
            return medalConfigs;
        }
        foreach (MedalConfig medalConfig in medals)
        {
            long num = 0L;
            MedalPanel.SortEntry entry = new MedalPanel.SortEntry();
            if (this.medalDataById.ContainsKey(medalConfig.ID))
            {
                num = this.medalDataById[medalConfig.ID].award_time;
            }
            entry.Config = medalConfig;
            entry.AwardTime = num;
            this.sortEntries.Add(entry);
        }
        // After pass i, the i+1 smallest times sit at the end, so each inner pass can stop
        // earlier.
        for (int i = 0; i < this.sortEntries.Count - 1; i++)
        {
            for (int j = 0; j < this.sortEntries.Count - 1 - i; j++)
            {
                MedalPanel.SortEntry current = this.sortEntries[j];
                if (current.AwardTime < this.sortEntries[j + 1].AwardTime)
                {
                    MedalPanel.SortEntry temp = this.sortEntries[j];
                    this.sortEntries[j] = this.sortEntries[j + 1];
                    this.sortEntries[j + 1] = temp;
                }
            }
        }
        for (int k = 0; k < this.sortEntries.Count; k++)
        {
            medalConfigs.Add(this.sortEntries[k].Config);
        }
        return medalConfigs;
    }

    private void UpdateCollectionNum()
    {
        // The localized format receives a single argument: the "unlocked/total" string.
        this.collectionNumText.text = string.Format(StringManager.GetString("ui_medal_unlock_schedule"), this.unlockedCount + "/" + this.totalCount);
    }


    /// <summary>
    /// Hides the receive and claim buttons and shows the received label. It does not move the entry
    /// between groups or change the counters, because a claimable entry was already counted as
    /// unlocked. It throws if the id has no entry.
    /// </summary>
    private void OnMedalClaimed(string medalId)
    {
        GameObject ui = this.medalItems[medalId];
        ui.transform.transform.Find("Btn_Receive").gameObject.SetActive(false);
        Button medalBtn = ui.transform.Find("Panel/BtnOk").GetComponent<Button>();
        medalBtn.gameObject.SetActive(false);
        ui.transform.Find("Panel/BtnCancel").gameObject.SetActive(true);
    }

    private void ClearMedalItems()
    {
        // With no entries to destroy, it returns early and leaves both counters as they are.
        if (this.medalItems.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<string, GameObject> keyValuePair in this.medalItems)
        {
            UnityEngine.Object.Destroy(keyValuePair.Value);
        }
        this.unlockedCount = 0;

        this.totalCount = 0;
    }

    private void Close()
    {
        UIManager.CloseUI(UIInfo.MedalPanel, null);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    private void SetupMedalItem(GameObject item, MedalConfig config, MedalPanel.MedalState state)
    {
        // A new handler per entry ties that entry's click to its own config.
        MedalPanel.MedalClaimHandler handler = new MedalPanel.MedalClaimHandler();
        handler.medalConfig = config;
        handler.owner = this;
        Transform parent = this.contentView;
        item.transform.SetParent(parent, false);
        // The entry stays hidden while it is filled in and is shown again at the end.
        item.SetActive(false);
        string str = "BtnMedal";
        Transform icon = item.transform.Find(str + "/imgFrame");
        icon.GetComponent<Image>().overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(handler.medalConfig.Icon);
        icon.GetComponent<Image>().color = Color.white;
        Text nameText = item.transform.Find(str + "/Name").GetComponent<Text>();
        nameText.text = handler.medalConfig.ShowName;
        nameText.color = Color.white;
        Text descText = item.transform.Find(str + "/Desc").GetComponent<Text>();
        string desc = handler.medalConfig.MedalDesc;
        // When the description contains the placeholder key, it is replaced with the config Value.
        if (desc.IndexOf("desc_replace_key") >= 0)
        {
            string replaced = desc.Replace("desc_replace_key", "" + handler.medalConfig.Value.ToString() + "");
            descText.text = replaced;
        }
        else
        {
            descText.text = handler.medalConfig.MedalDesc;
        }
        long awardTime = 0L;
        if (this.medalDataById.ContainsKey(handler.medalConfig.ID))
        {
            awardTime = this.medalDataById[handler.medalConfig.ID].award_time;
        }
        Text timeText = item.transform.Find("Panel/TextTime").GetComponent<Text>();
        if (awardTime > 0L)
        {
            // Reads award_time as milliseconds since 1970-01-01 and shows only year, month and
            // day, with no time zone conversion. For example, 86400000 gives 1970-01-02.
            System.DateTime read = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(awardTime / 1000f);
            timeText.text = "" + string.Format(StringManager.GetString("md_time"), read.Year, read.Month, read.Day);
        }
        else
        {
            timeText.text = string.Empty;
        }
        Button medalBtn = item.transform.Find("Panel/BtnOk").GetComponent<Button>();
        medalBtn.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("btn_medal_claim");
        medalBtn.gameObject.SetActive(true);
        // Clearing earlier listeners first leaves the new handler as the only click target.
        medalBtn.onClick.RemoveAllListeners();
        medalBtn.onClick.AddListener(handler.RequestAward);
        // The text under BtnCancel serves as the received label and starts hidden.
        Text receivedText = item.transform.Find("Panel/BtnCancel").GetComponent<Text>();
        receivedText.gameObject.SetActive(false);
        receivedText.text = StringManager.GetString("btn_medal_received");
        Text awardText = item.transform.Find("Panel/Sort/Value").GetComponent<Text>();
        Transform awardGroup = awardText.transform.parent;
        // Both award groups start hidden; the state branches below show at most one of them.
        awardGroup.gameObject.SetActive(false);
        awardText.text = handler.medalConfig.Award.ToString();
        Text lockedAwardText = item.transform.Find("BtnMedal/Grop/Value").GetComponent<Text>();
        Transform lockedAwardGroup = lockedAwardText.transform.parent;
        lockedAwardGroup.gameObject.SetActive(false);
        lockedAwardText.text = handler.medalConfig.Award.ToString();
        // Locked entries lose the claim button and are dimmed: icon alpha 0.7 and a grey name.
        // They show the award under BtnMedal. Claimable entries keep the claim button and show the
        // award in the Panel group.
        if (state == MedalPanel.MedalState.Locked)
        {
            medalBtn.gameObject.SetActive(false);
            icon.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.7f);
            nameText.color = new Color(0.8235294f, 0.8235294f, 0.8235294f);
            lockedAwardGroup.gameObject.SetActive(true);
        }
        else if (state == MedalPanel.MedalState.Claimable)
        {
            this.unlockedCount++;
            awardGroup.gameObject.SetActive(true);
        }
        else if (state == MedalPanel.MedalState.Claimed)
        {
            // Claimed entries show the received label and hide the claim button and both award
            // groups.
            item.transform.Find("Panel/BtnCancel").gameObject.SetActive(true);
            medalBtn.gameObject.SetActive(false);
            awardGroup.gameObject.SetActive(false);
            lockedAwardGroup.gameObject.SetActive(false);
            this.unlockedCount++;
        }
        item.SetActive(true);
    }

    /// <summary>
    /// Names the three groups an entry can be built in.
    /// </summary>
    private enum MedalState
    {
        Locked,
        Claimable,
        Claimed
    }

    private sealed class MedalClaimHandler
    {
        internal MedalConfig medalConfig;
        internal MedalPanel owner;


        internal void RequestAward()
        {
            ReqGetMedalAward reqGetMedalAward = new ReqGetMedalAward();
            reqGetMedalAward.medal_id = this.medalConfig.ID;
            // The response is routed to OnAwardResponse of this same handler, so the reply is
            // matched to the medal that was pressed.
            Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqGetMedalAward, AckGetMedalAward>(reqGetMedalAward, new Action<AckGetMedalAward>(this.OnAwardResponse), 5f);
        }

        /// <summary>
        /// Only Success changes the entry and plays the coin sound. MedalHaveReceive just logs, and
        /// any other code is logged only by the first line.
        /// </summary>
        internal void OnAwardResponse(AckGetMedalAward ack)
        {
            UnityEngine.Debug.Log("MedalPanelErrorCode:" + ack.error_code);
            switch (ack.error_code)
            {
                case ItemError.Success:
                    this.owner.OnMedalClaimed(this.medalConfig.ID);
                    GameMain.PlaySound(GlobalVar.AudioId.Coin, false);
                    break;
                case ItemError.MedalHaveReceive:
                    UnityEngine.Debug.Log("MedalPanelErrorCode:MedalHaveReceive");
                    break;
            }
        }
    }

    /// <summary>
    /// Pairs a config with its award time so the sort can compare times and still return configs.
    /// </summary>
    private struct SortEntry
    {
        public MedalConfig Config;
        public long AwardTime;
    }
}
