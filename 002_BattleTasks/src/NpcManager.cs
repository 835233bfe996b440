/*
 * Keeps a pool of NPC aircraft registered through Create and, during a battle in strafe mode,
 * activates them on randomized timers along the player's race path. Create stores each GameObject
 * and its init data at the same index in two parallel lists, and later spawns read both lists by
 * that index. Update advances a shared clock and calls GenerateNormal or GenerateStrafeCoroutine
 * when the clock passes their thresholds. Each of those picks an unshown NPC through
 * GetHaveNotShow and starts a coroutine that positions it, activates it and attaches a FollowPath.
 * The running _id numbers the spawned NPCs and feeds GetNPCCount, while Clear stops all spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Google.Protobuf;
using Google.Protobuf.Collections;
using UnityEngine;
using RaceNpcs;

public class NpcManager : Singleton<NpcManager>
{
    private bool _isSpawn = false;

    /// <summary>
    /// Parallel to data_list: index i in both lists refers to the same NPC, so Create appends to
    /// both and Clear empties both.
    /// </summary>
    private List<GameObject> Npc = new List<GameObject>();
    private List<Player_InitData> data_list = new List<Player_InitData>();

    private float deltaTime = 0f;

    /// <summary>
    /// Timer1 and TimerSpan are the deltaTime thresholds for the next normal spawn and the next
    /// reversed spawn; Create sets both to 10 seconds.
    /// </summary>
    private float Timer1 = 0;
    private float TimerSpan = 10;

    private int NumOfNPC = 0;
    /// <summary>
    /// Id for the next spawned NPC; Create resets it to 1 and each spawn coroutine increments it
    /// after activating its NPC.
    /// </summary>
    private int _id = 1;

    private List<GameObject> _notShowList = new List<GameObject>();

    public List<GameObject> ExistInScene
    {
        get { return _existInScene; }
        set { _existInScene = value; }
    }

    private List<GameObject> _existInScene = new List<GameObject>();

    public void Create(GameObject go, Player_InitData initData)
    {
        deltaTime = 0;
        
        Npc.Add(go);
        
        _isSpawn = true;
        // Every Create call resets the id, the clock and both timers, so spawn timing restarts
        // from the latest registration.
        _id = 1;
        
        Timer1 = 10;
        TimerSpan = 10;
        RaceAircraft Comp = go.AddComponent<RaceAircraft>();

        data_list.Add(initData);

        initData.index = -1;
        initData.playerInfo.id = _id;

        Comp.Init(initData);
    }

    // Update is called once per frame
    public void Update()
    {
        if (_isSpawn)
        {
            if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
            {
                if (GameInfo.StrafeMode)
                {
                    var distance = Aircraft.Self.Distance + NumOfNPC;

                    // Spawning stops once the player's distance plus NumOfNPC passes the round
                    // distance.
                    if (distance > SingletonTemplate<MySceneManager>.Instance.roundDistance)
                    {
                        return;
                    }

                    deltaTime += Time.deltaTime;
                    if (deltaTime > Timer1)
                    {
                        Timer1 += UnityEngine.Random.Range(10f, 13f);
                        GenerateNormal();
                    }

                    if (deltaTime > TimerSpan)
                    {
                        TimerSpan += UnityEngine.Random.Range(10f, 13f);
                        GenerateStrafeCoroutine();
                    }

                    // Rebasing all three clocks by 900 keeps the float values small and keeps
                    // their gaps; e.g. deltaTime 1000.5 and Timer1 1005 become 100.5 and 105.
                    if (deltaTime > 1000f)
                    {
                        deltaTime -= 900;
                        Timer1 -= 900f;
                        TimerSpan -= 900f;
                    }
                }
            }
        }
    }

    private void GenerateNormal()
    {
        // The integer Random.Range excludes its upper bound, so this is always 1 and the i * 3
        // delay passed below is 0.
        int SingleGenerateNum = UnityEngine.Random.Range(1, 2);
        float num = 1f;
        // The NPC appears 100 units behind the player on the path, or at distance 1 near the
        // start; e.g. a player at 350 gets an NPC at 250.
        if (Aircraft.Self.Distance > 100f)
        {
            num = Aircraft.Self.Distance - 100f;
        }

        for (int i = 0; i < SingleGenerateNum; i++)
        {
            int index = GetHaveNotShow();
            if (index != -1)
            {
                StartCoroutine(CreateNpc(Npc[index], data_list[index], num, i * 3));
            }
        }
    }

    private void GenerateStrafeCoroutine()
    {
        int SingleGenerateNum = UnityEngine.Random.Range(1, 2);
        float num = Aircraft.Self.Distance + NumOfNPC;

        for (int i = 0; i < SingleGenerateNum; i++)
        {
            int index = GetHaveNotShow();
            if (index != -1)
            {
                StartCoroutine(CreateHorizontalNpc(Npc[index], data_list[index], num, i * 3));
            }
        }
    }

    IEnumerator CreateNpc(GameObject npc, Player_InitData data, float distance, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        Vector3 pos = Vector3.zero;
        Quaternion quar = Quaternion.identity;
        int index = 0;
        Aircraft.Self.m_racePath.PositionFromDistance(distance, ref pos, ref quar, ref index);
        GameObject g = npc;
        g.transform.position = pos;
        g.transform.rotation = quar;

        var battle = g.GetComponent<RaceAircraft>();
        g.gameObject.SetActive(true);
        battle.SwitchPlaneID(_id, false);

        FollowPath f = g.gameObject.AddComponent<FollowPath>();
        f.Init(Aircraft.Self.m_racePath.PathNodes, index, null, false);

        battle.State = BattleState.Fly;
        _id++;
    }
    
    /// <summary>
    /// 横向攻击线的生成 如果不添加反方向NPC 只要把下面处理反方向的代码去掉就可以
    /// </summary>
    IEnumerator CreateHorizontalNpc(GameObject npc, Player_InitData data, float distance, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        //飞行方向
        Vector3 pos = Vector3.zero;
        Quaternion q = Quaternion.identity;
        int index = 0;
        // The distance is clamped to one below the path's MaxDistance so the position lookup stays
        // on the path.
        Aircraft.Self.m_racePath.PositionFromDistance(
            Mathf.Min(Aircraft.Self.m_racePath.MaxDistance - 1, distance),
            ref pos,
            ref q,
            ref index);

        GameObject g = npc;
        g.transform.position = pos;
        //反方向
        g.transform.rotation = Quaternion.LookRotation(q * Vector3.back);

        var battle = g.GetComponent<RaceAircraft>();
        g.gameObject.SetActive(true);
        battle.SwitchPlaneID(_id, true);

        FollowPath f =
            g.gameObject.AddComponent<FollowPath>();
        f.Init(Aircraft.Self.m_racePath.PathNodes, index, null, true);

        battle.State = BattleState.Fly;
        _id++;
    }

    /// <summary>
    /// 获取在argument-Npc中没被显示过的其中一个物体
    /// </summary>
    private int GetHaveNotShow()
    {
        bool allShown = true;
        _notShowList.Clear();

        int index = 0;

        while (index < Npc.Count)
        {
            if (!_existInScene.Contains(Npc[index]))
            {
                allShown = false;
                _notShowList.Add(Npc[index]);
            }

            index++;
        }

        // Also reached when Npc is empty; callers skip spawning when they get -1.
        if (allShown)
        {
            UnityEngine.Debug.Log("");
            return -1;
        }

        int random = UnityEngine.Random.Range(0, _notShowList.Count);
        int Count = Npc.IndexOf(_notShowList[random]);
        // The pick is marked as shown before its coroutine runs, so later calls won't choose it
        // again while it stays in ExistInScene.
        _existInScene.Add(Npc[Count]);

        return Count;
    }
    
    
    public void Clear()
    {
        Npc.Clear();
        data_list.Clear();
        // Stopping coroutines cancels spawns still waiting on their delay, and clearing _isSpawn
        // makes Update do nothing until the next Create.
        this.StopAllCoroutines();
        _isSpawn = false;
    }
    

    /// <summary>
    /// 获取NPC产生个数
    /// </summary>
    public int GetNPCCount()
    {
        // _id starts at 1 and rises once per finished spawn; e.g. after three spawns it is 4 and
        // this returns 3.
        return _id - 1;
    }
}
