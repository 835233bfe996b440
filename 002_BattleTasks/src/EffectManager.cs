/*
 * Spawns pooled visual effects (explosions, fracture debris, bullet holes, surface fragments and
 * collision trails) and drives three global shader values (_Brightness, _Saturation and
 * _Grayscale) from a list of timed screen effects. Init has to finish first, because it loads each
 * prefab and builds the pools that every spawn method draws from. Each spawn method skips effects
 * farther from the main camera than GlobalVar.FarVisibleDistanceSqr. It then takes an instance
 * from a pool, usually parents it under effectParent, and hands it back to the pool after a fixed
 * delay. SetScreenEffect adds entries to screenEffects, Update folds the live entries into targets
 * each frame and eases the shader values toward them, and Clear drops every entry.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Google.Protobuf.WellKnownTypes;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

/// <summary>
/// 特效管理类
/// </summary>
public class EffectManager : Singleton<EffectManager>
{
    /// <summary>
    /// 特效父节点效
    /// </summary>
    private GameObject effectParent;

    /// <summary>
    /// 爆炸特效
    /// </summary>
    private InstancePool explosion;

    /// <summary>
    /// 地图弹孔
    /// </summary>
    private InstancePool mapBullet;

    /// <summary>
    /// 碎片粒子
    /// </summary>
    private InstancePool fractureParticle;

    /// <summary>
    /// 碎片粒子初始大小
    /// </summary>
    private float fractureParticleStartSize = 1f;

    /// <summary>
    /// 块状碎片（大）
    /// </summary>
    private InstancePool blockFragmentBig;

    /// <summary>
    /// 块状碎片（小）
    /// </summary>
    private InstancePool blockFragmentLittle;

    /// <summary>
    /// 块状碎片（中）
    /// </summary>
    private InstancePool blockFragmentMedium;

    /// <summary>
    /// 片状碎片（大）
    /// </summary>
    private InstancePool pieceFragmentBig;

    /// <summary>
    /// 片状碎片（小）
    /// </summary>
    private InstancePool pieceFragmentLittle;

    /// <summary>
    /// 片状碎片（中）
    /// </summary>
    private InstancePool pieceFragmentMedium;

    /// <summary>
    /// 碰撞轨迹
    /// </summary>
    private InstancePool collisionTrack;

    /// <summary>
    /// 环境亮度
    /// </summary>
    private float ambientLevel = 1f;

    /// <summary>
    /// 当前曝光缩放
    /// </summary>
    private float nowEvScale = 1f;

    /// <summary>
    /// 当前颜色
    /// </summary>
    private Color nowColor = Color.black;

    /// <summary>
    /// 当前灰度
    /// </summary>
    private float nowGrayscale;

    /// <summary>
    /// 屏幕特效
    /// </summary>
    private List<ScreenEffectParam> screenEffects = new();

    /// <summary>
    /// 初始化
    /// </summary>
    /// <returns></returns>
    public IEnumerator Init()
    {
        // Spawned effects are parented under this object. Each prefab is loaded asynchronously and
        // its pool is built only after the load has finished.
        effectParent = new GameObject("EffectManager");

        AssetRequest request = AssetManager.LoadAsync("Effect/Explosion");
        yield return request;
        explosion = new InstancePool(request.asset as GameObject, 10);

        request = AssetManager.LoadAsync("Effect/MapBullet");
        yield return request;
        mapBullet = new InstancePool(request.asset as GameObject, 10);

        request = AssetManager.LoadAsync("Effect/ImpactCircle");
        yield return request;
        fractureParticle = new InstancePool(request.asset as GameObject, 40);
        // The prefab's own particle size is kept so that ExplosionAt can scale each copy relative
        // to it. If the prefab has no ParticleSystem, the value stays at 1.
        ParticleSystem impactParticle = (request.asset as GameObject).GetComponent<ParticleSystem>();
        if (impactParticle)
        {
            fractureParticleStartSize = impactParticle.startSize;
        }

        request = AssetManager.LoadAsync("Effect/Fracture1");
        yield return request;
        blockFragmentBig = new InstancePool(request.asset as GameObject, 10);

        request = AssetManager.LoadAsync("Effect/Fracture2");
        yield return request;
        blockFragmentLittle = new InstancePool(request.asset as GameObject, 20);

        request = AssetManager.LoadAsync("Effect/Fracture3");
        yield return request;
        blockFragmentMedium = new InstancePool(request.asset as GameObject, 10);

        request = AssetManager.LoadAsync("Effect/Bullet1");
        yield return request;
        pieceFragmentBig = new InstancePool(request.asset as GameObject, 10);

        request = AssetManager.LoadAsync("Effect/Bullet2");
        yield return request;
        pieceFragmentLittle = new InstancePool(request.asset as GameObject, 10);

        request = AssetManager.LoadAsync("Effect/AircraftFracture");
        yield return request;
        pieceFragmentMedium = new InstancePool(request.asset as GameObject, 10);

        request = AssetManager.LoadAsync("Effect/CollisionTrack");
        yield return request;
        collisionTrack = new InstancePool(request.asset as GameObject, 10);
    }

    /// <summary>
    /// 爆炸
    /// </summary>
    public void ExplosionAt(Transform transform, Vector3 velocity, InstancePool fracturePool, bool playParticle = true)
    {
        // Squared distances are compared so no square root is needed. In preview mode the effect
        // plays at any distance.
        Vector3 distance = transform.position - Camera.main.transform.position;

        if (distance.sqrMagnitude > GlobalVar.FarVisibleDistanceSqr && GameInfo.PreviewMode == false)
        {
            return;
        }

        if (playParticle)
        {
            // The flash starts 0.05 s of travel ahead and tweens over 2 s to 0.1 s ahead. For
            // example, a velocity of (0,0,100) starts it 5 units ahead and moves it to 10 units
            // ahead. It goes back to the pool after 10 s.
            GameObject obj = explosion.Instantiate(transform.position + velocity * 0.05f, transform.rotation);
            obj.transform.parent = effectParent.transform;
            obj.transform.DOMove(transform.position + velocity * 0.1f, 2f);
            explosion.Destroy(obj, 10f);

            Rigidbody body = obj.GetComponent<Rigidbody>();
            body.velocity = velocity;

            AnimationParameter animationParameter = obj.transform.GetComponent<AnimationParameter>();

            animationParameter.TuneLightIntensityBySize(obj.GetComponent<Light>(), false);
        }

        // The debris is placed at the source's exact pose and activated explicitly before it is
        // used.
        GameObject fracture = fracturePool.Instantiate(transform.position, transform.rotation);
        fracture.SetActive(true);
        fracture.transform.parent = effectParent.transform;

        // _DetailTex is cleared, the source object's shadow data is copied, and its indirect-light
        // colour is applied, so the debris matches the lighting where the object was.
        Material fractureMaterial = fracture.GetUniqueMaterial();

        fractureMaterial.SetTexture("_DetailTex", null);

        // The shadow properties are written only when ShadowManager has a block for the source.
        // Otherwise they keep whatever values the material already holds.
        ShadowBlock block = ShadowManager.GetShadowBlock(transform.gameObject);
        if (block != null)
        {
            fractureMaterial.SetTexture("_ShadowTex", block.texture);
            fractureMaterial.SetMatrix("_ShadowMatrix", block.matrix);
            fractureMaterial.SetTexture("_ShadowTexDetail", block.textureDetail);
        }

        Color color = IndirectLightManager.GetColor(transform.gameObject);

        fractureMaterial.SetColor("_Color", color);

        // FractureFall unregisters the debris after 5 s, which matches the 5 s delay before it
        // returns to the pool.
        ShadowManager.AddReceiver(fracture);

        Rigidbody[] fractureBodies = fracture.GetComponentsInChildren<Rigidbody>();

        // The blast centre is a random point within 3 units of the first body, shifted 1 unit
        // down, so the pieces scatter unevenly and mostly upward. This needs at least one
        // Rigidbody in the prefab.
        Vector3 position = fractureBodies[0].transform.position + Random.insideUnitSphere * 3f + Vector3.down * 1f;

        foreach (Rigidbody rigidbody in fractureBodies)
        {
            // On Low quality the pieces pass through everything. On other qualities they collide,
            // using continuous dynamic detection and interpolation.
            if (PlayerPrefData.Quality != Quality.Low)
            {
                rigidbody.detectCollisions = true;
                rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            }
            else
            {
                rigidbody.detectCollisions = false;
            }

            rigidbody.isKinematic = false;
            rigidbody.velocity = velocity;
            rigidbody.drag = Random.Range(0.1f, 1f);
            rigidbody.angularDrag = Random.Range(0.05f, 0.1f);
            // This is an impulse of 5000 with a radius of 10. Unity gives no force to bodies more
            // than 10 units from the centre.
            rigidbody.AddExplosionForce(5000f, position, 10f, 0f, ForceMode.Impulse);
        }

        // The base mass is read before the shuffle, so it always comes from the first body in
        // hierarchy order.
        float baseMass = fractureBodies[0].mass;

        OtherExtensions.Shuffle(fractureBodies);

        // Up to the quality's integer value plus 3 randomly chosen pieces get a dust emitter,
        // capped at the number of bodies. For example, a quality value of 2 gives up to 5.
        for (int i = 0; i < (int)PlayerPrefData.Quality + 3 && i < fractureBodies.Length; i++)
        {
            Transform target = fractureBodies[i].transform;

            GameObject particleObject = fractureParticle.Instantiate(target.position, target.rotation);

            ParticleSystem particle = particleObject.GetComponent<ParticleSystem>();

            if (particle)
            {
                // Size scales with the square root of the mass ratio. A piece with 4 times the
                // base mass gets twice the base size, and one with a quarter of the mass gets
                // half.
                particle.startSize = fractureParticleStartSize * Mathf.Sqrt(fractureBodies[i].mass / baseMass);
            }

            // Each emitter is parented to its piece so it follows the piece. It returns to the
            // pool at 4 s, before the debris returns at 5 s.
            particleObject.transform.parent = target;
            fractureParticle.Destroy(particleObject, 4f);
        }

        fracturePool.Destroy(fracture, 5f);
        StartCoroutine(FractureFall(fracture, 5f));
    }

    /// <summary>
    /// Waits the given time and then stops the debris from receiving shadows.
    /// </summary>
    private IEnumerator FractureFall(GameObject fracture, float time)
    {
        yield return new WaitForSeconds(time);

        ShadowManager.RemoveReceiver(fracture);
    }

    /// <summary>
    /// 无人机机爆炸
    /// </summary>
    public void PowerUpExplosionAt(Transform transform, Vector3 velocity, InstancePool fracturePool, Quaternion startRotation)
    {
        // Uses the same camera-distance cull as ExplosionAt, including the preview-mode exception.
        Vector3 distance = transform.position - Camera.main.transform.position;

        if (distance.sqrMagnitude > GlobalVar.FarVisibleDistanceSqr && GameInfo.PreviewMode == false)
        {
            return;
        }

        GameObject fracture = fracturePool.Instantiate(transform.position, transform.rotation);

        // The pieces are renamed after the source and moved to the fracture layer.
        fracture.name = transform.name + "爆炸特效";

        fracture.SetActive(true);
        fracture.SetLayerRecursively(GameLayers.FractureLayer);

        fracture.transform.parent = effectParent.transform;
        // The pool places the instance with the source rotation, and the caller's startRotation
        // then replaces it.
        fracture.transform.rotation = startRotation;

        Rigidbody[] rigidbodies = fracture.GetComponentsInChildren<Rigidbody>();

        // Compared with ExplosionAt, the blast is centred exactly on the source, the impulse is
        // doubled to 10000, and the drag is lower, so the pieces fly farther.
        Vector3 position = transform.position;

        foreach (Rigidbody rigidbody in rigidbodies)
        {
            if (PlayerPrefData.Quality != Quality.Low)
            {
                rigidbody.detectCollisions = true;
                rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            }
            else
            {
                rigidbody.detectCollisions = false;
            }

            rigidbody.isKinematic = false;
            rigidbody.velocity = velocity;
            rigidbody.drag = Random.Range(0.05f, 0.1f);
            rigidbody.angularDrag = Random.Range(0.05f, 0.1f);
            rigidbody.AddExplosionForce(10000f, position, 10f, 0f, ForceMode.Impulse);
        }

        // The tint fades out over 0.5 s, but the pool reclaims the pieces only after 1 s, so they
        // stay invisible for the last half second.
        StartCoroutine(FadeOut(fracture, 0.5f));
        fracturePool.Destroy(fracture, 1f);
    }

    /// <summary>
    /// Fades the _TintColor alpha linearly from color.a to 0 over the delay.
    /// </summary>
    IEnumerator FadeOut(GameObject fracture, float delay)
    {
        Material material = fracture.GetUniqueMaterial();

        float endTime = Time.time + delay;

        // Every channel is 128/256, which is 0.5, so the alpha starts at 0.5 and is 0.25 halfway
        // through.
        Color color = new Color(128f, 128f, 128f, 128f) / 256f;

        // The lerp factor is the fraction of time remaining, so it runs from 1 down to 0.
        while (Time.time <= endTime)
        {
            material.SetColor("_TintColor", new Color(color.r, color.g, color.b, Mathf.Lerp(0f, color.a, (endTime - Time.time) / delay)));

            // The tint is updated once per frame.
            yield return new WaitForEndOfFrame();
        }

        // The last frame inside the loop can leave a small alpha, so it is forced to 0 here.
        material.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0f));
    }

    /// <summary>
    /// 地面弹孔
    /// </summary>
    public void BlackGroundAt(ref RaycastHit hitInfo)
    {
        // Unlike ExplosionAt, this cull has no preview-mode exception.
        Vector3 distance = hitInfo.point - Camera.main.transform.position;

        if (distance.sqrMagnitude <= GlobalVar.FarVisibleDistanceSqr)
        {
            // The mark is lifted 0.5 units off the surface along the normal and faces along that
            // normal. It returns to the pool after 10 s.
            GameObject obj = mapBullet.Instantiate(hitInfo.point + hitInfo.normal * 0.5f, Quaternion.LookRotation(hitInfo.normal));
            obj.transform.parent = effectParent.transform;
            mapBullet.Destroy(obj, 10f);
        }
    }

    /// <summary>
    /// 碎片
    /// </summary>
    public void FragmentFallAt(ref RaycastHit hitInfo, Vector3 forward, MapMaterialConfig mmc, FragmentSize size = FragmentSize.Big)
    {
        // Beyond the visible range no fragment is spawned at all.
        Vector3 distance = hitInfo.point - Camera.main.transform.position;

        if (distance.sqrMagnitude > GlobalVar.FarVisibleDistanceSqr)
        {
            return;
        }

        InstancePool pool = null;

        // The surface's fragment kind chooses between the block and piece pool sets. The size then
        // chooses a pool within the set, and any size other than Big or Little falls through to
        // the medium pool.
        FragmentType value = (FragmentType)mmc.Fragment;

        if (value == FragmentType.None)
        {
            return;
        }
        else if (value == FragmentType.Block)
        {
            if (size == FragmentSize.Big)
            {
                pool = blockFragmentBig;
            }
            else if (size == FragmentSize.Little)
            {
                pool = blockFragmentLittle;
            }
            else
            {
                pool = blockFragmentMedium;
            }
        }
        else if (value == FragmentType.Piece)
        {
            if (size == FragmentSize.Big)
            {
                pool = pieceFragmentBig;
            }
            else if (size == FragmentSize.Little)
            {
                pool = pieceFragmentLittle;
            }
            else
            {
                pool = pieceFragmentMedium;
            }
        }
        else
        {
            Debug.LogError("Unknown fragment type: " + mmc.Fragment);
            return;
        }

        Vector3 direction = forward;

        // When Trigger is 0, the direction is slerped from the incoming direction toward its
        // reflection using t = Bounciness/100 + 0.1. A Bounciness of 40 gives t = 0.5, halfway
        // between the two. Because Slerp clamps t, any Bounciness of 90 or more gives the full
        // reflection.
        if (mmc.Trigger == 0)
        {
            direction = Vector3.Reflect(forward, hitInfo.normal);
            direction = Vector3.Slerp(forward, direction, mmc.Bounciness / 100f + 0.1f);
        }

        GameObject frager = pool.Instantiate(hitInfo.point, Quaternion.LookRotation(direction));

        // The percentages become fractions, so a FragmentBrightness of 80 is passed as 0.8. The
        // material comes from the triangle that was hit.
        Material material = MapMaterialManager.GetMaterial(
            hitInfo.collider,
            hitInfo.triangleIndex,
            mmc.FragmentBrightness / 100f,
            mmc.FragmentWhiteness / 100f
        );

        // The particle renderer takes the surface material so the flying chips look like the
        // surface that was hit.
        Renderer r = frager.GetComponent<ParticleSystem>().GetComponent<Renderer>();

        Material material2 = r.material;
        r.material = material;

        frager.transform.parent = effectParent.transform;
        pool.Destroy(frager, 5f);
    }

    /// <summary>
    /// 碰撞轨迹特效
    /// </summary>
    public void CollisionAt(Vector3 position, Vector3 direction, Vector3 velocity)
    {
        // The trail is parented to this manager's own transform, not to effectParent.
        Vector3 distance = position - Camera.main.transform.position;

        if (distance.sqrMagnitude > GlobalVar.FarVisibleDistanceSqr)
        {
            return;
        }

        GameObject trackObject = collisionTrack.Instantiate();

        Transform track = trackObject.transform;
        track.parent = transform;
        track.position = position;
        track.LookAt(position + direction);

        track.GetComponent<ParticleSystem>().Play();

        // The velocity is used as the total displacement of a 2 s tween, and the trail returns to
        // the pool when that tween ends.
        track.DOMove(position + velocity, 2f);

        collisionTrack.Destroy(trackObject, 2f);
    }

    /// <summary>
    /// 设置屏幕特效
    /// </summary>
    public ScreenEffectParam SetScreenEffect(ScreenEffectType type, float value, float duration = -1f)
    {
        ScreenEffectParam param = new();
        param.type = type;
        param.value = value;
        // A negative duration is stored as it is and never expires, so it lasts until
        // ClearScreenEffect or Clear. Otherwise the absolute end time is stored; for example, a
        // duration of 3 at Time.time 10 gives 13. Keep the returned object so the effect can be
        // removed later.
        param.expireTime = duration < 0f ? duration : Time.time + duration;
        screenEffects.Add(param);

        return param;
    }

    /// <summary>
    /// 设置屏幕特效
    /// </summary>
    public ScreenEffectParam SetScreenEffect(ScreenEffectType type, Color color, float duration = -1f)
    {
        // This overload sets no value, so only the colour matters; Update adds it for Enhance
        // effects.
        ScreenEffectParam param = new();
        param.type = type;
        param.expireTime = duration < 0f ? duration : Time.time + duration;
        screenEffects.Add(param);

        param.color = color;

        return param;
    }

    /// <summary>
    /// 清楚屏幕特效
    /// </summary>
    public void ClearScreenEffect(ScreenEffectParam param)
    {
        // If the entry has already expired or been cleared, nothing is removed.
        screenEffects.Remove(param);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
        // When another camera is shooting, the shader values keep their last settings.
        if (CameraControl.GetShotCamera() != Camera.main)
        {
            return;
        }

        if (Aircraft.Self && Aircraft.Self.IsFlying())
        {
            // Raising the light's grayscale to the 0.1 power lifts dark values sharply: 0.1
            // becomes about 0.79 and 0.5 becomes about 0.93. The result is then smoothed over
            // time.
            Color lightColor = IndirectLightManager.GetColor(Aircraft.Self.gameObject);

            float level = lightColor.grayscale;
            level = Mathf.Pow(level, 0.1f);

            ambientLevel = Mathf.Lerp(ambientLevel, level, Time.smoothDeltaTime * 10f);
        }
        else
        {
            ambientLevel = 1f;
        }

        // Darker surroundings raise exposure up to a cap of 1.3. An ambient level of 0.79 gives
        // about 1.26. A level of 0 gives infinity, which Min clamps to 1.3.
        float evScale = Mathf.Min(1.3f, 1f / ambientLevel);
        Color color = Color.black;
        float grayscale = 1f;

        // Only entries with a positive end time can expire. Those whose end time has passed are
        // removed here.
        for (int i = 0; i < screenEffects.Count; i++)
        {
            if (screenEffects[i].expireTime > 0f)
            {
                if (screenEffects[i].expireTime < Time.time)
                {
                    screenEffects.RemoveAt(i);
                    continue;
                }
            }

            // Brightness values multiply the exposure, Enhance values add a white level plus their
            // colour, and Saturation values multiply the grayscale. Any other type has no effect.
            switch (screenEffects[i].type)
            {
                case ScreenEffectType.Brightness:
                    evScale *= screenEffects[i].value;
                    break;
                case ScreenEffectType.Enhance:
                    color += screenEffects[i].value * Color.white;
                    color += screenEffects[i].color;
                    break;
                case ScreenEffectType.Saturation:
                    grayscale *= screenEffects[i].value;
                    break;
            }
        }

        // Exposure eases toward its target with a factor of 2 when rising and 3 when falling.
        nowEvScale = Mathf.Lerp(nowEvScale, evScale, Time.smoothDeltaTime * (evScale > nowEvScale ? 2f : 3f));

        Shader.SetGlobalFloat("_Brightness", nowEvScale);

        // When the target colour is brighter by grayscale, it is approached quickly with a factor
        // of 10. When it is darker, it fades slowly with a factor of 2.
        if (color.grayscale > nowColor.grayscale)
        {
            nowColor = Color.Lerp(nowColor, color, Time.smoothDeltaTime * 10f);
        }
        else
        {
            nowColor = Color.Lerp(nowColor, color, Time.smoothDeltaTime * 2f);
        }

        Shader.SetGlobalColor("_Saturation", nowColor);

        nowGrayscale = Mathf.Lerp(nowGrayscale, grayscale, Time.smoothDeltaTime * 2f);

        Shader.SetGlobalFloat("_Grayscale", nowGrayscale);
    }

    /// <summary>
    /// 清楚所有特效
    /// </summary>
    public void Clear()
    {
        // The shader values are reset to neutral immediately. nowEvScale, nowColor and
        // nowGrayscale keep their values, so the next Update eases from them.
        Shader.SetGlobalFloat("_Brightness", 1f);
        screenEffects.Clear();
        Shader.SetGlobalColor("_Saturation", Color.black);
        Shader.SetGlobalFloat("_Grayscale", 1f);
    }
}
