using System;
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngineExt;

public partial class Aircraft : Unit
{
    public class TrackedEvent : UnityEvent<Aircraft, TrackState, float, FXBase>
    {
    }

    public virtual void Init(Player_InitData data)
    {
        // Property and weapon-point setup run before anything else here reads the player's config,
        // index and enemy flag.
        InitProperty(data.playerInfo, data.config, data.index, data.enemy);
        InitWeaponPoints();
        State = data.state;
        aVWKAmXK0i = data.playerInfo.aircraft_info.aircraft_id;
        NZ2LUgOTu6 = 0;

        m_leftSkillSlot.Init(this, ShootType.Left);
        m_rightSkillSlot.Init(this, ShootType.Right);
        m_normalSkillSlot.Init(this, ShootType.Normal);

        MuCLPZ7OVr = gameObject.AddComponent<AudioSource>();
        MuCLPZ7OVr.clip = AssetManager.Load(data.config.EngineSound) as AudioClip;
        MuCLPZ7OVr.loop = true;
        MuCLPZ7OVr.spatialBlend = 1f;
        MuCLPZ7OVr.dopplerLevel = 1f;
        MuCLPZ7OVr.minDistance = 5f;
        MuCLPZ7OVr.maxDistance = 1000f;

        // Non-NPC aircraft outside the plane-selection show get their own skill from the config;
        // an empty skill ID skips the lookup.
        if (data.config.SkillIDRef != string.Empty && !IsNpc() && GameInfo.subMode != GameSubMode.SELPLANE_SHOW)
        {
            m_selfSkill = ConfigManager.GetSkillConfig(data.config.SkillIDRef);
        }

        // Escorts are only built for non-NPC aircraft outside the plane-selection show and strafe
        // mode; this block overwrites any skill set just above with the wingman config's skill.
        if (data.config.WingmanID != string.Empty && !IsNpc() && GameInfo.subMode != GameSubMode.SELPLANE_SHOW && !GameInfo.StrafeMode)
        {
            WingmanConfig config = ConfigManager.GetWingmanConfig(data.config.WingmanID);
            KVpKeVBR6y = new List<WingPlane>();
            m_selfSkill = ConfigManager.GetSkillConfig(config.Skill);
            // The wingman list has already been created, so an early return here leaves it empty
            // and skips all later setup in this method.
            if (config == null)
                return;
            if (m_selfSkill == null)
                return;

            GameObject wingmanPrefab = AssetManager.Load<GameObject>(config.ModelPath + Const.s_wingmanPrefix);
            // Each aircraft gets exactly two escorts, and each is told its own index, 0 or 1.
            for (int i = 0; i < 2; i++)
            {
                GameObject wingman = GameObject.Instantiate<GameObject>(wingmanPrefab);
                // Escorts share the aircraft's parent and scale rather than being its children, so
                // they do not inherit its rotation.
                wingman.transform.SetParent(transform.parent, false);
                wingman.transform.localScale = transform.localScale;
                wingman.layer = GameLayers.WingmanLayer;
                Type scriptType = ReflectManager.GetTypeByName(config.Script);
                // The escort script type is resolved by name from the config and must derive from
                // WingPlane, or this cast throws.
                WingPlane wingPlane = (WingPlane)wingman.AddComponent(scriptType);
                wingPlane.Init(this, i, config);
                KVpKeVBR6y.Add(wingman.GetComponent<WingPlane>());
            }

            // Only a locally run aircraft with the tracking skill listens for its own tracked
            // events.
            if (m_selfSkill.ID == Const.s_trackSkillID && !IsNetPlayer())
            {
                onTracked.AddListener(OnSelfTracked);
            }
        }

        m_bounds = gameObject.GetComponent<MeshFilter>().sharedMesh.bounds;

        // Preview only needs a per-instance material; path, effects and spawn data are not built.
        if (GameInfo.PreviewMode)
        {
            WNuLXt9fZk = gameObject.GetUniqueMaterial();
            return;
        }

        PJDKV3JLXB = 0;
        if (MySceneManager.PathRoot != null)
        {
            // In the show and challenge sub-modes the path is given int.MaxValue instead of 1.
            m_racePath = new RacePathNew(MySceneManager.PathRoot, transform, GameInfo.subMode != GameSubMode.SELPLANE_SHOW 
                 &&  GameInfo.subMode != GameSubMode.SELPLANE_CHALLENGE? 1 : int.MaxValue);
        }
        // This runs even when no path root was found, so those two sub-modes need a path root in
        // the scene.
        if (GameInfo.subMode == GameSubMode.SELPLANE_SHOW || GameInfo.subMode == GameSubMode.SELPLANE_CHALLENGE)
        {
            m_racePath.SetLoopback(true);
        }
        gameObject.layer = GameLayers.VehicleLayer;

        UBUKseY9U1 = gameObject.GetComponent<MeshRenderer>();
        UBUKseY9U1.shadowCastingMode = ShadowCastingMode.Off;
        UBUKseY9U1.receiveShadows = false;
        UBUKseY9U1.useLightProbes = false;
        UBUKseY9U1.reflectionProbeUsage = ReflectionProbeUsage.Off;

        WNuLXt9fZk = gameObject.GetUniqueMaterial();
        WNuLXt9fZk.shader = Shader.Find(Const.s_breakableShader);
        WNuLXt9fZk.SetTexture(Const.s_cubemapProperty, MySceneManager.Cubemap);
        Di4LhsyFK0 = AssetManager.Load(Const.s_breakableTexture) as Texture2D;
        SetShaderFeature(CharacterShaderFeature.Normal);
        // The fracture pool shares the breakable material set up just above, so the shader and
        // cubemap must already be assigned.
        eSZL1oM2xq = CreateFracturePool(data.config.ModelPath + Const.s_fracturePool, WNuLXt9fZk);
        
        m_sparkPoints = transform.Find(Const.s_sparkPoints);

        // Each marker is replaced by a spark prefab at the same pose and name, so later lookups by
        // name still work.
        foreach (Transform item in m_sparkPoints.GetChildren())
        {
            GameObject tmp = GameObject.Instantiate(AssetManager.Load(Const.s_sparkPointPrefab), item.position, item.rotation) as GameObject;
            tmp.transform.parent = m_sparkPoints;
            Destroy(item.gameObject);
            tmp.name = item.name;
        }

        YvYKpFoW7U = transform.Find(Const.s_peakPoints);

		var eventTestObj = GameObject.Instantiate (AssetManager.Load ("SliderRemnantsObj"), transform.position, transform.rotation) as GameObject;
		eventTestObj.transform.parent = transform;

        // Peak points are read in pairs; with an odd child count the last child is ignored, e.g. 7
        // children give 3 pairs from 6 positions.
        int pCount = YvYKpFoW7U.childCount / 2;
        Vector3[] pPos = new Vector3[pCount * 2];
         
        M7nKWWmRfI = new LiveLightning(pCount, 4, 0.0f, 0.2f, Color.white, 1.0f, 0.1f, 0.3f);
        M7nKWWmRfI.material = eventTestObj.GetComponent<MeshRenderer>().material;

        for (int i = 0; i < pPos.Length; i++)
        {
            pPos[i] = YvYKpFoW7U.GetChild(i).localPosition;
        }
        M7nKWWmRfI.CreatePairs(eventTestObj.transform, pPos);
        // The peak markers are hidden once their positions have been copied into the lightning
        // pairs.
        YvYKpFoW7U.gameObject.SetActive(false);

        foreach (MeshRenderer renderer in transform.GetComponentsInChildren<MeshRenderer>())
        {
            if (renderer.transform.name.StartsWith(Const.s_fracturePrefix)
                || (renderer.transform.parent && renderer.transform.parent.name == Const.s_fractureRoot))
            {
                uPJKj4EkWD.Add(renderer);
            }
        }

        YTNKIUMEVS = new Material[uPJKj4EkWD.Count];
        for (int i = 0; i < uPJKj4EkWD.Count; i++)
        {
            YTNKIUMEVS[i] = uPJKj4EkWD[i].material;
            // Each fracture piece gets its own horizontal texture offset, e.g. with 4 pieces: 0,
            // 0.25, 0.5 and 0.75.
            YTNKIUMEVS[i].mainTextureOffset = new Vector2((float)i / uPJKj4EkWD.Count, 0f);
            if (i == 0)
            {
                // The first piece's colour is kept as the base colour for all pieces.
                j85K9ZyAm0 = YTNKIUMEVS[i].GetColor(Const.s_colorProperty);
            }
        }

        Hu1Kz7tGjb = GameObject.Instantiate<GameObject>(AssetManager.Load<GameObject>(Const.s_fractureObject));
        Hu1Kz7tGjb.transform.parent = transform;
        vwcLn1NgEV = Hu1Kz7tGjb.GetComponent<MeshRenderer>().material;
        vwcLn1NgEV.mainTexture = AssetManager.Load<Texture2D>(data.config.ModelPath + Const.s_fractureTexture);

        m_rubPoints = transform.Find(Const.s_rubPoints).GetChildren();
        for (int i = 0; i < m_rubPoints.Length; i++)
        {
            GameObject rub = GameObject.Instantiate(AssetManager.Load(Const.s_sparkPointPrefab), m_rubPoints[i].position, m_rubPoints[i].rotation) as GameObject;
            rub.name = m_rubPoints[i].name;
            rub.transform.parent = m_rubPoints[i].parent;
            // Detaching before Destroy makes the re-query below skip the old markers, because
            // Destroy only takes effect at the end of the frame.
            m_rubPoints[i].parent = null;
            Destroy(m_rubPoints[i].gameObject);
        }
        m_rubPoints = transform.Find(Const.s_rubPoints).GetChildren();

        GameObject trail = GameObject.Instantiate<GameObject>(AssetManager.Load<GameObject>(Const.s_trailEffect), transform.position, transform.rotation);
        trail.transform.parent = transform;
        // The trail sits at half the mesh's lowest bound, e.g. a min.y of -2 puts it at y = -1.
        trail.transform.localPosition = new Vector3(0f, m_bounds.min.y / 2f, 0f);
        l4ALBeI8vD = trail.GetComponent<ParticleSystem>();
        // The original emission rate and lifetime are stored so later changes can be undone.
        ksSLCPhiZN = l4ALBeI8vD.emissionRate;
        lWXLikQVxk = l4ALBeI8vD.startLifetime;

        gB8LllIArr = AssetManager.Load<Mesh>(data.config.ModelPath + Const.s_fractureMesh);     
        y1DLRD4NAn = GameObject.Instantiate(AssetManager.Load(Const.s_fracturedModel), transform.position, transform.rotation) as GameObject;
        y1DLRD4NAn.transform.parent = transform;
        y1DLRD4NAn.GetComponent<MeshFilter>().sharedMesh = gB8LllIArr;
        y1DLRD4NAn.SetActive(false);

        n4NL3bOmnM = GameObject.Instantiate(AssetManager.Load(Const.s_aircraftTitle)) as GameObject;
        n4NL3bOmnM.transform.SetParent(transform);
        FyZLTsg5SH = n4NL3bOmnM.GetComponent<AircraftTitle>();
        FyZLTsg5SH.Init(data, this);

        DKnLtocj7U = data.spawnPos;
        K1cL8sbFWL = data.spawnDirection;
        mmsLKX4J0B = data.spawnDistance;

        OTuLYZSfMP = new string[3];
        OtherExtensions.Shuffle(OTuLYZSfMP);

        ShadowManager.AddReceiver(gameObject);
        ShadowManager.AddReceiver(Hu1Kz7tGjb);
        IndirectLightManager.AddReceiver(gameObject);

        if (IsAIPlayer())
        {
            FollowPath followPath = gameObject.AddComponent<FollowPath>();
            // AI aircraft follow the race path, but the follower stays off until something enables
            // it.
            followPath.Init(m_racePath.PathNodes, 1, m_racePath.ItemsOfPathNodes, false);
            followPath.enabled = false;
        }

        GameObject effectObj = GameObject.Instantiate<GameObject>(AssetManager.Load<GameObject>(Const.s_aircraftEffect));
        effectObj.transform.SetParent(transform, false);
        kpKLvawmAH = effectObj.GetComponent<ParticleSystem>();
        kpKLvawmAH.Stop();

        // The model bundle is unloaded only after every asset under the model path has been loaded
        // above.
        AssetManager.UnloadBundle(data.config.ModelPath);
    }

    public virtual void Start()
    {
        // The buff listener is only added when this reference has been set.
        if (qpSKfJYdFB)
        { 
            qpSKfJYdFB.onBuferStateChanged.AddListener(OnPlayerBufferStateChanged);
        }
    }
}
