using Protocols;
using SharpServer;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The team room (MultiplayerReadyPanel) and matching, from the hub of a returning guest.
    [Collection("Engine")]
    public class TeamRoomTests
    {
        private const string Login = "GameMain/bottomUI/LoginPanel(Clone)/#73204/";
        private const string Room = "GameMain/bottomUI/MultiplayerReadyPanel(Clone)/";
        internal const string Start = Room + "ReadyPanel/QuitButton";
        private const string Cancel = "GameMain/ScreenCenter/BattlePanel/MatchButton";

        // A returning guest logs in (agreement ticked, guest button), reaches the hub and opens a team room.
        internal static void ToRoom(Game game, int scoredRoundsUsed = 0)
        {
            PlayerPrefs.SetString("GuestAccount", game.Server.AddGuest("Ace", scoredRoundsUsed));
            PlayerPrefs.Save();
            game.Start();
            UIInput.SetToggle(Login + "#73378/#73416/#73454", true);
            Assert.True(Game.Click(Login + "#73354"));
            Assert.True(Wait(game, () => Game.Shown<MainPanel>()), "the hub is not shown");
            Assert.True(Game.Click("GameMain/bottomUI/MainPanel(Clone)/AircraftBg/Bg2/Plane"));
            Assert.True(Wait(game, () => Game.Shown<MultiplayerReadyPanel>()), "the team room is not shown");
        }

        // Frames, not the clock, count a wait: on a loaded machine the server's answers (the login's BCrypt) take long.
        internal static bool Wait(Game game, System.Func<bool> condition)
        {
            return game.RunUntil(condition, 600f);
        }

        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        [Fact]
        public void TheOwnerCreatesATeamStartsMatchingCancelsAndLeaves()
        {
            using (var game = new Game())
            {
                game.Server.MatchSeconds = 60;
                ToRoom(game);
                string slot = Room + "PlayerList/TeamList/Team_ItemBG_0/";
                Assert.Equal("Ace", Text(slot + "PlayerItem/Ship/Name"));
                Assert.NotNull(GameObject.Find(Room + "PlayerList/TeamList/Team_ItemBG_1/InviteButton"));
                Assert.Contains(">0/" + ConfigManager.GetConstConfig().FightsOfTodayAward + "<", Text(Start + "/ScoreRoundText"));

                // Start: the server answers the team; the matching panel counts the wait, cancel shows after 10 s.
                Assert.True(Game.Click(Start));
                Assert.True(Wait(game, () => GameObject.Find("GameMain/ScreenCenter/BattlePanel") != null));
                Assert.Null(GameObject.Find(Start));
                Assert.True(Wait(game, () => GameObject.Find(Cancel) != null));
                Assert.Equal("00:10", Text("GameMain/ScreenCenter/BattlePanel/TimeText").Substring(0, 5));
                Assert.True(Game.Click(Cancel));
                Assert.True(Wait(game, () => GameObject.Find("GameMain/ScreenCenter/BattlePanel") == null));
                Assert.NotNull(GameObject.Find(Start));

                // Leave through the title bar's back button: alone in the team, the room closes at once.
                Assert.True(Game.Click("GameMain/bottomUI/TitlePanel(Clone)/Image/BtnGroup/BacaBtn/MaskBtn"));
                Assert.True(Wait(game, () => !Game.Shown<MultiplayerReadyPanel>() && Game.Shown<MainPanel>()));
            }
        }

        // The day's scored rounds are all used (NtfScoreList, PVP total): the first start only shows the code's
        // popup and sends no match; the flag is then cleared, so the next start matches (unscored).
        [Fact]
        public void WithNoScoredRoundsLeftTheFirstStartOnlyWarns()
        {
            using (var game = new Game())
            {
                int limit = (int)ConfigManager.GetConstConfig().FightsOfTodayAward;
                game.Server.MatchSeconds = 60;
                ToRoom(game, limit);
                Assert.Equal(StringManager.GetString("score_round_full"), Text(Start + "/ScoreRoundText"));
                Assert.True(Game.Click(Start));
                Assert.True(Wait(game, () => Game.Shown<ErrorPopup>()));
                game.RunUntil(() => false, 1f);
                Assert.Null(GameObject.Find("GameMain/ScreenCenter/BattlePanel"));
                Assert.True(Game.Click(Start));
                Assert.True(Wait(game, () => GameObject.Find("GameMain/ScreenCenter/BattlePanel") != null));
            }
        }

        // A second player on its own world connection (the stand-in server's wire), joining the owner's team.
        internal sealed class Member
        {
            public readonly long Id;
            public IPeer Peer;
            public NtfTeamChat Chat;
            public AckTeamMatch Match;
            public NtfTeamInfoChange Team;
            public NtfFriendNews News;
            public NtfBattleLoad Load;
            private readonly Client m_client;

            public Member(Game game, string name)
            {
                string token;
                Id = game.Server.SignIn(name, out token);
                m_client = new Client(name, 65536, 65536, 32000, (type, peer) =>
                {
                    if (type == PeerEventType.ConnectSucceed)
                    {
                        peer.RequestAndReceive<ReqVerifyWorld, AckVerifyWorld>(new ReqVerifyWorld { id = Id, token = token }, ack => Peer = peer, 5f);
                    }
                });
                m_client.AddHandler<NtfTeamChat>(ntf => Chat = ntf);
                m_client.AddHandler<AckTeamMatch>(ack => Match = ack);
                m_client.AddHandler<NtfTeamInfoChange>(ntf => Team = ntf);
                m_client.AddHandler<NtfFriendNews>(ntf => News = ntf);
                m_client.AddHandler<NtfBattleLoad>(ntf => Load = ntf);
                m_client.Connect(GameServer.Host, game.Server.WorldPort, 0, 1f);
                Assert.True(Wait(game, () => Peer != null));
            }

            public void Dispose()
            {
                m_client.Dispose();
            }
        }

        // A member joins (the owner's room fills its slot), readies, chats; the owner starts once all are ready.
        [Fact]
        public void AMemberJoinsReadiesAndChatsThenTheOwnerStartsForBoth()
        {
            using (var game = new Game())
            {
                game.Server.MatchSeconds = 60;
                ToRoom(game);
                var member = new Member(game, "Wing");
                string slot = Room + "PlayerList/TeamList/Team_ItemBG_1/";
                member.Peer.RequestAndReceive<ReqJoinTeam, AckJoinTeam>(new ReqJoinTeam { teamID = GlobalData.TeamID }, ack => { }, 5f);
                Assert.True(Wait(game, () => GameObject.Find(slot + "PlayerItem/Ship/Name") != null));
                Assert.Equal("Wing", Text(slot + "PlayerItem/Ship/Name"));
                // Not every member is ready: the owner's start button is locked.
                Assert.False(GameObject.Find(Start).GetComponent<Button>().interactable);
                member.Peer.Notify(new NtfTeamReady { team_id = GlobalData.TeamID, confirmed = true });
                Assert.True(Wait(game, () => GameObject.Find(Start).GetComponent<Button>().interactable));

                // Quick chat: the member's line shows over its slot; the owner's pick reaches the member.
                member.Peer.Notify(new NtfTeamChat { team_id = GlobalData.TeamID, msg = "go" });
                Assert.True(Wait(game, () => Text(slot + "TransformItem/Text") == "go"));
                Assert.True(Game.Click(Room + "ReadyPanel/JoinFriendButton"));
                Assert.True(Wait(game, () => GameObject.Find("GameMain/ScreenCenter/ListItem") != null));
                Transform first = GameObject.Find(Room + "ChatView/Content").transform.GetChild(0);
                Assert.True(Game.Click(Room + "ChatView/Content/" + first.name + "/Text"));
                string line = first.Find("Text").GetComponent<Text>().text;
                Assert.True(Wait(game, () => member.Chat != null && member.Chat.msg == line));

                Assert.True(Game.Click(Start));
                Assert.True(Wait(game, () => member.Match != null && GameObject.Find("GameMain/ScreenCenter/BattlePanel") != null));
                member.Dispose();
            }
        }

        // Two teams matching meanwhile fly one battle, each in a camp of its own: the other team's pilot is an opponent.
        [Fact]
        public void TwoTeamsMatchingMeanwhileFlyOneBattleAsOpponents()
        {
            using (var game = new Game())
            {
                game.Server.MatchSeconds = 5;
                ToRoom(game);
                var rival = new Member(game, "Rival");
                long team = 0;
                rival.Peer.RequestAndReceive<ReqCreateTeam, AckCreateTeam>(new ReqCreateTeam(), ack => team = ack.teamID, 5f);
                Assert.True(Wait(game, () => team != 0 && rival.Peer.Notify(new ReqTeamMatch { team_id = team, gameSubMode = GameSubMode.CompetitionSeasonOne })));
                Assert.True(Wait(game, () => rival.Match != null));
                Assert.True(Game.Click(Start));
                Assert.True(Wait(game, () => rival.Load != null));
                long me = Singleton<PlayerManager>.Instance.PlayerID;
                Assert.NotEqual(System.Linq.Enumerable.Single(rival.Load.player_list, p => p.id == me).camp, System.Linq.Enumerable.Single(rival.Load.player_list, p => p.id == rival.Id).camp);
                rival.Dispose();
            }
        }

        // Leaving a team with others in it asks first (the owner's text); the team passes to the member, who is
        // left alone in it.
        [Fact]
        public void TheOwnerLeavingATeamWithAMemberConfirmsAndHandsItOver()
        {
            using (var game = new Game())
            {
                ToRoom(game);
                var member = new Member(game, "Wing");
                member.Peer.RequestAndReceive<ReqJoinTeam, AckJoinTeam>(new ReqJoinTeam { teamID = GlobalData.TeamID }, ack => { }, 5f);
                Assert.True(Wait(game, () => GameObject.Find(Room + "PlayerList/TeamList/Team_ItemBG_1/PlayerItem/Ship/Name") != null));
                Assert.True(Game.Click("GameMain/bottomUI/TitlePanel(Clone)/Image/BtnGroup/BacaBtn/MaskBtn"));
                Assert.True(Wait(game, () => Game.Shown<ChoosePopup>()));
                Assert.Equal(StringManager.GetString("2185"), Text("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/Text"));
                // ChoosePopup runs the callback from the button named BtnCancel.
                Assert.True(Game.Click("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnCancel"));
                Assert.True(Wait(game, () => !Game.Shown<MultiplayerReadyPanel>() && member.Team != null && member.Team.battle_info.Count == 1));
                Assert.Equal(member.Id, member.Team.owner);
                member.Dispose();
            }
        }
    }
}
