/*
 * Partial Aircraft members that expose race and combat stats, look up skills, query battle state,
 * drive engine audio per state, switch the material between shading features, blend timed
 * highlight colours and cache weapon and door attachment points. All material changes go through
 * ApplyShaderFeature, which records the active feature in shaderFeature for the ReplaceShaderTo
 * and RestoreShaderFrom checks. AddHighLight queues entries in the shared outlines list, and
 * UpdateHighLight prunes and blends them each time it runs. InitWeaponPoints must run before the
 * transforms it caches are read.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using RotateMode = DG.Tweening.RotateMode;
using UnityEngineExt;


public partial class Aircraft : Unit
{
    #region

    public Mesh Hull => m_mesh;

    public float Throttle => m_throttle;

    public float TotleTime
    {
        get
        {
            // The getter reports the stored millisecond total in seconds, so 2500 reads as 2.5.
            return m_totalTimeMs / 1000.0f;
        }
        set
        {
            m_totalTimeMs = value;
        }
    }

    public int LapCount => m_lapCount;
    public int Rank
    {
        get { return m_rank; }
        set
        {
            // Listeners on onRankChanged fire only on a real change; assigning the same rank again
            // is a no-op.
            if (m_rank == value)
            {
                return;
            }
            m_rank = value;
            onRankChanged.Invoke();
        }
    }

    public Aircraft Killer => m_killer;
    public int Kills => m_kills;

    public int Deaths => m_deaths;

    public int Impact => m_impacts;

    public int Escape
    {
        get { return m_escapes; }
        set { m_escapes = value; }
    }

    public RacePathNew RacePath
    {
        get { return m_racePath; }
    }

    public SkillSlot LeftSkillSlot => m_leftSkillSlot;

    public SkillSlot RightSkillSlot => m_rightSkillSlot;

    public string AircraftId => m_aircraftId;

    /// <summary>
    /// The left and right slots count only while On, and the self skill only when one exists; the
    /// first match wins.
    /// </summary>
    public bool HaveSkill(string skillID)
    {
        if (m_leftSkillSlot.On)
        {
            if(m_leftSkillSlot.Id == skillID)
                return true;
        }
        if (m_selfSkill != null)
        {
            if (m_selfSkill.ID == skillID)
                return true;
        }
        if (m_rightSkillSlot.On)
        {
            if(m_rightSkillSlot.Id == skillID)
                return true;
        }

        return false;
    }

    #endregion
    public override bool IsValid()
    {
        return  State == BattleState.Fly;
    }

    public bool IsFlying()
    {
        return State == BattleState.Fly;
    }

    public bool IsDead()
    {
        return State == BattleState.Die || State == BattleState.Disconnected;
    }

    public bool IsFinished()
    {
        // Relies on BattleState ordering: every state declared at or after NotFinish counts as
        // finished.
        return State >= BattleState.NotFinish;
    }

    public string SelfSkillID
    {
        get
        {
            return m_selfSkill == null ? null : m_selfSkill.ID;
        }
    }

    public Entity Target
    {
        get { return enMind; }
        set { enMind = value; }
    }

    public Transform GetBulletSplashTransform()
    {
        var transforms = m_sparkPoints.GetChildren();
        // The integer Random.Range excludes its upper bound, so the index always falls within the
        // children array.
        var index = UnityEngine.Random.Range(0, transforms.Length);
        return transforms[index];
    }

    public void TuneEngineAudio(BattleState newState)
    {
        switch (newState)
        {
            case BattleState.PreStart:
                break;
            case BattleState.EndFormation:
                m_audio.Stop();
                break;
            case BattleState.Fly:
                // Entering Fly restarts m_lastRightWayTime as well as starting the engine loop.
                m_lastRightWayTime = Time.time;
                if (IsSelfPlayer())
                {
                    // The player's own aircraft gets no Doppler shift while flying; Knockout,
                    // Finish and NotFinish set it back to 1.
                    m_audio.dopplerLevel = 0.0f;
                }
                m_audio.Play();
                break;
            case BattleState.Knockout:
                if (IsSelfPlayer())
                {
                    m_audio.dopplerLevel = 1.0f;
                }
                break;
            case BattleState.Die:
                m_audio.Stop();
                break;
            case BattleState.Disconnected:
                break;
            case BattleState.Finish:
                if(IsSelfPlayer())
                {
                    m_audio.dopplerLevel = 1.0f;
                }

                break;
            case BattleState.NotFinish:
                if(IsSelfPlayer())
                {
                    m_audio.dopplerLevel = 1.0f;
                }
                break;
            default:
                break;
        }
    }

    public virtual void Reset()
    {
        m_throttle = 0.0f;
        m_killer = null;
        // Calls ApplyShaderFeature directly, so Normal is restored even when a higher-ordered
        // feature is active.
        ApplyShaderFeature( CharacterShaderFeature.Normal);
        m_sparkEndTime = 0.0f;
        ResetFlightState();
    }

    public bool ReplaceShaderTo(CharacterShaderFeature feature)
    {
        if (null == characterMat)
        {
            Debug.LogError("没有找到相应的材质球");

            return false;
        }
        // Features are ranked by enum order: a request below the active feature is refused, while
        // an equal or higher one is applied.
        if (shaderFeature > feature)
        {
            return false;
        }

        ApplyShaderFeature(feature);

        return true;
    }

    public bool RestoreShaderFrom(CharacterShaderFeature feature)
    {
        if (null == characterMat)
        {
            return false;
        }

        // Only the feature currently active can be cleared. A caller whose feature was already
        // replaced by a higher one leaves it in place.
        if (shaderFeature != feature)
        {
            return false;
        }

        ApplyShaderFeature(CharacterShaderFeature.Normal);

        return true;
    }

    private void ApplyShaderFeature(CharacterShaderFeature feature)
    {
        switch (feature)
        {
            // Normal and CrossTravel set identical opaque state and differ only in the alpha-test
            // keyword.
            case CharacterShaderFeature.Normal:
                characterMat.SetOverrideTag("RenderType", "Opaque");
                characterMat.SetInt("_BlendA", 1);
                characterMat.SetInt("_BlendB", 0);
                characterMat.SetInt("_ZWrite", 1);
                characterMat.DisableKeyword("_KEYWORD_A_ON");
                characterMat.DisableKeyword("_KEYWORD_B_ON");
                characterMat.DisableKeyword("_ALPHATEST_ON");
                // A render queue of -1 makes the material use its shader's own queue.
                characterMat.renderQueue = -1;

                break;
            case CharacterShaderFeature.CrossTravel:
                characterMat.SetOverrideTag("RenderType", "Opaque");
                characterMat.SetInt("_BlendA", 1);
                characterMat.SetInt("_BlendB", 0);
                characterMat.SetInt("_ZWrite", 1);
                characterMat.DisableKeyword("_KEYWORD_A_ON");
                characterMat.DisableKeyword("_KEYWORD_B_ON");
                characterMat.EnableKeyword("_ALPHATEST_ON");
                characterMat.renderQueue = -1;
                break;
            case CharacterShaderFeature.Stealth:
                // Stealth also swaps the main texture, and the other cases never set it back.
                characterMat.SetTexture("_MainTex", cartoonTextureBackup);
                characterMat.SetOverrideTag("RenderType", "Transparent");
                characterMat.SetInt("_BlendA", 5);
                characterMat.SetInt("_BlendB", 10);
                characterMat.SetInt("_ZWrite", 0);
                characterMat.EnableKeyword("_KEYWORD_A_ON");
                characterMat.DisableKeyword("_KEYWORD_B_ON");
                characterMat.DisableKeyword("_ALPHATEST_ON");
                characterMat.renderQueue = 3000;
                break;
            default:
                Debug.LogError("材质特效类型不存在" + feature.ToString());
                break;
        }

        // Recorded even when the default case logged an unknown feature.
        shaderFeature = feature;
    }

    //-----------------------------------------------------
    // 高亮
    //-----------------------------------------------------
    public HighLightData AddHighLight(Func<float, Color> colorFunction, float duration)
    {
        // The returned object is the handle RemoveHighLight needs to end the effect early.
        // Otherwise it expires once Time.time passes endTime.
        HighLightData highLightData = new HighLightData();

        highLightData.startTime = Time.time;
        highLightData.endTime = highLightData.startTime + duration;
        highLightData.colorFunc = colorFunction;

        outlines.Add(highLightData);
        return highLightData;
    }

    public void RemoveHighLight(HighLightData data)
    {
        outlines.Remove(data);
    }

    private void UpdateHighLight()
    {
        Color resultColor = Color.black;
        // The index advances only when nothing was removed, because RemoveAt shifts the next entry
        // into slot i.
        for(int i = 0; i < outlines.Count; )
        {
            HighLightData highLightData = outlines[i];
            if(Time.time > highLightData.endTime)
            {
                outlines.RemoveAt(i);
            }
            else
            {
                // Each live entry's colour is summed onto black, using its progress through its
                // lifetime. For example, with start 10, end 12 and time 11, colorFunc receives
                // 0.5.
                resultColor += highLightData.colorFunc(Mathf.InverseLerp(highLightData.startTime, highLightData.endTime, Time.time));
                i++;
            }
        }

        // Expired entries are pruned even when there is no material to write to.
        if(characterMat == null)
            return;

        characterMat.SetColor("_HighLightColor", resultColor);
    }
    
    //-----------------------------------------------------

    public void InitWeaponPoints()
    {        
        m_customModel = transform.Find("aircraft01_custom");
        
        m_leftWeaponPoint = m_customModel.Find("G7");
        m_rightWeaponPoint = m_customModel.Find("epee");
        m_leftTailPoint = m_customModel.Find("EquipPoints/LeftTail");
        m_rightTailPoint = m_customModel.Find("EquipPoints/RightTail");
        m_gunPoint1 = m_customModel.Find("beam");
        m_gunPoint2 = m_customModel.Find("plane");

        // The count becomes 2 only when both gun points exist; otherwise it keeps its prior value.
        if (m_gunPoint1 != null && m_gunPoint2 != null)
        {
            m_gunPointCount = 2;
        }

        // The custom model is hidden here once its points are cached.
        m_customModel.gameObject.SetActive(false);
        m_laserAimRange = ConfigManager.GetSkillConfig("drawer04").AttackRange;

        m_leftDoor = transform.Find("main");
        m_rightDoor = transform.Find("spark");

        // The door transforms are optional. If either is missing, the rest positions and
        // RevengePoint are left untouched.
        if (m_leftDoor == null || m_rightDoor == null)
        {
            return;
        }

        m_leftDoorRestPos = m_leftDoor.localPosition;
        m_rightDoorRestPos = m_rightDoor.localPosition;
        // Midpoint of the two local rest positions: (0,0,0) and (2,0,4) give (1,0,2).
        RevengePoint = Vector3.Lerp(m_leftDoorRestPos, m_rightDoorRestPos, 0.5f);
    }

}
