using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Protocols;
using UnityEngineExt;

public partial class BattleRoom : Singleton<BattleRoom> {

    public IEnumerator CreateAircraft(PlayerBattleInfo item, int index, bool enemy) {
        var initData = new Player_InitData();
        initData.config = ConfigManager.GetAircraftConfig(item.aircraft_info.aircraft_id);
        initData.playerInfo = item;
        var distance = 7;
        // Slots for up to eight aircraft; an index of 8 or more throws IndexOutOfRange.
        var offsets = new Vector3[] {
            new Vector3(-1f, 0f, 0f),
            new Vector3(1f, 0f, 0f),
            new Vector3(-2f, 1f, 0f),
            new Vector3(2f, 1f, 0f),
            new Vector3(-2f, -1f, 0f),
            new Vector3(2f, -1f, 0f),
            new Vector3(-3f, 0f, 0f),
            new Vector3(3f, 0f, 0f)
        };
        // Offsets are in formation slots scaled by distance, so index 3 spawns at (14, 7, 0) in
        // the spawn point's local space.
        initData.spawnPos = MySceneManager.RacePath.SpawnPoint.TransformPoint(offsets[index] * distance);
        initData.spawnDirection = MySceneManager.RacePath.SpawnPoint.forward;
        // Each index starts 100 further along the track, so index 2 has a spawnDistance of 200.
        initData.spawnDistance = index * 100;
        initData.state = BattleState.NotStart;
        initData.index = index;
        initData.enemy = enemy;
        // The position and state are filled in first, but nothing is loaded or spawned without a
        // config.
        if (initData.config == null) yield break;

        var req = UnityEngineExt.AssetManager.LoadAsync(initData.config.ModelPath + Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(41660));
        yield return req;
        if (req.asset == null) yield break;

        var player = GameObject.Instantiate(req.asset) as GameObject;
        if (this.m_localBattleBird == null) this.m_localBattleBird = new GameObject("m_localBattleBird");
        player.transform.parent = this.m_localBattleBird.transform;
        player.name = initData.playerInfo.name;

        // Gives this instance its own material, so painting one aircraft does not recolour the
        // others sharing the model.
        player.GetUniqueMaterial();
        var skin = player.AddComponent<AircraftSkin>();
        var aircraftInfo = initData.playerInfo.aircraft_info;
        skin.SetPaint(aircraftInfo.aircraft_id, aircraftInfo.paint, aircraftInfo.color);
        // The skin component is only needed to apply the paint once, so it is removed right after
        // SetPaint.
        GameObject.Destroy(skin);

        AircraftControl p = null;
        // Kept inactive until Init has run, so the added components do not start with empty init
        // data.
        player.SetActive(false);

        if (initData.playerInfo.id == Singleton<PlayerManager>.Instance.PlayerID) {
            p = player.AddComponent<PlayerAircraft>();
            this.m_control = p;
            Aircraft.SetSelf((PlayerAircraft)p);
            player.tag = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(322);
        } else if (GameInfo.gameType == GameType.PVE) {
            if (GameInfo.StrafeMode) {
                NpcManager.Instance.Create(player, initData);
            } else if (GameInfo.subMode != GameSubMode.REMOTE_GUARD) {
                p = player.AddComponent<AircraftControl>();
                player.AddComponent<AircraftAI>();
            }
        } else {
            PlayerBattleInfo owner = null;
            foreach (var one in SingletonTemplate<MySceneManager>.Instance.playerList)
            {
                if (one.id == Singleton<PlayerManager>.Instance.PlayerID) {
                    owner = one;
                    break;
                }
            }

            // AI planes listed in the local player's OwnerAIPlanes are simulated on this client,
            // others are only mirrored.
            if (owner != null && owner.OwnerAIPlanes.Contains(item.id)) {
                p = player.AddComponent<AircraftControl>();
                player.AddComponent<AircraftAI>();
            } else {
                // A non-owned remote aircraft is flagged as not AI and driven by DummyAircraft
                // rather than a local AI.
                initData.playerInfo.isAI = false;
                p = player.AddComponent<AircraftControl>();
                player.AddComponent<DummyAircraft>();
            }
        }

        // Strafe-mode NPCs and REMOTE_GUARD enemies get no AircraftControl, so they are never
        // added to the aircraft lists.
        if (p != null) {
            p.Init(initData);
            player.SetActive(true);
            // Both lists get the same aircraft, so m_aircraftsUnsorted keeps the spawn order.
            m_aircraftsUnsorted.Add(p);
            m_aircrafts.Add(p);
        }
    }

    public IEnumerator SetupTurrets() {
        var turrets = MySceneManager.RacePath.Turrets;
        var pools = new Dictionary<GameObject, InstancePool>();
        for(int i = 0; i < turrets.Count; i++)
        {
            var turret = turrets[i];
            string type;
            string prefabName = "";
            if (turret.name.StartsWith("GunTurret")) {
                type = "GunTurret";
                prefabName = "GunTurret";
            } else if (turret.name.StartsWith("ImplosionTurret")) {
                type = "ImplosionTurret";
                prefabName = "ImplosionTurret";
            } else if (turret.name.StartsWith("MissleTurret")) {
                type = "MissleTurret";
                prefabName = "MissleTurret";
            } else {
                Debug.LogErrorFormat("unk turret: {0}", turret.name);
                // Unknown turret names are logged and left in the scene as they are.
                continue;
            }

            var req = UnityEngineExt.AssetManager.LoadAsync("Prefabs/Turrets/" + type + "_LOD0");
            yield return req;


            var go = GameObject.Instantiate<GameObject>(req.asset as GameObject);
            turret.gameObject.ReplaceWith(go);
            var block = go.GetComponent<Turret>();
            // Each placed turret starts disabled.
            block.enabled = false;

            GameObject prefab = AssetManager.Load<GameObject>(string.Format("Prefabs/GO/Damage_{0}", type));

            // Turrets of the same type share one damage-effect pool, created with 5 instances.
            if (!pools.TryGetValue(prefab, out var pool))
            {
                pool = new InstancePool(prefab, 5);
                pools.Add(prefab, pool);
            }
            block.Init(prefabName, pool);

            m_turrets.Add(block);
        }
    }

    IEnumerator SetupDummyTest(Aircraft aircraft) {
        var dummy = aircraft.gameObject.GetComponent<DummyTest>();
        if (dummy == null)
            dummy = aircraft.gameObject.AddComponent<DummyTest>();
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0f));
    }

    IEnumerator SetupKeeper() {
        var req = UnityEngineExt.AssetManager.LoadAsync("Prefabs/Weapons/Keeper/KeeperHidden");
        yield return req;
        if (req.asset == null)
        {
            Debug.LogError("No Keeper!");
            yield break;
        }

        var go = GameObject.Instantiate(req.asset) as GameObject;
        // The keeper is placed at the first path node, so the path needs at least one node.
        go.transform.position = MySceneManager.RacePath.PathNodes[0].position;
        yield return go;
        // Kept hidden until it is enabled elsewhere.
        go.SetActive(false);
        this.m_Keeper = go.AddComponent<Keeper>();
    }

#if OTHER_PROGRAM
    // Written against another program's campaign and network API (CampaignManager, MyNetworkManger,
    // UIEndGame, Mission, SceneKey) that this game does not hold; nothing calls it. Left out.
    /// <summary>
    /// battle reset and init
    /// </summary>
    public void DoInit() {
        if (GameInfo.IsPVE())
        {
            var config = CampaignManager.Instance.currentCampaign;

            ReqSingleGameStart req = new ReqSingleGameStart();
            req.id = config.id;
            req.sub_mode = (int)GameInfo.subMode;
            MyNetworkManger.Instance.ReqCampaignStart(req, ack =>
            {
                // The PVE scene only starts once the server accepts the request; on any error
                // nothing happens here.
                if (ack.error_code == BattleError.NoError)
                {
                    SingletonTemplate<MySceneManager>.Inst().StartPVE(config);
                }
            });
        }

        
    }

    /// <summary>
    /// battle over, save result, clear
    /// </summary>
    public void EndBattle() { 
        if (GameInfo.IsPVE())
        {
            ReqSingleGameEnd req = new ReqSingleGameEnd();
            // Needs the player's aircraft from CreateAircraft; throws if it was never spawned.
            req.is_win = this.m_control.Win;
            Aircraft targetAircraft = Aircraft.GetSelf<PlayerAircraft>();
            Mission mission = Mission.Get(SceneKey.Battle);

            MyNetworkManger.Instance.ReqCampaignEnd(req, ack =>
            {
                // The end panel and clearing wait one second after the server answers.
                DOVirtual.DelayedCall(1f, delegate {
                    UIEndGame.Instance.OpenPanel(ack);
                    this.DoClear();
                });
            });
            return;
        }
    }
#endif
}
