/*
 * Runs an aircraft's per-frame battle behaviour: effects and sound each frame, energy, skills and
 * race progress while flying, and follow-up of attached parts after movement. It also handles
 * trigger pickups of speed rings and power-ups, boost gear changes, and the start and stop of
 * weapon coroutines. Shoot starts coroutines that are tracked in per-weapon fields, and each
 * coroutine clears its own field when it ends. GetWingplane and GetWingSkillFactor read the two
 * wing planes only when the own skill id is "1004".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.Events;
using UnityEngineExt;
using Protocols;

public partial class Aircraft : Unit {

    // Update is called once per frame
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Update()
    {
        base.Update();
        UpdateHighLight();

        // In preview mode only the base update and the highlight run, so no trail, sound pitch,
        // energy or skill logic changes.
        if (GameInfo.PreviewMode) return;

        ShowFlag(false);
        RecordSafePosition();
        LateUpdateSpark();
        LateUpdateLight();
        PlayTrail();

        // Waves are throttled to at most one per 0.1 seconds of game time, not one per frame.
        if (Time.time - m_lastWaveTime > 0.1f)
        {
            PlayWave();
            m_lastWaveTime = Time.time;
        }

        // Pitch follows throttle at half scale, so a throttle of 1 gives a pitch of 0.5.
        m_audio.pitch = m_throttle * 0.5f;

        // Everything after this point needs the flying state; energy, skills and race progress
        // stay frozen in any other state.
        if (State != BattleState.Fly) return;

        base.Update();

        ManageEnergy();
        // Only the locally controlled, non-NPC aircraft updates its own skill here.
        if (!IsNetPlayer() && !IsNpc())
        {
            if (GameInfo.subMode == GameSubMode.GuideMatrix) { UpdateSelfSkill(); }
            else { UpdateSelfSkill(); }
        }
        UpdateRaceProgress();
    }

    // Update is called once per frame
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void LateUpdate()
    {
        WxEKC0sWqK();
    }

    // The shadow, the wing parts and the visibility follow the aircraft once it has moved.
    void WxEKC0sWqK()
    {
        // Runs in LateUpdate so these follow the transform after all Update calls have moved the
        // aircraft this frame.
        LateUpdateTransform();
        LateUpdateWing();
        LateUpdateBoneRenderer();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetWingPlaneIndex(WingPlane wing)
    {
        // Returns -1 when the wing plane is not one of this aircraft's wing planes.
        if (m_wingPlanes.Contains(wing))
        {
            return m_wingPlanes.IndexOf(wing);
        }
        return -1;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnTriggerEnter(Collider other)
    {
        if (State != BattleState.Fly) return;

        // Network players are skipped, so pickups for them are not applied on this side.
        if (IsNetPlayer())
            return;

        if (other.gameObject.layer == GameLayers.SpeedUpLayer)
        {
            if (IsSelfPlayer())
            {
                PlaySound(GlobalVar.AudioId.SpeedUp, false);
                Singleton<EffectManager>.Instance.SetScreenEffect(ScreenEffectType.Enhance, new Color(0.5f, 0.5f, 1f) * 0.1f, 0.3f);
            }
            // Appending the frame count to the ring name gives each pass a distinct buffer name.
            // The boost percent is divided by 100 and the ring time is converted from milliseconds
            // to seconds.
            bufferManager.CreateSpeedUpBuffer(other.name + Time.frameCount, GlobalVar.Const.BoostOverloadPercent1 / 100f, GlobalVar.Const.SpeedRingTime / 1000.0f);
        }
        else if (other.gameObject.layer == GameLayers.PowerUpLayer)
        {
            if (GameInfo.subMode == GameSubMode.BoostOverLoad)
                return;

            FXHarvest harvest;
            // A second pickup within one second of the last timed one is not eaten; its harvest
            // effect is destroyed instead.
            if (Time.time - m_lastPickupTime < 1)
            {
                harvest = other.GetComponent<FXHarvest>();
                if (harvest != null)
                {
                    harvest.Destory();
                }
                return;
            }

            // Objects whose names start with "Powerup" do not reset the pickup timer, so they
            // never block a following pickup.
            if (!other.gameObject.name.StartsWith("Powerup"))
            {
                m_lastPickupTime = Time.time;
            }

            if (IsSelfPlayer())
                GameMain.PlaySound(GlobalVar.AudioId.PowerUp, false);

            // The object name is passed on so the power-up manager can tell which power-up was
            // taken.
            MySceneManager.PowerUpManager.Eat(this, other.gameObject.name);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnRingTrigger(Collider ring)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetDistanceRank()
    {
        // The gap is measured from the first aircraft in the room list. A negative gap clamps to
        // rank 0.
        var dis = Singleton<BattleRoom>.Instance.m_aircrafts[0].Distance - Distance;
        // Example: with a gap of 300 and a factor of 600, 300/600*7 is 3.5, which rounds up to
        // rank 4. The result is then limited to the range 0 to 7.
        var rank = (int)Mathf.Ceil(dis / GlobalVar.Const.PowerUpDisFactor * 7);

        return Mathf.Clamp(rank, 0, 7);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool OverLoad()
    {
        // With no energy the boost fails. Once the second gear is reached, it reports success
        // without raising the level further.
        if (Energy <= 0)
        {
            return false;
        }
        if (m_speedUpLevel >= SpeedUpType.SecondGear)
        {
            return true;
        }

        LuminousAnimation(LuminousAnimationType.HightLight);

        m_speedUpLevel++;

        if (m_speedUpLevel == SpeedUpType.FirstGear && IsSelfPlayer())
        {
            m_boostSoundId = GameMain.PlaySound(GlobalVar.AudioId.Boost1, false);
            if (GameInfo.gameType == GameType.PVE)
            {
                // The channel values are divided by 255 to bring them into Unity's 0 to 1 colour
                // range, then scaled to 20% strength.
                Singleton<EffectManager>.Instance.SetScreenEffect(ScreenEffectType.Enhance, new Color(240, 130, 0, 255) / 255.0f * 0.2f, 0.5f);
            }
        }
        if (m_speedUpLevel == SpeedUpType.SecondGear && IsSelfPlayer())
        {
            // The first-gear boost sound fades out over half a second before the second-gear sound
            // starts.
            GameMain.StopSound(m_boostSoundId, 0.5f);
            m_boostSoundId = GameMain.PlaySound(GlobalVar.AudioId.Boost2, false);
            if (GameInfo.gameType == GameType.PVE)
            {
                Singleton<EffectManager>.Instance.SetScreenEffect(ScreenEffectType.Enhance, Color.cyan * 0.2f, 0.5f);
            }
        }

        // In PVP the new level is sent through RequireTurbo and the local level is put back by
        // one, so the gear itself is not raised here.
        if ((IsSelfPlayer() || IsAIPlayer()) && GameInfo.gameType == GameType.PVP)
        {
            RequireTurbo((int)m_speedUpLevel);
            m_speedUpLevel--;
        }

        onActionEvent.Invoke(TaskID.GuideSpeedUP);
        return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void PlayFireworks(string id)
    {

    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void StartSparks(float duration = -1)
    {
        // A negative duration, the default, makes sparks last until StopSparks is called.
        if (duration < 0)
            m_sparkEndTime = float.PositiveInfinity;
        else
            m_sparkEndTime = Time.time + duration;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void StopSparks()
    {
        // Setting the end time to 0 puts it in the past, which ends the sparks.
        m_sparkEndTime = 0;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void StartBurning(Color tintColor)
    {
        m_fracturedModel.SetActive(true);
        // The fractured model needs an AnimationParameter and a MeshRenderer, or these calls fail.
        var anim = m_fracturedModel.GetComponent<AnimationParameter>();

        anim.tintColor = tintColor;
        var mat = m_fracturedModel.GetComponent<MeshRenderer>().material;
        anim.TuneMaterialTintColor(mat, AnimationParameter.ColorBlendMode.Override);

        anim.TuneGameObjectActivation(m_fracturedModel);
        anim.TuneTransformScale(m_fracturedModel.transform);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void StartLightning(float duration)
    {
        m_lightning.Play(duration);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool Shoot(ShootType shootType, Unit customTarget = null, bool on = true, int AI = 1)
    {
        if (State != BattleState.Fly) return false;

        // An imprisoned aircraft cannot start or stop any weapon.
        if (HasState(BufferState.Imprisoned)) return false;

        switch (shootType)
        {
            case ShootType.Left:
                if (!on)
                {
                    if (m_leftWeaponRoutine != null)
                    {
                        StopCoroutine(m_leftWeaponRoutine);
                        m_leftWeaponRoutine = null;
                    }
                }
                else
                {
                    // A new left burst coroutine is started on every call with on set, and its
                    // handle replaces any earlier one.
                    m_leftWeaponRoutine = StartCoroutine(LeftWeaponRoutine(customTarget, AI));
                }
                break;
            case ShootType.Normal:
                if (!on)
                {
                    if (m_normalWeaponRoutine != null)
                    {
                        StopCoroutine(m_normalWeaponRoutine);
                        m_normalWeaponRoutine = null;
                    }
                }
                else if (m_normalWeaponRoutine == null)
                {
                    m_normalWeaponRoutine = StartCoroutine(NormalWeaponRoutine(customTarget));
                }
                // The normal weapon reports true whether it was started, stopped or already
                // running; the left and right cases report false.
                return true;
            case ShootType.Right:
                if (!on)
                {
                    if (m_rightWeaponRoutine != null) StopCoroutine(m_rightWeaponRoutine);
                    m_rightWeaponRoutine = null;
                }
                else
                {
                    m_rightWeaponRoutine = StartCoroutine(RightWeaponRoutine(customTarget, AI));
                }
                break;
            default:
                Debug.LogErrorFormat("Can't handle shoot type {0}", shootType);
                break;
        }
        return false;
    }
    // AI is the number of shots in the burst: one for a player, more for a stronger AI.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Diagnostics.DebuggerHiddenAttribute]
    IEnumerator LeftWeaponRoutine(Unit customTarget, int AI)
    {
        // The post-decrement runs the loop at most AI times: AI of 3 gives up to three shots. The
        // burst ends early when the slot turns off or fails verification.
        while (AI-- > 0 && m_leftSkillSlot.On && m_leftSkillSlot.Verify(false))
        {
            OnSkill(m_leftSkillSlot.Id, customTarget, null);
            m_leftSkillSlot.Use();
            // The pause after each shot is the slot's cooldown, so the field is cleared only after
            // the last cooldown has passed.
            yield return new WaitForSeconds(m_leftSkillSlot.CD);
        }
        m_leftWeaponRoutine = null;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Diagnostics.DebuggerHiddenAttribute]
    IEnumerator RightWeaponRoutine(Unit customTarget, int AI)
    {
        // Follows the same burst rules as the left weapon, using the right skill slot.
        while (AI-- > 0 && m_rightSkillSlot.On && m_rightSkillSlot.Verify(false))
        {
            OnSkill(m_rightSkillSlot.Id, customTarget, null);
            m_rightSkillSlot.Use();
            yield return new WaitForSeconds(m_rightSkillSlot.CD);
        }
        m_rightWeaponRoutine = null;
    }


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Diagnostics.DebuggerHiddenAttribute]
    IEnumerator TargetWeaponRoutine(Unit target)
    {
        return FireAlternateShots(target);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    WingPlane GetWingplane()
    {
        if (SelfSkillID != "1004")
        {
            return null;
        }
        if (m_wingPlanes == null || m_wingPlanes.Count != 2)
        {
            return null;
        }

        // The flag chooses which wing plane is tried first. Whenever a plane is returned, the flag
        // flips. Example: with the flag true, plane 0 is tried first; if it is usable, it is
        // returned and the next call tries plane 1 first.
        int first = m_pickFirstWingman ? 0 : 1;
        int second = m_pickFirstWingman ? 1 : 0;

        if (m_wingPlanes[first].SkillEnable)
        {
            m_pickFirstWingman = !m_pickFirstWingman;
            return m_wingPlanes[first];
        }
        if (m_wingPlanes[second].SkillEnable)
        {
            m_pickFirstWingman = !m_pickFirstWingman;
            return m_wingPlanes[second];
        }
        return null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    float GetWingSkillFactor()
    {
        int disabled = 0;

        if(SelfSkillID == null)
        {
            return 1;
        }
        else if (SelfSkillID == "1004" && m_wingPlanes != null && m_wingPlanes.Count == 2 && CameraControl.Instance.Backward)
        {
            foreach (var s in m_wingPlanes)
            {
                if (!s.SkillEnable)
                    disabled++;
            }
            if(disabled == 1)
            {
                return 2;
            }
        }
        return 1;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Diagnostics.DebuggerHiddenAttribute]
    IEnumerator NormalWeaponRoutine(Unit customTarget)
    {
        return TriggerTimeLimit(customTarget);
    }
}
