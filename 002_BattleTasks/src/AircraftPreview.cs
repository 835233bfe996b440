/*
 * Runs an interactive preview of one aircraft inside a preview scene that Awake instantiates,
 * using a path built from that scene's waypoints and a CameraBeside added to the FilmStudio
 * camera. Load spawns the prefab for an aircraft ID and adds FlyControl, AircraftSkin and an
 * Aircraft component to it. If an aircraft is already shown, Load fades the old one out and
 * destroys it while the new one fades in, and Update passes the current aircraft to the path every
 * frame. Drag events steer the camera, and a tap that does not end a drag plays a random action:
 * speed up, roll, flash or a skill preview. Tweens and coroutines share the aircraft material's
 * _Size property, and delayed coroutines or a preview target callback clear the isPreviewingSkill
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;
using DG.Tweening;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;
using Configs;
using Protocols;

public class AircraftPreview : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerUpHandler
{
    // 飞机装扮.
    private AircraftSkin aircraftSkin;

    // 飞机控制.
    private FlyControl flyControl;

    // 相机控制.
    private CameraBeside cameraBeside;

    // 路径路点.
    private Transform[] pathNodes;

    // 路径.
    private RacePath racePath;

    // 飞机路径起点路点.
    private Transform aircraftStart;

    // 当前飞机id.
    private string currentPlaneID;

    // 飞机是否就绪.
    private bool isReady;

    // 当前飞机实体.
    private GameObject aircraftObject;

    // 被替换飞机的材质（用于更换飞机的退场动画）.
    private Material oldMaterial;

    // 预览场景对象.
    private GameObject previewScene;

    // 飞机预览摄像机.
    private Camera previewCamera;

    // 更换飞机过渡时长.
    private float transitionTime;

    // 更换飞机时间.
    private float changeTime;

    // 飞机渐现动画.
    private Tween fadeInTween;

    // 飞机渐隐动画.
    private Tween fadeOutTween;

    // 飞机闪烁动画.
    private Tween flashTween;

    // 是否开始拖动.
    private bool isDragging;

    // 飞机对象.
    private Aircraft aircraft;

    // 测试实体id.
    private long previewTargetId;

    // 飞机是否未解锁.
    private bool isLocked;

    // 是否正在预览技能.
    private bool isPreviewingSkill;

    // 飞机实体材质.
    private Material aircraftMaterial;

    // 购买皮肤特效协程.
    private Coroutine buySkinCoroutine;

    /// <summary>
    /// Maps a skill ID to the branch PlaySkillPreview takes for it. The map is static, so all
    /// instances share it, and it is built the first time any instance previews a skill.
    /// </summary>
    private static Dictionary<string, int> skillPreviewTypes;

    // Awake is called when the script instance is being loaded.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Awake()
    {
        // 加入摄像机.
        previewCamera = this.gameObject.GetComponent<FilmStudio>().GetCamera();
        // The GameObject must carry a FilmStudio component; the camera it returns gets the
        // CameraBeside that all drag input and target switching go through.
        cameraBeside = this.previewCamera.gameObject.AddComponent<CameraBeside>();

        // 加载预览场景.
        var path = string.Format("Prefabs/Preview/vehicle_preview");
        GameObject scene = UnityEngine.Object.Instantiate<GameObject>(AssetManager.Load<GameObject>(path), Vector3.zero, Quaternion.identity);
        previewScene = scene;

        // 生成路径.
        pathNodes = UnityEngineExt.TransformExtensions.GetChildren(scene.transform.Find("item2"));
        // The children of "item2" become the waypoints, and the first one is passed in as the
        // path's starting node; FlyControl later gets the same array.
        racePath = new RacePath(pathNodes, pathNodes[0]);

        // 获取飞机路径路点
        aircraftStart = scene.transform.Find("aircraft_start");

        // The scene's "item" child must carry a PreviewDynamic component, which is handed the
        // preview camera.
        previewScene.transform.Find("item").GetComponent<PreviewDynamic>().SetCamera(previewCamera);
    }

    // Use this for initialization
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Start()
    {
        // Once isReady is set, Load parents each new aircraft under this object itself; an
        // aircraft loaded before Start is parented just below instead.
        isReady = true;
        previewCamera.cullingMask = 2234400;
        previewCamera.gameObject.AddComponent<FlareLayer>();
        // Covers a Load call made between Awake and Start, when the aircraft could not yet be
        // parented.
        if (aircraftObject != null)
        {
            aircraftObject.transform.parent = this.transform;
        }
        previewScene.transform.parent = this.transform;
        // The recursive call changes the layer of every descendant of the scene, but not of the
        // scene root.
        ChangeAllChildrenLayer(previewScene.transform);
        StartCoroutine(EffectManager.Instance.Init());
    }

    // Update is called once per frame
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (aircraftObject)
        {
            // The current aircraft is fed to the path every frame, so it keeps flying the preview
            // loop between loads.
            racePath.Progress(aircraftObject.transform);
        }

        if (oldMaterial)
        {
            // The lerp factor Time.time - changeTime starts near 0 at each aircraft change and
            // reaches 1 after one second; Color.Lerp clamps it, so from then on the old material's
            // colour is fully clear.
            oldMaterial.color = Color.Lerp(oldMaterial.color, Color.clear, Time.time - changeTime);
            Color color = oldMaterial.GetColor("_Color");
            color = Color.Lerp(color, Color.clear, Time.time - changeTime);
            oldMaterial.SetColor("_Color", color);
        }
    }

    // 开启.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnEnable()
    {
    }

    // 关闭.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnDisable()
    {
        // Releases assets left unreferenced once the preview is hidden, such as destroyed aircraft
        // and their materials.
        Resources.UnloadUnusedAssets();
    }

    // 加载模型.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Load(string planeID, int direction, bool loadItems, bool isAircraft = true)
    {
        // 同一架飞机只刷新装扮.
        if (currentPlaneID == planeID)
        {
            // Loading the same ID again rebuilds nothing and only reapplies the paint.
            // currentPlaneID is set before the config and prefab checks, so a repeat call after a
            // failed load also takes this path.
            if (loadItems)
            {
                RefreshPaint();
            }
            return;
        }

        if (buySkinCoroutine != null)
        {
            // A running skin purchase effect belongs to the outgoing aircraft's material, so it is
            // stopped before the material is replaced.
            StopCoroutine(buySkinCoroutine);
        }
        currentPlaneID = planeID;

        UnityEngine.Object obj = null;
        AircraftConfig conf = ConfigManager.GetAircraftConfig(planeID);
        if (conf == null)
        {
            return;
        }
        obj = AssetManager.Load(conf.ModelPath + ".prefab");
        cameraBeside.normalCameraDistance = 18f;
        if (obj == null)
        {
            return;
        }

        // The new aircraft always spawns at the aircraft_start waypoint, and the path distance
        // then moves it when it replaces another.
        GameObject aircraftGo = UnityEngine.Object.Instantiate(obj, aircraftStart.position, aircraftStart.rotation) as GameObject;
        aircraftGo.layer = 5;
        ChangeAllChildrenLayer(aircraftGo.transform);
        Transform[] children = UnityEngineExt.TransformExtensions.GetChildren(aircraftGo.transform);
        for (int i = 0; i < children.Length; i++)
        {
            children[i].gameObject.layer = 5;
        }

        // With no previous aircraft, FlyControl starts heading for waypoint 1.
        int nextNode = 1;
        if (aircraftObject)
        {
            // 旧飞机退场.
            direction = -1;
            // direction was just forced to -1, so the new aircraft is placed 20 units behind the
            // old one's path distance; for a distance of 100 it starts at 80. Its next waypoint is
            // then read back from the path.
            var position = racePath.Distance + Mathf.Sign(direction) * 20;
            racePath.SetDistance(aircraftGo.transform, position);
            nextNode = racePath.NextNode;
            // The 1.2 × transitionTime delay matches the wait in FadeInAircraft, so the new
            // aircraft only starts appearing after the old one is gone.
            Destroy(aircraftObject, transitionTime * 1.2f);
            if (oldMaterial)
            {
                // Only the latest outgoing material is faded in Update, so an earlier one is
                // destroyed before it is replaced.
                Destroy(oldMaterial);
            }
            oldMaterial = aircraftObject.GetComponent<MeshRenderer>().material;

            var afterburns = new List<Material>();
            // Child renderers whose names start with "afterburn" have their glow alpha faded
            // together with the body.
            MeshRenderer[] renderers = aircraftObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].name.StartsWith("afterburn"))
                {
                    afterburns.Add(renderers[i].material);
                }
            }
            // This must run before flyControl is reassigned below, because PlaneOut is called on
            // the outgoing aircraft's controller.
            FadeOutAircraft(oldMaterial, afterburns);
        }
        aircraftObject = aircraftGo;

        if (isReady)
        {
            aircraftGo.transform.parent = this.transform;
            aircraftObject.transform.parent = this.transform;
        }

        // The prefab must contain children named hide_part_1 to hide_part_4. Transform.Find
        // returns null for a missing one, and the SetActive call then throws.
        aircraftGo.transform.Find("hide_part_1").gameObject.SetActive(false);
        aircraftGo.transform.Find("hide_part_2").gameObject.SetActive(false);
        aircraftGo.transform.Find("hide_part_3").gameObject.SetActive(false);
        aircraftGo.transform.Find("hide_part_4").gameObject.SetActive(false);

        //飞机材质
        aircraftMaterial = UnityEngineExt.GameObjectExtensions.GetUniqueMaterial(aircraftGo);
        aircraftMaterial.shader = Shader.Find("L_Render_Mode_3_PreView");

        //激光束材质
        var laserBulletCubemap = AssetManager.Load<Cubemap>("Resources/Materials/laser_light_cubemap.mat");
        aircraftMaterial.SetTexture("_LaserBulletColor", laserBulletCubemap);
        aircraftMaterial.globalIlluminationFlags |= MaterialGlobalIlluminationFlags.RealtimeEmissive;

        var emission = AssetManager.Load<Texture2D>("Resources/Materials/aircraft_glow_map.png");
        aircraftMaterial.SetTexture("_EmissiveMap", emission);

        // On the first load a direction of 0 skips the fade-in and makes the camera snap to the
        // aircraft. Any swap has forced direction to -1, so it fades in and the camera moves over
        // transitionTime.
        if (direction != 0)
        {
            StartCoroutine(FadeInAircraft(aircraftMaterial));
        }

        // 舵面控制.
        flyControl = aircraftGo.AddComponent<FlyControl>();
        flyControl.SetPath(pathNodes, nextNode);

        this.aircraftSkin = aircraftGo.AddComponent<AircraftSkin>();
        // The paint is applied only after AircraftSkin is added, because RefreshPaint calls the
        // aircraftSkin field.
        if (loadItems)
        {
            // 设置飞机装扮.
            RefreshPaint();
        }

        cameraBeside.SetTarget(aircraftGo.transform, direction == 0 ? 0f : transitionTime, true);
        GameInfo.PreviewMode = true;
        GameInfo.gameType = GameType.PVE;

        aircraft = aircraftObject.AddComponent<Aircraft>();
        Player_InitData initdata = new Player_InitData();
        initdata.config = ConfigManager.GetAircraftConfig(planeID);
        initdata.state = BattleState.NotStart;
        var info = new PlayerBattleInfo();
        info.aircraft_info = PlayerManager.Instance.GetAircraftInfo(planeID);
        if (info.aircraft_info == null)
        {
            var aircraftInfo = new AircraftInfo();
            aircraftInfo.aircraft_id = planeID;
            info.aircraft_info = aircraftInfo;
        }
        info.aircraft_param = PlayerManager.Instance.GetAircraftParam(planeID, info.aircraft_info.level);
        info.camp = 0;
        info.id = PlayerManager.Instance.PlayerID;
        info.name = aircraftObject.name;
        initdata.playerInfo = info;
        aircraft.Init(initdata);
        // Init receives state NotStart, and the state is then set to Fly so the aircraft behaves
        // as if airborne in the preview.
        aircraft.State = BattleState.Fly;
        flyControl.MaxSpeed = info.aircraft_param.max_speed;
        // Top speed and steering come from the aircraft's own stats, so each model flies the path
        // at its own pace.
        flyControl.SteerStrength = aircraft.MaxRotateAngularVelocity;

        //爆炸之前需要的材质修改
        Bounds bounds = aircraft.bounds;
        // IDs ending in "_ext" get 1.2 times the z extent; extents.z of 5 becomes 6, widening the
        // shader's _Up/_Down range from ±5 to ±6 around the centre.
        if (conf.ID.EndsWith("_ext"))
        {
            Vector3 extents = bounds.extents;
            extents.z = extents.z * 1.2f;
            bounds.extents = extents;
        }
        aircraftMaterial.SetFloat("_Up", bounds.max.z);
        aircraftMaterial.SetFloat("_Down", bounds.min.z);

        //受击光效果
        aircraftMaterial.SetVector("_EntityPoint", aircraftGo.transform.position);

        // Resets the clock for the old material's fade in Update. It also clears the skill flag so
        // the new aircraft can preview its skill on the first tap.
        changeTime = Time.time;
        isPreviewingSkill = false;
    }

    // 刷新飞机涂装.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void RefreshPaint()
    {
        AircraftInfo info = PlayerManager.Instance.GetAircraftInfo(currentPlaneID);

        if (info == null)
        {
            return;
        }

        // Returns early when the player holds no info for the plane, so the model keeps its
        // default look.
        aircraftSkin.SetPaint(info.aircraft_id, info.paint, info.color);
    }

    // 获取飞机相关组件.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public AircraftSkin GetAircraftItems()
    {
        // Null until the first Load that gets past the config and prefab checks.
        return this.aircraftSkin;
    }

    // 开始拖动.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnBeginDrag(PointerEventData eventData)
    {
        // isDragging stays true for the whole drag, so the pointer release that ends it is
        // swallowed by OnPointerUp instead of playing an action.
        isDragging = true;
        cameraBeside.OnBeginDrag(eventData);
    }

    // 拖动中.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnDrag(PointerEventData eventData)
    {
        isDragging = true;
        cameraBeside.OnDrag(eventData);
    }

    // 结束拖动.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
        cameraBeside.OnEndDrag(eventData);
    }

    // 点击飞机.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnPointerUp(PointerEventData eventData)
    {
        // 拖动结束时不触发动作.
        if (isDragging)
        {
            // The flag is cleared here as well as in OnEndDrag, so the next plain tap is handled
            // whichever of the two runs first.
            isDragging = false;
            return;
        }

        // Locked aircraft ignore taps; SetLocked and AckBuyAircraft control this flag.
        if (isLocked)
        {
            return;
        }

        // The integer overload excludes the upper bound, so each of the four actions (0 to 3) has
        // a one in four chance.
        var randomAction = Random.Range(0, 4);
        if (randomAction == 0)
        {
            // 加速.
            flyControl.SetAircraftSpeed(2f);
        }
        else if (randomAction == 1)
        {
            // 滚转1次.
            flyControl.SetAircraftRoll(true);
        }
        else if (randomAction == 2)
        {
            // 飞机闪烁.
            if (!aircraftObject)
            {
                return;
            }

            Material material = aircraftObject.GetComponent<MeshRenderer>().material;
            if (flashTween != null)
            {
                // A new flash replaces one still running, so two tweens never write _Size at once.
                flashTween.Kill();
            }

            float value = 1f;
            // _Size goes from 1 to 0 in 0.2 s, and four yoyo loops run 1→0→1→0→1. The flash lasts
            // 0.8 s and ends back at fully visible.
            flashTween = DOTween.To(() => value,
                x => value = x, 0f,
                0.2f)
                .SetLoops(4, LoopType.Yoyo)
                .OnUpdate(() => material.SetFloat("_Size", value));
        }
        else if (randomAction == 3)
        {
            PlaySkillPreview();
        }
    }

    // 技能预览.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void PlaySkillPreview()
    {
        // While a preview is running, a new one starts only for skill "mxj", and only when the
        // aircraft is at full HP.
        if (isPreviewingSkill)
        {
            if (aircraft.SelfSkillID != "mxj")
            {
                return;
            }
            if (aircraft.HP != aircraft.MaxHP)
            {
                return;
            }
        }

        SkillConfig skill = null;
        if (!string.IsNullOrEmpty(aircraft.SelfSkillID))
        {
            skill = ConfigManager.GetSkillConfig(aircraft.SelfSkillID);
        }
        if (skill == null)
        {
            return;
        }

        // The flag is set before dispatch. Branches 1, 2, 4 and 5 clear it through
        // ShowAircraftAfter, branch 3 through the target's finish callback, and IDs mapped to 0 or
        // 6 or not in the map reach no case.
        isPreviewingSkill = true;
        Entity target = null;
        string skillID = aircraft.SelfSkillID;
        if (skillID != null)
        {
            if (skillPreviewTypes == null)
            {
                var d = new Dictionary<string, int>(10);
                d.Add("mxj", 0);
                d.Add("llq", 1);
                d.Add("fc", 1);
                d.Add("djd", 1);
                d.Add("lz", 1);
                d.Add("yydt", 2);
                d.Add("skill_target", 3);
                d.Add("js", 4);
                d.Add("hz", 5);
                d.Add("xz", 6);
                skillPreviewTypes = d;
            }

            int previewType;
            if (skillPreviewTypes.TryGetValue(skillID, out previewType))
            {
                switch (previewType)
                {
                    case 1:
                        // The skill's begin, duration and end times are summed and divided by
                        // 1000, and the result is the delay before the aircraft is shown again.
                        StartCoroutine(ShowAircraftAfter((skill.BeginTime + skill.Duration + skill.EndTime) / 1000L));
                        break;
                    case 2:
                        // The aircraft is hidden for the whole skill plus two extra seconds and
                        // shown again by the coroutine.
                        aircraft.gameObject.SetActive(false);
                        StartCoroutine(ShowAircraftAfter((skill.BeginTime + skill.Duration + skill.EndTime) / 1000L + 2L));
                        break;
                    case 3:
                        // x and y are whole numbers from -50 to 49; Random.Range(0, 2) gives 0 or
                        // 1, so z is either -100 or +100, in front of or behind the aircraft.
                        target = CreatePreviewTarget(new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), (Random.Range(0, 2) * 2 - 1) * 100));
                        break;
                    case 4:
                        StartCoroutine(ShowAircraftAfter(3f));
                        break;
                    case 5:
                        // Branch 5 also switches the shared CameraControl into its backward mode
                        // before the aircraft is shown again after two seconds.
                        CameraControl.Instance.Backward = true;
                        StartCoroutine(ShowAircraftAfter(2f));
                        break;
                }
            }
        }

        // Runs on every path that gets past the skill lookup; target is non-null only for branch
        // 3.
        aircraft.PreviewSkill(target);
    }

    // 延时显示飞机.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator ShowAircraftAfter(float time)
    {
        // Runs from this component, so it is cut off if the component is disabled or destroyed,
        // and the flag then stays set.
        yield return new WaitForSeconds(time);

        isPreviewingSkill = false;
        aircraft.gameObject.SetActive(true);
    }

    // 生成预览目标.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Entity CreatePreviewTarget(Vector3 position)
    {
        // The target is a second copy of the current aircraft's model.
        UnityEngine.Object obj = AssetManager.Load(ConfigManager.GetAircraftConfig(currentPlaneID).ModelPath + ".prefab");

        GameObject targetGo = UnityEngine.Object.Instantiate(obj) as GameObject;

        var target = targetGo.AddComponent<AircraftPreviewTarget>();
        // IDs count down from 0, so the targets get -1, -2 and so on, each distinct from the
        // others. The callback clears the preview flag when the target is done.
        target.Init(--previewTargetId, aircraft, position, OnPreviewTargetFinished);
        return target;
    }

    // 修改所有子对象层级.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ChangeAllChildrenLayer(Transform tran)
    {
        if (tran == null)
        {
            return;
        }
        foreach (Transform child in tran)
        {
            // Recursion reaches every descendant; the caller sets the root's own layer separately.
            child.gameObject.layer = 5;
            ChangeAllChildrenLayer(child);
        }
    }

    // 新飞机渐显.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator FadeInAircraft(Material material)
    {
        // The new aircraft is hidden at once through _Size 0 and stays hidden through the wait.
        material.SetFloat("_Size", 0f);
        // Matches the Destroy delay of the old aircraft in Load.
        yield return new WaitForSeconds(transitionTime * 1.2f);

        if (fadeInTween != null)
        {
            fadeInTween.Kill();
        }

        float value = 0f;
        // After the wait, _Size rises from 0 to 1 over 0.2 s.
        fadeInTween = DOTween.To(() => value,
            x => value = x, 1f,
            0.2f)
            .OnUpdate(() => material.SetFloat("_Size", value));
    }

    // 旧飞机渐隐.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void FadeOutAircraft(Material m, List<Material> afterburn)
    {
        if (fadeOutTween != null)
        {
            // A quick second swap cuts off the earlier fade-out and starts this one.
            fadeOutTween.Kill();
        }

        float value = 1f;
        // Over 0.2 s, _Size on the outgoing body and the glow alpha of every afterburn material
        // fall together from 1 to 0.
        fadeOutTween = DOTween.To(() => value,
            x => value = x, 0f,
            0.2f)
            .OnUpdate(() =>
            {
                m.SetFloat("_Size", value);
                foreach (var material in afterburn)
                {
                    var color = material.GetColor("_Glow");
                    color.a = value;
                    material.SetColor("_Glow", color);
                }
            });

        flyControl.PlaneOut();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetLocked(bool has)
    {
        // The argument says whether the aircraft is owned, so SetLocked(true) unlocks it and
        // SetLocked(false) locks it.
        isLocked = !has;
    }

    // 购买飞机确认.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void AckBuyAircraft()
    {
        // Unlocks taps and plays three tap actions at once: speed up, one roll and the same 0.8 s
        // flash.
        isLocked = false;

        flyControl.SetAircraftSpeed(2f);
        flyControl.SetAircraftRoll(true);
        // 飞机闪烁.
        if (aircraftObject)
        {
            Material material = aircraftObject.GetComponent<MeshRenderer>().material;
            if (flashTween != null)
            {
                flashTween.Kill();
            }

            float value = 1f;
            flashTween = DOTween.To(() => value, x => value = x, 0f, 0.2f)
                .SetLoops(4, LoopType.Yoyo)
                .OnUpdate(() => material.SetFloat("_Size", value));
        }
    }

    // 购买皮肤确认
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void AckBuySkin()
    {
        // The handle is kept so Load can stop the effect if the aircraft is swapped before it
        // finishes.
        buySkinCoroutine = StartCoroutine(PlayBuySkinEffect());
        GameMain.PlaySound(ConfigManager.GetSoundConfig().BuySkin, false);
    }

    // 购买皮肤特效.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator PlayBuySkinEffect()
    {
        // Restarts the reveal from hidden, even if a fade-in was still running.
        aircraftMaterial.SetFloat("_Size", 0f);
        float startTime = Time.time;
        // Each frame for about one second, the aircraft's world-to-local matrix is passed on and
        // _Size is set to the elapsed fraction; 0.5 s in, it is 0.5.
        while (Time.time - startTime <= 1f)
        {
            aircraftMaterial.SetMatrix("_EntityInverseMatrix",
                aircraftObject.transform.worldToLocalMatrix);
            aircraftMaterial.SetFloat("_Size", (Time.time - startTime) / 1f);
            yield return 0;
        }

        // The loop can end with _Size a little under 1, so it is pinned to fully visible.
        aircraftMaterial.SetFloat("_Size", 1f);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnPreviewTargetFinished()
    {
        // Called back by the preview target created in branch 3, so the next tap can start another
        // preview.
        isPreviewingSkill = false;
    }
}
