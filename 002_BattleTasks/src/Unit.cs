/*
 * Abstract base for battle units. InitUnit sets identity, type, team and enemy flag, and builds
 * the buffer manager, sfx manager and audio pool; Update, the sound methods and OnDestroy all use
 * these, so InitUnit must run first. Per-property flat and percent modifiers accumulate in two
 * dictionaries, and BufferedValue applies them to base values. Buffer states are bits in one
 * integer, and a listener event fires whenever a bit is set or cleared. IsAttackableBy combines
 * team, stealth, scouting by the attacker's team and invincibility.
 */
using Google.Protobuf.Collections;
using Protocols;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngineExt;

public abstract class Unit : Entity
{
  private long m_identID;
  private PlaneType m_type;
  private long m_team;
  private bool m_enemy;

  public BufferManager bufferManager;
  public SfxManager sfxManager;

  private AudioSourcePool m_audioSourcePool;

  /// <summary>
  /// Flat bonuses, summed per property name.
  /// </summary>
  private Dictionary<string, int> m_effectMixValues = new Dictionary<string, int>();

  /// <summary>
  /// Percent bonuses as fractions, so 0.5 adds half the base value in BufferedValue.
  /// </summary>
  private Dictionary<string, float> m_effectMixPercents = new Dictionary<string, float>();

  /// <summary>
  /// Bitmask of BufferState flags, set by SetState and cleared by RemoveState.
  /// </summary>
  private int m_bufferState = 0;

  public Unit.BufferStateChangedEvent onBuferStateChanged = new Unit.BufferStateChangedEvent();

  protected void InitUnit(string name, long identID, PlaneType type, long team, bool enemy)
  {
    this.InitEntity(name);
    this.m_identID = identID;
    this.m_type = type;
    this.m_team = team;
    this.m_enemy = enemy;
    this.bufferManager = new BufferManager(this);
    this.sfxManager = new SfxManager(this);
    // The pool has 4 sources, and its second argument is true for every unit except the self
    // player.
    this.m_audioSourcePool = new AudioSourcePool(4, !this.IsSelfPlayer(), this.gameObject);
  }

  public long IdentID
  {
    get
    {
      return this.m_identID;
    }
  }

  public int PlaySound(string soundPath, bool loop = false)
  {
    return this.m_audioSourcePool.Play(soundPath, loop);
  }

  public void StopSound(int id, float fadetime = 0)
  {
    this.m_audioSourcePool.Stop(id, fadetime);
  }

  public bool IsSoundPlaying(int id)
  {
    return this.m_audioSourcePool.IsSoundPlaying(id);
  }

  public PlaneType GetPlayerType()
  {
    return this.m_type;
  }

  /// <summary>
  /// Only a net unit in a PVP game is changed, and it becomes aiPlayer; any other type or game type
  /// is left as it is.
  /// </summary>
  public void SetPlayerTypePVP()
  {
    if (GameInfo.gameType != GameType.PVP || this.m_type != PlaneType.net)
      return;
    this.m_type = PlaneType.aiPlayer;
  }

  public bool IsSelfPlayer()
  {
    return this.GetPlayerType() == PlaneType.self;
  }

  public bool IsAIPlayer()
  {
    return this.GetPlayerType() == PlaneType.aiPlayer;
  }

  public bool IsNpc()
  {
    return this.GetPlayerType() == PlaneType.npc;
  }

  public bool IsNetPlayer()
  {
    return this.GetPlayerType() == PlaneType.net;
  }

  public long TeamID
  {
    get
    {
      return this.m_team;
    }
  }

  public bool IsMyEnemy()
  {
    return this.m_enemy;
  }

  /// <summary>
  /// Repeated calls for one name stack: +2 then +3 stores 5.
  /// </summary>
  public void AddEffectProNum(string propertyName, int number)
  {
    if (this.m_effectMixValues.ContainsKey(propertyName))
    {
      this.m_effectMixValues[propertyName] += number;
    }
    else
      this.m_effectMixValues.Add(propertyName, number);
  }

  public void AddEffectProPercent(string propertyName, float percent)
  {
    if (this.m_effectMixPercents.ContainsKey(propertyName))
    {
      this.m_effectMixPercents[propertyName] += percent;
    }
    else
      this.m_effectMixPercents.Add(propertyName, percent);
  }

  public int GetEffectProNum(string propName)
  {
    if (this.m_effectMixValues.ContainsKey(propName))
      return this.m_effectMixValues[propName];
    return 0;
  }

  public float GetEffectProPercent(string propName)
  {
    if (this.m_effectMixPercents.ContainsKey(propName))
      return this.m_effectMixPercents[propName];
    return 0;
  }

  /// <summary>
  /// Drops the whole accumulated total for the name, not just the last addition; an unknown name is
  /// ignored.
  /// </summary>
  public void RemoveEffectProNum(string propName)
  {
    if (!this.m_effectMixValues.ContainsKey(propName))
      return;
    this.m_effectMixValues.Remove(propName);
  }

  public void RemoveEffectProPercent(string propName)
  {
    if (!this.m_effectMixPercents.ContainsKey(propName))
      return;
    this.m_effectMixPercents.Remove(propName);
  }

  /// <summary>
  /// An already-set flag only logs, so listeners get one event per actual change.
  /// </summary>
  public void SetState(BufferState buffState)
  {
    if (this.HasState(buffState))
    {
      Debug.Log((object) "SetState has State");
    }
    else
    {
      this.m_bufferState |= (int) buffState;
      this.onBuferStateChanged.Invoke(buffState, true);
    }
  }

  /// <summary>
  /// Clearing a flag that is not set only logs and fires no event.
  /// </summary>
  public void RemoveState(BufferState buffState)
  {
    if (!this.HasState(buffState))
    {
      Debug.Log("UNIT RemoveState has State" + buffState);
    }
    else
    {
      this.m_bufferState &= ~(int) buffState;
      this.onBuferStateChanged.Invoke(buffState, false);
    }
  }

  /// <summary>
  /// If the argument combines several flags, this is true when any one of them is set.
  /// </summary>
  public bool HasState(BufferState state)
  {
    return (this.m_bufferState & (int) state) != 0;
  }

  /// <summary>
  /// In PVP, speed and duration always return the base value unmodified. Otherwise base 10
  /// with +50% and +2 gives 10 + 5 + 2 = 17.
  /// </summary>
  public float BufferedValue(string key, float value)
  {
    if (GameInfo.gameType == GameType.PVP && (key == "speed" || key == "duration"))
      return value;
    int effectProNum = this.GetEffectProNum(key);
    float effectProPercent = this.GetEffectProPercent(key);
    // The percent is clamped at -1 so it can at most cancel the base: base 10 with -150% becomes
    // 10 - 10 = 0, plus any flat bonus.
    effectProPercent = Mathf.Max(-1f, effectProPercent);
    return value + value * effectProPercent + (float) effectProNum;
  }

  public override bool IsAttackableBy(Unit attacker, bool aoe, bool prewarm)
  {
    // Invalid units and units on the attacker's team can never be attacked.
    if (!this.IsValid() || this.TeamID == attacker.TeamID)
      return false;
    // Stealth blocks only non-area attacks, and only when the attacker's team has not scouted this
    // unit.
    if (!aoe && this.HasState(BufferState.Stealth) && !this.BeScouted(attacker))
      return false;
    // A prewarm check ignores invincibility; otherwise an invincible unit is not attackable.
    return prewarm || !this.HasState(BufferState.Invincible);
  }

  /// <summary>
  /// True for the same team; otherwise true when any aircraft of the scouter's team is closer to
  /// this unit than that aircraft's own ScoutDistance.
  /// </summary>
  public bool BeScouted(Unit Scouter)
  {
    if (this.TeamID == Scouter.TeamID)
      return true;
    using (List<Aircraft>.Enumerator enumerator = BattleRoom.Instance.m_aircrafts.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Aircraft current = enumerator.Current;
        if (current.TeamID == Scouter.TeamID && (double) Vector3.Distance(this.transform.position, current.transform.position) < (double) current.ScoutDistance())
          return true;
      }
    }
    return false;
  }

  protected override void Update()
  {
    base.Update();
    // Buffers are ticked after the base entity update each frame.
    this.bufferManager.Update();
  }

  public abstract Transform GetWeaponPoint(SkillConfig skillConfig, bool use = false);

  public virtual void HitByNet(string skillId, Unit attacker, PlayerResult result, int skillIndex, EResultMask type)
  {
  }

  public virtual void Respawn(Vector3 position, Vector3 direction)
  {
  }

  public virtual void PlaySkillNet(string skillID, List<Entity> targets, int skillIndex, Vector3 position, Quaternion rotation)
  {
    this.sfxManager.PlayRemoteSkill(skillID, skillIndex, targets, position, rotation, null);
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    // Stops every sound from this unit's pool when it is destroyed.
    this.m_audioSourcePool.StopAll();
  }

  /// <summary>
  /// Makes an inactive copy named after this unit with an "_O" suffix and puts it on the fracture
  /// layer. Its mesh renderers all share one new copy of bodyMaterial, so changing it leaves the
  /// original material as it is. The pool is built with 2.
  /// </summary>
  protected InstancePool CreateFracturePool(string prefabPath, Material bodyMaterial)
  {
    GameObject target = UnityEngine.Object.Instantiate<GameObject>(AssetManager.Load<GameObject>(prefabPath));
    target.SetActive(false);
    target.name = this.transform.name + "_O";
    target.SetLayerRecursively(GameLayers.FractureLayer);
    Material material = new Material(bodyMaterial);
    foreach (MeshRenderer meshRenderer in target.GetComponentsInChildren<MeshRenderer>())
      meshRenderer.material = material;
    return new InstancePool(target, 2);
  }

  /// <summary>
  /// Event arguments: the changed state, then true when it was set or false when it was removed.
  /// </summary>
  public class BufferStateChangedEvent : UnityEvent<BufferState, bool>
  {
  }
}
