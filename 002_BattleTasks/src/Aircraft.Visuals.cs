/*
 * Drives an aircraft's per-frame visuals. It projects a blob shadow along the main light onto
 * solid ground, tints and stretches engine flame meshes by speed and throttle, and hides effects
 * while stealthed. It also toggles the model by camera distance, plays sparks, lightning and
 * damage smoke, and sprays snow or dust from the surface material when flying low. Shadow strength
 * and the last hit point and normal persist between frames, so the shadow fades smoothly and can
 * keep its previous placement. A static accessor holds whichever player aircraft was last passed
 * to SetSelf.
 */
using Configs;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngineExt;

public partial class Aircraft : Unit {
    /// <summary>
    /// Returns whatever SetSelf last stored, so it stays null until SetSelf has been called.
    /// </summary>
    public static PlayerAircraft Self {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return s_playerAircraft;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetSelf(PlayerAircraft self) {
        s_playerAircraft = self;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdateTransform() {
        //===============================================影子====================================================================
        if (VeryFarFromCamera()) {
            return;
        }
        Vector3 lightDirection = MySceneManager.MainLightDirection;
        float lightPower = MySceneManager.MainLightIntensity;

        if (State == BattleState.Die || HasState(BufferState.Stealth)) {
            // At 60 fps the fade-out factor is about 0.17 per frame; fading in uses twice the rate
            // and aims at half the light intensity.
            m_shadowScale = Mathf.Lerp(m_shadowScale, 0, Time.smoothDeltaTime * 10);
        } else {
            m_shadowScale = Mathf.Lerp(m_shadowScale, 0.5f * lightPower, Time.smoothDeltaTime * 20);
        }

        // The ray runs from the aircraft along the light direction; the shadow is hidden if it
        // hits nothing solid or hits a non-mesh collider, because the triangle lookups below need
        // a triangle index.
        if (!Physics.Raycast(transform.position, lightDirection, out RaycastHit hit, float.PositiveInfinity, GameLayers.SolidMask) || !(hit.collider is MeshCollider)) {
            if (m_shadow.activeSelf) {
                m_shadow.SetActive(false);
            }
            return;
        }

        RaycastHit firstHit = hit;
        // At most two recasts: the search stops early if the hit stays within Speed*dt*5 of last
        // frame's point with a similar normal (dot at least 0.5), or if the hit triangle is at
        // least a third of iteDeltaLen wide.
        int steps = 2;
        while (steps-- > 0) {
            // Grows as the light grazes the surface; a surface whose normal is at 60 degrees to
            // the light gives 10, so triangles narrower than about 3.3 cause a recast.
            float iteDeltaLen = 5 / Mathf.Abs(Vector3.Dot(hit.normal, lightDirection));
            Vector3 moved = m_shadowHitPoint - hit.point;
            if (moved.magnitude <= Speed * Time.smoothDeltaTime * 5 && !(Vector3.Dot(m_shadowHitNormal, hit.normal) < 0.5f)) {
                break;
            }
            if (!(MapMaterialManager.GetTriangleMinWidthAtPoint(hit.collider, hit.triangleIndex, hit.point) < iteDeltaLen / 3)) {
                break;
            }
            // Starting 0.1 past the hit keeps the recast from hitting the same surface again; if
            // it misses, the first hit is kept.
            if (!Physics.Raycast(hit.point + lightDirection * 0.1f, lightDirection, out hit, float.PositiveInfinity, GameLayers.SolidMask)) {
                hit = firstHit;
                break;
            }
        }

        // Saved for the movement and normal comparison on the next frame.
        m_shadowHitPoint = hit.point;
        //更新影子投射位置的平面法线
        m_shadowHitNormal = hit.normal;

        if (!m_shadow.activeSelf) {
            m_shadow.SetActive(true);
        }
        // Lifted half a unit back toward the aircraft along the ray; the quad faces along the
        // surface normal with its up axis toward the aircraft's nose.
        m_shadow.transform.position = hit.point - lightDirection * 0.5f;
        m_shadow.transform.rotation = Quaternion.LookRotation(hit.normal, transform.forward);

        Vector3 projectLightDirection = Vector3.ProjectOnPlane(lightDirection, hit.normal);
        float projAngle1 = Vector3.Dot(m_shadow.transform.up, projectLightDirection);
        float projAngle2 = Vector3.Dot(m_shadow.transform.right, projectLightDirection);

        Vector3 shadowSize = new Vector3(m_bounds.size.x, m_bounds.size.z, 1);
        // Each axis is stretched by 1/sqrt(1-d*d), where d is the projected light's component
        // along the other axis; d=0.6 gives 0.8 and a 1.25x stretch, and the 0.1 floor caps the
        // stretch at 10x.
        shadowSize.x *= 1 / Mathf.Max(Mathf.Sqrt(1 - projAngle2 * projAngle2), 0.1f);
        shadowSize.y *= 1 / Mathf.Max(Mathf.Sqrt(1 - projAngle1 * projAngle1), 0.1f);
        m_shadow.transform.localScale = shadowSize;

        // 0 when the nose is perpendicular to the light, 90 when it points along it.
        float angle = Mathf.Abs(Vector3.Angle(transform.forward, lightDirection) - 90);
        Vector3 projectForward = Vector3.ProjectOnPlane(transform.forward, hit.normal);
        Vector3 pointNormal = Vector3.Cross(lightDirection, projectForward);
        float rollAngle = 0;
        int xIndex = 1;
        // When the light nearly lines up with the projected nose, the cross product vanishes and
        // roll stays 0; otherwise roll is folded into 0..90, and xIndex -1 marks the mirrored
        // side.
        if (pointNormal.magnitude >= 0.05) {
            rollAngle = Vector3.Angle(transform.right, pointNormal);
            if (rollAngle > 90) {
                rollAngle = 180 - rollAngle;
                xIndex = -1;
            }
        }
        //角度映射
        m_shadowMaterial.SetTextureOffset(ShaderProps._MainTex, new Vector2((Mathf.Floor(angle * 7 / 90) + (1 - xIndex) / 2) / 8, Mathf.Floor(rollAngle * 7 / 90) / 8));
        // The texture is an 8x8 atlas: angle 45 picks column floor(3.5)=3, and roll picks the row
        // the same way. When mirrored, the offset moves one column right and the negative x scale
        // samples that tile backwards.
        m_shadowMaterial.SetTextureScale(ShaderProps._MainTex, new Vector2(xIndex / 8f, 0.125f));
        m_shadowMaterial.SetFloat(ShaderProps._ShadowStrength, m_shadowScale);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdateLight() {
        // Clamp01(ratio*2-2) stays 0 up to BasicMaxSpeed and reaches white at 1.5x; at 1.25x the
        // color is halfway.
        Color TheColor = Color.Lerp(m_flameBaseColor, Color.white, Mathf.Clamp01((Speed / BasicMaxSpeed) * 2 - 2));
        foreach (MeshRenderer renderer in m_meshRenderers) {
            // Reading .material gives each renderer its own material instance, so the tint does
            // not spread to shared materials.
            renderer.material.SetColor(ShaderProps._Color, TheColor);
            Vector3 localScale = renderer.transform.localScale;
            // Only throttle above 1 lengthens the flame: throttle 1.1 gives z scale 2.
            if (m_throttle > 1) {
                localScale.z = 1 + (m_throttle - 1) * 10;
            }
            renderer.transform.localScale = localScale;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdateWing() {
        foreach (var bodyGroup in m_alternateShots) {
            // The effects are active only while not stealthed.
            bodyGroup.Effect.SetActive(!HasState(BufferState.Stealth));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdateBoneRenderer() {
        if (GameInfo.PreviewMode) {
            return;
        }
        // Passing true forces Show or Hide every frame, even when the renderer's state already
        // matches.
        ShowFlag(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowFlag(bool change = false) {
        if (IsDead()) {
            return;
        }
        bool show = !VeryFarFromCamera();
        if (!m_meshRenderer) {
            return;
        }
        // Without the force flag, nothing is done when the renderer's enabled state already
        // matches the wanted visibility.
        if (m_meshRenderer.enabled == show && !change) {
            return;
        }
        if (show) {
            gameObject.Show(true);
        } else {
            gameObject.Hide(true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdateSpark() {
        // Until m_sparkEndTime, a randomly chosen spark system is started at random intervals of
        // up to 0.1 s.
        if (Time.time < m_sparkEndTime && Time.time >= m_nextSparkTime) {
            m_nextSparkTime = Time.time + UnityEngine.Random.Range(0f, 0.1f);
            ParticleSystem[] sparks = m_sparkPoints.GetComponentsInChildren<ParticleSystem>();
            if (sparks.Length > 0) {
                ParticleSystem spark = sparks[UnityEngine.Random.Range(0, sparks.Length)];
                if (!spark.isPlaying) {
                    spark.Play();
                }
            }
        }

        m_lightning.Update();

        // Smoke appears below 40% HP: at 20% HP emission is half its base and lifetime 0.6 of its
        // base; both reach full at 0 HP.
        if (!IsDead() && HP / MaxHP < 0.4f) {
            m_smokeParticle.emissionRate = m_smokeEmissionRate * (1 - (HP / MaxHP) * 2.5f);
            m_smokeParticle.startLifetime = m_smokeLifetime * (1 - (HP / MaxHP * 2));
            m_smokeParticle.startSpeed = Speed / 2;
            if (!m_smokeParticle.isPlaying) {
                // The smoke is reattached to a random spark point only when it starts, keeping its
                // local pose, and points backward from the aircraft.
                m_smokeParticle.transform.SetParent(m_sparkPoints.GetChild(UnityEngine.Random.Range(0, m_sparkPoints.childCount)), false);
                m_smokeParticle.transform.forward = -transform.forward;
                m_smokeParticle.Play();
            }
        } else if (m_smokeParticle.isPlaying) {
            m_smokeParticle.Stop();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayWave() {
        // Spray plays only while flying within 5 units of solid ground; otherwise it stops.
        if (!Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 5f, GameLayers.SolidMask) || State != BattleState.Fly) {
            m_waveParticle.Stop();
            return;
        }

        //接触点地面属性
        MapMaterialConfig materialConfig = MapMaterialManager.GetPhysicMaterial(hit.collider, hit.triangleIndex);
        float randAngle = 0;
        // Surfaces other than snow and the two ground textures return early and leave the particle
        // state unchanged.
        if (materialConfig.Name == "SnowTexture") {
            Color waveParticleColor = Color.white;
            waveParticleColor.a = 0.33333334f;
            ParticleSystemRenderer rendererFlag = m_waveParticle.GetComponent<ParticleSystemRenderer>();
            Material waveMaterial = rendererFlag.material;
            waveMaterial.SetColor(ShaderProps._WaveColor, waveParticleColor);
            ParticleSystem.MainModule mainModule = m_waveParticle.main;
            mainModule.gravityModifier = 3f;
            mainModule.startLifetime = new ParticleSystem.MinMaxCurve(0.1f, 1);
            //shadow相关
            ShadowBlock props = ShadowManager.GetShadowBlock(transform.gameObject);
            if (props != null) {
                waveMaterial.SetTexture(ShaderProps._ShadowTex, props.texture);
                waveMaterial.SetMatrix(ShaderProps._ShadowMatrix, props.matrix);
            }
            Color color = IndirectLightManager.GetColor(transform.gameObject);
            waveMaterial.SetColor(ShaderProps._Color, color);
            ShadowManager.AddReceiver(m_waveParticle.gameObject);
            rendererFlag.material = waveMaterial;
        } else if (materialConfig.Name == "GroundTextureA" || materialConfig.Name == "GroundTextureB") {
            //接触点颜色
            Color waveParticleColor = MapMaterialManager.GetColor(hit.collider, hit.triangleIndex);
            // Brightens the ground color by blending 30% toward a grey at its brightest channel
            // plus 0.2.
            Color brightColor = new Color(waveParticleColor.maxColorComponent + 0.2f, waveParticleColor.maxColorComponent + 0.2f, waveParticleColor.maxColorComponent + 0.2f);
            waveParticleColor = Color.Lerp(waveParticleColor, brightColor, 0.3f);
            waveParticleColor.a = 0.2509804f;
            ParticleSystemRenderer rendererFlag = m_waveParticle.GetComponent<ParticleSystemRenderer>();
            Material waveMaterial = rendererFlag.material;
            waveMaterial.SetColor(ShaderProps._WaveColor, waveParticleColor);
            ParticleSystem.MainModule mainModule = m_waveParticle.main;
            mainModule.gravityModifier = 1.5f;
            mainModule.startLifetime = new ParticleSystem.MinMaxCurve(0.5f, 2);
            randAngle = 45;
            //shadow相关
            ShadowBlock props = ShadowManager.GetShadowBlock(transform.gameObject);
            if (props != null) {
                waveMaterial.SetTexture(ShaderProps._ShadowTex, props.texture);
                waveMaterial.SetMatrix(ShaderProps._ShadowMatrix, props.matrix);
                waveMaterial.SetTexture(ShaderProps._MainTexTiles, props.textureDetail);
            }
            Color color = IndirectLightManager.GetColor(transform.gameObject);
            waveMaterial.SetColor(ShaderProps._Color, color);
            ShadowManager.AddReceiver(m_waveParticle.gameObject);
            rendererFlag.material = waveMaterial;
        } else {
            return;
        }

        // Height above the hit point, from 0 to 5; at 2.5 the emitter sits 2.5 units behind the
        // hit point and the arc is halfway between 180 and randAngle.
        float waveParticle = Vector3.Distance(transform.position, hit.point);
        Vector3 axidLater = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
        axidLater = axidLater.normalized;
        m_waveParticle.transform.position = hit.point + axidLater * -Mathf.Lerp(5, 0, waveParticle / 5);
        ParticleSystem.ShapeModule shapeModule = m_waveParticle.shape;
        shapeModule.arc = Mathf.Lerp(180, randAngle, waveParticle / 5);
        // Uses world forward, so heading along -Z gives 45 and +Z gives 90, because Lerp clamps
        // the negative dot to 0.
        shapeModule.angle = Mathf.Lerp(45, 90, Vector3.Dot(Vector3.forward, transform.forward));
        // The emitter points up, with the up hint turned from the backward direction by 90 minus
        // half the arc.
        m_waveParticle.transform.LookAt(m_waveParticle.transform.position + new Vector3(0, 1, 0), Quaternion.AngleAxis(90 - shapeModule.arc / 2, Vector3.up) * -axidLater);
        if (!m_waveParticle.isPlaying) {
            m_waveParticle.Play();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayTrail() {
        //尾迹
    }
}
