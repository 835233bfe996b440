using System.Collections.Generic;
using Protocols;
using UnityEngine;

/// <summary>
/// Base of the skill effects (FX*). SfxManager adds one to the skill object and calls Init; the
/// effect then runs three timed phases from its SkillConfig (BeginTime, Duration, EndTime, in
/// milliseconds): begin, normal and end, each with an On*Start call and a per-frame update, and
/// destroys itself after the end phase. A normal phase of zero length lasts until the effect ends
/// itself (a bullet, a harvest). Apply hands the hit to the target's HitBy.
/// </summary>
public class FXBase : Entity
{
    public enum State
    {
        playing,
        ending,
    }

    public Unit owner;
    public Entity target;
    public string skillId;
    public SkillConfig skillConfig;
    public int level;
    public int skillIndex;
    // The skill's buffs are the BuffConfig rows "<skill id>_0" to "<skill id>_3".
    public List<BuffConfig> buffConfigs = new List<BuffConfig>();
    // Set by DestroyFx: whether the effect undoes what it changed on its owner when destroyed.
    public bool CleanUpOnDestory = true;

    protected State m_state = State.playing;
    protected float m_speed;
    // The effect follows its owner as a child of the owner's transform.
    protected bool m_isChildOfEntity;
    // The hit result is worked out by the attacker's client.
    protected bool m_calcBySponsor;
    protected bool m_targetShieldActive;

    int m_phase;
    bool m_phaseStarted;
    float m_phaseStartTime;
    float m_lastProgress;
    float m_startTime;
    bool m_escaped;
    Transform m_trackBody;
    readonly HashSet<Entity> m_applied = new HashSet<Entity>();
    readonly List<KeyValuePair<Unit, int>> m_attachedBuffers = new List<KeyValuePair<Unit, int>>();

    public FXBase()
    {
    }

    public float BeginTime
    {
        get { return skillConfig.BeginTime / 1000f; }
    }

    // Grows by DurationDelta per skill level, as the buffs do.
    public float Duration
    {
        get { return (skillConfig.Duration + skillConfig.DurationDelta * level) / 1000f; }
    }

    public float EndTime
    {
        get { return skillConfig.EndTime / 1000f; }
    }

    public float ElapsedTime
    {
        get { return Time.time - m_startTime; }
    }

    // A moving effect (a missile, a bolt) is used up by its hit, so an item it strikes takes it along.
    public bool DestroyOnAttack
    {
        get { return skillConfig != null && skillConfig.MoveSpeed > 0; }
    }

    public void Init(Unit owner, string skillId, SkillConfig skillConfig, int level, int skillIndex, List<Entity> targets)
    {
        this.owner = owner;
        this.skillId = skillId;
        this.skillConfig = skillConfig;
        this.level = level;
        this.skillIndex = skillIndex;
        if (targets != null)
        {
            target = targets.Find(e => e != null);
        }
        // A tracking skill fired without a target flies at the one its owner's sight holds.
        if (target == null && skillConfig.SightBead == (long)SightBead.Track && owner is Aircraft aircraft)
        {
            target = aircraft.Target;
        }
        for (int i = 0; i < 4; i++)
        {
            BuffConfig buff = ConfigManager.GetBuffConfig(skillId + "_" + i);
            if (buff != null)
            {
                buffConfigs.Add(buff);
            }
        }
        if (m_isChildOfEntity)
        {
            transform.SetParent(owner.transform, true);
        }
        m_startTime = Time.time;
        m_phaseStartTime = Time.time;
        InitEntity(skillId);
    }

    protected override void Update()
    {
        if (skillConfig == null)
        {
            return;
        }
        if (!m_phaseStarted)
        {
            m_phaseStarted = true;
            m_lastProgress = 0f;
            if (m_phase == 0)
                OnBeginAnimUpdateStart();
            else if (m_phase == 1)
                OnNormalAnimUpdateStart();
            else
                OnEndAnimUpdateStart();
        }
        float length = m_phase == 0 ? BeginTime : m_phase == 1 ? Duration : EndTime;
        float progress = length > 0f ? Mathf.Clamp01((Time.time - m_phaseStartTime) / length) : m_phase == 1 ? 0f : 1f;
        // The share of the remaining way covered this frame: lerping by it from the last value
        // lands exactly on the value at progress.
        float relativeProgress = m_lastProgress >= 1f ? 1f : (progress - m_lastProgress) / (1f - m_lastProgress);
        m_lastProgress = progress;
        int phase = m_phase;
        if (phase == 0)
            BeginAnimUpdate(progress, relativeProgress);
        else if (phase == 1)
            NormalUpdate(progress, relativeProgress);
        else
            EndAnimUpdate(progress, relativeProgress);
        ReportTrack();
        if (phase != m_phase || progress < 1f)
        {
            return;
        }
        if (m_phase == 2)
        {
            DestroyFx(true);
        }
        else
        {
            EnterPhase(m_phase == 0 ? 1 : 2);
        }
    }

    void EnterPhase(int phase)
    {
        if (phase == 2)
        {
            m_state = State.ending;
        }
        m_phase = phase;
        m_phaseStarted = false;
        m_phaseStartTime = Time.time;
    }

    protected virtual void OnBeginAnimUpdateStart()
    {
    }

    protected virtual void OnNormalAnimUpdateStart()
    {
    }

    protected virtual void OnEndAnimUpdateStart()
    {
    }

    protected virtual void BeginAnimUpdate(float progress, float relativeProgress)
    {
    }

    protected virtual void NormalUpdate(float progress, float relativeProgress)
    {
    }

    protected virtual void EndAnimUpdate(float progress, float relativeProgress)
    {
    }

    // Undoes what the effect changed outside its own object; runs when it is destroyed.
    protected virtual void CleanUp()
    {
    }

    /// <summary>
    /// Ends the begin phase early and goes on with the normal one.
    /// </summary>
    public void BegainAnimBreak()
    {
        if (m_phase == 0)
        {
            EnterPhase(1);
        }
    }

    /// <summary>
    /// Stops the effect: it goes straight to its end phase. A tracked aircraft hears it missed.
    /// </summary>
    public void Cancle()
    {
        if (m_state != State.playing)
        {
            return;
        }
        EndTrack(m_escaped ? TrackState.Elude : TrackState.Miss);
        EnterPhase(2);
    }

    public void CancelByShield()
    {
        m_targetShieldActive = true;
        Cancle();
    }

    // The server removed the effect.
    public void DisapearRemote()
    {
        Cancle();
    }

    // The owner finished the race.
    public void DisapearOnFinish()
    {
        Cancle();
    }

    /// <summary>
    /// Hits the entity once: its HitBy decides the result. add says the hit landed, which sets the
    /// FLY bit that lets the damage through; without it only the other bits count. A moving effect
    /// is spent on it and goes on to its end phase.
    /// </summary>
    public void Apply(Entity entity, bool add = true, EResultMask resultMask = EResultMask.All)
    {
        if (entity == null || !m_applied.Add(entity))
        {
            return;
        }
        int mask = add ? (int)resultMask | (int)EResultMask.FLY : (int)resultMask & ~(int)EResultMask.FLY;
        if (entity == target)
        {
            EndTrack(add ? TrackState.Hit : TrackState.Miss);
        }
        entity.HitBy(this, (EResultMask)mask);
        if (DestroyOnAttack && m_state == State.playing)
        {
            EnterPhase(2);
        }
    }

    // The server reported this effect's hit on the victim; the victim takes the result itself.
    public void ApplyNet(Entity victim)
    {
        if (victim == null)
        {
            return;
        }
        m_applied.Add(victim);
        if (victim == target)
        {
            EndTrack(TrackState.Hit);
        }
    }

    // A buffer whose duration is the effect's own: it is removed when the effect goes.
    public void AttachBuffer(Unit unit, int bufferIndex)
    {
        m_attachedBuffers.Add(new KeyValuePair<Unit, int>(unit, bufferIndex));
    }

    public bool IsTargetActive()
    {
        return target != null && target.gameObject.activeInHierarchy && target.IsValid();
    }

    public bool IsEscaped()
    {
        return m_escaped;
    }

    /// <summary>
    /// The unit dodged: an effect still flying at it loses it. Returns whether this effect was one.
    /// </summary>
    public bool BeEscapedBy(Unit unit)
    {
        if (m_escaped || m_state != State.playing || target != unit)
        {
            return false;
        }
        BeEscapedRemote();
        return true;
    }

    public void BeEscapedRemote()
    {
        m_escaped = true;
        EndTrack(TrackState.Elude);
    }

    /// <summary>
    /// A wing plane steps in: the effect goes for it, and the aircraft it chased hears it was
    /// intercepted.
    /// </summary>
    public void ChangeTarget(WingPlane plane)
    {
        Aircraft tracked = target as Aircraft;
        if (tracked != null && m_state == State.playing)
        {
            tracked.onTracked.Invoke(tracked, TrackState.Intercepted, -2f, this);
        }
        target = plane;
    }

    // Gives every renderer of the object its own copy of its materials, so tuning this effect's
    // colours leaves the other effects of the same skill as they are.
    public void ReplaceMaterial(GameObject go)
    {
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
        {
            r.sharedMaterial = new Material(r.sharedMaterial);
        }
    }

    // The point the effect keeps its eye on instead of its own transform.
    public void SetTrackBody(Transform body)
    {
        m_trackBody = body;
    }

    public void SendDisappearPacket(long attackerId, int attackerIndex, string attackerSkillId)
    {
        Aircraft aircraft = owner as Aircraft;
        if (aircraft != null && GameInfo.gameType == GameType.PVP)
        {
            aircraft.RequireItemDisappear(skillIndex, skillId, attackerId, attackerIndex, attackerSkillId);
        }
    }

    // Each frame an effect flying at an aircraft tells it how many seconds are left to the hit.
    void ReportTrack()
    {
        Aircraft tracked = target as Aircraft;
        if (m_state != State.playing || m_escaped || m_speed <= 0f || tracked == null || !IsTargetActive())
        {
            return;
        }
        Vector3 from = m_trackBody != null ? m_trackBody.position : transform.position;
        float seconds = Vector3.Distance(from, tracked.transform.position) / m_speed;
        TrackState state = seconds < GlobalVar.NearAttackTime ? TrackState.CouldBeEluded : TrackState.Track;
        tracked.onTracked.Invoke(tracked, state, seconds, this);
    }

    void EndTrack(TrackState state)
    {
        Aircraft tracked = target as Aircraft;
        if (m_speed > 0f && tracked != null && m_state == State.playing)
        {
            tracked.onTracked.Invoke(tracked, state, -1f, this);
        }
    }

    public void DestroyFx(bool cleanUp)
    {
        CleanUpOnDestory = cleanUp;
        m_state = State.ending;
        Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        foreach (var pair in m_attachedBuffers)
        {
            if (pair.Key != null)
            {
                pair.Key.bufferManager.RemoveBufferByIndex(pair.Value);
            }
        }
        m_attachedBuffers.Clear();
        if (skillConfig != null)
        {
            CleanUp();
        }
    }

    public override bool IsValid()
    {
        return this != null && m_state == State.playing;
    }

    // An effect can be struck by the other side's effects (a wall, an interceptor).
    public override bool IsAttackableBy(Unit attacker, bool aoe, bool prewarm)
    {
        return IsValid() && owner != null && attacker != null && owner.TeamID != attacker.TeamID;
    }

    /// <summary>
    /// Struck by another effect: this one is destroyed by it. In PVP the owner's client tells the
    /// others.
    /// </summary>
    public override bool HitBy(FXBase skill, EResultMask resultType)
    {
        if (!IsValid())
        {
            return false;
        }
        if (owner != null && (owner.IsSelfPlayer() || owner.IsAIPlayer()))
        {
            SendDisappearPacket(skill.owner.IdentID, skill.skillIndex, skill.skillId);
        }
        Cancle();
        return true;
    }

    /// <summary>
    /// The server says another effect struck this one. Returns whether the effect already ended on
    /// its own; if not, the room removes it.
    /// </summary>
    public bool HitByNet(FXBase attacker)
    {
        return !IsValid();
    }
}
