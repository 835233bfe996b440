/*
 * Shows the battle kill feed. Each kill of a registered aircraft or of the keeper creates a hidden
 * broadcast item with colored killer and victim names, fonts, an icon and a tip such as first
 * blood, revenge or a kill streak, then hands it to DestroyBroadcast. allTime is a shared delay
 * counter: each new item adds showTime and waits for the time still owed to earlier items, and
 * Update counts it down, so items appear about 3.5 seconds apart. When an item's turn comes, the
 * items already shown slide down, it fades in, and it is destroyed after its fade-out or once the
 * queue grows past maxContinuousKillShowNum. Start must run before any kill, since it registers
 * the listeners and seeds the per-aircraft dictionaries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Protocols;
using DG.Tweening;
using System.Linq;
using UnityEngineExt;
using System;

public partial class BattleBroadcast : MonoBehaviour
{
    private Transform parent;

    /// <summary>
    /// Maps skill ids to mini icon names, so a kill image id can be turned into a sprite.
    /// </summary>
    private Dictionary<string, string> buffIconDict = new Dictionary<string, string>();
    /// <summary>
    /// Prefab for kill and keeper-kill items.
    /// </summary>
    private GameObject oBroadcast = null;
    /// <summary>
    /// Prefab used by AddBroadcast for the ranked finish item.
    /// </summary>
    private GameObject currBroa;
    /// <summary>
    /// Items whose display time has come, oldest first; index 0 is the one dropped when the count
    /// exceeds maxContinuousKillShowNum.
    /// </summary>
    private List<GameObject> queue = new List<GameObject>();

    /// <summary>
    /// Vertical distance each shown item moves down when a newer one arrives.
    /// </summary>
    private float height = 25f;
    private int maxContinuousKillShowNum = 2;
    /// <summary>
    /// Seconds of display still owed to items already scheduled; an item waits allTime minus its
    /// own showTime before it appears.
    /// </summary>
    private float allTime = 0;
    private float showTime = 3.5f;
    private Font killFontB;
    private Font killFont;
    /// <summary>
    /// Current kill count per aircraft since its last death, reset to 0 when that aircraft is
    /// killed.
    /// </summary>
    private Dictionary<Aircraft, int> continuousKillDict = new Dictionary<Aircraft, int>();
    /// <summary>
    /// For each aircraft, the aircraft that killed it and have not yet been paid back, which is how
    /// a revenge kill is detected.
    /// </summary>
    private Dictionary<Aircraft, List<Aircraft>> killer = new Dictionary<Aircraft, List<Aircraft>>();

    private void Start()
    {
        parent = transform;
        oBroadcast = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "UI_Item_Broadcast");
        currBroa = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "UI_Item_Broadcast_Exceller");

        InitBuffIconDict();

        // Only aircraft present in the room at this point get a listener and dictionary entries,
        // and OnKill indexes both dictionaries by these aircraft.
        for (int i = 0; i < Singleton<BattleRoom>.Instance.m_aircrafts.Count; i++)
        {
            Aircraft u = Singleton<BattleRoom>.Instance.m_aircrafts[i];
            u.onKilled.AddListener(OnKill);
            continuousKillDict.Add(u, 0);
            killer.Add(u, new List<Aircraft>());
        }

        // The keeper is optional; without one no keeper-kill items are produced.
        Keeper keeper = Singleton<BattleRoom>.Instance.GetUnitByID(Singleton<BattleRoom>.Instance.KeeperId) as Keeper;
        if (keeper)
        {
            keeper.onKilled.AddListener(OnKeeperKill);
        }

        killFontB = AssetManager.Load<Font>("Fonts/Archivo-BlackItalic");
        killFont = AssetManager.Load<Font>("Fonts/Archivo-Regular");
    }

    /// <summary>
    /// A later config entry with the same id overwrites an earlier one, because the indexer is used
    /// rather than Add.
    /// </summary>
    private void InitBuffIconDict()
    {
        foreach (var skill in ConfigManager.GetSkillIds())
        {
            buffIconDict[skill] = ConfigManager.GetSkillConfig(skill).MiniIcon;
        }
    }

    private void Update()
    {
        if (allTime > 0)
        {
            // One step may take allTime below zero; the next frame then clamps it back to 0. For
            // example, 0.01 left and a 0.016 step gives -0.006, then 0.
            allTime -= Time.smoothDeltaTime;
        }
        else
        {
            allTime = 0;
        }
    }

    private void OnDisable()
    {
        StopCoroutine(DestroyBroadcast(null, 0));
    }

    /// <summary>
    /// Runs once an item's wait is over, before the item is added to the queue, so the loop below
    /// only moves the older items.
    /// </summary>
    private void ForwardQueueFunc(GameObject go)
    {
        // With nothing already shown there is nothing to slide, so the item is shown at once;
        // otherwise it is shown by the slide callbacks.
        if (queue.Count == 0)
        {
            go.SetActive(true);
        }

        var seq = DOTween.Sequence();
        // Fade in over 0.2 seconds after a 0.15 second delay, then fade out at 4.5 seconds into
        // the sequence. The completion check skips items that DestroyBroadcast has already
        // destroyed and removed for exceeding the cap.
        seq.Append(go.transform.GetComponent<CanvasGroup>().DOFade(1, 0.2f)).SetDelay(0.15f).Insert(4.5f, go.transform.GetComponent<CanvasGroup>().DOFade(0, 0.2f)).OnComplete(() =>
        {
            if (queue.Contains(go))
            {
                Destroy(go);
                queue.Remove(go);
            }
        });

        // Each older item moves down by height. Every slide activates the new item when it ends,
        // so activating it several times is harmless.
        for (int i = 0; i < queue.Count; i++)
        {
            ForwardBroadcast(queue[i].transform, go);
        }
    }

    private void ForwardBroadcast(Transform transform, GameObject go)
    {
        transform.DOLocalMoveY(transform.localPosition.y - height, 0.2f).OnComplete(() =>
        {
            go.SetActive(true);
        });
    }


    /// <summary>
    /// Builds a ranked finish item for one of the top three aircraft when the battle state becomes
    /// Finish. The local player, ranks 3 and above, and the person and military sub-modes are
    /// skipped.
    /// </summary>
    private void AddBroadcast(Aircraft killer, BattleState battleState, BattleState newState)
    {
        string killerName = string.Empty;
        string killNumber = string.Empty;
        if (killer == Aircraft.Self)
        {
            return;
        }
        if (newState != BattleState.Finish)
        {
            return;
        }
        if (GameInfo.subMode == GameSubMode.GameSubPerson || GameInfo.subMode == GameSubMode.GameSubMilitary)
        {
            return;
        }
        // Rank is zero-based, so ranks 0 to 2 show as 1 to 3.
        if (killer.Rank >= 3)
        {
            return;
        }

        // In team mode a teammate is light blue; anything else is red.
        if (GameInfo.teamType == TeamType.Team && killer.TeamID == Aircraft.Self.TeamID)
        {
            killerName = Utility.ColorText(Palette.Lightblue_Battle, killer.Name);
            killNumber = Utility.ColorText(Palette.Lightblue_Battle, (killer.Rank + 1).ToString());
        }
        else
        {
            killerName = Utility.ColorText(Palette.lightRad_Battle, killer.Name);
            killNumber = Utility.ColorText(Palette.lightRad_Battle, (killer.Rank + 1).ToString());
        }

        GameObject go = Instantiate(currBroa);
        go.transform.SetParent(parent, false);
        go.transform.Find(DefaultName).GetComponent<Text>().text = killerName;

        // The prefab has rank slots named DefaultRank plus 1 to 3. Only the slot matching the rank
        // stays active. For example, Rank 1 keeps slot 2 and writes "2" into its text. Slot 1
        // keeps its image unless a teammate holds it, in which case the self mark replaces the
        // image.
        for (int n = 1; n < 4; n++)
        {
            Transform rank = go.transform.Find(DefaultRank + n);
            if (n != killer.Rank + 1)
            {
                rank.gameObject.SetActive(false);
            }
            else if (n != 1)
            {
                rank.Find(DefaultRank).GetComponent<Text>().text = killNumber;
            }
            else if (GameInfo.teamType == TeamType.Team && killer.TeamID == Aircraft.Self.TeamID)
            {
                rank.GetComponent<Image>().enabled = false;
                rank.Find(DefaultSelfMark).gameObject.SetActive(true);
            }
        }

        // WinFirework fills the icon for the killer's title; if that leaves no sprite, the icon is
        // hidden.
        Image icon = go.transform.Find(DefaultFirework).GetComponent<Image>();
        killer.AirplaneTitle.WinFirework(icon);
        if (icon.sprite == null)
        {
            icon.enabled = false;
        }

        go.SetActive(false);
        // Reserves this item's display time and schedules it after everything queued before it.
        allTime += showTime;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DestroyBroadcast(go, allTime - showTime));
        }
    }

    /// <summary>
    /// Handles any registered aircraft being killed. The killer may be an aircraft, the keeper or
    /// null; a null killer gets an empty name and the suicide icon.
    /// </summary>
    void OnKill(Aircraft killed, Unit killer, string killImage, DeathType dt)
    {
        // In strafe mode kills by aircraft produce no item, but other killers still do.
        if (killer is Aircraft && GameInfo.StrafeMode)
        {
            return;
        }

        GameObject go = Instantiate(oBroadcast);
        go.transform.SetParent(parent, false);
        Image buff = go.transform.Find(DefaultBuff).GetComponent<Image>();
        Text broadcast = go.transform.Find(DefaultBroadcast).GetComponent<Text>();
        Image icon = go.transform.Find(DefaultSkill).GetComponent<Image>();
        Text reservoir = go.transform.Find(DefaultReservoir).GetComponent<Text>();
        Image killStrike = go.transform.Find(DefaultKillStrike).GetComponent<Image>();
        Text tip = go.transform.Find(DefaultTip).GetComponent<Text>();
        tip.text = string.Empty;
        go.SetActive(false);
        Aircraft aircraftKiller = killer as Aircraft;

        // A missing sprite collapses the slot: the image is shifted left by the buff width and
        // hidden.
        if (buff.sprite == null)
        {
            Vector3 pos = buff.rectTransform.localPosition;
            buff.rectTransform.localPosition = new Vector3(pos.x - buff.rectTransform.sizeDelta.x, pos.y, pos.z);
            buff.enabled = false;
        }

        if (killStrike.sprite == null)
        {
            Vector3 pos = killStrike.rectTransform.localPosition;
            killStrike.rectTransform.localPosition = new Vector3(pos.x - buff.rectTransform.sizeDelta.x, pos.y, pos.z);
            killStrike.enabled = false;
        }

        // Team mode colors by team: own team light blue, keeper purple, others red. killed is not
        // null-checked in this branch.
        if (GameInfo.teamType == TeamType.Team)
        {
            if (killer == null)
            {
                broadcast.text = string.Empty;
            }
            else if (killer.TeamID == Aircraft.Self.TeamID)
            {
                broadcast.text = Utility.ColorText(Palette.Lightblue_Battle, killer.Name);
            }
            else if (killer is Keeper)
            {
                broadcast.text = Utility.ColorText(Palette.Purple, killer.Name);
            }
            else
            {
                broadcast.text = Utility.ColorText(Palette.lightRad_Battle, killer.Name);
            }

            if (killed.TeamID == Aircraft.Self.TeamID)
            {
                reservoir.text = Utility.ColorText(Palette.Lightblue_Battle, killed.Name);
            }
            else
            {
                reservoir.text = Utility.ColorText(Palette.lightRad_Battle, killed.Name);
            }
        }
        else
        {
            // Free-for-all colors by identity instead: the local player is white, the keeper
            // purple, everyone else red.
            if (killed != null)
            {
                if (killed.IdentID == Aircraft.Self.IdentID)
                {
                    reservoir.text = Utility.ColorText(Palette.White, killed.Name);
                }
                else
                {
                    reservoir.text = Utility.ColorText(Palette.lightRad_Battle, killed.Name);
                }
            }

            if (killer == null)
            {
                broadcast.text = string.Empty;
            }
            else if (killer.IdentID == Aircraft.Self.IdentID)
            {
                broadcast.text = Utility.ColorText(Palette.White, killer.Name);
            }
            else if (killer is Keeper)
            {
                broadcast.text = Utility.ColorText(Palette.Purple, killer.Name);
            }
            else
            {
                broadcast.text = Utility.ColorText(Palette.lightRad_Battle, killer.Name);
            }
        }

        // Tip priority follows the order of these checks, so a later match overwrites an earlier
        // one: kill streak over revenge over first blood.
        if (aircraftKiller)
        {
            continuousKillDict[aircraftKiller]++;
            if (GlobalData.instance.firstBlood)
            {
                tip.text = Utility.ColorText(Palette.Yellow_Battle, StringManager.GetString(StringManager.FirstBlood));
            }

            // Records the killer against the victim. Self-kills are not recorded. The victim must
            // be a key from Start, otherwise the dictionary indexer throws.
            if (killed != aircraftKiller)
            {
                this.killer[killed].Add(aircraftKiller);
            }
            // If the victim had earlier killed this killer, this kill is a revenge and that debt
            // is cleared, so a second kill of the same victim is not a revenge again.
            if (this.killer[aircraftKiller].Contains(killed))
            {
                tip.text = Utility.ColorText(Palette.Yellow_Battle, StringManager.GetString(StringManager.Revenge));
                this.killer[aircraftKiller].Remove(killed);
            }

            // Four or more kills without dying show a streak tip with the current count, for
            // example 4 on the fourth kill.
            if (continuousKillDict[aircraftKiller] >= 4)
            {
                tip.text = Utility.ColorText(Palette.Yellow_Battle, string.Format(StringManager.GetString(StringManager.KillStreak), continuousKillDict[aircraftKiller]));
            }
        }

        // Dying resets the victim's streak, and the local player's name is shown in the bold
        // italic font.
        if (killed != null)
        {
            continuousKillDict[killed] = 0;
            reservoir.font = killFont;
            if (killed.IdentID == Aircraft.Self.IdentID)
            {
                reservoir.font = killFontB;
            }
        }

        if (killer != null)
        {
            broadcast.font = killFont;
            if (killer.IdentID == Aircraft.Self.IdentID)
            {
                broadcast.font = killFontB;
            }
        }

        // Display time is reserved even if the item is not scheduled below.
        allTime += showTime;

        // A kill image id that is not in buffIconDict leaves the icon unchanged; with no id, a
        // killer gets the impact icon and no killer gets the suicide icon.
        if (!string.IsNullOrEmpty(killImage))
        {
            if (buffIconDict.ContainsKey(killImage))
            {
                icon.overrideSprite = AtlasManager.LoadSprite(buffIconDict[killImage]);
            }
        }
        else if (killer != null)
        {
            icon.overrideSprite = AtlasManager.LoadSprite(ResourcePath.impactUIMini);
        }
        else
        {
            icon.overrideSprite = AtlasManager.LoadSprite(ResourcePath.suicide);
        }

        BattleEffectsShow();

        // Coroutines cannot start on an inactive object, so scheduling happens only while this
        // component's object is active.
        void BattleEffectsShow()
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DestroyBroadcast(go, allTime - showTime));
            }
        }
    }

    /// <summary>
    /// Builds an item for the keeper's death. It uses the same prefab and layout steps as OnKill,
    /// with the keeper's name in purple and no streak or revenge tracking.
    /// </summary>
    void OnKeeperKill(Aircraft killerAircraft, string killName, Keeper keeper)
    {
        GameObject item;
        item = Instantiate(oBroadcast);
        item.transform.SetParent(parent, false);
        Image icon = item.
                           transform.Find(DefaultBuff)
                           .GetComponent<Image>();
        Text broadcast = item.transform.Find(DefaultBroadcast).GetComponent<Text>();
        Image skill = item.transform.Find(DefaultSkill).GetComponent<Image>();
        Text reservoir = item.
                           transform.Find(DefaultReservoir)
                           .GetComponent<Text>();
        Image firstBroadcast = item.
                           transform.Find(DefaultKillStrike)
                           .GetComponent<Image>();
        Text tip = item.transform.Find(DefaultTip).GetComponent<Text>();
        tip.text = string.Empty;
        item.SetActive(false);

        // The killstrike slot is shifted by the buff icon's width, the same as in OnKill.
        if (icon.sprite == null)
        {
            var iconPos = icon.rectTransform.localPosition;
            icon.rectTransform.localPosition = new Vector3(iconPos.x - icon.rectTransform.sizeDelta.x, iconPos.y, iconPos.z);
            icon.enabled = false;
        }

        if (firstBroadcast.sprite == null)
        {
            var textPos = firstBroadcast.rectTransform.localPosition;
            firstBroadcast.rectTransform.localPosition = new Vector3(textPos.x - icon.rectTransform.sizeDelta.x,
            textPos.y, textPos.z);
            firstBroadcast.enabled = false;
        }

        // The local player is white, teammates light blue and others red, whatever the team mode.
        if (killerAircraft.IsSelfPlayer())
        {
            broadcast.text = Utility.ColorText(Palette.White, killerAircraft.Name);
        }
        else if (killerAircraft.TeamID == Aircraft.Self.TeamID)
        {
            broadcast.text = Utility.ColorText(Palette.Lightblue_Battle, killerAircraft.Name);
        }
        else
        {
            broadcast.text = Utility.ColorText(Palette.lightRad_Battle, killerAircraft.Name);
        }

        reservoir.text = Utility.ColorText(Palette.Purple, keeper.Name);
        reservoir.font = killFont;
        broadcast.font = killFont;
        if (killerAircraft.IdentID == Aircraft.Self.IdentID)
        {
            broadcast.font = killFontB;
        }

        allTime += showTime;

        // The skill icon is set only for a known kill name; otherwise the prefab's sprite stays.
        if (!string.IsNullOrEmpty(killName) && buffIconDict.ContainsKey(killName))
        {
            skill.overrideSprite = AtlasManager.LoadSprite(buffIconDict[killName]);
        }

        BattleEffectsShow();

        void BattleEffectsShow()
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DestroyBroadcast(item, allTime - showTime));
            }
        }
    }

    /// <summary>
    /// Despite the name, this waits for the item's turn, then shows it and enforces the queue cap.
    /// For example, with allTime at 6 after adding, it waits 2.5 seconds.
    /// </summary>
    IEnumerator DestroyBroadcast(GameObject go, float delaytime)
    {
        yield return new WaitForSeconds(delaytime);

        // Called before the Add so that the new item is not among those moved down.
        ForwardQueueFunc(go);
        queue.Add(go);

        // With a cap of 2, a third item destroys the oldest at once, before its own fade-out; its
        // sequence callback then finds it gone from the queue and does nothing.
        if (queue.Count > maxContinuousKillShowNum)
        {
            Destroy(queue[0]);

            queue.Remove(queue[0]);
        }
    }
}
