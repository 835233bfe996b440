/*
 * Restyles an aircraft's mesh from paint and colour IDs. Awake caches the renderer's own material
 * instance, its default main and emission textures, and the antiqued-shader baseline values. It
 * also records the child renderers whose shared material is named PlaneParticles_Mission_Only.
 * SetPaint takes reference textures from a paint's material or from the aircraft config, copies or
 * restores the antiqued values through CopyRevisionMaterial, tints the targeted textures with
 * AdjustChroma, swaps them in and gives those particle children the afterburner material.
 * PreviewColor tints the references SetPaint last chose, against the same baseColor target, and
 * tintedCopies lets only generated copies be destroyed when they are replaced.
 */
using Configs;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;

public class AircraftSkin : MonoBehaviour
{
    /// <summary>
    /// Which textures a paint or colour applies to (All, Diffuse or Emissive); it comes from the
    /// paint config, or from the aircraft config when there is no paint, and PreviewColor reuses
    /// it.
    /// </summary>
    ColorTarget baseColor;

    /// <summary>
    /// Paint ID last applied; together with currentColorID it lets SetPaint skip a rebuild when
    /// nothing has changed.
    /// </summary>
    string basecolorID;

    /// <summary>
    /// Untinted reference textures that tints are made from; they start as the renderer's own
    /// textures read in Awake.
    /// </summary>
    Texture2D mainTexRef;
    Texture2D emissionMapRef;
    /// <summary>
    /// The mesh's own main texture, put back whenever no paint prefab is used.
    /// </summary>
    Texture2D defaultMainTex;

    /// <summary>
    /// After Awake both fields point to the same renderer material instance.
    /// </summary>
    Material AircraftMat;
    Material currentMat;

    /// <summary>
    /// killMatRef is the material given to the particle children; prefabMatRef is the one they had
    /// in the scene and serves as the fallback.
    /// </summary>
    Material killMatRef;
    Material prefabMatRef;

    string currentColorID;

    List<Transform> killParticleTransforms = new List<Transform>();
    List<Transform> prefabTransforms = new List<Transform>();


    //antiquedmg
    float nAntiDamage;
    /// <summary>
    /// Antiqued-shader values and textures read in Awake; CopyRevisionMaterial writes them back
    /// when the default look is restored.
    /// </summary>
    float cAntiquedDamage;
    Texture killtexRef;
    Texture killEmissionRef;
    /// <summary>
    /// Set by PreviewColor when it leaves a tinted copy on the material, and cleared by SetPaint
    /// once it has destroyed that copy.
    /// </summary>
    bool shouldSetBasicColor = false;
    bool shouldSetEmissionColor = false;
    // The tinted copies AdjustChroma made; only these are destroyed when a texture is replaced.
    HashSet<Texture> tintedCopies = new HashSet<Texture>();
    string aircraftID;
    SceneType eSceneType;

    void Awake()
    {
        // Reading .material gives this renderer its own material instance, so later edits don't
        // touch other objects that share the asset.
        defaultMainTex = transform.GetComponent<MeshRenderer>().material.mainTexture as Texture2D;
        mainTexRef = defaultMainTex;
        emissionMapRef = transform.GetComponent<MeshRenderer>().material.GetTexture("_EmissionMap") as Texture2D;

        currentMat = transform.GetComponent<MeshRenderer>().material;

        nAntiDamage = currentMat.GetFloat("_AntiquedDamage");
        cAntiquedDamage = currentMat.GetFloat("_AntiquedMater");
        killtexRef = currentMat.GetTexture("_AntiquedTexture");
        killEmissionRef = currentMat.GetTexture("_EmissionMap");

        AircraftMat = currentMat;

        killParticleTransforms.Clear();
        prefabTransforms.Clear();

        // GetComponentsInChildren also returns this transform itself, so the root renderer is
        // checked too.
        Transform[] children = transform.GetComponentsInChildren<Transform>();

        for (int i = 0; i < children.Length; i++)
        {
            MeshRenderer childMeshRenderer = children[i].GetComponent<MeshRenderer>();

            if (childMeshRenderer)
            {
                // sharedMaterial is read so the scan doesn't instance a material on every child.
                Material childMat = childMeshRenderer.sharedMaterial;

                if (childMat.name == "PlaneParticles_Mission_Only")
                {
                    killParticleTransforms.Add(children[i]);
                    // With several matching children, the last one's material becomes
                    // prefabMatRef.
                    prefabMatRef = childMat;
                }
            }
        }

        killMatRef = prefabMatRef;

        eSceneType = SingletonTemplate<MySceneManager>.Instance.m_currentSceneType;
    }

    public void OnDisable()
    {
    }

    public void SetPaint(string aircraftID, string paintID, string colorID = "")
    {
        this.aircraftID = aircraftID;
        // Any exception in the rebuild is logged and swallowed, and the material reassignment at
        // the end is then skipped.
        try
        {
            // When both IDs match the shown look the whole rebuild is skipped, but the material is
            // still reassigned below.
            if (paintID != basecolorID || colorID != currentColorID)
            {
                basecolorID = paintID;
                currentColorID = colorID;

                // A preview's tinted texture is still on the material here, so it is destroyed
                // before the new look is built, and the flag is cleared so this happens only once.
                if (shouldSetBasicColor)
                {
                    Material _material = transform.GetComponent<MeshRenderer>().material;
                    Destroy(_material.mainTexture);
                    shouldSetBasicColor = false;
                }

                if (shouldSetEmissionColor)
                {
                    Material _material = transform.GetComponent<MeshRenderer>().material;
                    Destroy(_material.GetTexture("_EmissionMap"));
                    shouldSetEmissionColor = false;
                }

                // A null paintID throws here and ends in the catch.
                if (paintID.Length > 0)
                {
                    PaintConfig paintCfg = ConfigManager.GetPaintConfig(paintID);

                    // With no Afterburner entry, killMatRef keeps whatever it held before; only a
                    // null value falls back to the scene's particle material.
                    if (!string.IsNullOrEmpty(paintCfg.Afterburner))
                    {
                        killMatRef = AssetManager.Load<Material>(paintCfg.Afterburner);
                    }

                    if (!killMatRef)
                    {
                        killMatRef = prefabMatRef;
                    }

                    if (!string.IsNullOrEmpty(paintCfg.Prefab))
                    {
                        Material paintMat = AssetManager.Load<Material>(paintCfg.Prefab);
                        // Copies the paint material's antiqued values and emission map onto the
                        // aircraft material.
                        CopyRevisionMaterial(AircraftMat, paintMat, false);

                        baseColor = (ColorTarget)(int)paintCfg.ColorTarget;

                        // Each target swaps only its own reference; Diffuse, for example, keeps
                        // the previous emissionMapRef.
                        switch (baseColor)
                        {
                            case ColorTarget.All:
                                mainTexRef = paintMat.mainTexture as Texture2D;
                                emissionMapRef = paintMat.GetTexture("_EmissionMap") as Texture2D;
                                break;
                            case ColorTarget.Diffuse:
                                mainTexRef = paintMat.mainTexture as Texture2D;
                                break;
                            case ColorTarget.Emissive:
                                emissionMapRef = paintMat.GetTexture("_EmissionMap") as Texture2D;
                                break;
                        }
                    }
                    else
                    {
                        // A paint without a prefab restores the Awake values, and currentMat is
                        // ignored because change is true; baseColor and emissionMapRef keep their
                        // previous values.
                        CopyRevisionMaterial(AircraftMat, currentMat, true);
                        mainTexRef = defaultMainTex;
                    }
                }
                else
                {
                    mainTexRef = defaultMainTex;
                    CopyRevisionMaterial(AircraftMat, currentMat, true);
                    // With no paint the Awake look returns, and the target comes from the config
                    // of the aircraft ID passed in.
                    killMatRef = prefabMatRef;

                    var config = ConfigManager.GetAircraftConfig(this.aircraftID);
                    baseColor = (ColorTarget)(int)config.ColorTarget;

                    switch (baseColor)
                    {
                        case ColorTarget.All:
                            mainTexRef = defaultMainTex;
                            emissionMapRef = AircraftMat.GetTexture("_EmissionMap") as Texture2D;
                            break;
                        case ColorTarget.Diffuse:
                            mainTexRef = defaultMainTex;
                            break;
                        case ColorTarget.Emissive:
                            emissionMapRef = AircraftMat.GetTexture("_EmissionMap") as Texture2D;
                            break;
                    }
                }

                Texture newMainTexture = null;
                Texture newEmissionMap = null;

                if (mainTexRef != null)
                {
                    newMainTexture = mainTexRef;
                }

                if (emissionMapRef != null)
                {
                    newEmissionMap = emissionMapRef;
                }

                // Tinting makes a new copy of each targeted texture; a colorID shorter than six
                // hex characters throws inside AdjustChroma.
                if (!string.IsNullOrEmpty(colorID))
                {
                    if (baseColor == ColorTarget.Diffuse || baseColor == ColorTarget.All)
                    {
                        newMainTexture = AdjustChroma(mainTexRef, colorID);
                    }

                    if (baseColor == ColorTarget.Emissive || baseColor == ColorTarget.All)
                    {
                        newEmissionMap = AdjustChroma(emissionMapRef, colorID);
                    }
                }

                // Each swap destroys the texture it replaces only if that texture was a tinted
                // copy.
                if (baseColor == ColorTarget.Diffuse || baseColor == ColorTarget.All)
                {
                    SetupNewMainTex(newMainTexture);
                }

                if (baseColor == ColorTarget.Emissive || baseColor == ColorTarget.All)
                {
                    SetupNewEmissionMap(newEmissionMap);
                }

                // Every particle child gets killMatRef again, even when it hasn't changed.
                for (int i = 0; i < killParticleTransforms.Count; i++)
                {
                    AddParticles(killParticleTransforms[i], killMatRef);
                }
            }

            transform.GetComponent<MeshRenderer>().material = AircraftMat;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

    }

    /// <summary>
    /// 设定主贴图
    /// </summary>
    /// <param name="newTexture"></param>
    public void SetupNewMainTex(Texture newTexture)
    {
        Material _material = transform.GetComponent<MeshRenderer>().material;
        // Only a generated tinted copy is destroyed. The reference textures are shared and must
        // stay alive so they can be shown and tinted again.
        if (tintedCopies.Remove(_material.mainTexture))
        {
            Destroy(_material.mainTexture);
        }

        // A null newTexture leaves the material with no main texture.
        _material.mainTexture = newTexture;
    }

    /// <summary>
    /// 设定发光贴图
    /// </summary>
    /// <param name="newTexture"></param>
    public void SetupNewEmissionMap(Texture newTexture)
    {
        Material _material = transform.GetComponent<MeshRenderer>().material;
        // The as cast yields null for an emission map that isn't a Texture2D, so such a map is
        // neither removed from the set nor destroyed.
        Texture2D _emissionMap = _material.GetTexture("_EmissionMap") as Texture2D;

        // Same rule as for the main texture: destroy only a generated tinted copy.
        if (tintedCopies.Remove(_emissionMap))
        {
            Destroy(_emissionMap);
        }

        _material.SetTexture("_EmissionMap", newTexture);
    }

    /// <summary>
    /// 为粒子组件设定材质
    /// </summary>
    /// <param name="transform"></param>
    /// <param name="mat"></param>
    private void AddParticles(Transform transform, Material mat)
    {
        // The parameter hides the component's transform, so inside this method transform is the
        // particle child.
        MeshRenderer _particles = transform.GetComponent<MeshRenderer>();
        // The replaced material is destroyed unless it is killMatRef itself.
        if (_particles.material != killMatRef)
        {
            Destroy(_particles.material);
        }
        _particles.material = mat;
    }

    /// <summary>
    /// 预览颜色
    /// </summary>
    public void PreviewColor(string colorID)
    {
        // Set the flags so the next SetPaint destroys the preview textures created here; a preview
        // without a colour puts the references back and leaves none. The shown colour is noted so
        // that a SetPaint with the saved colour rebuilds the look.
        Debug.Log("不存在的EM:" + colorID);
        // Both flags are cleared first, so only the targets tinted in this call are marked.
        shouldSetBasicColor = shouldSetEmissionColor = false;
        currentColorID = colorID;

        Texture tempMainTex = null;
        Texture tempEmiMap = null;

        // Each case tints from the untinted references and never from the texture on show, so
        // repeated previews don't build on one another.
        switch (baseColor)
        {
            case ColorTarget.All:
                tempMainTex = mainTexRef;
                tempEmiMap = emissionMapRef;
                if (!string.IsNullOrEmpty(colorID))
                {
                    shouldSetBasicColor = true;
                    shouldSetEmissionColor = true;
                    tempMainTex = AdjustChroma(mainTexRef, colorID);
                    tempEmiMap = AdjustChroma(emissionMapRef, colorID);
                }
                // SetupNewMainTex destroys the previous preview copy before this one is shown.
                SetupNewMainTex(tempMainTex);
                SetupNewEmissionMap(tempEmiMap);
                break;
            case ColorTarget.Diffuse:
                tempMainTex = mainTexRef;
                if (!string.IsNullOrEmpty(colorID))
                {
                    shouldSetBasicColor = true;
                    tempMainTex = AdjustChroma(mainTexRef, colorID);
                }
                SetupNewMainTex(tempMainTex);
                break;
            case ColorTarget.Emissive:
                tempEmiMap = emissionMapRef;
                if (!string.IsNullOrEmpty(colorID))
                {
                    shouldSetEmissionColor = true;
                    tempEmiMap = AdjustChroma(emissionMapRef, colorID);
                }
                SetupNewEmissionMap(tempEmiMap);
                break;
        }
    }

    /// <summary>
    /// 默认主图颜色
    /// </summary>
    /// <returns></returns>
    public Color GetMainTexDefaultColor()
    {
        // Pixel (0,0) of the reference is the colour AdjustChroma replaces, so this is the colour
        // a tint swaps out.
        return mainTexRef.DecompressPixel(0, 0);
    }

    /// <summary>
    /// 默认发光颜色
    /// </summary>
    /// <returns></returns>
    public Color GetEmissionMapDefaultColor()
    {
        return emissionMapRef.DecompressPixel(0, 0);
    }

    /// <summary>
    /// 将某一个颜色替换为另一个颜色
    /// </summary>
    /// <param name="sourceTex"></param>
    /// <param name="newRGBA"></param>
    /// <returns></returns>
    private Texture AdjustChroma(Texture2D sourceTex, string newRGBA)
    {
        Color newColor;
        float tolerance;
        // The source's corner pixel is taken as the colour to replace.
        Color defaultColor = sourceTex.DecompressPixel(0, 0);

        newColor = Color.white;
        // The first six characters are read as hex RRGGBB; "FF8000", for example, gives r 1, g
        // 128/255 ≈ 0.502 and b 0. Alpha stays 1 from Color.white, and any further characters are
        // ignored.
        newColor.r = Convert.ToByte(newRGBA.Substring(0, 2), 16) / 255f;
        newColor.g = Convert.ToByte(newRGBA.Substring(2, 2), 16) / 255f;
        newColor.b = Convert.ToByte(newRGBA.Substring(4, 2), 16) / 255f;

        // Mathf.Lerp clamps its factor, so a Quality of 0 gives 0.5, 1 gives 0.75, and 2 or more
        // gives 1.
        tolerance = Mathf.Lerp(0.5f, 1f, (int)PlayerPrefData.Quality / 2f);

        Texture copy = sourceTex.ReplaceColor(defaultColor, newColor, tolerance);
        // Recording the copy here is what lets SetupNewMainTex and SetupNewEmissionMap destroy it
        // later.
        tintedCopies.Add(copy);
        return copy;
    }

    /// <summary>
    /// 设置做旧参数和发光贴图
    /// </summary>
    /// <param name="originMat">原始的</param>
    /// <param name="mat">换成的</param>
    /// <param name="change">是否恢复为原始数值</param>
    private void CopyRevisionMaterial(Material originMat, Material mat, bool change = false)
    {
        // With change true the Awake baseline is restored and mat is ignored; with false, mat's
        // four values are copied.
        if (change)
        {
            originMat.SetFloat("_AntiquedDamage", nAntiDamage);
            originMat.SetFloat("_AntiquedMater", cAntiquedDamage);
            originMat.SetTexture("_AntiquedTexture", killtexRef);
            originMat.SetTexture("_EmissionMap", killEmissionRef);
        }
        else
        {
            originMat.SetFloat("_AntiquedDamage", mat.GetFloat("_AntiquedDamage"));
            originMat.SetFloat("_AntiquedMater", mat.GetFloat("_AntiquedMater"));
            originMat.SetTexture("_AntiquedTexture", mat.GetTexture("_AntiquedTexture"));
            originMat.SetTexture("_EmissionMap", mat.GetTexture("_EmissionMap"));
        }
    }
}
