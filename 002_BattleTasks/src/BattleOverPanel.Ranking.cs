/*
 * Fills the end-of-battle ranking rows from the battle room's aircraft list and chooses the result
 * title. UpdateRank first, in race sub mode, hides the waiting tip once every aircraft has
 * finished. Outside single mode it then finds the best killers and best scorers so their numbers
 * can be highlighted. Each aircraft i is written into row _ranks[i], and its state decides the
 * rank, name and time text. Team mode also adds match score once per aircraft through
 * _scoredAircrafts and reads newMsg to decide whether the local player's team won, which picks the
 * final title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using UnityEngineExt;
using Protocols;

//游戏结算框
public partial class BattleOverPanel : UIControllerBase
{
    private void UpdateRank()
    {
        // Both flags are reset on every call; _isMyTeamWin can only become true inside the team
        // branch of the row loop.
        _isSingleMode = GameInfo.gameType == GameType.Single;
        _isMyTeamWin = false;
        List<Aircraft> aircrafts = Singleton<BattleRoom>.Instance.m_aircrafts;
        // EndFormation counts as finished here as well as Finish. With an empty aircraft list the
        // flag stays true, so the tip is hidden.
        bool bAllFinish = true;
        if (GameInfo.subMode == GameSubMode.Race)
        {
            for (int i = 0; i < aircrafts.Count; i++)
            {
                Aircraft ai = aircrafts[i];
                if (ai.State != BattleState.Finish && ai.State != BattleState.EndFormation)
                    bAllFinish = false;
            }
            if (bAllFinish)
                _waitingTip.gameObject.SetActive(false);
        }

        List<Aircraft> bestKillers = new List<Aircraft>();
        List<Aircraft> bestScorers = new List<Aircraft>();
        // The int.MinValue seeds let the first aircraft that has kills take the lead.
        int bestKd = int.MinValue;
        int bestScore = int.MinValue;
        int bestKills = int.MinValue;
        int bestDeaths = int.MinValue;
        if (!_isSingleMode)
        {
            foreach (Aircraft ai in aircrafts)
            {
                int kd = ai.Kills - ai.Deaths;
                int score = ai.Escape + ai.Impact;
                // Ranking is by kills minus deaths, then more kills, then fewer deaths. Example:
                // 3/1 and 4/2 both give kd 2, so 4/2 wins on kills, and a later 4/2 is a tie and
                // is added to the list.
                bool better = kd > bestKd
                    || (kd == bestKd && (ai.Kills > bestKills || (ai.Kills == bestKills && ai.Deaths < bestDeaths)));
                // An aircraft with zero kills never becomes best, even if its kd is higher, so a
                // 0/0 row does not displace a 1/2 row.
                if (better && ai.Kills > 0)
                {
                    bestKillers.Clear();
                    bestKillers.Add(ai);
                    bestKd = kd;
                    bestKills = ai.Kills;
                    bestDeaths = ai.Deaths;
                }
                else if (kd == bestKd && ai.Kills == bestKills && ai.Deaths == bestDeaths)
                {
                    bestKillers.Add(ai);
                }

                // Score for highlighting is Escape plus Impact, and equal scores share the
                // highlight.
                if (score > bestScore)
                {
                    bestScorers.Clear();
                    bestScorers.Add(ai);
                    bestScore = score;
                }
                else if (score == bestScore)
                {
                    bestScorers.Add(ai);
                }
            }
            // When the top score is zero, nobody is highlighted.
            if (bestScore == 0)
                bestScorers.Clear();
        }

        for (int i = 0; i < aircrafts.Count; i++)
        {
            // Rows are matched to aircraft by list index, so _ranks needs at least as many entries
            // as there are aircraft.
            _ranks[i].gameObject.SetActive(true);
            Image imgTag = _ranks[i].Find("Pane").GetComponent<Image>();
            Text txtRank = _ranks[i].Find("Text_rank").GetComponent<Text>();
            Image imgCamp = _ranks[i].Find("Avatar (1)").GetComponent<Image>();
            Text txtName = _ranks[i].Find("Name_rank").GetComponent<Text>();
            Text txtTime = _ranks[i].Find("Mission_time").GetComponent<Text>();
            Text txtCamp = _ranks[i].Find("Text_team").GetComponent<Text>();
            Text txtAircraft = _ranks[i].Find("Text_aircraft").GetComponent<Text>();
            Text txtKills = _ranks[i].Find("Number (1)").GetComponent<Text>(); //杀敌
            Text txtDeaths = _ranks[i].Find("Number (2)").GetComponent<Text>(); //死亡数
            Text txtScore = _ranks[i].Find("Number (3)").GetComponent<Text>(); //积分
            Text txtEscape = _ranks[i].Find("Number (4)").GetComponent<Text>();

            Aircraft ai = aircrafts[i];
            //获取排名信息
            int rank = ai.Rank + 1;
            txtRank.text = rank.ToString();
            txtName.text = ai.Name;
            AircraftConfig aircraftConfig = ConfigManager.GetAircraftConfig(ai.AircraftId);
            txtAircraft.text = aircraftConfig.ShowName;
            AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig(ai.Avatar);
            imgCamp.overrideSprite = AtlasManager.LoadSprite(avatarConfig.IcoPath);
            txtKills.text = ai.Kills.ToString();
            txtDeaths.text = ai.Deaths.ToString();
            // The score column shows Impact alone, while the highlight above compares Escape plus
            // Impact.
            txtScore.text = ai.Impact.ToString();
            txtEscape.text = ai.Escape.ToString();

            if (bestKillers.Contains(ai))
            {
                // Kills and deaths share the highlight colour; every non-best row is set back to
                // white, because rows may hold colours from an earlier call.
                txtKills.color = new Color(0.99607843f, 0.8745098f, 0.29803923f);
                txtDeaths.color = new Color(0.99607843f, 0.8745098f, 0.29803923f);
            }
            else
            {
                txtKills.color = Color.white;
                txtDeaths.color = Color.white;
            }
            if (bestScorers.Contains(ai))
            {
                txtScore.color = new Color(0.99607843f, 0.8745098f, 0.29803923f);
                txtEscape.color = new Color(0.99607843f, 0.8745098f, 0.29803923f);
            }
            else
            {
                txtScore.color = Color.white;
                txtEscape.color = Color.white;
            }
            txtTime.color = Color.white;

            if (_isSingleMode)
                txtCamp.gameObject.SetActive(false);

            // Remembers the local player's aircraft and rank and marks that row.
            if (ai.IdentID == Singleton<PlayerManager>.Instance.PlayerID)
            {
                _selfAircraft = ai;
                _selfRank = rank;
                _ranks[i].Find("Self").gameObject.SetActive(true);
                // The first title is kept even if this method runs again with a changed state. In
                // team mode it is replaced below once newMsg is present.
                if (null == _resultTitle)
                {
                    // An unfinished local player gets the lose title with the unfinished text. Any
                    // other state gets the win title keyed by rank, for example "battle_rank_2"
                    // for rank 2.
                    if (ai.State == BattleState.NotFinish)
                    {
                        _resultTitle = Instantiate(_loseTitlePrefab);
                        _resultTitle.transform.SetParent(_resultTitleRoot, false);
                        _resultTitle.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("battle_name_unfinish");
                    }
                    else
                    {
                        _resultTitle = Instantiate(_winTitlePrefab);
                        _resultTitle.transform.SetParent(_resultTitleRoot, false);
                        _resultTitle.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("battle_rank_" + rank);
                    }
                }
            }

            // Aircraft still flying or dead show the flying text and no medal.
            if (ai.State == BattleState.Fly || ai.State == BattleState.Die)
            {
                txtTime.text = StringManager.GetString("battle_end_flying");
                imgTag.gameObject.SetActive(false);
            }
            else if (ai.State == BattleState.NotFinish)
            {
                // Unfinished rows wrap rank, name and time in parentheses.
                txtRank.text = "(" + rank + ")";
                txtName.text = "(" + ai.Name + ")";
                txtTime.text = "(" + StringManager.GetString("battle_name_unfinish") + ")";
                imgTag.gameObject.SetActive(false);
            }
            else if (ai.State == BattleState.Finish || ai.State == BattleState.EndFormation || ai.State == BattleState.Knockout)
            {
                txtRank.text = rank.ToString();
                txtName.text = ai.Name;
                // The time column normally shows total time. In OneVSOne it shows kills/deaths
                // instead, such as "5/2". In Knockout, a knocked-out state shows the win text for
                // rank 1 and the knockout text otherwise.
                txtTime.text = Utility.GetTimeStr(ai.TotleTime, false, false);
                if (GameInfo.subMode == GameSubMode.OneVSOne)
                {
                    txtTime.text = ai.Kills + "/" + ai.Deaths;
                }
                if (GameInfo.subMode == GameSubMode.Knockout && ai.State == BattleState.Knockout)
                {
                    if (rank == 1)
                        txtTime.text = StringManager.GetString("battle_end_win");
                    else
                        txtTime.text = StringManager.GetString("battle_end_knockout");
                }
                // Only ranks 1 to 3 get a medal sprite from _rankImgs, which takes the place of
                // the rank number.
                if (rank <= 0 || rank > 3)
                {
                    imgTag.gameObject.SetActive(false);
                }
                else
                {
                    imgTag.gameObject.SetActive(true);
                    txtRank.text = string.Empty;
                    imgTag.overrideSprite = _rankImgs[rank - 1];
                    txtName.text = ai.Name;
                }
            }
            else if (ai.State == BattleState.Disconnected)
            {
                // Disconnected rows show the quit text and no medal.
                imgTag.gameObject.SetActive(false);
                txtRank.text = rank.ToString();
                txtTime.text = StringManager.GetString("battle_end_quit");
            }

            // Single mode skips all team handling; its camp text was already hidden above.
            if (_isSingleMode)
                continue;

            if (GameInfo.teamType == TeamType.Team)
            {
                BattleResult bt = null;
                if (newMsg != null)
                {
                    // Looks up this aircraft's entry in the server result by id; if ids repeat,
                    // the last match is used.
                    for (int j = 0; j < newMsg.result.Count; j++)
                    {
                        if (ai.IdentID == newMsg.result[j].id)
                            bt = newMsg.result[j];
                    }
                    // The win flag is set only from the local player's own entry, when its camp
                    // equals the winning team.
                    if (bt != null && bt.id == Singleton<PlayerManager>.Instance.PlayerID && newMsg.win_team == bt.camp)
                    {
                        _isMyTeamWin = true;
                    }
                }

                // _scoredAircrafts stops an aircraft's reward from being added twice when this
                // method runs again. The reward key follows the rank, for example "rank_reward_1".
                if ((ai.State == BattleState.Finish || ai.State == BattleState.EndFormation) && !_scoredAircrafts.Contains(ai))
                {
                    _scoredAircrafts.Add(ai);
                    string key = string.Format("rank_reward_{0}", rank);
                    BattleAwardConfig bac = ConfigManager.GetBattleAwardConfig(key);
                    if (ai.IsMyEnemy())
                    {
                        // Enemy rewards go to PartyScore and all others to TeamScore.
                        PartyScore += bac.ScoreInMatch;
                    }
                    else
                    {
                        TeamScore += bac.ScoreInMatch;
                    }
                }

                if (ai.IsMyEnemy())
                {
                    // The ring sprite marks each row as enemy or ally.
                    _ranks[i].Find("Ellipse (1)").GetComponent<Image>().overrideSprite = _enemyRankImg;
                }
                else
                {
                    _ranks[i].Find("Ellipse (1)").GetComponent<Image>().overrideSprite = _rankImg;
                }
            }
            else
            {
                // Outside team mode the camp text is cleared.
                txtCamp.text = string.Empty;
            }
        }

        if (_isSingleMode)
            return;

        if (GameInfo.teamType == TeamType.Team && newMsg != null)
        {
            // Every existing title child is removed, including one created in the loop above.
            // Unity's Destroy takes effect at the end of the frame, so childCount stays stable
            // while this loop runs.
            for (int i = 0; i < _resultTitleRoot.childCount; i++)
            {
                Destroy(_resultTitleRoot.GetChild(i).gameObject);
            }
            // The team result replaces the per-player rank title with a team win or lose title.
            if (_isMyTeamWin)
            {
                _resultTitle = Instantiate(_winTitlePrefab);
                _resultTitle.transform.SetParent(_resultTitleRoot, false);
                _resultTitle.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("battle_end_win");
            }
            else
            {
                _resultTitle = Instantiate(_loseTitlePrefab);
                _resultTitle.transform.SetParent(_resultTitleRoot, false);
                _resultTitle.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("battle_lose_text");
            }
        }
    }
}
