/*
 * Drives a hovering enemy that follows the race path a fixed distance ahead of the first aircraft
 * in the battle room, turns toward that aircraft, fires skills at random intervals and projects a
 * warning decal onto the ground beneath itself. Init must run first: it builds the materials,
 * particle, warning circle and fracture pool that Update, LateUpdate and the hit handlers use,
 * then leaves the object inactive. Each Update handles respawn, moves and aims the keeper, asks
 * CanAttack whether a buff is holding it back, and then calls Shoot. Shoot starts the glow in
 * LuminousAnimation, which chains into GlowFadeOut and, outside boss mode, a spin that pauses
 * aiming through m_isSpinning and m_target. HitBy fills the buff dictionaries that CanAttack reads
 * and drains, while HitBy and HitByNet both lower HP and run the death effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Rendering;
using Protocols;

/// <summary>
/// Boss mode, chosen once in Init from GameInfo.subMode, changes the HP source, the skill list, the
/// cooldown range, lap handling and what a kill triggers.
/// </summary>
public class Keeper : Unit
{
    /// <summary>
    /// Raised on a kill with the killing aircraft (null when the killer is not an Aircraft), the
    /// skill id and this keeper.
    /// </summary>
    public class killedEvent : UnityEvent<Aircraft, string, Keeper> {}

    private float m_fHP;
    private float m_nextShootTime;
    private float m_deathTime;
    private MeshRenderer m_meshRenderer;
    private Material m_material;
    private List<MeshRenderer> m_childRenderers = new List<MeshRenderer>();
    private Material[] m_childMaterials;
    private Color m_emissionColor;
    private GameObject m_warningCircle;
    private Material m_warningMaterial;
    private Mesh m_mesh;
    private InstancePool m_fracturePool;
    private Bounds m_bounds;
    private ParticleSystem m_hurtParticle;
    private float m_particleEmissionRate;
    private float m_particleLifetime;
    private float m_warningStrength;
    private Vector3 m_shadowPoint;
    private Vector3 m_groundNormal;
    private Tween m_glowTween;
    private Aircraft m_target;
    private float m_aimStartTime;
    private Tween m_floatTween;
    private bool m_isSpinning;
    private Vector3 m_lastPosition;
    private Tween m_spinTween;
    /// <summary>
    /// Buffs that block attacking until a fixed time; filled by HitBy for buffs with a non-negative
    /// Duration and pruned by CanAttack.
    /// </summary>
    private Dictionary<BuffConfig, float> m_buffEndTimes;
    /// <summary>
    /// Buffs with a negative Duration; each blocks attacking for as long as the skill stored with
    /// it still tests true.
    /// </summary>
    private Dictionary<BuffConfig, FXBase> m_buffSkills;
    /// <summary>
    /// Smoothed path distance of the keeper; it trails the aircraft's distance plus 240 rather than
    /// jumping to it.
    /// </summary>
    private float m_distance;
    private Light m_pointLight;
    private bool m_isBossMode;
    private float m_fMaxHP;
    private string[] m_bossSkills;
    private bool m_triggered;
    /// <summary>
    /// Path distance at which the boss treats the track as wrapping; it grows by one lap length
    /// each time the boss is pulled back across the lap seam.
    /// </summary>
    private float m_lapDistance;

    public killedEvent onKilled;

    public float HP
    {
        get{return m_fHP;}
    }

    public float MaxHP
    {
        get{return m_fMaxHP;}
    }

    /// <summary>
    /// The object is deactivated at the end, so it stays hidden until Respawn or ActivateAfter
    /// turns it on.
    /// </summary>
    public void Init(string name, long keeper_id)
    {
        InitUnit(name, keeper_id, PlaneType.npc, -1, true);
        m_bounds = gameObject.GetComponent<MeshFilter>().sharedMesh.bounds;
        m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
        m_meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        m_meshRenderer.receiveShadows = false;
        m_meshRenderer.useLightProbes = false;
        m_meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        m_material = UnityEngineExt.GameObjectExtensions.GetUniqueMaterial(gameObject);
        m_material.SetFloat("_glowness", 0f);
        m_fracturePool = CreateFracturePool("Skill/Bullet/SkillAttackFracture", m_material);
        // Child renderers named with the prefix, or parented directly under "Boss_shell", are
        // collected so their materials can be staggered below.
        MeshRenderer[] components = this.transform.GetComponentsInChildren<MeshRenderer>();
        foreach(var meshRenderer in components)
        {
            if(meshRenderer.transform.name.StartsWith("PARTNAME_PREFIX"))
            {
                m_childRenderers.Add(meshRenderer);
                continue;
            }
            if(meshRenderer.transform.parent)
            {
                if(meshRenderer.transform.parent.name == "Boss_shell")
                {
                    m_childRenderers.Add(meshRenderer);
                }
            }
        }
        m_childMaterials = new Material[m_childRenderers.Count];
        for(int i = 0; i < m_childRenderers.Count; i++)
        {
            m_childMaterials[i] = m_childRenderers[i].material;
            // Spreads the children across the texture: with four children the U offsets are 0,
            // 0.25, 0.5 and 0.75.
            m_childMaterials[i].mainTextureOffset = new Vector2((float)i/m_childRenderers.Count, 0f);
            if(i == 0)
            {
                m_emissionColor = m_childMaterials[i].GetColor("_EmissionColor");
            }
        }

        m_warningCircle = Instantiate(AssetManager.Load<GameObject>("Skill/Bullet/BossLaserCircleWarning"));
        m_warningCircle.transform.parent = this.transform;
        m_warningMaterial = m_warningCircle.GetComponent<MeshRenderer>().material;
        m_warningMaterial.mainTexture = AssetManager.Load<Texture2D>("Textures/boss_warng_cake");

        var particle = AssetManager.Load<GameObject>("Skill/Enemy_hurt_particle");
        GameObject go = Instantiate(particle, this.transform.position, this.transform.rotation);
        go.transform.parent = this.transform;
        // Puts the hurt particle halfway down from the pivot to the bottom of the mesh bounds.
        go.transform.localPosition = new Vector3(0f, m_bounds.min.y / 2f, 0f);
        m_hurtParticle = go.GetComponent<ParticleSystem>();
        // The particle's authored rate and lifetime are kept as the base values that
        // UpdateHurtParticle scales.
        m_particleEmissionRate = m_hurtParticle.emissionRate;
        m_particleLifetime = m_hurtParticle.startLifetime;
        ShadowManager.AddReceiver(this.gameObject);
        ShadowManager.AddReceiver(m_warningCircle);
        IndirectLightManager.AddReceiver(this.gameObject);
        m_pointLight = transform.Find("Directional_point_light").GetComponent<Light>();
        m_pointLight.intensity = 0f;
        m_buffEndTimes = new Dictionary<BuffConfig, float>();
        m_buffSkills = new Dictionary<BuffConfig, FXBase>();
        gameObject.SetActive(false);
        // Outside boss mode m_fMaxHP and m_fHP are not set here.
        m_isBossMode = GameInfo.subMode == GameSubMode.GameSubMode_Boss;
        if(m_isBossMode)
        {
            m_fMaxHP = ConfigManager.GetConstConfig().KeeperBossHP;
            m_fHP = m_fMaxHP;
            // Boss skills come from a comma-separated list; Update picks one at random for each
            // shot.
            m_bossSkills = SingletonTemplate<MySceneManager>.Instance.m_campaignConfig.EnemySkills.Split(',');
            m_triggered = false;
            m_lapDistance = MySceneManager.RacePath.MaxDistance;
        }
        AssetManager.UnloadBundle("Textures/boss_warng_cake");
    }

    /// <summary>
    /// Resets the cooldown before activation so the first shot can come on the first frame after
    /// the delay.
    /// </summary>
    private IEnumerator ActivateAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        m_nextShootTime = Time.time;
        gameObject.SetActive(true);
    }

    public override Transform GetWeaponPoint(SkillConfig skillConfig, bool use = false)
    {
        return this.transform;
    }

    /// <summary>
    /// Bobs the keeper: a looping yoyo tween swings offset between -0.1 and 0.2 over 1.5 s, and
    /// each tween update adds that offset to the height.
    /// </summary>
    void OnEnable()
    {
        float offset = -0.1f;
        m_floatTween = DOTween.To(() => offset, (x) => { offset = x; }, 0.2f, 1.5f).OnUpdate(() => {

            transform.position += new Vector3(0f, offset, 0f);

        }).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic); 
    }

    /// <summary>
    /// Kills the bob and spin tweens so they do not run on a hidden keeper, and clears m_isSpinning
    /// so aiming resumes after reactivation.
    /// </summary>
    void OnDisable()
    {
        DG.Tweening.TweenExtensions.Kill(m_floatTween, false);
        DG.Tweening.TweenExtensions.Kill(m_spinTween, false);
        m_isSpinning = false;
    }

    protected override void Update() 
    {
        base.Update();
        // Runs before the validity check so that a dead keeper whose relive time has passed can be
        // brought back within this same Update.
        CheckRespawn();
        if(!IsValid())
        {
            return;
        }
        UpdateHurtParticle();

        // Only the first aircraft in the room is followed and targeted.
        Aircraft aircraft = Singleton<BattleRoom>.Instance.m_aircrafts[0];
        // Using smoothDeltaTime as the lerp factor closes roughly that fraction of the gap each
        // frame, so the keeper eases toward 240 units ahead of the aircraft instead of snapping.
        m_distance = Mathf.Lerp(m_distance, aircraft.Distance + 240f, Time.smoothDeltaTime);
        Vector3 lapOffset = Vector3.zero;

        if(m_isBossMode)
        {
            // Once the keeper's distance has crossed the lap seam but the aircraft's has not, the
            // target is shifted by LapOffset so it is placed past the seam.
            if(m_distance > m_lapDistance && aircraft.Distance < m_lapDistance)
            {
                lapOffset = MySceneManager.RacePath.LapOffset;
            }
        }
        else if(m_distance >= MySceneManager.RacePath.MaxDistance)
        {
            EffectManager.Instance.ExplosionAt(transform, (transform.position - m_lastPosition).normalized * 100f, m_fracturePool, true);
            m_fHP = 0f;
            m_deathTime = float.MaxValue;
            gameObject.SetActive(false);
            return;
        }

        Vector3 targetPosition = MySceneManager.RacePath.PositionFromDistance(m_distance) + lapOffset;
        m_lastPosition = transform.position;

        Vector3 delta = targetPosition - transform.position;
        // A gap larger than 2000 units (4e6 is its square) is treated as a jump rather than being
        // lerped.
        if(delta.sqrMagnitude > 4e6f)
        {
            if(m_isBossMode)
            {
                // In boss mode the keeper is moved back by one lap offset, and the seam is moved
                // one lap further, instead of being teleported.
                transform.position -= MySceneManager.RacePath.LapOffset;
                m_lapDistance += MySceneManager.RacePath.MaxDistance;
            }
            else
            {
                transform.position = targetPosition;
            }
        }       
        else   
        {
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.smoothDeltaTime * 3f);
        }      

        // Aiming is paused while the spin tween from GlowFadeOut turns the keeper.
        if(!m_isSpinning)
        {
            // A new or cleared target restarts aiming; the spin clears m_target when it ends, so
            // this branch runs again afterwards.
            if(aircraft != m_target)
            {
                m_aimStartTime = Time.time;
                m_target = aircraft;
            }
            else if(m_aimStartTime == 0f)
            {
                // An aim start time of zero means aiming has settled, so the keeper faces the
                // aircraft directly instead of turning toward it.
                transform.LookAt(aircraft.transform);
            }
            else
            {
                // Turns the facing toward the aircraft by a factor of smoothDeltaTime * 6 per
                // frame.
                transform.forward = Vector3.Lerp(transform.forward, (aircraft.transform.position - transform.position).normalized, Time.smoothDeltaTime * 6f);
                Vector3 aimDelta = 2f * transform.forward - aircraft.transform.position;
                if(aimDelta.magnitude <= 0.1f)
                {
                    m_aimStartTime = 0f;
                }
            }
        }

        // Firing waits until the aircraft can be attacked and no buff is holding the keeper back;
        // Shoot adds its own PVP and cooldown checks.
        if(!aircraft.IsAttackableBy(this, true, true))
        {
            return;
        }
        if(!CanAttack())
        {
            return;
        }

        if(m_isBossMode)
        {
            if(m_bossSkills != null)
            {
                int index = UnityEngine.Random.Range(0, m_bossSkills.Length);
                Shoot(m_bossSkills[index], aircraft);
            }
        }
        else
        {
            Shoot("Lazer_L3_01", aircraft);
        }
    }

    /// <summary>
    /// Returns false while any timed buff has not yet run out or any skill-bound buff's skill still
    /// tests true. Buffs that are finished are gathered first and removed afterwards, because a
    /// dictionary cannot be changed while it is being enumerated.
    /// </summary>
    bool CanAttack()
    {
        bool canAttack = true;
        List<BuffConfig> expired = new List<BuffConfig>();
        foreach(var item in m_buffEndTimes)
        {
            if(Time.time < item.Value)
            {
                canAttack = false;
            }
            else
            {
                expired.Add(item.Key);
            }
        }
        foreach(var item in m_buffSkills)
        {
            if(item.Value)
            {
                canAttack = false;
            }
            else
            {
                expired.Add(item.Key);
            }
        }
        foreach(var buffConfig in expired)
        {
            // If a buff key sits in both dictionaries, only its timed entry is removed on this
            // pass.
            if(m_buffEndTimes.ContainsKey(buffConfig))
            {
                m_buffEndTimes.Remove(buffConfig);
            }
            else if(m_buffSkills.ContainsKey(buffConfig))
            {
                m_buffSkills.Remove(buffConfig);
            }
        }
        return canAttack;
    }

    /// <summary>
    /// Boss mode never respawns here. Otherwise a dead keeper comes back once KeeperReliveTime has
    /// passed since m_deathTime.
    /// </summary>
    public void CheckRespawn()
    {
        if(m_isBossMode)
        {
            return;
        }
        if(IsValid())
        {
            return;
        }
        if(Time.time - m_deathTime >= GlobalVar.Const.KeeperReliveTime)
        {
            Respawn(Vector3.zero, Vector3.zero);
            return;
        }

    }

    /// <summary>
    /// The position and direction arguments are ignored; the keeper is placed 240 units of path
    /// distance ahead of the first aircraft, and m_lastPosition is reset so the next explosion
    /// direction is not computed across the jump.
    /// </summary>
    public override void Respawn(Vector3 position, Vector3 direction)
    {
        m_fHP = m_fMaxHP;
        gameObject.SetActive(true);
        Aircraft airCraft = Singleton<BattleRoom>.Instance.m_aircrafts[0];
        m_distance = airCraft.Distance + 240f;
        transform.position = MySceneManager.RacePath.PositionFromDistance(airCraft.Distance + 240f);
        m_lastPosition = transform.position;
        if(GameInfo.subMode == GameSubMode.GameSubMode_Boss)
        {
            m_nextShootTime = NextShootTime();           
        }
    }

    /// <summary>
    /// Always returns true. In a non-default game type the hit is only reported over the network
    /// and HP is left alone; it arrives later through HitByNet.
    /// </summary>
    public override bool HitBy(FXBase skill, EResultMask resultType)
    {
        if(GameInfo.gameType != default(GameType))
        {
            SendHitResult(skill, resultType);
            return true;
        }

        // In boss mode every FXGun hit costs a flat 120 HP, whatever the skill's configured
        // damage.
        if(m_isBossMode && skill is FXGun)
        {
            m_fHP -= 120f;
        }
        else
        {
            m_fHP -= skill.skillConfig.Damage;
        }

        if(m_fHP <= 0f)
        {
            Aircraft aircraft = skill.owner as Aircraft;
            if(aircraft)
            {
                aircraft.Energy += (int)GlobalVar.Const.KillKeeperEnergyCharge;
            }
            // The fracture explosion is thrown along the last frame's movement direction, scaled
            // to 100.
            EffectManager.Instance.ExplosionAt(transform, (transform.position - m_lastPosition).normalized * 100f, m_fracturePool, true);
            m_hurtParticle.Stop();
            PlaySound(GlobalVar.AudioId.Dead, false);
            gameObject.SetActive(false);
            m_deathTime = Time.time;
            if(m_isBossMode)
            {
                SingletonTemplate<PVEGameModeManager>.Instance.BossModeWin();
            }
            else
            {
                // Only a non-boss kill drops an armor pack, raises onKilled and schedules the
                // relive.
                MySceneManager.ArmorPackManager.CreateArmorPackFromKeeper(transform.position, transform.forward, Singleton<PlayerManager>.Instance.ServerTime, 0);
                onKilled.Invoke(skill.owner as Aircraft, skill.skillId, this);
                SingletonTemplate<PVEGameModeManager>.Instance.SetKeeperRelive();
            }
            Debug.LogFormat("{0}:{1}", this.name, skill.name);
        }

        // Buffs aimed at "P1" are recorded even when this hit killed the keeper. A Duration of
        // 3000 makes the buff end 3 s after the hit, and a repeated hit replaces the end time
        // instead of adding to it.
        foreach(var buffConfig in skill.buffConfigs)
        {
            if(buffConfig.Target != "P1")
            {
                continue;
            }
            if(buffConfig.Duration >= 0)
            {
                if(m_buffEndTimes.ContainsKey(buffConfig))
                {
                    m_buffEndTimes[buffConfig] = buffConfig.Duration / 1000f + Time.time;
                }
                else
                {
                    m_buffEndTimes.Add(buffConfig, buffConfig.Duration / 1000f + Time.time);
                }
            }
            else if(m_buffSkills.ContainsKey(buffConfig))
            {
                m_buffSkills[buffConfig] = skill;
            }
            else
            {
                m_buffSkills.Add(buffConfig, skill);
            }
        }
        return true;
    }

    /// <summary>
    /// Only hits whose skill belongs to Aircraft.Self are reported; the report names this keeper as
    /// the only target and carries the skill id, index and result mask.
    /// </summary>
    void SendHitResult(FXBase skill, EResultMask resultType)
    {
        if(skill.owner != Aircraft.Self)
        {
            return;
        }
        PlayerResult item = new PlayerResult
        {
            object_guid = IdentID
        };
        item.newbuff = string.Empty;

        Debug.Log("HitBy: " + this.gameObject + ": " + skill.owner.name);
        NtfItemResult ntfItemResult = new NtfItemResult
        {
            idfrom = skill.owner.IdentID,
        };
        ntfItemResult.idto.Add(item);
        ntfItemResult.itemID = skill.skillId;
        ntfItemResult.index = skill.skillIndex;
        ntfItemResult.result_mask = resultType;
        Aircraft aircraft = skill.owner as Aircraft;
        aircraft.NotifyMessage(ntfItemResult);
    }

    /// <summary>
    /// HP is taken straight from the server result; at or below zero this repeats the local death
    /// effects and raises onKilled, but does not drop an armor pack or grant energy.
    /// </summary>
    public override void HitByNet(string skillId, Unit attacker, PlayerResult result, int skillIndex, EResultMask type)
    {
        Debug.LogFormat("{0}:{1}:{2}", this.name, m_fHP, result.hp);
        m_fHP = result.hp;
        if(m_fHP <= 0f)
        {
            EffectManager.Instance.ExplosionAt(transform, (transform.position - m_lastPosition).normalized * 100f, m_fracturePool, true);
            m_hurtParticle.Stop();
            PlaySound(GlobalVar.AudioId.Dead, false);
            gameObject.SetActive(false);
            m_deathTime = Time.time;
            onKilled.Invoke(attacker as Aircraft, skillId, this);
        }
    }

    /// <summary>
    /// Does nothing in PVP or while the cooldown is running; otherwise it sets a new cooldown,
    /// plays the skill at the target and starts one glow pulse.
    /// </summary>
    public void Shoot(string skillID, Aircraft target)
    {
        if(GameInfo.gameType == GameType.PVP)
        {
            return;
        }
        if(Time.time < m_nextShootTime)
        {
            return;
        }
        m_nextShootTime = NextShootTime();
        List<Entity> list = new List<Entity>();
        list.Add(target);
        sfxManager.PlayLocalSkill(skillID, list, null);
        LuminousAnimation(LuminousAnimationType.Ones);
    }

    /// <summary>
    /// Adds to the current time a cooldown drawn at random between the keeper's or the boss's
    /// configured minimum and maximum.
    /// </summary>
    float NextShootTime()
    {
        return Time.time + (!m_isBossMode ? UnityEngine.Random.Range((float)ConfigManager.GetConstConfig().KeeperSkillCDMin, (float)ConfigManager.GetConstConfig().KeeperSkillCDMax) : UnityEngine.Random.Range((float)ConfigManager.GetConstConfig().BossSkillCDMin, (float)ConfigManager.GetConstConfig().BossSkillCDMax));
    }

    public override bool IsValid()
    {
        return m_fHP > 0f;
    }

    void LateUpdate()
    {
        UpdateWarningCircle();
    }

    /// <summary>
    /// Casts a ray from the keeper along the main light direction to find where its shadow falls,
    /// and does nothing while the keeper is very far from the camera.
    /// </summary>
    void UpdateWarningCircle()
    {
        if(VeryFarFromCamera())
        {
            return;
        }
        Vector3 normalized = MySceneManager.MainLightDirection;
        float brightness = MySceneManager.MainLightIntensity;
        if(base.gameObject.activeSelf)
        {
            m_warningStrength = Mathf.Lerp(m_warningStrength, 0.5f * brightness, Time.smoothDeltaTime * 20f);
        }
        RaycastHit raycastHit;
        // With no solid hit, or a hit on a collider that is not a MeshCollider, the circle is
        // hidden.
        if(!Physics.Raycast(base.transform.position, normalized, out raycastHit, float.PositiveInfinity, GameLayers.SolidMask) || !(raycastHit.collider is MeshCollider))
        {
            if(m_warningCircle.activeSelf)
            {
                m_warningCircle.SetActive(false);
            }
            return;
        }
        RaycastHit firstHit = raycastHit;
        // Up to two more casts pass through surfaces that look wrong for the decal. A hit is kept
        // if its normal is within 60 degrees of the previous ground normal, or if its triangle is
        // at least a third as wide as the stretched decal.
        int tries = 2;
        while(tries-- > 0)
        {
            // The decal stretches as the light grows more slanted to the surface: at a 60 degree
            // angle the dot is 0.5 and the width is 10.
            float width = 5f / Mathf.Abs(Vector3.Dot(raycastHit.normal, normalized));
            if(Vector3.Dot(m_groundNormal, raycastHit.normal) >= 0.5f)
            {
                break;
            }
            if(MapMaterialManager.GetTriangleMinWidthAtPoint(raycastHit.collider, raycastHit.triangleIndex, raycastHit.point) >= width / 3f)
            {
                break;
            }
            // The next cast starts 0.1 beyond the current hit; if nothing is found, the first hit
            // is used instead.
            if(!Physics.Raycast(raycastHit.point + normalized * 0.1f, normalized, out raycastHit, float.PositiveInfinity, GameLayers.SolidMask))
            {
                raycastHit = firstHit;
                break;
            }
        }
        m_shadowPoint = raycastHit.point;
        m_groundNormal = raycastHit.normal;
        if(!m_warningCircle.activeSelf)
        {
            m_warningCircle.SetActive(true);
        }
        // Pulls the circle 0.5 back along the ray, toward the keeper, so it sits just above the
        // surface.
        m_warningCircle.transform.position = raycastHit.point - normalized * 0.5f;
        m_warningCircle.transform.rotation = Quaternion.LookRotation (raycastHit.normal, base.transform.forward);
        Vector3 normalized2 = Vector3.ProjectOnPlane(normalized, raycastHit.normal);
        float num5 = Vector3.Dot(m_warningCircle.transform.up, normalized2);
        float num6 = Vector3.Dot(m_warningCircle.transform.right, normalized2);
        Vector3 vector = new Vector3(m_bounds.size.x, m_bounds.size.z, 1f);
        // Stretches each axis by the inverse cosine of its tilt against the projected light: a dot
        // of 0.6 gives 1 / 0.8 = 1.25, and the 0.1 floor limits the stretch to 10x.
        vector.x *= 1f / Mathf.Max(Mathf.Sqrt(1f - num6 * num6), 0.1f);
        vector.y *= 1f / Mathf.Max(Mathf.Sqrt(1f - num5 * num5), 0.1f);
        m_warningCircle.transform.localScale = vector;
        // num2 measures how far the keeper's facing is from being square to the light, and num
        // measures the tilt between its right vector and the light cross its projected facing;
        // num9 records which side that tilt falls on.
        float num2 = Mathf.Abs(Vector3.Angle(base.transform.forward, normalized) - 90f);
        Vector3 normalized3 = Vector3.ProjectOnPlane(base.transform.forward, raycastHit.normal);
        Vector3 cross = Vector3.Cross(normalized, normalized3);
        float num = 0f;
        int num9 = 1;
        if(!(cross.magnitude < 0.05f))
        {
            num = Vector3.Angle(base.transform.right, cross);
            if(num > 90f)
            {
                num = 180f - num;
                num9 = -1;
            }
        }
        // Chooses a cell in an 8 by 8 texture grid: an angle of 45 gives floor(3.5) = 3, so U
        // starts at 3/8. A negative num9 moves U one cell on and the scale of -1/8 mirrors that
        // cell.
        m_warningMaterial.SetTextureOffset("_MainTex", new Vector2((Mathf.Floor(num2 * 7f / 90f) + (1 - num9) / 2) / 8f, Mathf.Floor(num * 7f / 90f) / 8f));
        m_warningMaterial.SetTextureScale("_MainTex", new Vector2(num9 / 8f, 0.125f));
        m_warningMaterial.SetFloat("_Strength", m_warningStrength);
    }

    /// <summary>
    /// Below 40% HP the hurt particle plays more strongly as HP falls; at 20% the emission rate is
    /// 0.5x and the lifetime 0.6x the authored values.
    /// </summary>
    void UpdateHurtParticle()
    {
        float num = m_fMaxHP;
        if (base.gameObject.activeSelf && m_fHP / num < 0.4f) {
            m_hurtParticle.emissionRate = m_particleEmissionRate * (1f - m_fHP / num * 2.5f);
            m_hurtParticle.startLifetime = m_particleLifetime * (1f - m_fHP / num * 2f);
            m_hurtParticle.startSpeed = 200F;
            if (!m_hurtParticle.isPlaying) {
                m_hurtParticle.Play ();
            }
        }
        else if (m_hurtParticle.isPlaying) {
            m_hurtParticle.Stop ();
        }
    }

    /// <summary>
    /// Undoes the registrations that Init made with the shadow and indirect light managers, stops
    /// the glow and spin tweens and releases the fracture pool.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        ShadowManager.RemoveReceiver(this.gameObject);
        ShadowManager.RemoveReceiver(m_warningCircle);
        IndirectLightManager.RemoveReceiver(this.gameObject);
        DG.Tweening.TweenExtensions.Kill(m_glowTween, false);
        DG.Tweening.TweenExtensions.Kill(m_spinTween, false);
        m_fracturePool.CleanUp(true);
    }

    public void LuminousAnimation(LuminousAnimationType animType)
    {
        float glowness = 0f;
		float duration = 0.5f;
		// Only one glow tween runs at a time; starting a new animation kills the current one.
		if (m_glowTween != null) {
			DG.Tweening.TweenExtensions.Kill(m_glowTween, false);
		}
        switch(animType)
        {
            case LuminousAnimationType.Always:
                m_glowTween = DOTween.To(() => glowness, (x) => { glowness = x; }, 2f, duration).SetLoops(-1, LoopType.Yoyo).OnUpdate(() => { m_material.SetFloat("_glowness", glowness); });
				break;
            // A single pulse raises glowness to 2 over 0.5 s, driving the point light from 0 to 8,
            // and then fades it out only if the keeper is still active.
            case LuminousAnimationType.Ones:
                m_glowTween = DOTween.To(() => glowness, (x) => { glowness = x; }, 2f, duration).OnUpdate(() => 
                { 
                    m_material.SetFloat("_glowness", glowness); 
					m_pointLight.intensity = Mathf.Lerp(0f, 8f, glowness / 2f);
                }).OnComplete(() => { 
                    if(gameObject.activeSelf) 
                    { 
                        StartCoroutine(GlowFadeOut()); 
                    } 
                });
                break;
            case LuminousAnimationType.HightLight:
                m_material.SetFloat("_glowness", 2f);
                break;
            case LuminousAnimationType.Stop:
                m_material.SetFloat("_glowness", 0f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Waits 1 s, then fades the glow and light back to zero over 0.5 s.
    /// </summary>
    private IEnumerator GlowFadeOut()
    {
        yield return new WaitForSeconds(1f);
        float glowness = 2f;
        float t = 0.5f;
        m_glowTween = DOTween.To(() => glowness, (x) => { glowness = x; }, 0f, t).OnUpdate(() =>
            {
                m_material.SetFloat("_glowness", glowness);
                m_pointLight.intensity = Mathf.Lerp(0f, 8f, glowness / 2f);
            }).OnComplete(() => 
            {
                if(GameInfo.subMode == GameSubMode.GameSubMode_Boss)
                {
                    return;
                }
                // Outside boss mode, a 360 degree yaw spin over 2 s follows the fade, and Update
                // stops aiming until it ends.
                m_isSpinning = true;
                float angle = gameObject.transform.eulerAngles.y;
                m_spinTween = DOTween.To(() => angle, (a) => { angle = a; }, angle + 360f, 2f).OnUpdate(() => { gameObject.transform.rotation = Quaternion.Euler(gameObject.transform.eulerAngles.x, angle, gameObject.transform.eulerAngles.z); }).OnComplete(
                    () => 
                    {
                        m_isSpinning = false;
                        // Clearing the target makes the next Update restart aiming from a fresh
                        // start time.
                        m_target = null; 
                    });
            });
    }
}
