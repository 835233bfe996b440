using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Protocols;
using UnityEngine;
using UnityEngineExt;

using Random = UnityEngine.Random;

public partial class Aircraft : Unit
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoFinish(bool ok, int rank)
    {
        // Finishing happens once: any state at or past Finish means a result was already applied,
        // so a second call only logs and returns.
        if (State >= BattleState.Finish)
        {
            Debug.LogFormat("UnityAircraft::Results({0}) ok = {1}, state = {2}", name, ok, State);
            return;
        }

        if (IsSelfPlayer())
        {
            MySceneManager.PowerUpManager.GetSkillProbability();
            if (ok)
            {
                GameMain.PlayBackgroundMusic(GlobalVar.AudioId.Win);
            }
            else
            {
                GameMain.PlayBackgroundMusic(GlobalVar.AudioId.Lose);
            }
            OverloadFactor = 1f;
        }

        if (ok)
        {
            // In Knockout the rank passed in is ignored and the existing Rank is kept.
            if (GameInfo.subMode != GameSubMode.Knockout)
            {
                Rank = rank;
            }
            // Rank 0 is the winner, so only a finishing aircraft holding rank 0 is stored in
            // bestMaker.
            if (Rank == 0)
            {
                bestMaker = this;
            }
            State = BattleState.Finish;
            Debug.LogFormat("UnityAircraft::Finish({0})", name);
        }
        else if (GameInfo.subMode == GameSubMode.Knockout)
        {
            State = BattleState.Knockout;
        }
        else
        {
            State = BattleState.NotFinish;
            Debug.LogFormat("UnityAircraft::NotFinish({0})", name);
        }

        // In single-player games the finish time is taken from the server clock relative to the
        // room's begin time; SetResult later overwrites it with result.total_time.
        if (GameInfo.gameType == GameType.Single)
        {
            m_totalTimeMs = Singleton<PlayerManager>.Instance.ServerTime - Singleton<BattleRoom>.Instance.GameBeginTime;
        }

        FXBase[] fXBase = this.GetComponentsInChildren<FXBase>();
        foreach (FXBase item in fXBase)
        {
            item.DisapearOnFinish();
        }
        bufferManager.RemoveAllBuffer();
        // Every collider under the aircraft is switched off so a finished aircraft takes no
        // further hits; Respawn turns the BoxCollider back on.
        Collider[] components = GetComponentsInChildren<Collider>();
        for (int i = 0; i < components.Length; i++)
        {
            components[i].enabled = false;
        }

        // Picker and Knockout always keep a FollowPath. When one is added here, the race path is
        // first moved to the current Distance so the follower starts from the aircraft's present
        // spot.
        if (GameInfo.subMode == GameSubMode.Picker || GameInfo.subMode == GameSubMode.Knockout)
        {
            FollowPath follower = gameObject.GetComponent<FollowPath>();
            if (!follower)
            {
                follower = gameObject.AddComponent<FollowPath>();
                m_racePath.SetDistance(Distance);
                follower.Init(m_racePath.PathNodes, m_racePath.NextNode);
            }
            // Only the local aircraft that lost a knockout is held in place after the battle;
            // other aircraft keep following the path.
            if (GameInfo.subMode == GameSubMode.Knockout && this == Self && !ok)
            {
                follower.StayAfterBattle();
            }
        }
        else if (ok)
        {
            // A winner in the other modes drops its FollowPath so that the finishing-path
            // component added below is the only thing moving it.
            FollowPath component = gameObject.GetComponent<FollowPath>();
            if (component)
            {
                UnityEngine.Object.Destroy(component);
            }
            TrainingScene.BenchMark componet = this.gameObject.AddComponent<TrainingScene.BenchMark>();
            componet.BuildPath(m_racePath);
        }
        else
        {
            FollowPath follower = gameObject.GetComponent<FollowPath>();
            if (!follower)
            {
                follower = gameObject.AddComponent<FollowPath>();
                m_racePath.SetDistance(Distance);
                follower.Init(m_racePath.PathNodes, m_racePath.NextNode);
            }
            if (this == Self)
            {
                follower.StayAfterBattle();
            }
        }

        if (IsSelfPlayer())
        {
            EndlessTerrain.SetSpecialVisiblity(MapSpecialType.FreeWind, false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Formation()
    {
        // The finishing-path component is removed before the formation step, and any slow motion
        // is reset to normal speed even if the state check below returns early.
        TrainingScene.BenchMark componet = this.gameObject.GetComponent<TrainingScene.BenchMark>();
        GameObject.Destroy(componet);
        if (Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }

        if (State != BattleState.Finish)
        {
            return;
        }

        // Only the local player flies the looping formation path from node 1; every other finished
        // aircraft is hidden.
        State = BattleState.EndFormation;
        if (IsSelfPlayer())
        {
            RacePath.SetLoopback(true);
            FollowPath follower = gameObject.GetComponent<FollowPath>();
            if (!follower)
            {
                follower = gameObject.AddComponent<FollowPath>();
            }
            follower.Init(m_racePath.PathNodes, 1);
            StartCoroutine(FinishRoutine());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator FinishRoutine()
    {
#if OTHER_PROGRAM
        // Written against another program's staged races (StageInfo, RoomManager) that this game
        // does not hold; left out.
        if (GameInfo.subMode == GameSubMode.Normal && IsSelfPlayer())
        {
            // In Normal mode the routine waits frame by frame while the current stage began
            // earlier than the elapsed game time. It stops early once the room reports that this
            // player's free-wind phase has ended.
            while (StageInfo.Current != null && StageInfo.Current.BeginTime < Time.time - Singleton<BattleRoom>.Instance.GameBeginTime)
            {
                yield return null;

                bool isFreeWind = MySceneManager.RoomManager.GetPlayerFreeWindEnd(Singleton<PlayerManager>.Instance.PlayerID);
                if (isFreeWind)
                {
                    break;
                }
            }
        }
#endif
        yield break;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Vector3 RandomOffset()
    {
        // Each axis gets a magnitude from an integer range with an upper bound that is excluded
        // (5–9, 3–7, 5–9) and a random sign. For example, x can be -7 or 7 but never 0.
        return new Vector3(Random.Range(5, 10) * (Random.Range(0, 2) != 0 ? -1 : 1), Random.Range(3, 8) * (Random.Range(0, 2) != 0 ? -1 : 1), Random.Range(5, 10) * (Random.Range(0, 2) != 0 ? -1 : 1));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetResult(BattleResult result)
    {
        // A total_time above 0 counts as a successful finish. An aircraft that has already
        // finished only takes the reported rank into m_rank and does not run the finish logic
        // again.
        if (State < BattleState.Finish)
        {
            DoFinish(result.total_time > 0, result.rank);
        }
        else
        {
            m_rank = result.rank;
        }

        m_totalTimeMs = result.total_time;
        m_kills = result.kill;
        m_deaths = result.death;
        m_impacts = result.impact;
        m_escapes = result.escape;

        Debug.LogFormat("Kill({0}) {1} Death={2} {3} Impact={4} {5} Escape={6} {7}", m_kills, result.kill, m_deaths, result.death, m_impacts, result.impact, m_escapes, result.escape);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_wingPlanes != null && m_wingPlanes.Count > 0)
        {
            foreach (var item in m_wingPlanes)
            {
                if (item)
                {
                    Destroy(item.gameObject);
                }
            }
        }

        // Preview aircraft stop here, so the references, tween, shadow and lighting receivers
        // below are only released in a real game.
        if (GameInfo.PreviewMode)
        {
            return;
        }

        characterMat = null;
        m_materials = null;
        m_shadowMaterial = null;
        m_lightning.material = null;

        if (m_glowTween != null)
        {
            m_glowTween.Kill();
        }

        m_instancePool.CleanUp(true);
        m_instancePool = null;

        UnityEngineExt.ShadowManager.RemoveReceiver(this.gameObject);
        UnityEngineExt.ShadowManager.RemoveReceiver(m_shadow);
        UnityEngineExt.IndirectLightManager.RemoveReceiver(this.gameObject);

        // From the end: each call takes its entry out of the list.
        for (int i = m_alternateShots.Count - 1; i >= 0; i--)
        {
            RemoveReceiver(m_alternateShots[i]);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator CheckRespawn()
    {
        while (true)
        {
            // The inner loop runs only after more than a second past m_selfSkillReadyTime has elapsed since
            // m_lastRightWayTime. Once the aircraft is Finish or NotFinish, m_lastRightWayTime is reset to the
            // current time, which ends the loop.
            while (Time.time - m_lastRightWayTime > m_selfSkillReadyTime + 1)
            {
                if (State < BattleState.Finish && State != BattleState.NotFinish)
                {
                    yield return null;
                }
                else
                {
                    m_lastRightWayTime = Time.time;
                }
            }
            yield return null;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Respawn()
    {
        Respawn(m_respawnPosition, m_respawnDirection);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Respawn(Vector3 position, Vector3 direction)
    {
        m_respawnPosition = position;
        m_respawnDirection = direction;
        Quaternion rotation = Quaternion.LookRotation(direction, Vector3.up);
        transform.position = position;
        transform.rotation = rotation;

        gameObject.Show();

        var collider = GetComponent<BoxCollider>();
        collider.enabled = true;

        var follow = GetComponent<FollowPath>();
        if (follow)
        {
            follow.SetPathStart(m_racePath.NextNode);
        }

        // Only an aircraft respawning from Die gets the invincibility buffer. The constant is in
        // milliseconds, so 3000 gives 3 seconds.
        if (State == BattleState.Die)
        {
            bufferManager.CreateStateBuffer(BufferState.Invincible, GlobalVar.Const.RespawnInvincibleTime / 1000f);
        }

        m_lastRightWayTime = Time.time;
        Reset();

        if (IsSelfPlayer() || IsAIPlayer())
        {
            RequireRelive(m_respawnPosition, m_respawnDirection);
        }

        // The skill cooldown restarts from the respawn time. For example, a CD of 5000 ms gives
        // m_selfSkillReadyTime = now + 5 s.
        if (m_selfSkill != null && m_selfSkill.ID != Const.s_keepCooldownSkillID)
        {
            m_selfSkillReadyTime = Time.time + m_selfSkill.CD / 1000f;
        }

        m_playUfoShieldSound = true;
    }
}
