/*
 * Shows a popup that plots a player's rank-percent history as a line chart and shows reward tiers
 * as a legend with a progress bar. Create caches child transforms and wires the close button. The
 * caller then passes data through GetData, which runs the steps in a fixed order. SetListPosXY
 * lays out the column slots. ShowRewardLevels fills the tier list that the chart's scaling reads.
 * ShowHistoryLine then plots points, joins them with DrawLine and adds tier tips. Clones made for
 * each GetData are named "ppppp" and are removed on Show, and UpdataScoreAndRank switches which
 * column's labels are visible.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using Protocols;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BrokenLinePopup
/// </summary>
public class BrokenLinePopup : UIControllerBase
{
    private Text seasonText;
    private Button closeButton;

    private Transform legend;
    private Transform bar;
    /// <summary>
    /// Cached in Create from the bar's template, so ShowRewardLevels can change only the bar's
    /// width and keep this height.
    /// </summary>
    private float barHeight;
    private Vector3 barStartPos;

    private Transform graph;
    private Transform pointItem;
    /// <summary>
    /// Width of the point template; each point slot is made this plus one column step wide.
    /// </summary>
    private float parentWidth;
    private Transform lineItem;
    /// <summary>
    /// Reference row spanning the chart: SetListPosXY divides its width into columns and
    /// ShowRewardTips centres tier tips on it.
    /// </summary>
    private Transform levelLine;
    private Text cycleText;

    private Transform chart;
    private Text scoreText;
    private Text rateText;

    /// <summary>
    /// Copies of the "line" template, one per column, moved to each plotted height and joined by
    /// DrawLine; index i pairs with listLineList[i].
    /// </summary>
    private List<Transform> linePointsList = new List<Transform>();
    /// <summary>
    /// Copies of the "point" template, one per column, holding the column label and
    /// UpdataScoreData; the pool only grows, so surplus slots are hidden rather than destroyed.
    /// </summary>
    private List<Transform> listLineList = new List<Transform>();
    /// <summary>
    /// Template for a connecting segment; tipsItem below is the template for tier tips, and both
    /// are cloned under the name "ppppp".
    /// </summary>
    private Transform linkItem;
    private Transform tipsItem;

    /// <summary>
    /// Reward tiers for the current cycle, filled by ShowRewardLevels; later code reads them as
    /// ascending by Percent and indexes six legend rows from them.
    /// </summary>
    private List<RankAwardConfig> rankAwardConfigList = new List<RankAwardConfig>();
    /// <summary>
    /// Per-column score and raw rating, history first and current value last, so index i matches
    /// column i in UpdataScoreAndRank.
    /// </summary>
    private List<float> scoreList = new List<float>();
    private List<int> rateList = new List<int>();
    private ScoreData nowScoreData;

    /// <summary>
    /// Create
    /// </summary>
    public override void Create()
    {
            base.Create();
            seasonText = transform.Find("seasonText").GetComponent<Text>();
            closeButton = transform.Find("CloseBtn").GetComponent<Button>();

            legend = transform.Find("legend");
            bar = legend.Find("point/Image");
            barHeight = bar.GetComponent<RectTransform>().rect.height;
            // Start of the bar; ShowRewardLevels sets the bar width to the distance from here to
            // the player's position.
            barStartPos = legend.Find("point/Image").localPosition;

            graph = transform.Find("tips");
            linkItem = graph.Find("Text");
            tipsItem = graph.Find("group");
            pointItem = graph.Find("point");
            parentWidth = pointItem.GetComponent<RectTransform>().rect.width;
            lineItem = graph.Find("line");
            levelLine = graph.Find("legend/level1line");
            cycleText = levelLine.Find("Text").GetComponent<Text>();

            chart = transform.Find("chart");
            // Static titles are set once here, while the season title, scores and rates are set on
            // each GetData.
            chart.Find("title/LeftTitle/LayoutRate/Text").GetComponent<Text>().text = StringManager.GetString("Layout_Rate");
            chart.Find("title/RightTitle/Image/Text").GetComponent<Text>().text =
                StringManager.GetString("Season_Reward");
            scoreText = chart.Find("title/LeftTitle/score/Image/Text").GetComponent<Text>();
            rateText = chart.Find("title/LeftTitle/Text").GetComponent<Text>();

            AddBtnListener();
    }

    /// <summary>
    /// 添加监听
    /// </summary>
    private void AddBtnListener()
    {
        closeButton.onClick.AddListener(OnCloseBtnClick);
    }

    /// <summary>
    /// Show
    /// </summary>
    public override void Show()
    {
        base.Show();
        // Tips and segments are created by ShowRewardTips and DrawLine without removing older
        // ones, so the previous set is cleared here.
        RemoveLineItemsFromParent();
    }

    /// <summary>
    /// Hide
    /// </summary>
    public override void Hide()
    {
        base.Hide();
    }

    public override void UpdateChild()
    {
        base.UpdateChild();
        // GetKeyUp is true only in the frame the left mouse button is released, so each release
        // starts fading any visible column labels.
        if (Input.GetKeyUp(KeyCode.Mouse0)) ShowLine();
    }

    private void RemoveLineItemsFromParent()
    {
        for (int i = 0; i < graph.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so children keep their indices while
            // this loop walks them.
            if (graph.GetChild(i).name == "ppppp")
                Destroy(graph.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// SetListPosXY must create the slots and ShowRewardLevels must fill rankAwardConfigList before
    /// ShowHistoryLine, which positions those slots and scales by those tiers.
    /// </summary>
    public void GetData(ScoreData scoreData,ScoreCycle scoreCycle)
    {
        SetListPosXY(scoreData,scoreCycle);
        ShowRewardLevels(scoreData,scoreCycle);
        nowScoreData = scoreData;
        ShowHistoryLine(scoreData);
    }
    
    public void UpdataScoreAndRank(int index)
    {
        // An index past the last plotted column is ignored and nothing on screen changes.
        if (rateList.Count - 1 < index)
            return;
        rateText.text = rateList[index].ToString();
        Utility.SetTOPTextColor(rateText,Utility.GetPercent(rateList[index]),Utility.GetRankString(rateList[index]));
        scoreText.text = scoreList[index].ToString();
        // Shows the label pair of the chosen column and hides every other one, so only one
        // column's text is visible at a time.
        for (int i = 0; i < linePointsList.Count; i++)
        {
            GameObject pointText = linePointsList[i].transform.Find("Text").gameObject;
            GameObject lineText = listLineList[i].transform.Find("Text").gameObject;
            if (i == index)
            {
                pointText.SetActive(true);
                lineText.SetActive(true);
            }
            else
            {
                pointText.SetActive(false);
                lineText.SetActive(false);
            }
        }
    }

    public void ShowLine()
    {
        for (int i = 0; i < linePointsList.Count; i++)
        {
            GameObject line = listLineList[i].transform.Find("Text").gameObject;
            if (!line.activeSelf)
                continue;
            line.transform.DOKill();
            // Alpha is forced to 1 before fading so a restarted fade begins fully opaque; the
            // label object needs a CanvasGroup.
            CanvasGroup canvasGroup = line.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1;
            // After 1.5 seconds the label is hidden and alpha reset to 1, so a label shown again
            // by UpdataScoreAndRank is fully visible.
            canvasGroup.DOFade(0, 1.5f).OnComplete(() =>
            {
                line.SetActive(false);
                canvasGroup.alpha = 1f;
            });
        }
    }

    private void SetListPosXY(ScoreData scoreData, ScoreCycle cycle)
    {
        Vector2 pointPos = pointItem.GetComponent<RectTransform>().anchoredPosition;
        float itemWidth = levelLine.GetComponent<RectTransform>().rect.width;
        Vector2 beginPos = levelLine.GetComponent<RectTransform>().anchoredPosition;
        float step = 0;
        int count = 0;
        // Season gives 13 columns over 12 steps and week gives 7 over 6, so columns sit at both
        // ends of levelLine; e.g. width 600 in season gives step 50 and x = begin + 0, 50, …, 600.
        // Any other cycle leaves step and count at 0.
        if (cycle == ScoreCycle.season)
        {
            step = itemWidth / 12;
            count = 13;
        }
        else if (cycle == ScoreCycle.week)
        {
            step = itemWidth / 6;
            count = 7;
        }

        // Slots are created in pairs and kept for reuse, so the pool reaches the largest count
        // requested so far.
        while (listLineList.Count < count)
        {
            GameObject isf = UnityEngine.Object.Instantiate(pointItem.gameObject);
            isf.transform.name = "point" + listLineList.Count;
            listLineList.Add(isf.transform);
            GameObject obj = UnityEngine.Object.Instantiate(lineItem.gameObject);
            obj.transform.name = "line" + linePointsList.Count;
            linePointsList.Add(obj.transform);
        }

        // Every pooled slot is re-parented and placed; the next loop hides those past count, e.g.
        // a week call after a season call hides slots 7 to 12.
        for (int i = 0; i < listLineList.Count; i++)
        {
            listLineList[i].gameObject.SetActive(true);
            listLineList[i].transform.SetParent(graph, false);
            listLineList[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(beginPos.x + step * i, pointPos.y);
            RectTransform rectTransform = listLineList[i].GetComponent<RectTransform>();
            // Each point slot is widened by one column step beyond the template width.
            float maxWidthModify = parentWidth + step;
            Utility.SetRectTransformSize(rectTransform, new Vector2(maxWidthModify, rectTransform.rect.height));
            linePointsList[i].gameObject.SetActive(true);
            linePointsList[i].transform.SetParent(graph, false);
        }
        for (int i = count; i < listLineList.Count; i++)
        {
            listLineList[i].gameObject.SetActive(false);
            linePointsList[i].gameObject.SetActive(false);
        }
        SetPointLabels(scoreData, cycle, count);
    }

    private void SetPointLabels(ScoreData scoreData, ScoreCycle cycle, int count)
    {
        if (cycle == ScoreCycle.week)
        {
            for (int i = 0; i < count; i++)
            {
                listLineList[i].Find("Text").GetComponent<Text>().text = GetWeekDayName(i + 1);
            }
        }
        else if (cycle == ScoreCycle.season)
        {
            // With no history, season labels start at the current week of the year from server
            // time (milliseconds divided to seconds); e.g. week 10 gives 10, 11, …, 22.
            if (scoreData.history.Count == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    listLineList[i].Find("Text").GetComponent<Text>().text = (GetWeekOfYear(Singleton<PlayerManager>.Instance.ServerTime / 1000f) + i).ToString();
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    int time = 0;
                    // The first history entry's time string is the starting label; on a parse
                    // failure TryParse leaves time at 0, so the labels read 0 to 12.
                    if (!int.TryParse(scoreData.history[0].time, out time))
                    {
                        Debug.LogError("parse failed:" + scoreData.history[0].time);
                    }
                    listLineList[i].Find("Text").GetComponent<Text>().text = (time + i).ToString();
                }
            }
        }
    }

    /// <summary>
    /// Reads the value as seconds since the Unix epoch and numbers weeks starting on Monday with
    /// FirstDay: week 1 runs from the first day of the year until the first Monday, which starts
    /// week 2.
    /// </summary>
    private int GetWeekOfYear(float epochSeconds)
    {
        DateTime dt = new DateTime(1970, 1, 1);
        dt = dt.AddSeconds(epochSeconds);
        GregorianCalendar gCalendar = new GregorianCalendar();
        return gCalendar.GetWeekOfYear(dt, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
    }

    /// <summary>
    /// Calendar year of the same epoch-seconds instant, used with the week number in the week
    /// title.
    /// </summary>
    private int GetYear(float epochSeconds)
    {
        DateTime dt = new DateTime(1970, 1, 1);
        dt = dt.AddSeconds(epochSeconds);
        GregorianCalendar gCalendar = new GregorianCalendar();
        return gCalendar.GetYear(dt);
    }

    /// <summary>
    /// Maps 1 to 7 onto the localized keys Weekly1 to Weekly7; any other number gives an empty
    /// string.
    /// </summary>
    private string GetWeekDayName(int day)
    {
        string name;
        switch (day)
        {
            case 1:
                name = StringManager.GetString("Weekly1");
                break;
            case 2:
                name = StringManager.GetString("Weekly2");
                break;
            case 3:
                name = StringManager.GetString("Weekly3");
                break;
            case 4:
                name = StringManager.GetString("Weekly4");
                break;
            case 5:
                name = StringManager.GetString("Weekly5");
                break;
            case 6:
                name = StringManager.GetString("Weekly6");
                break;
            case 7:
                name = StringManager.GetString("Weekly7");
                break;
            default:
                name = string.Empty;
                break;
        }
        return name;
    }

    private void ShowHistoryLine(ScoreData scoreData)
    {
        // Rebuilt on each call: one entry per history item, then one for the current rating.
        rateList.Clear();
        scoreList.Clear();
        Debug.LogFormat("HistoryData:Score:{0},Rate{1}", scoreData.score, scoreData.rating);
        Debug.Log("****************************ddddddddddddddddddd**************" + scoreData.history.Count);
        for (int i = 0; i < scoreData.history.Count; i++)
        {
            Debug.Log(scoreData.history[i]);
        }

        List<float> sortedRates = new List<float>();
        List<float> listRates = new List<float>();
        for (int i = 0; i < scoreData.history.Count; i++)
        {
            // Chart values are percents from Utility.GetPercent; negatives are drawn as 0 while
            // rateList keeps the raw rating.
            float rateChartY = Utility.GetPercent(scoreData.history[i].rating);
            rateList.Add(scoreData.history[i].rating);
            scoreList.Add(scoreData.history[i].score);
            if (rateChartY < 0f)
            {
                rateChartY = 0f;
            }
            sortedRates.Add(rateChartY);
            listRates.Add(rateChartY);
        }
        float lastRate = Utility.GetPercent(scoreData.rating);
        rateList.Add(scoreData.rating);
        scoreList.Add(scoreData.score);
        if (lastRate < 0f)
        {
            lastRate = 0f;
        }
        sortedRates.Add(lastRate);
        listRates.Add(lastRate);
        // Only this copy is sorted, to find the extremes; listRates keeps column order.
        sortedRates.Sort();

        float maxRate = sortedRates[sortedRates.Count - 1];
        float minRate = sortedRates[0];
        // Snaps the extremes outward to tier bounds; the second call gets the already snapped min,
        // so maxRate comes from that pair.
        minRate = GetRateRange(minRate, maxRate)[0];
        maxRate = GetRateRange(minRate, maxRate)[1];

        // A point slot's height is the vertical span used for plotting.
        float height = listLineList[0].GetComponent<RectTransform>().rect.height;
        for (int i = 0; i < listRates.Count; i++)
        {
            Vector2 vector2pos = listLineList[i].GetComponent<RectTransform>().anchoredPosition;
            linePointsList[i].gameObject.SetActive(true);
            listLineList[i].gameObject.SetActive(true);
            listLineList[i].GetComponent<UpdataScoreData>().enabled = true;
            // Lower percents are drawn higher: minRate lands at slot y + height and maxRate at
            // slot y. E.g. height 200, range 10 to 50 and value 20 give 200 − 200 × 0.25 = 150.
            linePointsList[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(vector2pos.x, vector2pos.y + (height - height * ((listRates[i] - minRate) / (maxRate - minRate))));
            // Only the last column, the current rating, shows its label and fills the score and
            // rate texts.
            if (i == listRates.Count - 1)
            {
                scoreText.text = scoreData.score.ToString();
                Utility.SetTOPTextColor(rateText, Utility.GetPercent(scoreData.rating), Utility.GetRankString(scoreData.rating));
                linePointsList[i].transform.Find("Text").gameObject.SetActive(true);
            }
            else
            {
                linePointsList[i].transform.Find("Text").gameObject.SetActive(false);
            }
        }
        // Columns without data hide their plotted copy and disable UpdataScoreData, while their
        // labelled slot stays active.
        for (int i = listRates.Count; i < linePointsList.Count; i++)
        {
            linePointsList[i].gameObject.SetActive(false);
            listLineList[i].GetComponent<UpdataScoreData>().enabled = false;
        }
        for (int i = 0; i < listRates.Count; i++)
        {
            // Consecutive points are joined, giving listRates.Count − 1 segments.
            if (i + 1 < listRates.Count)
            {
                DrawLine(linePointsList[i].localPosition, linePointsList[i + 1].localPosition);
            }
        }
        ShowRewardTips(minRate, maxRate);
    }

    /// <summary>
    /// Reads rankAwardConfigList as ascending by Percent and indexes its second entry.
    /// </summary>
    private float[] GetRateRange(float percent, float percent1)
    {
        float[] results = new float[2];
        // Equal values get the tier interval holding them: 0 gives [0, second tier], 100 gives
        // [last tier, 100], otherwise [previous tier, first tier at or above]. If that first tier
        // is index 0 or none exists, both bounds stay 0.
        if (percent == percent1)
        {
            if (percent1 == 0f)
            {
                results[0] = 0f;
                results[1] = rankAwardConfigList[1].Percent;
            }
            else if (percent1 == 100f)
            {
                results[0] = rankAwardConfigList[rankAwardConfigList.Count - 1].Percent;
                results[1] = 100f;
            }
            else
            {
                int j = 0;
                for (int i = 0; i < rankAwardConfigList.Count; i++)
                {
                    if (percent <= rankAwardConfigList[i].Percent)
                    {
                        j = i;
                        break;
                    }
                }
                if (j > 0)
                {
                    results[0] = rankAwardConfigList[j - 1].Percent;
                    results[1] = rankAwardConfigList[j].Percent;
                }
            }
        }
        else
        {
            // Otherwise min drops to the largest tier not above it and max rises to the first tier
            // not below it; e.g. tiers 0, 5, 10, 20, 50 with 7 and 18 give [5, 20]. A max above
            // the last tier becomes 100, and a min below the second tier becomes 0.
            for (int i = 0; i < rankAwardConfigList.Count; i++)
            {
                if (percent >= rankAwardConfigList[i].Percent)
                {
                    results[0] = rankAwardConfigList[i].Percent;
                }
            }
            for (int i = 0; i < rankAwardConfigList.Count; i++)
            {
                if (percent1 <= rankAwardConfigList[i].Percent)
                {
                    results[1] = rankAwardConfigList[i].Percent;
                    break;
                }
            }
            if (percent1 > rankAwardConfigList[rankAwardConfigList.Count - 1].Percent)
            {
                results[1] = 100f;
            }
            if (percent < rankAwardConfigList[1].Percent)
            {
                results[0] = 0f;
            }
        }
        return results;
    }

    private void ShowRewardTips(float minRate, float maxRate)
    {
        List<Transform> tipsList = new List<Transform>();
        Vector2 levelPos = levelLine.GetComponent<RectTransform>().anchoredPosition;
        float levelWidth = levelLine.GetComponent<RectTransform>().rect.width;
        // Tips sit at the horizontal centre of levelLine, starting from the chart's base y, which
        // is where maxRate is drawn.
        Vector2 tipsPos = new Vector2(levelPos.x + levelWidth / 2f, listLineList[0].GetComponent<RectTransform>().anchoredPosition.y);
        float height = listLineList[0].GetComponent<RectTransform>().rect.height;

        // When the range extends past the last tier, an extra tip marks the top of the range at
        // that base y.
        if (maxRate > rankAwardConfigList[rankAwardConfigList.Count - 1].Percent)
        {
            GameObject topTips = UnityEngine.Object.Instantiate(tipsItem.gameObject);
            topTips.SetActive(true);
            topTips.name = "ppppp";
            topTips.transform.SetParent(graph, false);
            topTips.transform.SetAsFirstSibling();
            topTips.GetComponent<RectTransform>().anchoredPosition = tipsPos;
            topTips.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("Rank_Top_Tips");
        }

        for (int i = 0; i < rankAwardConfigList.Count; i++)
        {
            // Every tier inside [minRate, maxRate] gets a tip at the same height formula as the
            // points, and a 0 percent tier reads just "TOP".
            if (rankAwardConfigList[i].Percent >= minRate && rankAwardConfigList[i].Percent <= maxRate)
            {
                GameObject tips = UnityEngine.Object.Instantiate(tipsItem.gameObject);
                tips.SetActive(true);
                tips.name = "ppppp";
                tipsList.Add(tips.transform);
                tips.transform.SetParent(graph, false);
                // SetAsFirstSibling renders the clone behind the chart's other children; DrawLine
                // does the same for segments.
                tips.transform.SetAsFirstSibling();
                tips.GetComponent<RectTransform>().anchoredPosition = new Vector2(tipsPos.x, tipsPos.y + (height - height * ((rankAwardConfigList[i].Percent - minRate) / (maxRate - minRate))));
                Text tipsText = tips.transform.Find("Text").GetComponent<Text>();
                tipsText.text = "TOP" + rankAwardConfigList[i].Percent + "%";
                if (rankAwardConfigList[i].Percent == 0)
                {
                    tipsText.text = "TOP";
                }
            }
        }

        // Tips are in ascending tier order, so each is lower than the one before. A tip less than
        // 25 units below its predecessor is pushed down to a 25 gap, e.g. 120 and 110 move the
        // second to 95. The moved position feeds the next pair, so pushes carry down the list.
        for (int i = 0; i < tipsList.Count; i++)
        {
            if (i + 1 >= tipsList.Count)
                continue;
            RectTransform current = tipsList[i].GetComponent<RectTransform>();
            RectTransform next = tipsList[i + 1].GetComponent<RectTransform>();
            float distance = current.anchoredPosition.y - next.anchoredPosition.y;
            if (distance < 25f)
            {
                Vector2 nextPos = next.anchoredPosition;
                next.anchoredPosition = new Vector2(nextPos.x, nextPos.y - (25f - distance));
            }
        }
    }

    /// <summary>
    /// Direction from the first point to the second, in degrees counter-clockwise from +x; e.g.
    /// (0,0) to (10,10) gives 45.
    /// </summary>
    private float GetAngle(Vector2 from, Vector2 to)
    {
        float x = to.x - from.x;
        float y = to.y - from.y;
        float radian = Mathf.Atan2(y, x);
        return radian * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Stretches a segment clone to the distance between the points, centres it at their midpoint
    /// and rotates it about z so its width runs along the join; the template's height stays as
    /// thickness.
    /// </summary>
    private void DrawLine(Vector3 from, Vector3 to)
    {
        float distance = Vector3.Distance(from, to);
        Vector3 center = Vector3.Lerp(from, to, 0.5f);
        float angle = GetAngle(from, to);
        GameObject link = UnityEngine.Object.Instantiate(linkItem.gameObject);
        link.gameObject.SetActive(true);
        link.name = "ppppp";
        link.transform.SetParent(graph, false);
        link.transform.SetAsFirstSibling();
        float height = link.GetComponent<RectTransform>().rect.height;
        link.GetComponent<RectTransform>().sizeDelta = new Vector2(distance, height);
        link.transform.localPosition = center;
        link.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void ShowRewardLevels(ScoreData scoreData, ScoreCycle cycle)
    {
        // Tier order follows the order of the ids from ConfigManager, filtered by the "week" or
        // "season" prefix.
        rankAwardConfigList.Clear();
        string[] rankAwardIds = ConfigManager.GetRankAwardIds();
        if (cycle == ScoreCycle.week)
        {
            cycleText.text = string.Empty;
            float serverTime = Singleton<PlayerManager>.Instance.ServerTime / 1000f;
            seasonText.text = string.Format(StringManager.GetString("Week_Title"), GetYear(serverTime), GetWeekOfYear(serverTime));
            for (int i = 0; i < rankAwardIds.Length; i++)
            {
                if (rankAwardIds[i].StartsWith("week"))
                {
                    rankAwardConfigList.Add(ConfigManager.GetRankAwardConfig(rankAwardIds[i]));
                }
            }
        }
        else if (cycle == ScoreCycle.season)
        {
            cycleText.text = StringManager.GetString("Season_Cycle");
            ConstConfig constConfig = ConfigManager.GetConstConfig();
            string format = StringManager.GetString("Season_Title");
            seasonText.text = string.Format(format, constConfig.CurrentSeasonNo);
            for (int i = 0; i < rankAwardIds.Length; i++)
            {
                if (rankAwardIds[i].StartsWith("season"))
                {
                    rankAwardConfigList.Add(ConfigManager.GetRankAwardConfig(rankAwardIds[i]));
                }
            }
        }

        List<Transform> levelList = new List<Transform>();
        // w runs from 7 down to 2 for six legend rows: levelList[0] is line7 with tier 0 and
        // levelList[5] is line2 with tier 5.
        for (int w = 7; w > 1; w--)
        {
            levelList.Add(legend.Find("line" + w));
            string rateString = string.Empty;
            long percent = rankAwardConfigList[7 - w].Percent;
            long gold = rankAwardConfigList[7 - w].Gold;
            Text rateLabel = legend.Find("line" + w + "/rateText").GetComponent<Text>();
            // A 0 percent tier is labelled "TOP50" and coloured with −50.
            if (percent != 0)
            {
                rateString = "TOP" + percent + "%";
                Utility.SetTOPTextColor(rateLabel, percent, rateString);
            }
            else
            {
                rateString = "TOP" + 50;
                Utility.SetTOPTextColor(rateLabel, -50f, rateString);
            }
            legend.Find("line" + w + "/goldText").GetComponent<Text>().text = gold.ToString();
        }

        float rate = Utility.GetPercent(scoreData.rating);
        bool noRank = false;
        // A negative percent means no rank, and the bar then ends at the line7 row.
        if (rate < 0f)
        {
            noRank = true;
        }
        Vector3 endPos = barStartPos;
        if (noRank)
        {
            endPos = levelList[0].localPosition;
        }
        else
        {
            // The first tier from index 1 whose percent is at least the rate picks the rows to
            // blend; offset/range is 0 at that tier's row and 1 at the previous one. E.g. tiers 10
            // and 20 with rate 15 give 0.5, halfway. With no match the bar width is 0.
            for (int i = 0; i < rankAwardConfigList.Count; i++)
            {
                if (i != 0 && rate <= rankAwardConfigList[i].Percent)
                {
                    float range = rankAwardConfigList[i].Percent - rankAwardConfigList[i - 1].Percent;
                    float offset = rankAwardConfigList[i].Percent - rate;
                    float lerp = offset / range;
                    endPos = Vector3.Lerp(levelList[i].localPosition, levelList[i - 1].localPosition, lerp);
                    break;
                }
            }
        }
        float barWidth = Vector3.Distance(barStartPos, endPos);
        bar.GetComponent<RectTransform>().sizeDelta = new Vector2(barWidth, barHeight);

        int currentIndex = int.MaxValue;
        // Exactly 100 shows maxTips; any other value shows normalTips and hides maxTips.
        if (rate != 100f)
        {
            legend.Find("normalTips").gameObject.SetActive(true);
            legend.Find("maxTips").gameObject.SetActive(false);
        }
        else
        {
            legend.Find("maxTips").gameObject.SetActive(true);
        }

        // Row 0 shows current only when unranked. With no rank, every later row is locked.
        // Otherwise rows whose percent is below the rate get no marker, the first row at or above
        // it becomes current and later matching rows are locked.
        for (int i = 0; i < rankAwardConfigList.Count; i++)
        {
            if (i == 0)
            {
                if (noRank)
                {
                    levelList[0].Find("current").gameObject.SetActive(true);
                }
                else
                {
                    levelList[0].Find("lock").gameObject.SetActive(false);
                    levelList[0].Find("current").gameObject.SetActive(false);
                }
            }
            else if (noRank)
            {
                levelList[i].Find("lock").gameObject.SetActive(true);
                levelList[i].Find("current").gameObject.SetActive(false);
            }
            else if (rate <= rankAwardConfigList[i].Percent)
            {
                if (currentIndex <= i)
                {
                    levelList[i].Find("lock").gameObject.SetActive(true);
                    levelList[i].Find("current").gameObject.SetActive(false);
                }
                else
                {
                    currentIndex = i;
                    levelList[i].Find("current").gameObject.SetActive(true);
                }
            }
            else
            {
                levelList[i].Find("lock").gameObject.SetActive(false);
                levelList[i].Find("current").gameObject.SetActive(false);
            }
        }
    }

    private void OnCloseBtnClick()
    {
        // Closes through UIManager with this popup's panelInfo, then plays a sound.
        UIManager.CloseUI(panelInfo, null);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }
}
