using Protocols;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The account jobs from the start: consent, the logins, the pilot creation.
    [Collection("Engine")]
    public class AccountTests
    {
        private const string Login = "GameMain/bottomUI/LoginPanel(Clone)/";
        private const string Types = Login + "#73204/";
        private const string Agree = Types + "#73378/#73416/#73454";
        private const string Guest = Types + "#73354";
        private const string Role = "GameMain/ScreenCenter/CreatRolePanel(Clone)/";
        private const string RoleName = Role + "CreatRoleTrans/InputFieldBG/NameInputField";

        // Seconds of frames to wait for the network: frames run faster than the clock while BCrypt works.
        private const float Net = 300f;

        // The newest hint on screen.
        private static string Hint()
        {
            HintPopup hints = GameObject.Find("GameMain/popUI").GetComponentInChildren<HintPopup>();
            Transform last = hints == null || hints.transform.childCount == 0 ? null : hints.transform.GetChild(hints.transform.childCount - 1);
            return last == null ? null : last.Find("BG/Text").GetComponent<Text>().text;
        }

        private static PlayerManager Players
        {
            get { return Singleton<PlayerManager>.Instance; }
        }

        // A guest's first login up to the pilot creation.
        private static void GuestToPilotCreation(Game game)
        {
            Assert.True(UIInput.SetToggle(Agree, true));
            Assert.True(Game.Click(Guest));
            Assert.True(game.RunUntil(() => Game.Shown<CreatRolePanel>(), Net), "no pilot creation");
        }

        // Names the pilot in the name form, then sends it.
        private static void CreatePilot(Game game, string name)
        {
            Assert.True(Game.Click(Role + "NormalInfoTrans/StartGameBtn"));
            Assert.True(UIInput.Type(RoleName, name));
            Assert.True(Game.Click(Role + "CreatRoleTrans/SubmitBtn"));
            Assert.True(Game.Click(Role + "NormalInfoTrans/RoleInfoBtn"));
        }

        [Fact]
        public void J07J09J17_AGuestConsentsLogsInAndCreatesThePilot()
        {
            using (var game = new Game())
            {
                game.Start();
                Assert.True(Game.Click(Types + "#73378"));
                Assert.Equal("http://127.0.0.1/terms.html", Application.LastOpenedUrl);
                Assert.True(Game.Click(Types + "#73378/#73482/#73520"));
                Assert.Equal("http://127.0.0.1/privacy.html", Application.LastOpenedUrl);

                GuestToPilotCreation(game);
                Assert.Equal("#67484", PlayerPrefData.ConsentAgreement);
                Assert.Equal((int)AccountType.Guest, PlayerPrefData.AccountType);
                Assert.StartsWith("guest", PlayerPrefData.GuestAccount);
                CreatePilot(game, "Ace");
                Assert.True(game.RunUntil(() => Players.PlayerInfo.name == "Ace", Net), "the pilot is not created");
                Assert.Equal("avatar1", Players.PlayerInfo.avatar);
            }
        }

        [Fact]
        public void J07_UntickedConsentRefusesEveryLoginButton()
        {
            using (var game = new Game())
            {
                game.Start();
                foreach (string button in new[] { "#73354", "#73328", "#73248" })
                {
                    Assert.True(Game.Click(Types + button));
                    Assert.Equal("#74674", Hint());
                }
                Assert.False(Players.IsConnected());
            }
        }
    }
}
