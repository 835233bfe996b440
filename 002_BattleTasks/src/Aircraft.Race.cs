/*
 * Runs one aircraft's battle lifecycle: the start sequence, race-path tracking, respawn points,
 * death, glow feedback and finishing. PreStart attaches a placement component, and StartFly
 * removes it, enables path following and seeds the respawn fields. UpdateRaceProgress and
 * RecordSafePosition both write those shared respawn position and direction fields. KillBy moves a
 * flying aircraft to Die and starts the respawn and relive coroutines. Finish reports a result
 * only in PVE games.
 */
using System;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Protocols;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngineExt;

public partial class Aircraft : Unit {
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void KillBy(Unit killer, string skillID, DeathType deathType = DeathType.NORMAL) {
    // Only a flying aircraft can die; a second kill on one already dead just logs a warning,
    // naming the killer or a fixed label when the killer is null.
    if (State != BattleState.Fly) {
      Debug.LogWarningFormat("{0} killed by {1}",
        name, killer ? killer.name : "EnergyCrystal");
      return;
    }

    State = BattleState.Die;
    // A killer that is not an Aircraft becomes null, so it gets no kill credit. onKilled fires
    // before the counters below change, so listeners see the old counts.
    m_killer = killer == null ? null : killer as Aircraft;
    onKilled.Invoke(this, killer, skillID, deathType);
    m_deaths++;
    if (m_killer != null) {
      m_killer.m_kills++;
      // A kill with no skill ID also counts as an impact for the killer.
      if (string.IsNullOrEmpty(skillID)) {
        m_killer.m_impacts++;
      }

      if (killer.IsSelfPlayer()) {
        GameMain.PlaySound(GlobalVar.AudioId.Killing, false);
      }

      if (GameInfo.gameType == GameType.PVE && skillID != "1008") {
        m_killer.Energy += (int) GlobalVar.Const.KillingEnergyCharge;
      }

      if (GlobalData.instance.firstBlood) {
        GlobalData.instance.firstBlood = false;
      }
    }

    enMind = null;
    Energy -= GlobalVar.Const.DeadEnergyLose;
    m_smokeParticle.Stop();
    StopSparks();
    m_lightning.Stop();
    GetComponent<BoxCollider>().enabled = false;
    Singleton<EffectManager>.Instance
      .ExplosionAt(transform, (this as AircraftControl).Velocity, m_instancePool, true);
    PlaySound(GlobalVar.AudioId.Dead, false);
    // The fractured model is detached before the aircraft is hidden, which keeps it out of the
    // Hide call; it is parented back afterwards.
    m_fracturedModel.transform.parent = null;
    UnityEngineExt.GameObjectExtensions.Hide(gameObject, true);
    UnityEngineExt.GameObjectExtensions.Show(m_titleObject, true);
    m_fracturedModel.transform.parent = transform;
    ResetSpeedLevel();
    foreach (FXBase fx in GetComponentsInChildren<FXBase>()) {
      fx.DestroyFx(true);
    }

    bufferManager.RemoveAllBuffer();
    // Only local non-NPC aircraft run the respawn check, and only the self player and AI players
    // relive.
    if (!IsNetPlayer() && !IsNpc()) {
      StartCoroutine(CheckRespawn());
    }

    // The aircraft that announce their relive (RequireRelive) relive here after the relive time.
    if (IsSelfPlayer() || IsAIPlayer()) {
      StartCoroutine(Relive());
    }

    // The normal-weapon coroutine is stopped and cleared so it does not keep running while the
    // aircraft is dead.
    if (m_normalWeaponRoutine != null) {
      StopCoroutine(m_normalWeaponRoutine);
      m_normalWeaponRoutine = null;
    }

    if (m_selfSkill != null && m_selfSkill.ID == "SKILL_ID") {
      OnSkill(m_selfSkill.ID, null, null);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnBufferChange(BufferState state, bool bAdd) {
    // The super-armor glow is shown only on the self player's aircraft.
    if (IsSelfPlayer() && state == BufferState.SuperArmor) {
      LuminousAnimation(bAdd ? LuminousAnimationType.HightLight : LuminousAnimationType.Stop);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LuminousAnimation(LuminousAnimationType animType) {
    float value = 0f;
    // Returns unless this is the self player or a recording is running.
    if (!IsSelfPlayer() && !GameInfo.Recoding) {
      return;
    }

    value = 0f;
    float time = 0.5f;
    // Game state overrides the requested type: super armor or any speed-up level forces
    // HightLight, otherwise full energy forces Always. For example, a Stop request while energy
    // equals MaxEnergy still starts the looping glow.
    if (HasState(BufferState.SuperArmor) || m_speedUpLevel > 0) {
      animType = LuminousAnimationType.HightLight;
    } else if (Energy == MaxEnergy) {
      animType = LuminousAnimationType.Always;
    }

    // Killing the previous tween keeps a stored looping glow from writing _fOne after the new
    // setting.
    if (m_glowTween != null) {
      m_glowTween.Kill();
    }

    switch (animType) {
      case LuminousAnimationType.HightLight:
        characterMat.SetFloat("_fOne", 2f);
        break;
      case LuminousAnimationType.Always:
        // Always tweens _fOne from 0 to 2 over 0.5 s and yoyos forever.
        m_glowTween = DOTween.To(() => value, delegate(float t) { value = t; }, 2f, time)
          .SetLoops(-1, LoopType.Yoyo).OnUpdate(delegate { characterMat.SetFloat("_fOne", value); });
        break;
      case LuminousAnimationType.Ones:
        // Ones does two yoyo loops, rising to 2 and back to 0 in about 1 s.
        DOTween.To(() => value, delegate(float t) { value = t; }, 2f, time).SetLoops(2, LoopType.Yoyo)
          .OnUpdate(delegate { characterMat.SetFloat("_fOne", value); });
        break;
      case LuminousAnimationType.Stop:
        characterMat.SetFloat("_fOne", 0f);
        break;
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void UpdateRaceProgress() {
    RacePathNew.ProgressResult progressResult = m_racePath.Progress();
    if (progressResult.correctDirection) {
      m_lastRightWayTime = Time.time;
      m_wrongWayWarned = false;
    }

    // If the aircraft last faced the right way at t=10, the warning fires once after t=12 and
    // Respawn is called after t=13.
    if (Time.time - m_lastRightWayTime > 2f && !m_wrongWayWarned) {
      onGeneralEvent.Invoke(GeneralEventType.WrongDirection);
      m_wrongWayWarned = true;
    }

    if (Time.time - m_lastRightWayTime > 3f) {
      Respawn();
    }

    Distance = m_racePath.Distance;
    // In strafe mode, a finished non-NPC aircraft counts as successful only if it earned at least
    // one star. The early return leaves the respawn fields unchanged.
    if (progressResult.finished && !IsNpc()) {
      if (GameInfo.StrafeMode) {
        Finish(SingletonTemplate<PVEGameModeManager>.Instance.GetStars() > 0);
      } else {
        Finish(true);
      }

      return;
    }

    // The projected point on the path replaces any position that RecordSafePosition sampled.
    m_respawnDirection = progressResult.projectedDirection;
    m_respawnPosition = progressResult.projectedPosition;
    if (progressResult.newLap) {
      FollowPath component = GetComponent<FollowPath>();
      if ((bool) component) {
        component.SetPathStart(m_racePath.NextNode);
      }
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void RecordSafePosition() {
    // At most one sample is taken per second. It is skipped when a solid or bound lies within 3 ×
    // BasicMaxSpeed ahead, for example 60 units at speed 20.
    if (Time.time > m_lastSafeSampleTime + 1f) {
      m_lastSafeSampleTime = Time.time;
      if (Physics.Raycast(transform.position, transform.forward, BasicMaxSpeed * 3f,
            GameLayers.SolidMask | GameLayers.BoundMask)) {
        return;
      }

      // The previous pending sample becomes the respawn point, so respawns lag one sample behind
      // the current position. The stored direction is flattened to the horizontal plane.
      m_respawnPosition = m_pendingSafePosition;
      m_respawnDirection = m_pendingSafeDirection;
      m_pendingSafePosition = transform.position;
      m_pendingSafeDirection = Vector3.ProjectOnPlane(base.transform.forward, Vector3.up).normalized;
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void PreStart() {
    // A Disconnected state is kept as it is.
    if (State != BattleState.Disconnected) {
      State = BattleState.PreStart;
    }

    if (GameInfo.subMode != GameSubMode.Strafe) {
      Game.DemoController component = gameObject
        .AddComponent<Game.DemoController>();
      component.Init(m_spawnPosition, m_spawnDirection);
    } else {
      gameObject.AddComponent<RaceSetup.RaceStartPlacer>().PlaceAtStart(m_spawnDistance);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void StartFly() {
    RestoreBaseValue();
    if (State != BattleState.Disconnected) {
      State = BattleState.Fly;
    }

    Game.DemoController component = base.gameObject
      .GetComponent<Game.DemoController>();
    Destroy(component);
    RaceSetup.RaceStartPlacer component3 = gameObject
      .GetComponent<RaceSetup.RaceStartPlacer>();
    Destroy(component3);
    if (IsSelfPlayer()) {
      CameraControl.Instance.Follow(base.transform);
    }

    FollowPath component4 = gameObject.GetComponent<FollowPath>();
    if (component4 != null) {
      component4.enabled = true;
    }

    // Resetting the right-way time here stops an instant wrong-way warning or respawn at takeoff.
    m_respawnPosition = m_pendingSafePosition = base.transform.position;
    m_respawnDirection = m_pendingSafeDirection = base.transform.forward;
    m_lastRightWayTime = Time.time;
    if (m_selfSkill != null) {
      // CD is in milliseconds, so a CD of 5000 makes the skill ready 5 s after takeoff.
      m_selfSkillReadyTime = Time.time + m_selfSkill.CD / 1000f;
    }

    // The local variable shadows the transform property and holds the child named "Road", which is
    // destroyed when present.
    Transform transform = this.transform.Find("Road");
    if ((bool) transform) {
      Destroy(transform.gameObject);
    } else {
      Debug.LogWarningFormat("乘员退出的船没位置 {0}", Name);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Finish(bool ok) {
    if (GameInfo.gameType == GameType.PVE) {
      // The post-increment means the first finish passes 0 to DoFinish.
      DoFinish(ok, m_finishCount++);
      Singleton<BattleRoom>.Instance.PVEFinish(this, ok);
      if (IsSelfPlayer()) {
        Debug.Log("读取最后结果: " + Distance + "-" + Deaths + "-" + Kills + "-" + Impact + "-" + Escape +
                  "-" + Rank + "-" + TotleTime);
      }
    }
  }
}
