/*
 * Builds an aircraft's runtime state from its spawn data: skills, engine audio, optional wingmen,
 * race path, shaders, spark and rub points, lightning, trails, fracture models, title and effects.
 * Init must be called explicitly before use; Unity later calls Start, which hooks this aircraft
 * into the player aircraft's buffer-state event. Most assets come from the model path in the
 * config, and that bundle is unloaded only after every load from it is done.
 */
using System;
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngineExt;

public partial class Aircraft : Unit
{
    public virtual void Init(Player_InitData data)
    {
        InitProperty(data.playerInfo, data.config, data.index, data.enemy);
        InitWeaponPoints();
        State = data.state;
        m_aircraftId = data.playerInfo.aircraft_info.aircraft_id;
        m_finishCount = 0;

        m_leftSkillSlot.Init(this, ShootType.Left);
        m_rightSkillSlot.Init(this, ShootType.Right);
        m_normalSkillSlot.Init(this, ShootType.Normal);

        // A fully 3D looping engine sound (spatialBlend 1) whose volume falls off between 5 and
        // 1000 units.
        m_audio = gameObject.AddComponent<AudioSource>();
        m_audio.clip = AssetManager.Load(data.config.EngineSound) as AudioClip;
        m_audio.loop = true;
        m_audio.spatialBlend = 1f;
        m_audio.dopplerLevel = 1f;
        m_audio.minDistance = 5f;
        m_audio.maxDistance = 1000f;

        // Only human-side aircraft outside SELPLANE_SHOW get their own skill; NPCs keep
        // m_selfSkill unset here.
        if (data.config.SkillIDRef != string.Empty && !IsNpc() && GameInfo.subMode != GameSubMode.SELPLANE_SHOW)
        {
            m_selfSkill = ConfigManager.GetSkillConfig(data.config.SkillIDRef);
        }

        // When a wingman is configured, its skill overwrites the one set above. If the wingman
        // config or its skill is missing, Init returns at once and none of the later setup runs.
        if (data.config.WingmanID != string.Empty && !IsNpc() && GameInfo.subMode != GameSubMode.SELPLANE_SHOW && !GameInfo.StrafeMode)
        {
            WingmanConfig config = ConfigManager.GetWingmanConfig(data.config.WingmanID);
            m_wingPlanes = new List<WingPlane>();
            if (config == null)
                return;
            m_selfSkill = ConfigManager.GetSkillConfig(config.Skill);
            if (m_selfSkill == null)
                return;

            GameObject wingmanPrefab = AssetManager.Load<GameObject>(config.ModelPath + Const.s_wingmanPrefix);
            // Exactly two wingmen are spawned next to this aircraft, at the same scale, and get
            // index 0 or 1 through Init.
            for (int i = 0; i < 2; i++)
            {
                GameObject wingman = GameObject.Instantiate<GameObject>(wingmanPrefab);
                wingman.transform.SetParent(transform.parent, false);
                wingman.transform.localScale = transform.localScale;
                wingman.layer = GameLayers.WingmanLayer;
                Type scriptType = ReflectManager.GetTypeByName(config.Script);
                WingPlane wingPlane = (WingPlane)wingman.AddComponent(scriptType);
                wingPlane.Init(this, i, config);
                m_wingPlanes.Add(wingman.GetComponent<WingPlane>());
            }

            // Only locally controlled aircraft with the tracking skill listen for onTracked;
            // network players skip this.
            if (m_selfSkill.ID == Const.s_trackSkillID && !IsNetPlayer())
            {
                onTracked.AddListener(OnWingmanTracked);
            }
        }

        // Mesh bounds are read here and later used to place the smoke trail.
        m_bounds = gameObject.GetComponent<MeshFilter>().sharedMesh.bounds;

        // Preview mode needs only the material, so it leaves before the path, shader and effect
        // setup.
        if (GameInfo.PreviewMode)
        {
            characterMat = gameObject.GetUniqueMaterial();
            return;
        }

        m_pathCounter = 0;
        if (MySceneManager.PathRoot != null)
        {
            // Normal modes pass 1 to RacePathNew, while the two selection modes pass int.MaxValue
            // and also turn on loopback below.
            m_racePath = new RacePathNew(MySceneManager.PathRoot, transform, GameInfo.subMode != GameSubMode.SELPLANE_SHOW 
                 &&  GameInfo.subMode != GameSubMode.SELPLANE_CHALLENGE? 1 : int.MaxValue);
        }
        if (GameInfo.subMode == GameSubMode.SELPLANE_SHOW || GameInfo.subMode == GameSubMode.SELPLANE_CHALLENGE)
        {
            m_racePath.SetLoopback(true);
        }
        gameObject.layer = GameLayers.VehicleLayer;

        m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
        m_meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        m_meshRenderer.receiveShadows = false;
        m_meshRenderer.useLightProbes = false;
        m_meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;

        // The material is made unique before its shader is swapped, and the fracture pool is
        // created after that, so the pool is given the configured material.
        characterMat = gameObject.GetUniqueMaterial();
        characterMat.shader = Shader.Find(Const.s_breakableShader);
        characterMat.SetTexture(Const.s_cubemapProperty, MySceneManager.Cubemap);
        cartoonTextureBackup = AssetManager.Load(Const.s_breakableTexture) as Texture2D;
        ApplyShaderFeature(CharacterShaderFeature.Normal);
        m_instancePool = CreateFracturePool(data.config.ModelPath + Const.s_fracturePool, characterMat);
        
        m_sparkPoints = transform.Find(Const.s_sparkPoints);

        foreach (Transform item in m_sparkPoints.GetChildren())
        {
            GameObject tmp = GameObject.Instantiate(AssetManager.Load(Const.s_sparkPointPrefab), item.position, item.rotation) as GameObject;
            tmp.transform.parent = m_sparkPoints;
            Destroy(item.gameObject);
            tmp.name = item.name;
        }

        m_peakPoints = transform.Find(Const.s_peakPoints);

		// This object's MeshRenderer supplies the material for the lightning, and its transform is
		// passed to CreatePairs.
		var eventTestObj = GameObject.Instantiate (AssetManager.Load ("SliderRemnantsObj"), transform.position, transform.rotation) as GameObject;
		eventTestObj.transform.parent = transform;

        // Peak points are read in pairs. With 7 children, pCount is 3, six positions are copied
        // and the seventh child is ignored.
        int pCount = m_peakPoints.childCount / 2;
        Vector3[] pPos = new Vector3[pCount * 2];
         
        m_lightning = new LiveLightning(pCount, 4, 0.0f, 0.2f, Color.white, 1.0f, 0.1f, 0.3f);
        m_lightning.material = eventTestObj.GetComponent<MeshRenderer>().material;

        for (int i = 0; i < pPos.Length; i++)
        {
            pPos[i] = m_peakPoints.GetChild(i).localPosition;
        }
        m_lightning.CreatePairs(eventTestObj.transform, pPos);
        m_peakPoints.gameObject.SetActive(false);

        foreach (MeshRenderer renderer in transform.GetComponentsInChildren<MeshRenderer>())
        {
            // Only renderers whose name starts with the fracture prefix, or whose parent is the
            // fracture root, are collected.
            if (renderer.transform.name.StartsWith(Const.s_fracturePrefix)
                || (renderer.transform.parent && renderer.transform.parent.name == Const.s_fractureRoot))
            {
                m_meshRenderers.Add(renderer);
            }
        }

        m_materials = new Material[m_meshRenderers.Count];
        for (int i = 0; i < m_meshRenderers.Count; i++)
        {
            m_materials[i] = m_meshRenderers[i].material;
            // Each material gets its own horizontal texture offset. With 4 renderers the offsets
            // are 0, 0.25, 0.5 and 0.75.
            m_materials[i].mainTextureOffset = new Vector2((float)i / m_meshRenderers.Count, 0f);
            if (i == 0)
            {
                // The first material's color is kept as the base flame color.
                m_flameBaseColor = m_materials[i].GetColor(Const.s_colorProperty);
            }
        }

        m_shadow = GameObject.Instantiate<GameObject>(AssetManager.Load<GameObject>(Const.s_fractureObject));
        m_shadow.transform.parent = transform;
        m_shadowMaterial = m_shadow.GetComponent<MeshRenderer>().material;
        m_shadowMaterial.mainTexture = AssetManager.Load<Texture2D>(data.config.ModelPath + Const.s_fractureTexture);

        m_rubPoints = transform.Find(Const.s_rubPoints).GetChildren();
        for (int i = 0; i < m_rubPoints.Length; i++)
        {
            GameObject rub = GameObject.Instantiate(AssetManager.Load(Const.s_sparkPointPrefab), m_rubPoints[i].position, m_rubPoints[i].rotation) as GameObject;
            rub.name = m_rubPoints[i].name;
            rub.transform.parent = m_rubPoints[i].parent;
            // Unity destroys objects only at the end of the frame, so each old rub point is
            // detached first. The re-query below then finds only the new prefab copies.
            m_rubPoints[i].parent = null;
            Destroy(m_rubPoints[i].gameObject);
        }
        m_rubPoints = transform.Find(Const.s_rubPoints).GetChildren();

        GameObject trail = GameObject.Instantiate<GameObject>(AssetManager.Load<GameObject>(Const.s_trailEffect), transform.position, transform.rotation);
        trail.transform.parent = transform;
        // The trail sits at half the mesh's lowest y. For example, a bounds min.y of -2 places it
        // at y -1.
        trail.transform.localPosition = new Vector3(0f, m_bounds.min.y / 2f, 0f);
        m_smokeParticle = trail.GetComponent<ParticleSystem>();
        // The original emission rate and lifetime are kept as baselines for later changes to the
        // smoke.
        m_smokeEmissionRate = m_smokeParticle.emissionRate;
        m_smokeLifetime = m_smokeParticle.startLifetime;

        m_mesh = AssetManager.Load<Mesh>(data.config.ModelPath + Const.s_fractureMesh);     
        m_fracturedModel = GameObject.Instantiate(AssetManager.Load(Const.s_fracturedModel), transform.position, transform.rotation) as GameObject;
        m_fracturedModel.transform.parent = transform;
        m_fracturedModel.GetComponent<MeshFilter>().sharedMesh = m_mesh;
        // The fractured model uses the model-specific mesh and stays hidden until it is enabled.
        m_fracturedModel.SetActive(false);

        m_titleObject = GameObject.Instantiate(AssetManager.Load(Const.s_aircraftTitle)) as GameObject;
        m_titleObject.transform.SetParent(transform);
        m_title = m_titleObject.GetComponent<AircraftTitle>();
        m_title.Init(data, this);

        m_spawnPosition = data.spawnPos;
        m_spawnDirection = data.spawnDirection;
        m_spawnDistance = data.spawnDistance;

        m_shuffledNames = new string[3];
        OtherExtensions.Shuffle(m_shuffledNames);

        ShadowManager.AddReceiver(gameObject);
        ShadowManager.AddReceiver(m_shadow);
        IndirectLightManager.AddReceiver(gameObject);

        // AI players get a FollowPath built from m_racePath, so this must come after the path is
        // created. It starts disabled.
        if (IsAIPlayer())
        {
            FollowPath followPath = gameObject.AddComponent<FollowPath>();
            followPath.Init(m_racePath.PathNodes, 1, m_racePath.ItemsOfPathNodes, false);
            followPath.enabled = false;
        }

        GameObject effectObj = GameObject.Instantiate<GameObject>(AssetManager.Load<GameObject>(Const.s_aircraftEffect));
        effectObj.transform.SetParent(transform, false);
        m_waveParticle = effectObj.GetComponent<ParticleSystem>();
        // The wave effect is spawned stopped.
        m_waveParticle.Stop();

        // Comes last because the steps above load assets from data.config.ModelPath.
        AssetManager.UnloadBundle(data.config.ModelPath);
    }

    public virtual void Start()
    {
        // s_playerAircraft is static, so every aircraft, including the player's own, subscribes to
        // the player's buffer-state changes. Nothing subscribes while it is unset.
        if (s_playerAircraft)
        { 
            s_playerAircraft.onBuferStateChanged.AddListener(OnBufferChange);
        }
    }
}
