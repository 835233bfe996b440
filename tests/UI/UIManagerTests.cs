/*
 * Builds a bare GameMain with a canvas, a camera and the four panel layers, adds UIManager, and
 * calls ShowUI, CloseUI, ShowPopup and GetController directly without starting the game. The tests
 * check which layer each panel is put under, and that closing a panel returns control to the one
 * before it. They also check that reopening a panel reuses the same instance and that hints stack
 * inside one HintPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The panel layers as the first scene holds them, and panels opened from their shipped views.
    [Collection("Engine")]
    public class UIManagerTests
    {
        private static GameObject StartUI()
        {
            // The engine loop is reset before the root is built, so each test starts from its own
            // fresh hierarchy.
            EngineLoop.Reset();
            var root = new GameObject("GameMain");
            new GameObject("Canvas", typeof(Canvas)).transform.SetParent(root.transform, false);
            new GameObject("Camera", typeof(Camera)).transform.SetParent(root.transform, false);
            // These layer names are the parents that panels are put under, for example bottomUI
            // for PersonalReadyPanel and ScreenCenter for ChoosePopup.
            foreach (string layer in new[] { "bottomUI", "ScreenCenter", "popUI", "StartUpPanel" })
            {
                new GameObject(layer).transform.SetParent(root.transform, false);
            }
            // UIManager is added last, so the canvas, the camera and the layers already exist when
            // its Awake runs.
            root.AddComponent<UIManager>();
            return root;
        }

        [Fact]
        public void ShowUIOpensAPanelFromItsViewAndCloseUIReturnsToThePanelBefore()
        {
            GameObject root = StartUI();

            UIManager.ShowUI(UIInfo.PersonalReadyPanel, true);
            UIControllerBase ready = UIManager.Instance.m_currentController;
            Assert.IsType<PersonalReadyPanel>(ready);
            Assert.Same(UIInfo.PersonalReadyPanel, ready.panelInfo);
            Assert.Same(root.transform.Find("bottomUI"), ready.transform.parent);
            Assert.True(ready.gameObject.activeInHierarchy);
            // A child that only the shipped view has shows that the panel was built from that
            // view.
            Assert.NotNull(ready.transform.Find("Red_Top/Button_Start").GetComponent<Button>());

            UIManager.ShowUI(UIInfo.ChoosePopup, true);
            UIControllerBase choose = UIManager.Instance.m_currentController;
            Assert.IsType<ChoosePopup>(choose);
            Assert.Same(root.transform.Find("ScreenCenter"), choose.transform.parent);

            // Closing the popup hides it and makes the earlier panel current and visible again.
            UIManager.CloseUI(UIInfo.ChoosePopup);
            Assert.False(choose.gameObject.activeSelf);
            Assert.Same(ready, UIManager.Instance.m_currentController);
            Assert.True(ready.gameObject.activeInHierarchy);

            // Opened again, the same panel comes back rather than a second copy.
            UIManager.ShowUI(UIInfo.ChoosePopup, true);
            Assert.Same(choose, UIManager.Instance.m_currentController);
            Assert.True(choose.gameObject.activeSelf);
            // Passing true also counts inactive objects, so this shows that no hidden second copy
            // was made.
            Assert.Single(root.transform.Find("ScreenCenter").GetComponentsInChildren<ChoosePopup>(true));
        }

        [Fact]
        public void AHintShowsItsTextAndHintsShareOneHintPopup()
        {
            GameObject root = StartUI();

            UIManager.ShowPopup(PopupType.HintPopup, "Saved");
            // Both hints go into one HintPopup, one child each, in the order of the calls.
            UIManager.ShowPopup(PopupType.HintPopup, "Saved again");

            Transform popUI = root.transform.Find("popUI");
            HintPopup hintPopup = Assert.Single(popUI.GetComponentsInChildren<HintPopup>());
            Assert.Equal(2, hintPopup.transform.childCount);
            Assert.Equal("Saved", hintPopup.transform.GetChild(0).Find("BG/Text").GetComponent<Text>().text);
            Assert.Equal("Saved again", hintPopup.transform.GetChild(1).Find("BG/Text").GetComponent<Text>().text);
        }

        [Fact]
        public void AChoiceShowsItsTextAndTheOtherSpellingsShowTheSameChoice()
        {
            StartUI();

            UIManager.ShowPopup(PopupType.ChoosePopup, "Leave the match?");
            ChoosePopup choose = Assert.IsType<ChoosePopup>(UIManager.Instance.m_currentController);
            Assert.Equal("Leave the match?", choose.transform.Find("Content/Text").GetComponent<Text>().text);

            // A ConfirmPopup reuses the ChoosePopup controller and only replaces its text.
            UIManager.ShowPopup(PopupType.ConfirmPopup, "Connection lost");
            Assert.Same(choose, UIManager.GetController(UIInfo.ChoosePopup));
            Assert.Equal("Connection lost", choose.transform.Find("Content/Text").GetComponent<Text>().text);
        }
    }
}
