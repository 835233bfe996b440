/*
 * Tracks per-block race statistics and reports them once when the game ends. PickItem counts each
 * power-up item at most once and credits the block that holds it. HitBlock counts hits against a
 * block. OnGameEnd adds each block's total number of power-ups, then picks the block with the
 * lowest pickup ratio and the block hit most often. It sends these with the overall pickup
 * percentage and clears all state, so counts from the next game start from zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Protocols;

public partial class Statistics : Singleton<Statistics> {
    private partial class RecordData{
        public int collectedBlocks = 0;
        public int totalBlocks = 0;
        public int hitTimes = 0;
        public string blockName = "";
    }
    /// <summary>
    /// Keyed by block transform; any of the three methods may create an entry on first sight of a
    /// block.
    /// </summary>
    Dictionary<Transform, RecordData> transformRecords = new Dictionary<Transform, RecordData>();
    List<Transform> collectedItems = new List<Transform>();
    /// <summary>
    /// Pick Item in the Game
    /// </summary>
    /// <param name="item">A power up item</param>
    public void PickItem(Transform item)
    {
        // A repeated pickup of the same item is ignored, so collectedBlocks counts distinct items.
        if (collectedItems.Contains (item))
        {
            return;
        }
        collectedItems.Add (item);

        Transform block = MySceneManager.RacePath.GetBlockFromPowerUp(item);
        if (!transformRecords.ContainsKey(block))
        {
            transformRecords.Add (block, new RecordData(MySceneManager.RacePath.GetBlockName(block)));
        }
        transformRecords[block].collectedBlocks ++;
    }

    public void HitBlock(Transform Block)
    {
        if (!transformRecords.ContainsKey(Block))
        {
            transformRecords.Add (Block, new RecordData(MySceneManager.RacePath.GetBlockName(Block)));   
        }
        transformRecords[Block].hitTimes ++;
    }

    public void OnGameEnd()
    {
        // Percentage of all power-ups picked up, e.g. 3 of 12 gives 25; the int cast below
        // truncates, so 33.3 becomes 33.
        float dropRate = (float)collectedItems.Count / MySceneManager.RacePath.PowerUps.Count * 100;
        foreach (Transform i in MySceneManager.RacePath.PowerUps)
        {
            Transform block = MySceneManager.RacePath.GetBlockFromPowerUp (i);
            if (!transformRecords.ContainsKey(block))
            {
                transformRecords.Add(block, new RecordData (MySceneManager.RacePath.GetBlockName(block)));
            }
            // totalBlocks ends up as the number of power-ups inside that block, the denominator of
            // its pickup ratio.
            transformRecords[block].totalBlocks += 1;
        }
        List<RecordData> sortedRecords = new List<RecordData>(transformRecords.Values);
        sortedRecords.Sort (delegate(RecordData a, RecordData b) {
            // Blocks without power-ups get an infinite ratio so they sort last; ascending order
            // puts the least-collected block first, e.g. 1/4 = 0.25 before 2/2 = 1.
            float ra = a.totalBlocks == 0 ? float.PositiveInfinity : (float)(a.collectedBlocks)/ (float)(a.totalBlocks);
            float rb = b.totalBlocks == 0 ? float.PositiveInfinity : (float)(b.collectedBlocks)/ (float)(b.totalBlocks);
            return ra.CompareTo(rb);
        });
        string coverMap = sortedRecords[0].blockName;
        sortedRecords.Sort (delegate(RecordData a, RecordData b) {
            // Arguments are swapped to sort by hit count in descending order, so the most-hit
            // block comes first.
            return b.hitTimes.CompareTo(a.hitTimes);
        });
        string crashMap = sortedRecords[0].blockName;
        NtfBattleStateToBS msg = new NtfBattleStateToBS ();
        msg.cover = (int)dropRate;
        msg.cover_map = coverMap;
        msg.crash_map = crashMap;
        BattleRoom.Instance.NotifyMessage (msg);
        // Clearing here stops the next game from adding its totals on top of this game's counts.
        transformRecords.Clear ();
        collectedItems.Clear ();
    }
}
