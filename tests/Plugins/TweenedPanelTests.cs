/*
 * Builds panels by hand, attaches the component under test and steps the engine loop a fixed 0.05
 * s per frame to see where its tweens have got to. EngineLoop.Reset comes first in each test so
 * tweens from an earlier test don't run on; the Engine collection keeps these tests from running
 * in parallel with others sharing the loop.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Panels whose look is driven by tweens that run on the frame loop.
    [Collection("Engine")]
    public class TweenedPanelTests
    {
        /// <summary>
        /// Frames(5, 0.05f) advances time by a quarter second.
        /// </summary>
        private static void Frames(int count, float step)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.RunFrame(step);
            }
        }

        [Fact]
        public void VersionLockFadesInAfterHalfASecondWhileItsImageTurns()
        {
            EngineLoop.Reset();
            var panel = new GameObject("UILockPanelVersionServer");
            panel.AddComponent<CanvasGroup>().alpha = 0f;
            Transform loop = new GameObject("LoopImage").transform;
            loop.SetParent(panel.transform, false);
            panel.AddComponent<UILockPanelVersionServer>();

            Frames(5, 0.05f);
            // 30 degrees a tenth of a second, turning on past the first loop.
            Assert.True(Quaternion.Euler(0f, 0f, -75f) == loop.localRotation);
            Frames(3, 0.05f);
            // At 0.4 s alpha is still 0; by 0.65 s it is partway, and by 1.05 s it is full.
            Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);

            Frames(5, 0.05f);
            float alpha = panel.GetComponent<CanvasGroup>().alpha;
            Assert.InRange(alpha, 0.01f, 0.99f);
            Frames(8, 0.05f);
            Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void HintStaysNearlyOpaqueThenGoesAwayAndARepeatStartsItsFadeAnew()
        {
            EngineLoop.Reset();
            var window = new GameObject("VersionServerHint");
            Transform root = new GameObject("Root").transform;
            root.SetParent(window.transform, false);
            // The fade drives the CanvasGroup on Root, not one on the window.
            CanvasGroup group = root.gameObject.AddComponent<CanvasGroup>();
            Transform label = new GameObject("Text").transform;
            label.SetParent(root, false);
            label.gameObject.AddComponent<Text>();
            VersionServerHint hint = window.AddComponent<VersionServerHint>();

            hint.Hint("first");
            Frames(8, 0.05f);
            Assert.InRange(group.alpha, 0.5f, 0.99f);

            // Shown again before the first fade ends: fully visible, and the first fade no longer
            // ends the window early.
            hint.Hint("second");
            Assert.Equal(1f, group.alpha);
            Assert.Equal("second", label.GetComponent<Text>().text);
            Frames(4, 0.05f);
            // A destroyed UnityEngine.Object converts to false, so this checks the window still
            // exists 0.2 s after the repeat.
            Assert.True(window);
            Assert.True(group.alpha > 0.9f);

            // 0.55 s after the repeat the window is gone.
            Frames(7, 0.05f);
            Assert.False(window);
        }
    }
}
