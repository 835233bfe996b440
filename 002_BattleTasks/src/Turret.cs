/*
 * Base class for stationary enemy turrets. Init records the spawn pose, registers the unit and
 * collects weapon points whose names carry a configured prefix. It also registers the object with
 * the shadow and indirect-light managers and keeps the pool used for the death explosion. Health
 * is only set to 400 by Respawn; until then it stays 0 and IsValid is false. Hits lower health,
 * and reaching zero runs Die, which credits the player with energy, plays the explosion, tells the
 * game mode and destroys the object. OnDestroy then unregisters the lighting receivers.
 */
using UnityEngine;
using Protocols;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngineExt;

public abstract class Turret : Unit{
    public void Init(string name, InstancePool fracturePool)
    {
        originPosition = transform.position;
        originRotation = transform.rotation;

        forwards = originRotation * Vector3.forward;

        InitUnit(name, 0L, PlaneType.aiPlayer, -1, true);

        // The list includes the turret's own transform as well as every descendant.
        Transform[] weaponPoints = transform.GetComponentsInChildren<Transform>();

        for(int i = 0; i < weaponPoints.Length; i++)
        {
            var weaponPoint = weaponPoints[i];
            if(weaponPoint.name.StartsWithPrefix(Configs.INSTANCE.GetColonyMissile().FinalFire))
            {
                this.weaponPoints.Add(weaponPoint);
            }
        }

        this.gameObject.GetUniqueMaterial();
        ShadowManager.AddReceiver(gameObject);
        IndirectLightManager.AddReceiver(gameObject);

        poolInstance = fracturePool;
    }

    public void CheckRespawn()
    {

    }

    private Vector3 forwards;
    public override bool IsValid()
    {
        return health > 0f;
    }

    public override bool HitBy(FXBase skill, EResultMask resultType)
    {
        if (dead)
            return true;
        // Unity's bool conversion treats a destroyed or null skill as false; such a hit kills
        // outright.
        if (skill == false)
            health = 0.0f;
        else
            health -= skill.skillConfig.Damage;

        if(health <= 0f)
            Die(skill ? skill.skillId : string.Empty);
        return true;
    }

    private Vector3 originPosition;
    private Quaternion originRotation;
    public virtual void Respawn()
    {
        transform.position = originPosition;
        gameObject.SetActive(true);

        health = 400f;
        dead = false;
        transform.rotation = originRotation;
    }

    protected void Die(string skillID = "")
    {
        dead = true;
        health = 0.0f;
        // Kills by this one skill give the player no energy.
        if (skillID != GlobalVar.Zimiwei_Q1_Chemical)
            Aircraft.Self.Energy += (int)GlobalVar.Const.KillingEnergyCharge;

        Singleton<EffectManager>.Instance.ExplosionAt(transform, Vector3.zero, poolInstance, true);
        SingletonTemplate<PVEGameModeManager>.Instance.OnTurretorNPCKilled();
        // Destruction triggers OnDestroy, which undoes the receiver registration from Init.
        Destroy(gameObject);
    }

    protected void Shoot(string skillID, Aircraft target)
    {
        List<Entity> targets = new List<Entity>();
        targets.Add(target);

        sfxManager.PlayLocalSkill(skillID, targets);
    }

    int index = 0;
    /// <summary>
    /// Hands out weapon points in round-robin order, e.g. with three points calls return 0, 1, 2,
    /// 0. Taking the modulo before indexing keeps the index in range.
    /// </summary>
    public override Transform GetWeaponPoint(SkillConfig skillConfig, bool use = false)
    {
        if (weaponPoints.Count == 0)
        {
            Debug.LogErrorFormat("No weapon point found {0}", Name);
            // Falls back to the turret's own transform so callers always get a spawn position.
            return transform;
        }
        index %= weaponPoints.Count;
        return weaponPoints[index++];
    }

    List<Transform> weaponPoints = new List<Transform>();

    float health;
    // Set by Die; Destroy waits for the end of the frame, so later hits in that frame are ignored.
    bool dead;
    InstancePool poolInstance = null;
    protected override void OnDestroy()
    {
        base.OnDestroy();
        ShadowManager.RemoveReceiver(gameObject);
        IndirectLightManager.RemoveReceiver(gameObject);
    }
}
