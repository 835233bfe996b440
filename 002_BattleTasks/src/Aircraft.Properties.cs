/*
 * Wraps an aircraft's combat values in properties that clamp what is written to them. Changes to
 * the two speed factors register a speed-up buffer through bufferManager. A speed-up level change
 * on the player's own aircraft also tints the screen. Skill levels are read from a talent
 * dictionary, and the aircraft's event types are declared with fixed argument lists.
 */
using UnityEngine;
using Protocols;
using UnityEngine.Events;

/// <summary>
/// 飞机
/// </summary>
public partial class Aircraft : Unit
{
    #region Personal
    /// <summary>
    /// Writes are clamped to 0..MaxAcceleration, so negative input stores 0.
    /// </summary>
    public float ASpeed { get { return m_acceleration; } set { m_acceleration = Mathf.Clamp(value, 0, MaxAcceleration); } }
    /// <summary>
    /// Clamped to 0..MaxHP, so overkill damage leaves HP at 0.
    /// </summary>
    public float HP { get { return m_hp; } set { m_hp = Mathf.Clamp(value, 0, (float)MaxHP); } }
    /// <summary>
    /// Only a lower bound of 0; shields may exceed any maximum.
    /// </summary>
    public float Shield { get { return m_shield; } set { m_shield = Mathf.Max(0, value); } }

    /// <summary>
    /// 转弯时，机上倾角
    /// </summary>
    public float MaxRollAngleOnTurn { get { return m_maxRollAngleOnTurn; } }
    public Vector2 AngularVelocityTrend { get { return m_angularVelocityTrend; } set { m_angularVelocityTrend = value; } }

    public float BeHitTime { get { return m_beHitTime; } }
    /// <summary>
    /// Clamp01 keeps the value in 0..1, e.g. 1.4 stores 1.
    /// </summary>
    public float LeadPoint { get { return m_leadPoint; } set { m_leadPoint = Mathf.Clamp01(value); } }

    /// <summary>
    /// Skills missing from m_talentLevels report level 0 instead of throwing.
    /// </summary>
    public int GetSkillLevel(string skillID)
    {
        if (m_talentLevels.ContainsKey(skillID))
        {
            return m_talentLevels[skillID];
        }
        else
        {
            return 0;
        }
    }

    public float OverloadFactor
    {
        get
        {
            return m_overloadFactor;
        }
        set
        {
            float clamped = Mathf.Clamp(value, 0.6f, 2);
            // A buffer is created only when the clamped value actually changes. Its amount is
            // factor minus 1, e.g. 1.5 gives +0.5 and 0.6 gives -0.4.
            if (m_overloadFactor != clamped)
            {
                m_overloadFactor = clamped;
                bufferManager.CreateSpeedUpBuffer(Brisanix.Language.LanguageTable.GetContent(45282), m_overloadFactor - 1, -1f);
            }
        }
    }

    public float AIAutoSpeedFactor
    {
        get { 
            return m_aiAutoSpeedFactor; 
        }
        set {
            // Uses the same 0.6..2 range and change check as OverloadFactor, but with a different
            // label text.
            float clamped = Mathf.Clamp(value, 0.6f, 2);
            if (m_aiAutoSpeedFactor != clamped)
            {
                m_aiAutoSpeedFactor = clamped;
                bufferManager.CreateSpeedUpBuffer(Brisanix.Language.LanguageTable.GetContent(45314), m_aiAutoSpeedFactor - 1, -1f);
            }
        }
    }

    public void SetSpeedUpLevel(int level)
    {
        // The screen effect plays only for Self on a real change; other levels show nothing. The
        // level is stored either way.
        if (this == Self && level != (int)m_speedUpLevel)
        {
            if (level == 1)
            {
                Singleton<EffectManager>.Instance.SetScreenEffect(ScreenEffectType.Enhance, new Color(0.9411765f, 0.50980395f, 0f, 1f) * 0.2f, 0.3f);
            }
            else if (level == 2)
            {
                Singleton<EffectManager>.Instance.SetScreenEffect(ScreenEffectType.Enhance, Color.cyan * 0.2f, 0.3f);
            }
        }

        m_speedUpLevel = (SpeedUpType)level;
    }

    public int GetSpeedUpLevel()
    {
        return (int)m_speedUpLevel;
    }
    #endregion

    /// <summary>
    /// Puts max acceleration back to its base value.
    /// </summary>
    private void RestoreBaseValue()
    {
        m_maxAcceleration = m_baseMaxAcceleration;
    }

    #region 事件
    public class KilledEvent : UnityEvent<Aircraft, Unit, string, DeathType> { }
    public class StateChangedEvent : UnityEvent<Aircraft, BattleState, BattleState> { }
    public class TrackedEvent : UnityEvent<Aircraft, TrackState, float, FXBase> { }
    public class RankChangedEvent : UnityEvent { }
    public class GeneralEvent : UnityEvent<GeneralEventType> { }
    public class SkillChangedEvent : UnityEvent<string, SkillSlot, SkillAction> { }
    public class AttackedEvent : UnityEvent<string> { }

    public class ActionEvent : UnityEvent<TaskID> { }
    public class TrackAlarmEvent : UnityEvent<bool> { }
    #endregion
}
