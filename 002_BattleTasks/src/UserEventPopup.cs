/*
 * A popup offering up to four actions on another player: add friend, chat, delete friend and show
 * player info. Create caches the four buttons in a dictionary keyed by UserEventPopupType and
 * wires their click handlers, plus a background click that closes the popup. GetData must follow
 * Create: it stores the target player, the list of buttons to show and an optional source social
 * panel, then toggles the buttons and moves the button group. Every button click closes the popup,
 * and friend add and delete go through ProcessFriend, which sends a request and reports the
 * server's answer as a hint popup.
 */
using Google.Protobuf.Collections;
using Protocols;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UserEventPopup : UIControllerBase
{
	private long targetPlayerId;
	private PlayerInfo targetPlayerInfo;
	private SocialPanel sourcePanel;
	private Transform buttonRoot;
	private Dictionary<UserEventPopupType, Transform> buttons = new Dictionary<UserEventPopupType, Transform>();
	/// <summary>
	/// Set only by GetData. RefreshButtons reads it, so it is null until GetData runs.
	/// </summary>
	private List<UserEventPopupType> visibleButtons;
	public override void Create()
	{
		base.Create();
		buttonRoot = base.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85340));
		// Index i is cast to UserEventPopupType, so the enum values 0 to 3 become the keys. The
		// four lookups below throw KeyNotFoundException if any of their values falls outside that
		// range.
		for (int index = 0; index < 4; index++)
		{
			buttons.Add((UserEventPopupType)index, buttonRoot.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(61212) + index));
		}
		buttons[UserEventPopupType.AddFriend].GetComponent<Button>().onClick.AddListener(OnAddFriendClicked);
		buttons[UserEventPopupType.Chat].GetComponent<Button>().onClick.AddListener(OnChatClicked);
		buttons[UserEventPopupType.DeleteFriend].GetComponent<Button>().onClick.AddListener(OnDeleteFriendClicked);
		buttons[UserEventPopupType.ShowPlayerInfo].GetComponent<Button>().onClick.AddListener(OnShowPlayerInfoClicked);
		// The popup root's own Button acts as the background, so a click outside the action
		// buttons closes the popup.
		base.GetComponent<Button>().onClick.AddListener(OnBackgroundClicked);
	}
	public override void Show()
	{
		base.Show();
	}
	public override void Hide()
	{
		base.Hide();
	}
	private void RefreshButtons()
	{
		foreach (KeyValuePair<UserEventPopupType, Transform> keyValuePair in buttons)
		{
			keyValuePair.Value.gameObject.SetActive(false);
		}
		for (int num = 0; num < visibleButtons.Count; num++)
		{
			buttons[visibleButtons[num]].gameObject.SetActive(true);
		}
		// Walks the button root's children from the last one down to index 1, so child 0 is never
		// checked. It stops at the first active child it meets. For example, with children 0 to 3
		// where 1 and 2 are active, only child 2 is handled.
		for (int num = base.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85340)).childCount - 1; num > 0; num--)
		{
			GameObject child = base.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85340)).GetChild(num).gameObject;
			if (!child.activeSelf)
			{
				continue;
			}
			Transform line = child.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(59310));
			if (line != null)
			{
				child.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(59310)).gameObject.SetActive(false);
			}
			// Returns whether or not the sub-object existed, so earlier active children keep
			// theirs.
			return;
		}
	}
	private void OnAddFriendClicked()
	{
		GameMain.PlaySound(GlobalVar.AudioId.Inside);
		ProcessFriend(FriendOperation.Add, targetPlayerId);
		UIManager.CloseUI(UIInfo.UserEventPopup);
	}
	private void OnDeleteFriendClicked()
	{
		GameMain.PlaySound(GlobalVar.AudioId.Inside);
		// Deletion is deferred: the choose popup calls ConfirmDeleteFriend on confirm, and that
		// reads targetPlayerId at that moment.
		UIManager.ShowPopup(PopupType.ChoosePopup, StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85356)), ConfirmDeleteFriend, null, true);
		UIManager.CloseUI(UIInfo.UserEventPopup);
	}
	private void ProcessFriend(FriendOperation operation, long targetId)
	{
		ReqProcessFriend reqProcessFriend = new ReqProcessFriend();
		reqProcessFriend.id = targetId;
		reqProcessFriend.operation = operation;
		// The callback captures operation and reads sourcePanel when the reply arrives, after the
		// popup has closed. Error codes not listed in the switch show nothing.
		Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqProcessFriend, AckProcessFriend>(reqProcessFriend, delegate(AckProcessFriend ack)
		{
			Debug.Log(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(121998) + operation.ToString() + Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(122014) + ack.error_code.ToString());
			string text;
			switch (ack.error_code)
			{
			case FriendError.FriendSuccess:
				// A successful delete refreshes the source panel through SendReq and shows a hint
				// only when a panel was given. A successful add always shows the same hint, and
				// other operations show nothing.
				if (sourcePanel != null && operation == FriendOperation.Del)
				{
					sourcePanel.SendReq();
					UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(122034)));
				}
				else if (operation == FriendOperation.Add)
				{
					UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(122034)));
				}
				break;
			case FriendError.friendFail:
				UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(61602)));
				break;
			case FriendError.FlistNumOverflow:
				// For operations other than Add and Agree, text stays empty and a hint is still
				// shown with it.
				text = string.Empty;
				if (operation == FriendOperation.Add)
				{
					text = StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(61640));
				}
				else if (operation == FriendOperation.Agree)
				{
					text = StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(122092));
				}
				UIManager.ShowPopup(PopupType.HintPopup, text);
				break;
			case FriendError.playerNotFound:
				UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(61678)));
				break;
			}
		}, 5f);
	}
	/// <summary>
	/// The popup closes at once, and the info panel opens later in OnPlayerInfoReceived.
	/// </summary>
	private void OnShowPlayerInfoClicked()
	{
		GameMain.PlaySound(GlobalVar.AudioId.Appear);
		ReqPlayerInfo reqPlayerInfo = new ReqPlayerInfo();
		reqPlayerInfo.id = targetPlayerId;
		Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqPlayerInfo, AckPlayerInfo>(reqPlayerInfo, OnPlayerInfoReceived, 5f);
		UIManager.CloseUI(UIInfo.UserEventPopup);
	}
	private void OnChatClicked()
	{
		GameMain.PlaySound(GlobalVar.AudioId.Inside);
		UIManager.ShowUI(UIInfo.SocialChatPanel);
		// ShowUI runs first so that GetController returns the chat panel's controller, which then
		// gets the stored player info and source panel.
		UIManager.GetController(UIInfo.SocialChatPanel).GetComponent<SocialChat>().ShowChat(targetPlayerInfo, sourcePanel);
		UIManager.CloseUI(UIInfo.UserEventPopup);
	}
	/// <summary>
	/// playerInfo must be non-null because its id is read. vec is applied as a world-space position
	/// of the button group.
	/// </summary>
	public void GetData(List<UserEventPopupType> btnIndex, PlayerInfo playerInfo, Vector3 vec, long teamId = 0L, SocialPanel socialPanel = null)
	{
		visibleButtons = btnIndex;
		targetPlayerId = playerInfo.id;
		targetPlayerInfo = playerInfo;
		RefreshButtons();
		buttonRoot.position = vec;
		sourcePanel = socialPanel;
	}
	private static void OnBackgroundClicked()
	{
		UIManager.CloseUI(UIInfo.UserEventPopup);
		GameMain.PlaySound(GlobalVar.AudioId.Inside);
	}
	private void ConfirmDeleteFriend()
	{
		ProcessFriend(FriendOperation.Del, targetPlayerId);
	}
	/// <summary>
	/// Static handler that reads m_currentController right after ShowUI, expecting it to be the
	/// user info panel. A null player_info shows a hint instead.
	/// </summary>
	private static void OnPlayerInfoReceived(object message)
	{
		AckPlayerInfo ack = (AckPlayerInfo)message;
		if (ack.player_info != null)
		{
			UIManager.ShowUI(UIInfo.UserInfoPanel);
			UIManager.Instance.m_currentController.GetComponent<UserInfoPanel>().SetUserInfoPanel(ack.player_info, ack.score_list, ack.CampaignTime, ack.stars);
		}
		else
		{
			UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85396)));
		}
	}
}
