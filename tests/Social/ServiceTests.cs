/*
 * Walks the service centre's news, help and strategy tabs. It checks that each list matches its
 * config and that the title bar's back button returns one page. Texts reads the Text on each
 * visible child of a container, and Rows reads each visible child's _Text, so a page's lines are
 * compared as an array in display order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class ServiceTests
    {
        private const string Panel = "GameMain/bottomUI/ServicePanel(Clone)/";

        private static string[] Texts(string path)
        {
            Transform content = GameObject.Find(Panel + path).transform;
            // Only active children count; the first is the title and the rest are the content's
            // lines.
            return Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(t => t.gameObject.activeSelf)
                .Select(t => t.GetComponent<Text>().text).ToArray();
        }

        // The service centre opens on NewsConfig's news and the homepage icons of the system language; an entry opens
        // its article, and the title bar's back returns to the list.
        [Fact]
        public void TheServiceCentreShowsTheNewsTheirArticlesAndTheHomepageLinks()
        {
            using (var game = new Game())
            {
                Hub.Pilot(game, "Ace");
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "ServiceButton"));
                Assert.True(game.RunUntil(() => Game.Shown<ServicePanel>()));
                Transform news = GameObject.Find(Panel + "Content/NewsPage/NewsItemPage/Scroll View/Viewport/Content").transform;
                NewsConfig first = ConfigManager.GetNewsConfig(ConfigManager.GetNewsIds()[0]);
                // One row per news id, and the first id fills the first row.
                Assert.Equal(ConfigManager.GetNewsIds().Length, news.childCount);
                Assert.Equal(first.Title, news.GetChild(0).Find("Title").GetComponent<Text>().text);

                // Only the entries not marked Chinese are offered to an English system.
                Transform icons = GameObject.Find(Panel + "HomepageContextRoot").transform;
                // Counts only active PlayerTog clones, so other children of the root are left out.
                Assert.Equal(1, Enumerable.Range(0, icons.childCount).Count(i => icons.GetChild(i).name == "PlayerTog(Clone)" && icons.GetChild(i).gameObject.activeSelf));
                Assert.True(Game.Click(Panel + "HomepageContextRoot/PlayerTog(Clone)"));
                // Clicking the icon opens home1's URL, which is read back from
                // Application.LastOpenedUrl.
                Assert.Equal(ConfigManager.GetHomePageConfig("home1").URL, Application.LastOpenedUrl);

                Assert.True(Game.Click(Panel + "Content/NewsPage/NewsItemPage/Scroll View/Viewport/Content/newsitempage(Clone)"));
                // The article shows the title, then one Text for each line of Content split on
                // '\n'.
                Assert.Equal(new[] { first.Title }.Concat(first.Content.Split('\n')), Texts("Content/NewsPage/NewsPage/Container"));
                // GameObject.Find misses inactive objects, so null means the list is hidden or
                // gone while the article shows.
                Assert.Null(GameObject.Find(Panel + "Content/NewsPage/NewsItemPage"));

                Assert.True(Game.Click("GameMain/bottomUI/TitlePanel(Clone)/Image/BtnGroup/BacaBtn/MaskBtn"));
                // Back restores the list and takes away the article page.
                Assert.True(game.RunUntil(() => GameObject.Find(Panel + "Content/NewsPage/NewsItemPage") != null));
                Assert.Null(GameObject.Find(Panel + "Content/NewsPage/NewsPage"));
            }
        }

        // The help tab lists the FAQ topics (ids with one dot), a topic its questions, a question its answer;
        // the title bar's back steps back one page.
        [Fact]
        public void TheHelpTabWalksFromTopicsToAnAnswerAndBack()
        {
            using (var game = new Game())
            {
                Hub.Pilot(game, "Ace");
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "ServiceButton"));
                Assert.True(game.RunUntil(() => Game.Shown<ServicePanel>()));
                Assert.True(UIInput.SetToggle(Panel + "BG/TopLeftPanel/HelpTog", true));
                const string rows = "Content/HelpPanel/HelpScrollView/Viewport/HelpContent/_Item/_Viewport/_Content";
                // The config holds a single topic.
                Assert.Equal(new[] { "Rewards" }, Rows(rows));

                // A topic click replaces the rows with its questions, so the same path next clicks
                // the first question.
                Assert.True(Game.Click(Panel + rows + "/SetHelpParts(Clone)"));
                Assert.Equal(new[] { "How do I get gold?" }, Rows(rows));
                Assert.True(Game.Click(Panel + rows + "/SetHelpParts(Clone)"));
                // The question's answer has id 1.1.1, one level below its topic.
                FAQConfig faq = ConfigManager.GetFAQConfig("1.1.1");
                Assert.Equal(new[] { faq.Title, faq.Content }, Texts("Content/HelpPanel/HelpScrollView/Viewport/ContentPage/Container"));

                Assert.True(Game.Click("GameMain/bottomUI/TitlePanel(Clone)/Image/BtnGroup/BacaBtn/MaskBtn"));
                // Back from the answer returns to the question list, not to the topics.
                Assert.True(game.RunUntil(() => GameObject.Find(Panel + rows) != null));
                Assert.Equal(new[] { "How do I get gold?" }, Rows(rows));
            }
        }

        // The strategy tab lists GuideConfig's guides; a guide opens its text, and back returns to the list.
        [Fact]
        public void TheStrategyTabOpensAGuide()
        {
            using (var game = new Game())
            {
                Hub.Pilot(game, "Ace");
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "ServiceButton"));
                Assert.True(game.RunUntil(() => Game.Shown<ServicePanel>()));
                Assert.True(UIInput.SetToggle(Panel + "BG/TopLeftPanel/StrategyTog", true));
                const string guides = "Content/StrategyPage/StrategyItemPage/BgDown/BgNoticelb/SVNotice/Viewport/Content/";
                // The first guide id fills the first row.
                GuideConfig guide = ConfigManager.GetGuideConfig(ConfigManager.GetGuideIds()[0]);
                Assert.Equal(guide.Title, GameObject.Find(Panel + guides + "StrategyItemShow(Clone)/TitleText").GetComponent<Text>().text);

                Assert.True(Game.Click(Panel + guides + "StrategyItemShow(Clone)"));
                // The same layout as a news article: the title, then one Text per content line.
                Assert.Equal(new[] { guide.Title }.Concat(guide.Content.Split('\n')), Texts("Content/StrategyPage/CanvasPageMycl/Container"));
                Assert.True(Game.Click("GameMain/bottomUI/TitlePanel(Clone)/Image/BtnGroup/BacaBtn/MaskBtn"));
                // guides ends in a slash for joining paths, so it is trimmed to find the container
                // itself.
                Assert.True(game.RunUntil(() => GameObject.Find(Panel + guides.TrimEnd('/')) != null));
                Assert.Null(GameObject.Find(Panel + "Content/StrategyPage/CanvasPageMycl"));
            }
        }

        /// <summary>
        /// Reads the _Text child of each visible help row, in display order.
        /// </summary>
        private static string[] Rows(string path)
        {
            Transform content = GameObject.Find(Panel + path).transform;
            return Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(t => t.gameObject.activeSelf)
                .Select(t => t.Find("_Text").GetComponent<Text>().text).ToArray();
        }
    }
}
