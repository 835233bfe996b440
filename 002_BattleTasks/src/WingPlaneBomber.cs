/*
 * A bomber wing plane follows its owner's battle state and, when its hp runs out or its owner
 * dies, fires its skill one frame later and then removes itself. In PVE it applies damage and
 * energy charge locally, in PVP it hands hits to the owner, and network results set hp directly.
 * Every path to the skill goes through UseSkill, which proceeds only while the object is active,
 * the skill is enabled and the skill ID matches.
 */
using System.Collections;
using System.Collections.Generic;
using Protocols;
using UnityEngine;

public class WingPlaneBomber : WingPlane
{
    public WingPlaneBomber()
    {

    }

    void Start()
    {
    }

    protected override void OnOwnerStateChanged(Aircraft unit, BattleState oldState, BattleState newState)
    {
        switch (newState)
        {
            case BattleState.Fly:
                Spawn();
                break;
            // A net player's wing plane just dies; otherwise a plane holding this skill ID sets
            // off its skill instead of a plain death.
            case BattleState.Die:
                if (unit.IsNetPlayer())
                {
                    Die();
                }
                else if (m_skill.ID == "1000011111")
                {
                    UseSkill(null);
                }
                else
                {
                    Die();
                }
                break;
            case BattleState.Finish:
                gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    public override void UseSkill(Entity target)
    {
        if (gameObject.activeSelf && m_skillenable && "1000011111" == m_skill.ID)  
        {
            StartCoroutine(CR_DelaySkill(target));
        }

    }

    private IEnumerator CR_DelaySkill(Entity target)
    {
        // Yielding 0 resumes the coroutine on the next frame, so OnSkill and Die run after the
        // current hit or state handler has returned.
        yield return 0;
        if (m_skill.ID == "1000011111")
        {
            m_owner.OnSkill(m_skill.ID, target, this);
            Die();
        }
    }

    public override bool HitBy(FXBase skill, EResultMask resultType)
    {
        if (GameInfo.gameType == GameType.PVE)
        {
            if (skill.skillConfig.Damage > 0)
            {
                // Example: a plane with 30 hp hit for 50 damage drops to -20, is clamped to 0 and
                // triggers the skill.
                m_hp -= skill.skillConfig.Damage;
                if (m_hp <= 0)
                {
                    m_hp = 0;
                    UseSkill(null);
                }
            }

            // This skill ID empties hp outright whatever its damage value, unless the damage above
            // already emptied it.
            if (skill.skillId == "10000022" && m_hp > 0)
            {
                m_hp = 0;
                UseSkill(null);
            }

            if (skill.skillConfig.EnergyCharge > 0)
            {
                Aircraft unit = skill.owner as Aircraft;
                if (unit)
                {
                    unit.Energy += skill.skillConfig.EnergyCharge;
                }
            }
        }
        else if (GameInfo.gameType == GameType.PVP)
        {
            Owner.OnWingPlaneHitBy(skill, this);
        }
        return true;
    }

    public override void HitByNet(string skillId, Unit attacker, PlayerResult result, int skillIndex, EResultMask type)
    {
        m_hp = result.wingmanHp;
        if (m_hp <= 0)
        {
            m_hp = 0;
        }

        if (m_hp <= 0f)
        {
            UseSkill(null);
        }
    }
}
