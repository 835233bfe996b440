/// <summary>
/// Shows a rank award popup and reports the claim when it is closed. Create caches the child UI
/// elements and wires the root button, so it must run before GetData fills them. GetData picks
/// titles, season text, the rank frame and the gold row position by the award id's prefix, and sets
/// the gold amount and rating text. It also plays a coin sound after half a second. Clicking the
/// root sends a notification carrying the id that GetData stored, then closes the popup.
/// </summary>
public class RankAwardPopup : UIControllerBase {
	private UnityEngine.UI.Text titleText;
	private UnityEngine.UI.Text ratingTitleText;
	private UnityEngine.UI.Text seasonText;
	private UnityEngine.UI.Text ratingText;
	private UnityEngine.UI.Text goldNumText;
	private UnityEngine.UI.Image rankImage;
	private UnityEngine.Transform popupRoot;
	private UnityEngine.UI.Button closeButton;
	private string awardConfigId;
	
	public override void Create () {
		base.Create();
		popupRoot = base.transform.Find("Popup");
		titleText = popupRoot.Find("Main/Title").GetComponent<UnityEngine.UI.Text>();
		ratingTitleText = popupRoot.Find("Main/RatingTitle").GetComponent<UnityEngine.UI.Text>();
		seasonText = popupRoot.Find("Main/SeasonText").GetComponent<UnityEngine.UI.Text>();
		ratingText = popupRoot.Find("Main/RatingText").GetComponent<UnityEngine.UI.Text>();
		rankImage = popupRoot.Find("Main/RankFrame/Image").GetComponent<UnityEngine.UI.Image>();
		goldNumText = popupRoot.Find("Main/Get/Num").GetComponent<UnityEngine.UI.Text>();
		// The close button is the Button on the popup's own root, not one of the children under
		// "Popup".
		closeButton = base.transform.GetComponent<UnityEngine.UI.Button>();
		RegisterButtonEvents();
	}
	private void RegisterButtonEvents () {
		closeButton.onClick.AddListener(OnClickClose);
	}
	public override void Show () {
		base.Show();
	}
	public override void Hide () {
			base.Hide();
	}
	public void GetData (string rankAwardId, int rating) {
		// The id is kept for OnClickClose, which sends it back to the server.
		awardConfigId = rankAwardId;
		RankAwardConfig rankAward = ConfigManager.GetRankAwardConfig(rankAwardId);
		if (rankAwardId.StartsWith("4-")) {
			ratingTitleText.text = StringManager.GetString("140130");
			titleText.text = StringManager.GetString("140130");
			ConstConfig constConfig = ConfigManager.GetConstConfig();
			seasonText.text = string.Format(StringManager.GetString("140119"), constConfig.CurrentSeasonNo);
			// Only award "4-8" shows the rank frame, using the icon of the avatar its config
			// names.
			if (rankAwardId == "4-8") {
				AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig(rankAward.Avatar);
				rankImage.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(avatarConfig.IcoPath);
				rankImage.transform.parent.gameObject.SetActive(true);
			} else {
				rankImage.transform.parent.gameObject.SetActive(false);
			}
			// This sets the world position, not the local position, of the gold row's parent.
			goldNumText.transform.parent.position = new UnityEngine.Vector3(-17f, -4.3f, 0);
		} else if (rankAwardId.StartsWith("3-")) {
			ratingTitleText.text = StringManager.GetString("140115");
			titleText.text = StringManager.GetString("140115");
			rankImage.transform.parent.gameObject.SetActive(false);
			seasonText.text = StringManager.GetString("140140");
			goldNumText.transform.parent.position = new UnityEngine.Vector3(-5.7f, -4.3f, 0);
		}
		goldNumText.text = rankAward.Gold.ToString();
		// The rating's percent drives the text colour.
		Utility.SetTOPTextColor(ratingText, Utility.GetPercent(rating), GetCurrentChangeRankString(rating));
		this.StartCoroutine(PlayCoinSoundDelayed());
	}
	private System.Collections.IEnumerator PlayCoinSoundDelayed () {
		yield return new UnityEngine.WaitForSeconds(0.5f);
		GameMain.PlaySound(GlobalVar.AudioId.Coin, false);
	}
	/// <summary>
	/// Ratings of zero or more show a percent, or MAX when GetPercent returns 100. A negative
	/// rating shows its absolute value, so -12 formats "12".
	/// </summary>
	private string GetCurrentChangeRankString (int rating) {
		string rank = string.Empty;
	if (rating >= 0) {
		if (Utility.GetPercent(rating) == 100) {
				rank = "<color=#C88037FF>MAX</color>&nbsp;&nbsp;";
		} else {
				rank = string.Format(StringManager.GetString("140314"), (int)Utility.GetPercent(rating));
		}
	} else {
				string format = StringManager.GetString("140305");
				int change = UnityEngine.Mathf.Abs(rating);
				rank = string.Format(format, change.ToString());
	}
	return rank;
	}
	private void OnClickClose () {
		// The notification is sent before the UI closes. Nothing here waits for a reply.
		Protocols.NtfGetRankAward request = new Protocols.NtfGetRankAward();
		request.configID = awardConfigId;
		Singleton<PlayerManager>.Instance.RequestMessage(request);
		UIManager.CloseUI(UIInfo.RankAwardPopup);
		GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
	}
}
