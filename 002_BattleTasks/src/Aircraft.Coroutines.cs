/*
 * Coroutines that run timed aircraft behaviour: a five-shot alternating burst that stops once the
 * aircraft leaves Fly, a normal-skill loop capped at 50 uses, an endless camera animation, a
 * delayed respawn and a two-second repeating skill sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Aircraft : Unit
{
    struct AlternateShot
    {
        public bool IsLeft;
        public string SkillId;
        public GameObject Effect;
    }

    IEnumerator FireAlternateShots(Unit target)
    {
        // Count runs 5 to 1, so IsLeft is true for 4 and 2, alternating sides.
        for (int count = 5; count > 0; count--)
        {
            yield return new WaitForSeconds(0.1f);
            // Checked after each wait, so no shot fires once the aircraft leaves Fly.
            if (State != BattleState.Fly)
            {
                yield break;
            }

            AlternateShot shot = default(AlternateShot);
            shot.IsLeft = count % 2 == 0;
            shot.SkillId = @"Path";
            m_alternateShots.Add(shot);
            OnSkill(@"Path", target, null);
        }
    }

    IEnumerator TriggerTimeLimit(Unit customTarget)
    {
        int burstCount = 50;

        // The counter is tested last, so it drops only when the slot is on and verifies, allowing
        // at most 50 uses.
        while (m_normalSkillSlot.On && m_normalSkillSlot.Verify(false) && burstCount-- > 0)
        {
            OnSkill(m_normalSkillSlot.Id, customTarget, null);
            m_normalSkillSlot.Use();
            yield return new WaitForSeconds(m_normalSkillSlot.CD);
        }

        // The normal fire routine is over, so Shoot may start it again.
        m_normalWeaponRoutine = null;
    }

    IEnumerator CameraFocus()
    {
        yield return 0;
        CameraControl.Instance.Animate(transform, Vector3.zero, transform, RandomOffset(), 80f, 0f);
        while (true)
        {
            Vector3 offset = RandomOffset();
            CameraControl.Instance.Animate(transform, Vector3.zero, transform, offset, 80f, 20f);
            yield return new WaitForSeconds(20f);
        }
    }

    /// <summary>
    /// 复活
    /// </summary>
    IEnumerator Relive()
    {
        // WaitForSeconds already counts scaled time, and the delay is also multiplied by
        // Time.timeScale.
        yield return new WaitForSeconds(ReliveTime * Time.timeScale);
        Respawn();
    }

    IEnumerator PlaySkillSound()
    {
        float startTime = Time.time;
        // Plays about 20 times, every 0.1 seconds for two seconds.
        while (Time.time - startTime < 2f)
        {
            sfxManager.PlayLocalSkill(@"Path", new List<Entity>(), GetWingplane());
            yield return new WaitForSeconds(0.1f);
        }
    }
}
