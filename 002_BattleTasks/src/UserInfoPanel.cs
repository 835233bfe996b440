/*
 * Builds the profile screen for either the local player or another player. Create finds every
 * widget by its path in the hierarchy and wires the tabs and buttons. SetUserInfoPanel is the
 * entry point: it stores a PlayerInfo and a list of ScoreData records, then fills the summary,
 * campaign, survival and weekly views from them. Tab toggles choose which detail panel is shown
 * through SetPanelsActive. The avatar tab builds a grid of avatar items and checks the typed
 * nickname, so the rename button is enabled only when a valid name or a different owned avatar has
 * been chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Protocols;
using DG.Tweening;
using Google.Protobuf.Collections;
using System;
using System.Globalization;
using UnityEngineExt;

/// <summary>
/// Profile panel driven by SetUserInfoPanel. Create must run before any other member, because every
/// widget field is filled there.
/// </summary>
public class UserInfoPanel : UIControllerBase
{
	/// <summary>
	/// Limit for nickname length, used in SetCreateName both against Utility.GetStringLength and
	/// against the raw character count.
	/// </summary>
	private const int		MaxNickNameLength = 16;

	private Image			m_avatorBackground;
	private Button			m_copyIdButton;
	private Text 			m_userNameText;
	private Text			m_userLevelText;
	private Text			m_rankText;
	private Text			m_idText;
	private Slider			m_userLevelSlider;
	private Text			m_expNumText;
	private Text			m_playTimeText;
	private Text			m_aircraftCountText;
	private Text			m_medalText;
	private Image			m_aircraftImage;
	private Text			m_aircraftNameText;
	private Text			m_paintText;
	private Transform		m_summaryTrans;
	private Transform		m_recordTrans;
	private Transform 		m_selectAvatorTrans;
	private Transform		m_rankTrans;
	private Transform		m_titleTrans;
	private Transform		m_titleNormalTrans;
	private Transform		m_titleAvatorTrans;
	private Button 			m_UserRenameBtn;
	private Transform		m_avatorItemTemplate;
	private Transform		m_avatorTrans;
	private Transform		m_nameInputTrans;
	private Text			m_nameErrorText;
	private Toggle			m_accountToggle;
	private AccountPanel 	m_accountSettingPanel;
	private Toggle			m_userInfoToggle;
	private Toggle			m_avatorToggle;
	private Toggle			m_recordToggle;
	private Toggle			m_rankToggle;
	private Transform 		m_campaignTrans;
	private Toggle 			m_campaignToggle;
	private Text			m_campaignTimeText;
	private Text			m_campaignStarsText;
	private Text			m_campaignScoreText;
	private Text			m_campaignRankText;
	private Transform 		m_survivalTrans;
	private Toggle 			m_survivalToggle;
	private Text			m_survivalTimeText;
	private Text			m_survivalBattlesText;
	private Text			m_survivalScoreText;
	private Text			m_survivalRatingText;
	private Button			m_survivalTotalButton;
	private Image			m_survivalRankImage;
	private Text			m_survivalWeekScoreText;
	private Text			m_survivalWeekRatingText;
	private Button			m_survivalWeekButton;
	private Image			m_survivalRankIcon;
	private Transform 		m_weeklyTrans;
	private Toggle 			m_weeklyToggle;
	private Text			m_weeklyTimeText;
	private Text			m_weeklyBattlesText;
	private Text			m_weeklyScoreText;
	private Text			m_weeklyRatingText;
	private Button			m_weeklyTotalButton;
	private Image			m_weeklyRankImage;
	private Text			m_weeklyWeekScoreText;
	private Text			m_weeklyWeekRatingText;
	private Button			m_weeklyWeekButton;
	private Image			m_weeklyRankIcon;
	private Toggle			m_otherRecordToggle;
	private Toggle			m_otherInfoToggle;
	/// <summary>
	/// Player being displayed. SetUserInfoPanel sets it, and OnPlayerInfoChanged replaces it with
	/// the local player's info while the panel is shown.
	/// </summary>
	private PlayerInfo 		m_playerInfo;
	/// <summary>
	/// Score records for the displayed player. Each refresh method scans it for entries matching a
	/// sub mode and a score cycle.
	/// </summary>
	private RepeatedField<ScoreData>	m_scoreDataList;
	private List<Image>		m_aircraftStarImageList = new List<Image> ();
	private List<AvatarConfig> m_avatorConfigList = new List<AvatarConfig> ();
	/// <summary>
	/// Maps each avatar id in the grid to its item transform. The ContainsKey check keeps the first
	/// item when ids repeat.
	/// </summary>
	private Dictionary<string, Transform> m_ownedAvatorDict = new Dictionary<string, Transform> ();
	/// <summary>
	/// Ids the local player owns, taken from PlayerManager. Items whose id is missing here are
	/// greyed out, and choosing one disables renaming.
	/// </summary>
	private List<string>	m_ownedAvatorList = new List<string> ();
	/// <summary>
	/// Avatar picked in the grid. Null is treated as owned by SetCreateName.
	/// </summary>
	private string			m_currentAvatorId;
	/// <summary>
	/// Nickname as typed, after Utility.OperationalCharacter has processed it. It is sent together
	/// with the avatar id on rename.
	/// </summary>
	private string			m_createName;
    /// <summary>
    /// Id passed to the previous SetUserInfoPanel call. It starts at 0, so the first call with a
    /// nonzero id forces the default tab on.
    /// </summary>
    private long            m_lastRefreshPlayerId;
	/// <summary>
	/// Resting y of the title, captured in Create before the title is animated away, and passed
	/// back to PanelTitleAnimation by Show.
	/// </summary>
	private float			startPosY;


	/// <summary>
	/// Resolves all widget references from fixed child paths, which are case sensitive, and
	/// registers listeners. It ends by sending the title to -32 so that Show can animate it in from
	/// there.
	/// </summary>
	public override void Create ()
	{
		AspectRatioFitter fitter = transform.Find ("Bg").GetComponent <AspectRatioFitter> ();
		fitter.enabled = true;
		base.Create ();
		m_summaryTrans = transform.Find ("UserDetailsProfile");
		m_avatorBackground = m_summaryTrans.Find ("UserProfile/UserProfileImage/HeadImage").GetComponent <Image> ();
		m_userNameText = m_summaryTrans.Find ("UserName").GetComponent <Text> ();
		m_userLevelText = m_summaryTrans.Find ("Level/NumText").GetComponent <Text> ();
		m_rankText = m_summaryTrans.Find ("Grade/Text").GetComponent <Text> ();
		m_idText = m_summaryTrans.Find ("IDText").GetComponent <Text> ();
		m_copyIdButton = m_summaryTrans.Find ("CopyButton").GetComponent <Button> ();
		m_userLevelSlider = m_summaryTrans.Find ("Level/ScrollView").GetComponent <Slider> ();
		m_expNumText = m_summaryTrans.Find ("Level/ExpText").GetComponent <Text> ();
		m_playTimeText = m_summaryTrans.Find ("PlayTime/Text").GetComponent <Text> ();
		m_aircraftCountText = m_summaryTrans.Find ("AircraftCount/Text").GetComponent <Text> ();
		m_medalText = m_summaryTrans.Find ("Level/MedalText").GetComponent <Text> ();
		m_aircraftImage = m_summaryTrans.Find ("CurrentAircraft/image/Image").GetComponent <Image> ();
		m_aircraftNameText = m_summaryTrans.Find ("CurrentAircraft/Name").GetComponent <Text> ();
		m_paintText = m_summaryTrans.Find ("CurrentAircraft/Paint/Text").GetComponent <Text> ();
		m_recordTrans = transform.Find ("Detail/Record");
		m_accountToggle = transform.Find ("Summary/Toggle_Account").GetComponent <Toggle> ();
		m_accountSettingPanel = transform.Find ("Detail/MembersCenter").GetComponent <AccountPanel> ();
		m_recordToggle = transform.Find ("Summary/Toggle_GameRecord").GetComponent <Toggle> ();
		m_rankToggle = transform.Find ("Summary/Toggle_Rank").GetComponent <Toggle> ();
		m_rankTrans = transform.Find ("Detail/Rank");
		m_titleTrans = transform.Find ("Title");
		m_titleNormalTrans = m_titleTrans.Find ("Normal");
		m_titleAvatorTrans = m_titleTrans.Find ("Avatar");
		m_campaignTrans = m_recordTrans.Find ("ListBg");
		m_userInfoToggle = transform.Find ("Summary/Toggle_InfoBoard").GetComponent <Toggle> ();
		m_avatorToggle = transform.Find ("Summary/Toggle_SelectAvatar").GetComponent <Toggle> ();
		m_campaignToggle = m_recordTrans.Find ("ToggleGroup/toggle_LatestCampaign").GetComponent <Toggle> ();
		m_campaignTimeText = m_campaignTrans.Find ("TotalPlayTime/Value (1)").GetComponent <Text> ();
		m_campaignStarsText = m_campaignTrans.Find ("Stars/Text").GetComponent <Text> ();
		m_campaignScoreText = m_campaignTrans.Find ("Score/Text").GetComponent <Text> ();
		m_campaignRankText = m_campaignTrans.Find ("Rank/Text").GetComponent <Text> ();
		m_survivalTrans = m_recordTrans.Find ("TimesRank_Bg1");
		m_survivalToggle = m_recordTrans.Find ("ToggleGroup/toggle_EndlessCampaign").GetComponent <Toggle> ();
		m_survivalTimeText = m_survivalTrans.Find ("TotalPlayTime/Value (1)").GetComponent <Text> ();
		m_survivalBattlesText = m_survivalTrans.Find ("Battles/Value").GetComponent <Text> ();
		m_survivalScoreText = m_survivalTrans.Find ("Score/Value").GetComponent <Text> ();
		m_survivalRatingText = m_survivalTrans.Find ("Rank/Value").GetComponent <Text> ();
		m_survivalTotalButton = m_survivalTrans.Find ("Upbutton").GetComponent <Button> ();
		m_survivalRankImage = m_survivalTrans.Find ("RankImage/Image").GetComponent <Image> ();
		m_survivalWeekScoreText = m_survivalTrans.Find ("RankNumber1/Text").GetComponent <Text> ();
		m_survivalWeekRatingText = m_survivalTrans.Find ("WeeklyRank/Value").GetComponent <Text> ();
		m_survivalWeekButton = m_survivalTrans.Find ("Downbutton").GetComponent <Button> ();
		m_survivalRankIcon = m_survivalTrans.Find ("RankImage/Image_RankIcon").GetComponent <Image> ();
		m_weeklyTrans = m_recordTrans.Find ("SeasonRank_Bg");
		m_weeklyToggle = m_recordTrans.Find ("ToggleGroup/toggle_EndlessMonthlyCampaign").GetComponent <Toggle> ();
		m_weeklyTimeText = m_weeklyTrans.Find ("TotalPlayTime/Value (1)").GetComponent <Text> ();
		m_weeklyBattlesText = m_weeklyTrans.Find ("Battles/Value").GetComponent <Text> ();
		m_weeklyScoreText = m_weeklyTrans.Find ("Score/Value").GetComponent <Text> ();
		m_weeklyRatingText = m_weeklyTrans.Find ("Rank/Value").GetComponent <Text> ();
		m_weeklyTotalButton = m_weeklyTrans.Find ("Upbutton").GetComponent <Button> ();
		m_weeklyRankImage = m_weeklyTrans.Find ("RankImage/Image").GetComponent <Image> ();
		m_weeklyWeekScoreText = m_weeklyTrans.Find ("RankNumber1/Text").GetComponent <Text> ();
		m_weeklyWeekRatingText = m_weeklyTrans.Find ("WeeklyRank/Value").GetComponent <Text> ();
		m_weeklyWeekButton = m_weeklyTrans.Find ("Downbutton").GetComponent <Button> ();
		m_weeklyRankIcon = m_weeklyTrans.Find ("RankImage/Image_RankIcon").GetComponent <Image> ();
		m_selectAvatorTrans = transform.Find ("Detail/SelectAvatar");
		m_nameInputTrans = m_selectAvatorTrans.Find ("CurrentName/Value");
		m_nameErrorText = m_selectAvatorTrans.Find ("ErrorText").GetComponent <Text> ();
		m_avatorTrans = m_selectAvatorTrans.Find ("Avator");
		m_avatorItemTemplate = m_avatorTrans.Find ("AvatarItem");
		m_UserRenameBtn = m_selectAvatorTrans.Find ("RenameButton").GetComponent <Button> ();
		// Another player's tabs sit in a group of their own, as the own tabs sit in Summary: SetUserInfoPanel shows
		// and hides their parent.
		m_otherRecordToggle = transform.Find ("OtherTabs/Toggle_Mainland").GetComponent <Toggle> ();
		m_otherInfoToggle = transform.Find ("OtherTabs/Toggle_BOT").GetComponent <Toggle> ();
		// Three star images named Image_star0 to Image_star2 are expected under the aircraft name
		// text.
		for (int i = 0; i < 3; i++)
		{
			m_aircraftStarImageList.Add (m_aircraftNameText.transform.Find ("Image_star" + i).GetComponent <Image> ());
		}
		m_copyIdButton.onClick.AddListener (CopyPlayerId);
		AddListeners ();
        // The position is read before the animation call below, so that it records the layout
        // position and not the -32 target.
        startPosY = m_titleTrans.transform.position.y;
		Utility.PanelTitleAnimation (m_titleTrans, -32f, false);
	}

	/// <summary>
	/// Registers every tab, button and input listener exactly once. Create calls it only once, and
	/// calling it again would add duplicate handlers.
	/// </summary>
	private void AddListeners ()
	{
		m_recordToggle.onValueChanged.AddListener (OnRecordToggleChanged);
		m_userInfoToggle.onValueChanged.AddListener (OnUserInfoToggleChanged);
		m_avatorToggle.onValueChanged.AddListener (OnAvatorToggleChanged);
		m_campaignToggle.onValueChanged.AddListener (OnCampaignToggleChanged);
		m_survivalToggle.onValueChanged.AddListener (OnSurvivalToggleChanged);
		m_weeklyToggle.onValueChanged.AddListener (OnWeeklyToggleChanged);
		m_rankToggle.onValueChanged.AddListener (OnRankToggleChanged);
		m_accountToggle.onValueChanged.AddListener (OnAccountToggleChanged);
		m_otherRecordToggle.onValueChanged.AddListener (OnOtherRecordToggleChanged);
		m_otherInfoToggle.onValueChanged.AddListener (OnOtherInfoToggleChanged);
		m_UserRenameBtn.onClick.AddListener (OnRenameButtonClick);
		m_nameInputTrans.GetComponent <InputField> ().onValueChanged.AddListener (OnNameInputChanged);
		m_survivalTotalButton.onClick.AddListener (OnSurvivalTotalClick);
		m_survivalWeekButton.onClick.AddListener (OnSurvivalWeekClick);
		m_weeklyTotalButton.onClick.AddListener (OnWeeklyTotalClick);
		m_weeklyWeekButton.onClick.AddListener (OnWeeklyWeekClick);
	}

	/// <summary>
	/// Subscribes to player info changes only while the panel is visible. Hide removes the same
	/// listener, so the two calls must stay paired.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		Utility.PanelTitleAnimation (m_titleTrans, startPosY, true);
		Singleton<PlayerManager>.Instance.onPlayerInfoChanged.AddListener (OnPlayerInfoChanged);
	}

	public override void Hide ()
	{
		base.Hide ();
		Utility.PanelTitleAnimation (m_titleTrans, -32f, false);
		Singleton<PlayerManager>.Instance.onPlayerInfoChanged.RemoveListener (OnPlayerInfoChanged);
	}

	/// <summary>
	/// Switches to the account tab by turning its toggle on, which runs OnAccountToggleChanged.
	/// </summary>
	public void TipAccount ()
	{
		m_accountToggle.isOn = true;
	}

	/// <summary>
	/// Opens the trend popup for the first record whose sub mode and cycle both match. If no record
	/// matches, data stays null and is passed to the popup as is.
	/// </summary>
	private void ShowScoreTrend (GameSubMode subMode, ScoreCycle cycle)
	{
		ScoreData data = null;
		for (int i = 0; i < m_scoreDataList.Count; i++)
		{
			int tempIndex = i;
			if(m_scoreDataList[tempIndex].sub_mode == subMode)
			{
				if(m_scoreDataList[tempIndex].score_cycle == cycle)
				{
					data = m_scoreDataList [tempIndex];
					break;
				}
			}
		}
		UIManager.ShowUI (UIInfo.BrokenLinePopup, true);
		BrokenLinePopup popup = UIManager.GetController (UIInfo.BrokenLinePopup).GetComponent <BrokenLinePopup>();
		popup.GetData (data, cycle);
		GameMain.PlaySound(GlobalVar.AudioId.Inside,false);
	}

	/// <summary>
	/// Only the cached info is replaced and nothing is redrawn. The visible texts change on the
	/// next SetUserInfoPanel, but rename checks compare against the new info at once.
	/// </summary>
	private void OnPlayerInfoChanged ()
	{
		m_playerInfo = Singleton<PlayerManager>.Instance.PlayerInfo;
	}

	/// <summary>
	/// Argument order is summary, avatar selection, rank, record, account. The account panel is not
	/// toggled with SetActive; it receives its flag through GetData.
	/// </summary>
	private void SetPanelsActive (bool showSummary, bool showSelectAvator, bool showRank, bool showRecord, bool showAccount)
	{
		m_summaryTrans.gameObject.SetActive (showSummary);
		m_selectAvatorTrans.gameObject.SetActive (showSelectAvator);
		m_rankTrans.gameObject.SetActive (showRank);
		m_recordTrans.gameObject.SetActive (showRecord);
		m_accountSettingPanel.GetData (showAccount);
	}

	/// <summary>
	/// Rebuilds the avatar grid. Owned ids come first, in server order. Configured ids follow,
	/// skipping those that start with "A" and those already owned, so an owned id starting with "A"
	/// is still listed.
	/// </summary>
	private void RefreshAvatorList ()
	{
		m_ownedAvatorList.Clear ();
		m_avatorConfigList.Clear ();
		m_ownedAvatorDict.Clear ();
		// Writing the current name into the field resets the input to the player's name each time
		// the grid is refreshed.
		m_nameInputTrans.GetComponent <InputField> ().text = m_playerInfo.name;
        RepeatedField<AvatarData> ownedAvatorList = Singleton<PlayerManager>.Instance.AvatarDataList;
		List<string> avatorConfigIdList = new List<string> ();
		for (int i = 0; i < ownedAvatorList.Count; ++i)
		{
			// Empty ids from the server are skipped, so they never become grid items or count as
			// owned.
			if (string.IsNullOrEmpty(ownedAvatorList [i].id))
				continue;
			avatorConfigIdList.Add (ownedAvatorList [i].id);
			m_ownedAvatorList.Add (ownedAvatorList [i].id);
		}
		string [] ids = ConfigManager.GetAvatarIds ();
		for (int i = 0; i < ids.Length; i++)
		{
			if (ids [i].StartsWith ("A"))
				continue;
			if (avatorConfigIdList.Contains (ids [i]))
				continue;
			avatorConfigIdList.Add (ids [i]);
		}
		for (int i = 0; i < avatorConfigIdList.Count; i++)
		{
			// Items are reused across refreshes, and a copy of the template is added only while
			// there are fewer children than ids. Nothing here removes extra items.
			if (m_avatorTrans.childCount < avatorConfigIdList.Count)
			{
				Transform image = Instantiate (m_avatorItemTemplate);
				image.SetParent (m_avatorTrans, false);
			}
			ColorTune colorTune = m_avatorTrans.GetChild (i).Find ("Toggle_group/Image_avatorImage").GetComponent <ColorTune> ();
			// Reused items may have been greyed by an earlier refresh, so full brightness and
			// saturation are restored before the ownership test.
			colorTune.Brightness = 1f;
			colorTune.Satruation = 1f;
			if (!m_ownedAvatorList.Contains (avatorConfigIdList [i]))
			{
				// Avatars the player does not own are dimmed to 0.7 brightness and 0.3 saturation.
				colorTune.Brightness = 0.7f;
				colorTune.Satruation = 0.3f;
			}
			AvatarConfig avatorConfig = ConfigManager.GetAvatarConfig (avatorConfigIdList [i]);
			m_avatorTrans.GetChild (i).Find ("Toggle_group/Image_avatorImage").GetComponent <Image> ().overrideSprite = AtlasManager.LoadSprite (avatorConfig.IcoPath);
			m_avatorConfigList.Add (avatorConfig);
		}
		// Wires every child, including reused ones. RemoveAllListeners stops handlers from piling
		// up when the grid is refreshed again. Each child's index is captured in its own
		// PanelToggleSelect.
		for (int i = 0; i < m_avatorTrans.childCount; ++i)
		{
			PanelToggleSelect panel = new PanelToggleSelect ();
			panel.panel = this;
			panel.temp = i;
			// Putting every item in one ToggleGroup makes the avatar choice exclusive.
			m_avatorTrans.GetChild (panel.temp).GetComponent <Toggle> ().group = m_avatorTrans.GetComponent <ToggleGroup> ();
			if (!m_ownedAvatorDict.ContainsKey (m_avatorConfigList [panel.temp].ID))
			{
				m_ownedAvatorDict.Add (m_avatorConfigList [panel.temp].ID, m_avatorTrans.GetChild (panel.temp));
			}
			m_avatorTrans.GetChild (panel.temp).GetComponent <Toggle> ().onValueChanged.RemoveAllListeners ();
			m_avatorTrans.GetChild (panel.temp).GetComponent <Toggle> ().onValueChanged.AddListener (panel.AvatarToggleClick);
		}
	}
		
	/// <summary>
	/// Checks a typed nickname. Too long by Utility.GetStringLength: message 8029 and the button
	/// disabled. Empty or longer than 16 characters: disabled with no new message. Valid: the
	/// message is cleared and the final state comes from RefreshRenameButton.
	/// </summary>
	void SetCreateName (string createString)
	{
		m_createName = createString;
		m_createName = Utility.OperationalCharacter (m_createName);
		m_nameInputTrans.GetComponent <InputField> ().text = m_createName;
		// Utility.GetStringLength and string.Length are both compared with 16, so either measure
		// exceeding the limit blocks the rename.
		if (Utility.GetStringLength (m_createName) > MaxNickNameLength)
		{
			m_nameErrorText.text = StringManager.GetString ("8029");
			m_UserRenameBtn.interactable = false;
			return;
		}
		// An empty name returns here without clearing the error text, so an earlier message stays
		// visible.
		if (m_createName.Length <= 0 || m_createName.Length > MaxNickNameLength)
		{
			m_UserRenameBtn.interactable = false;
			return;
		}
		m_nameErrorText.text = string.Empty;
		m_UserRenameBtn.interactable = true;
		// With no avatar picked yet, ownership is assumed and only the unchanged-name check can
		// disable the button.
		if (m_currentAvatorId == null)
		{
			RefreshRenameButton (true);
		}
		else
		{
			RefreshRenameButton (m_ownedAvatorList.Contains (m_currentAvatorId));
		}
	}

	/// <summary>
	/// Disables the button when both the name and the avatar match the stored player info, because
	/// then there is nothing to send. Otherwise the button follows the avatorOwned argument.
	/// </summary>
	void RefreshRenameButton (bool avatorOwned = true)
	{
		if (m_createName == m_playerInfo.name && m_currentAvatorId == m_playerInfo.avatar)
		{
			m_UserRenameBtn.interactable = false;
			return;
		}
		m_UserRenameBtn.interactable = avatorOwned;
	}
		
	/// <summary>
	/// Entry point for showing a profile. campaignTime, in seconds, and stars are used only for
	/// another player, since the local player's campaign totals come from PlayerManager. The tab is
	/// reset only when the player differs from the previous call.
	/// </summary>
	public void SetUserInfoPanel (PlayerInfo playerInfo, RepeatedField<ScoreData> scoreDataList, int campaignTime = 0, int stars = 0)
	{
		if (playerInfo.id == Singleton <PlayerManager>.Instance.PlayerID)
		{
			m_otherInfoToggle.transform.parent.gameObject.SetActive(false);
			m_userInfoToggle.transform.parent.gameObject.SetActive(true);
            // Setting isOn to false and then true raises onValueChanged even if the toggle was
            // already on, so the summary panel is shown again for a newly opened player.
            if(m_lastRefreshPlayerId != playerInfo.id)
            {
                m_userInfoToggle.isOn = false;
                m_userInfoToggle.isOn = true;
            }
			// Trend buttons and the weekly score row are visible only on the player's own profile.
			m_survivalWeekButton.gameObject.SetActive (true);
			m_survivalTotalButton.gameObject.SetActive (true);
			m_survivalWeekScoreText.transform.parent.gameObject.SetActive (true);
		}
		else
		{
            Debug.Log("campaignTime=" + campaignTime + ",stars=" + stars);
			m_otherInfoToggle.transform.parent.gameObject.SetActive(true);
			m_userInfoToggle.transform.parent.gameObject.SetActive(false);
            if (m_lastRefreshPlayerId != playerInfo.id)
            {
                m_otherInfoToggle.isOn = false;
                m_otherInfoToggle.isOn = true;
            }
			m_survivalWeekButton.gameObject.SetActive (false);
			m_survivalTotalButton.gameObject.SetActive (false);
			m_survivalWeekScoreText.transform.parent.gameObject.SetActive (false);
		}
        // These assignments come after the toggle flip, so the toggle handlers run before the new
        // data is stored. The refresh calls below read these fields and must stay after them.
        m_lastRefreshPlayerId = playerInfo.id;
        m_playerInfo = playerInfo;
		m_scoreDataList = scoreDataList;
		RefreshSummary ();
		RefreshCampaignRecord (campaignTime, stars);
		RefreshSurvivalRecord ();
		RefreshWeeklyRecord ();
	}

	/// <summary>
	/// Fills the header and summary widgets from m_playerInfo. Each config lookup, such as "Level"
	/// plus the level, giving "Level12" for level 12, is dereferenced without a null check, so a
	/// missing config throws here.
	/// </summary>
	void RefreshSummary ()
	{
		string avatarId = m_playerInfo.avatar;
		string userName = m_playerInfo.name;
		long level = m_playerInfo.level;
		LevelConfig levelConfig = ConfigManager.GetLevelConfig ("Level" + level);
		long id = m_playerInfo.id;
		string vehicleId = m_playerInfo.vehicle_id;
		AircraftConfig aircraftConfig = ConfigManager.GetAircraftConfig (vehicleId);
		AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig (avatarId);
		Sprite sprite = AtlasManager.LoadSprite (avatarConfig.IcoPath);
		m_avatorBackground.overrideSprite = sprite;
		m_userNameText.text = userName;
		m_userLevelText.text = level.ToString ();
		m_idText.text = "ID: " + id;
		// Only the Survival record with the Common cycle sets the rank badge. A percent of exactly
		// 100 hides it. With no such record, the badge keeps its previous visibility.
		for (int i = 0; i < m_scoreDataList.Count; i++)
		{
			ScoreData data = m_scoreDataList [i];
			if (data.sub_mode != GameSubMode.Survival || data.score_cycle != ScoreCycle.Common)
				continue;
			if (Utility.GetPercent (data.rating) != 100f)
			{
				m_rankText.transform.parent.gameObject.SetActive (true);
				Utility.SetTOPTextColor (m_rankText, Utility.GetPercent (data.rating), Utility.GetRankString (data.rating));
			}
			else
			{
				m_rankText.transform.parent.gameObject.SetActive (false);
			}
			break;
		}
		// play_time is in seconds. At 5400 s TotalHours is 1.5 and string 8026 shows 1; at 3000 s
		// the hour count is 0 and string 8025 shows 50 minutes.
		TimeSpan timeSpan = new TimeSpan (0, 0, m_playerInfo.play_time);
		string text = string.Empty;
		if ((int)timeSpan.TotalHours > 0)
		{
			text = string.Format (StringManager.GetString ("8026"), ((int)timeSpan.TotalHours).ToString ());
		}
		else
		{
			text = string.Format (StringManager.GetString ("8025"), timeSpan.Minutes.ToString ());
		}
		m_playTimeText.text = text;
		m_aircraftCountText.text = string.Format (StringManager.GetString ("8028"), m_playerInfo.vehicle_nr.ToString ());
		m_medalText.text = string.Format (StringManager.GetString ("8027"), m_playerInfo.medal_nr.ToString ());
		// A paint icon takes priority over the aircraft's own icon, and the same sprite also fills
		// the parent frame image.
		if (!string.IsNullOrEmpty (m_playerInfo.paint_id))
		{
			PaintConfig paintConfig = ConfigManager.GetPaintConfig (m_playerInfo.paint_id);
			sprite = AtlasManager.LoadSprite (paintConfig.Icon);
		}
		else
		{
			sprite = AtlasManager.LoadSprite (aircraftConfig.Icon);
		}
		m_aircraftImage.overrideSprite = sprite;
		m_aircraftImage.transform.parent.GetComponent <Image> ().overrideSprite = sprite;
		m_aircraftNameText.text = aircraftConfig.ShowName;
		m_paintText.transform.parent.gameObject.SetActive (false);
		m_userLevelSlider.gameObject.SetActive (true);
		// Sets the maximum before the value, so that the experience is clamped against this
		// level's UpExp and not against the previous maximum.
		m_userLevelSlider.maxValue = levelConfig.UpExp;
		m_userLevelSlider.value = m_playerInfo.experience;
	}

	/// <summary>
	/// Campaign totals. The score comes from the last Campaign record with the Common cycle, or is
	/// 0 if there is none. Time and stars are summed from the local player's campaign list, or
	/// taken from the arguments for another player.
	/// </summary>
	void RefreshCampaignRecord (int campaign_time, int stars)
	{
		int play_time = 0;
		int totalStars = 0;
		int score = 0;
		for (int i = 0; i < m_scoreDataList.Count; ++i)
		{
			if (m_scoreDataList [i].sub_mode == GameSubMode.Campaign)
			{
				if (m_scoreDataList [i].score_cycle == ScoreCycle.Common)
				{
					score = m_scoreDataList [i].score;
				}
			}
		}
		if (Singleton<PlayerManager>.Instance.PlayerID == m_playerInfo.id)
		{
			RepeatedField<CampaignData> campaignList = Singleton<PlayerManager>.Instance.CampaignDataList;
			for (int j = 0; j < campaignList.Count; ++j)
			{
				play_time += campaignList [j].play_time;
				// Each campaign counts basic stars plus both extra star fields. For example, 3 + 1
				// + 1 adds 5 to the total.
				totalStars += campaignList [j].basic_stars + campaignList [j].extra_stars1 + campaignList [j].extra_stars2;
			}
		}
		else
		{
			play_time = campaign_time;
			totalStars = stars;
		}
		TimeSpan temp = new TimeSpan (0, 0, play_time);
		string formatNum = string.Empty;
		if ((int)temp.TotalHours > 0)
        {
			formatNum = string.Format (StringManager.GetString ("8001"), (int)temp.TotalHours);
		}
		else
		{
			formatNum = string.Format (StringManager.GetString ("8024"), temp.Minutes.ToString ());
		}
		m_campaignTimeText.text = formatNum;
		m_campaignStarsText.text = totalStars.ToString ();
		m_campaignScoreText.text = score.ToString ();
	}

	/// <summary>
	/// Survival totals use the last Common record and the weekly figures use the last Weekly
	/// record, with every value defaulting to 0. For another player, weekly figures outside the
	/// current season and week are replaced by N/A.
	/// </summary>
	void RefreshSurvivalRecord ()
	{
		int play_time = 0;
		int battle_nr = 0;
		int score = 0;
		int rating = 0;
		int weekScore = 0;
		int weekRating = 0;
		int current_week = 0;
		int season = 0;
		for (int i = 0; i < m_scoreDataList.Count; ++i)
		{
			if (m_scoreDataList [i].sub_mode != GameSubMode.Survival)
				continue;
			if (m_scoreDataList [i].score_cycle == ScoreCycle.Common)
			{
				play_time = m_scoreDataList [i].play_time;
				battle_nr = m_scoreDataList [i].battle_nr;
				score = m_scoreDataList [i].score;
				rating = m_scoreDataList [i].rating;
			}
			else if (m_scoreDataList [i].score_cycle == ScoreCycle.Weekly)
			{
				weekScore = m_scoreDataList [i].score;
				weekRating = m_scoreDataList [i].rating;
				current_week = m_scoreDataList [i].week;
				season = m_scoreDataList [i].season;
			}
		}
		TimeSpan temp = new TimeSpan (0, 0, play_time);
		string formatNum = string.Empty;
		if ((int)temp.TotalHours > 0)
		{
			formatNum = string.Format (StringManager.GetString ("8001"), (int)temp.TotalHours);
		}
		else
		{
			formatNum = string.Format (StringManager.GetString ("8024"), temp.Minutes.ToString ());
		}
		m_survivalTimeText.text = formatNum;
		m_survivalBattlesText.text = battle_nr.ToString ();
		Utility.SetTOPTextColor (m_survivalRatingText, Utility.GetPercent (rating), Utility.GetRankString (rating));
		m_survivalScoreText.text = score.ToString ();
		Utility.SetTOPTextColor (m_survivalWeekRatingText, Utility.GetPercent (weekRating), Utility.GetRankString (weekRating));
		m_survivalWeekScoreText.text = weekScore.ToString ();
		m_survivalRankIcon.gameObject.SetActive (true);
		// The local player's weekly figures are shown as given, with no season or week check.
		if (m_playerInfo.id == Singleton<PlayerManager>.Instance.PlayerID)
			return;
		// ServerTime is divided by 1000 and passed to GetWeekOfYear, which adds it as seconds.
		int week = GetWeekOfYear (Singleton<PlayerManager>.Instance.ServerTime / 1000f);
		ConstConfig config = ConfigManager.GetConstConfig ();
		// Both the season number and the week must match. A record from season 3, week 20, viewed
		// in week 21, gets N/A, a score of 0 and a hidden icon.
		if (config.CurrentSeasonNo == season && current_week == week)
			return;
		m_survivalWeekRatingText.text = "N/A";
		m_survivalWeekScoreText.text = 0.ToString ();
		m_survivalRankIcon.gameObject.SetActive (false);
	}

	/// <summary>
	/// Weekly mode totals, taken from the last Common and last Weekly records for
	/// GameSubMode.Weekly. No rating or rank is set here.
	/// </summary>
	void RefreshWeeklyRecord ()
	{
		int play_time = 0;
		int battle_nr = 0;
		int score = 0;
		int weekScore = 0;
		for (int i = 0; i < m_scoreDataList.Count; ++i)
		{
			if (m_scoreDataList [i].sub_mode != GameSubMode.Weekly)
				continue;
			if (m_scoreDataList [i].score_cycle == ScoreCycle.Common)
			{
				play_time = m_scoreDataList [i].play_time;
				battle_nr = m_scoreDataList [i].battle_nr;
				score = m_scoreDataList [i].score;
			}
			else if (m_scoreDataList [i].score_cycle == ScoreCycle.Weekly)
			{
				weekScore = m_scoreDataList [i].score;
			}
		}

        TimeSpan ts = new TimeSpan (0, 0, play_time);
		string formatNum = string.Empty;
        // Unlike the other views, the time is formatted with literal "h" and "min" suffixes rather
        // than string table entries.
        if (ts.Hours > 0)
		{
			formatNum = ts.Hours.ToString () + "h";
		}
		else
		{
			formatNum = ts.Minutes.ToString () + "min";
		}
		m_weeklyTimeText.text = formatNum;
		m_weeklyBattlesText.text = battle_nr.ToString ();
		m_weeklyScoreText.text = score.ToString ();
		m_weeklyWeekScoreText.text = weekScore.ToString ();
	}

	/// <summary>
	/// Week number of a Unix timestamp given in seconds. With CalendarWeekRule.FirstDay and Monday
	/// as the first day, week 1 is the week that holds January 1.
	/// </summary>
	int GetWeekOfYear (float timestamp)
	{
		DateTime dateTime = new DateTime (1970, 1, 1);
		dateTime = dateTime.AddSeconds ((double)timestamp);
		GregorianCalendar gc = new GregorianCalendar();
		return gc.GetWeekOfYear(dateTime, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
	}

	private void CopyPlayerId ()
	{
		// Substring(4) removes the "ID: " prefix written by RefreshSummary, so "ID: 10086" copies
		// "10086". Changing that prefix means changing this offset.
		UniClipboard.SetText (m_idText.text.Substring (4));
		GameMain.PlaySound(GlobalVar.AudioId.Inside,false);
	}
	
	/// <summary>
	/// Main record tab. When selected, it shows only the record panel and forces the campaign
	/// sub-tab on. Selected labels are 60 pt white, unselected ones 42 pt at 0.3 alpha, and the
	/// other main tabs follow the same rule.
	/// </summary>
	void OnRecordToggleChanged (bool arg0)
	{
		UnityEngine.UI.Text temp = m_recordToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (!arg0, !arg0, !arg0, arg0, !arg0);
			m_campaignToggle.isOn = true;
			temp.fontSize = 60;
			temp.color = UnityEngine.Color.white;
		}	
		else
		{
			temp.fontSize = 42;
            temp.color = new UnityEngine.Color(1f, 1f, 1f, 0.3f);
		}
    }

	/// <summary>
	/// Main summary tab. When selected, it shows only the summary panel.
	/// </summary>
	void OnUserInfoToggleChanged (bool arg0)
	{
		UnityEngine.UI.Text temp = m_userInfoToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (arg0, !arg0, !arg0, !arg0, !arg0);
			temp.fontSize = 60;
			temp.color = UnityEngine.Color.white;
		}	
		else
		{
			temp.fontSize = 42;
			temp.color = new UnityEngine.Color(1f, 1f, 1f, 0.3f);
		}
	}

	/// <summary>
	/// Avatar tab. It swaps the title variant in both states. When selected, it rebuilds the grid
	/// and then seeds the chosen avatar and name from the stored player, so the rename button
	/// starts disabled until something changes.
	/// </summary>
	void OnAvatorToggleChanged (bool arg0)
	{
		m_titleNormalTrans.gameObject.SetActive (!arg0);
		m_titleAvatorTrans.gameObject.SetActive (arg0);
		UnityEngine.UI.Text temp = m_avatorToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (!arg0, arg0, !arg0, !arg0, !arg0);
			RefreshAvatorList ();
			// Seeding happens after RefreshAvatorList, so any name check triggered by rewriting
			// the input field is overridden here.
			if (null != m_playerInfo)
			{
				m_currentAvatorId = m_playerInfo.avatar;
				m_createName = m_playerInfo.name;
				RefreshRenameButton (true);
			}
			temp.fontSize = 60;
			temp.color = UnityEngine.Color.white;
		}	
		else
		{
			temp.fontSize = 42;
			temp.color = new UnityEngine.Color(1f, 1f, 1f, 0.3f);
		}
	}

	/// <summary>
	/// Campaign sub-tab. It toggles its own sub-panel and, when selected, re-shows the record
	/// panel. Unlike the main tabs, the selected label turns grey and the unselected label white.
	/// </summary>
	void OnCampaignToggleChanged (bool arg0)
	{
		m_campaignTrans.gameObject.SetActive (arg0);
		UnityEngine.UI.Text temp = m_campaignToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (!arg0, !arg0, !arg0, arg0, !arg0);
			temp.color = new Color (0.3764706f, 0.3764706f, 0.3764706f);
		}	
		else
		{
			temp.color = UnityEngine.Color.white;
		}
	}

	/// <summary>
	/// Survival sub-tab, handled the same way as the campaign sub-tab.
	/// </summary>
	void OnSurvivalToggleChanged (bool arg0)
	{
		m_survivalTrans.gameObject.SetActive (arg0);
		UnityEngine.UI.Text temp = m_survivalToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (!arg0, !arg0, !arg0, arg0, !arg0);
			temp.color = new Color (0.3764706f, 0.3764706f, 0.3764706f);
		}	
		else
		{
			temp.color = UnityEngine.Color.white;
		}
	}

	/// <summary>
	/// Weekly sub-tab, handled the same way as the campaign sub-tab.
	/// </summary>
	void OnWeeklyToggleChanged (bool arg0)
	{
		m_weeklyTrans.gameObject.SetActive (arg0);
		UnityEngine.UI.Text temp = m_weeklyToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (!arg0, !arg0, !arg0, arg0, !arg0);
            temp.color = new Color (0.3764706f, 0.3764706f, 0.3764706f);
		}	
		else
		{
			temp.color = UnityEngine.Color.white;
		}
	}

	/// <summary>
	/// Main rank tab. When selected, it shows only the rank panel.
	/// </summary>
	void OnRankToggleChanged (bool arg0)
	{
		UnityEngine.UI.Text temp = m_rankToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (!arg0, !arg0, arg0, !arg0, !arg0);
			temp.fontSize = 60;
			temp.color = UnityEngine.Color.white;
		}	
		else
		{
			temp.fontSize = 42;
            temp.color = new UnityEngine.Color(1f, 1, 1, 0.3f);
		}
	}

	/// <summary>
	/// Main account tab. When selected, it passes true to the account panel's GetData and hides the
	/// rest.
	/// </summary>
	void OnAccountToggleChanged (bool arg0)
	{
		UnityEngine.UI.Text temp = m_accountToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (!arg0, !arg0, !arg0, !arg0, arg0);
			temp.fontSize = 60;
			temp.color = UnityEngine.Color.white;
		}	
		else
		{
			temp.fontSize = 42;
            temp.color = new UnityEngine.Color(1f, 1, 1, 0.3f);
		}
	}

	/// <summary>
	/// Record tab in another player's tab group. It behaves like OnRecordToggleChanged and also
	/// forces the campaign sub-tab on.
	/// </summary>
	void OnOtherRecordToggleChanged (bool arg0)
	{
		UnityEngine.UI.Text temp = m_otherRecordToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (!arg0, !arg0, !arg0, arg0, !arg0);
			m_campaignToggle.isOn = true;
			temp.fontSize = 60;
			temp.color = UnityEngine.Color.white;
		}	
		else
		{
			temp.fontSize = 42;
            temp.color = new UnityEngine.Color(1f, 1, 1, 0.3f);
		}
	}

	/// <summary>
	/// Summary tab in another player's tab group. When selected, it shows only the summary panel.
	/// </summary>
	void OnOtherInfoToggleChanged (bool arg0)
	{
		UnityEngine.UI.Text temp = m_otherInfoToggle.transform.Find ("Text (4)").GetComponent <UnityEngine.UI.Text> ();
		if (arg0)
		{
			SetPanelsActive (arg0, !arg0, !arg0, !arg0, !arg0);
			temp.fontSize = 60;
			temp.color = UnityEngine.Color.white;
		}	
		else
		{
			temp.fontSize = 42;
            temp.color = new UnityEngine.Color(1f, 1, 1, 0.3f);
		}
	}

	/// <summary>
	/// Sends the chosen avatar and the typed name in one message. A blank name shows a fixed
	/// English prompt instead of a string table entry, and the sound plays either way.
	/// </summary>
	void OnRenameButtonClick ()
	{
		if (Utility.StringIsNotBlank (m_createName))
		{
			Singleton<PlayerManager>.Instance.SendChangeAvatarMessage (m_currentAvatorId, m_createName);
		}
		else
		{
			m_nameErrorText.text = "Please enter a name.";
		}
		GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
	}

	/// <summary>
	/// Every edit runs the full nickname check, so the button state follows each keystroke.
	/// </summary>
	void OnNameInputChanged (string value)
	{
		SetCreateName (value);
	}
	void OnSurvivalTotalClick()
	{
		ShowScoreTrend (GameSubMode.Survival, ScoreCycle.Common);
	}
	void OnSurvivalWeekClick()
	{
		ShowScoreTrend (GameSubMode.Survival, ScoreCycle.Weekly);
	}
	void OnWeeklyTotalClick()
	{
		ShowScoreTrend (GameSubMode.Weekly, ScoreCycle.Common);
	}
	void OnWeeklyWeekClick ()
	{
		ShowScoreTrend (GameSubMode.Weekly, ScoreCycle.Weekly);
	}

	/// <summary>
	/// Listener object for one avatar grid item. It holds that item's index in the grid and a
	/// reference to the panel.
	/// </summary>
	private sealed class PanelToggleSelect
	{
		internal int temp;
		internal UserInfoPanel panel;

		/// <summary>
		/// Ignores the off event that the ToggleGroup raises for the item being deselected. For the
		/// newly selected item, it stores the avatar id and enables renaming only if that avatar is
		/// owned.
		/// </summary>
		internal void AvatarToggleClick (bool arg0)
		{
			if (!arg0)
				return;
			panel.m_currentAvatorId = panel.m_avatorConfigList [temp].ID;
			panel.RefreshRenameButton (panel.m_ownedAvatorList.Contains (panel.m_currentAvatorId));
			GameMain.PlaySound(GlobalVar.AudioId.Inside,false);
		}
	}
}
