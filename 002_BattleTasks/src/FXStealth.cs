/*
 * Runs a stealth visual effect on an aircraft through the three phases FXBase calls: begin, normal
 * and end. Start caches the owner's material and a list of hull renderers, then tries to swap in
 * the stealth shader. The begin phase ramps the burn and edge values up and hides particles and
 * trails after 70% progress; the end phase ramps them back down and shows them again after 30%.
 * Every phase recomputes a transparency from whether the local aircraft scouts the owner. That
 * value goes to the shader and to each cached renderer's colour alpha. Screen tints are added for
 * the local player and cleared at the end or in cleanup.
 */
using System.Collections.Generic;
using Protocols;
using UnityEngine;

/// <summary>
/// Make fxee invisible to enemy.
/// </summary>
public class FXStealth : FXBase
{
    /// <summary>
    /// Material of the owner's own MeshRenderer, taken through the material property, so the writes
    /// below affect only this aircraft.
    /// </summary>
    Material mTemp;
    /// <summary>
    /// True from begin progress 0.7 until end progress 0.3, so particles and trails are toggled
    /// once per transition.
    /// </summary>
    bool mIsShowingMask = false;

    /// <summary>
    /// Last value written to _TransparentValue; the update methods call SetFloat only when the new
    /// value differs.
    /// </summary>
    float mShowingRatio = 0.05f;
    /// <summary>
    /// Set only when ReplaceShaderTo succeeds; it gates the begin-phase burn writes and the shader
    /// restore in CleanUp.
    /// </summary>
    bool mReplaced = false;
    ScreenEffectParam mRedSignature;
    ScreenEffectParam mGreenSignature;
    List<MeshRenderer> mOriMeshRendererList;

    public FXStealth() : base()
    {
    }

    private void Awake()
    {
        m_isChildOfEntity = true;
    }

    private void Start()
    {
        mTemp = owner.gameObject.GetComponent<MeshRenderer>().material;
        mOriMeshRendererList = new List<MeshRenderer>();

        MeshRenderer[] meshRenderers;

        // Keeps only renderers under the Airplane child whose name starts with an asterisk or
        // whose direct parent is named Fuselage.
        meshRenderers = owner.transform.Find("Airplane").GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in meshRenderers)
        {
            if (mr.name.StartsWith("*"))
            {
                mOriMeshRendererList.Add(mr);
            }
            else if (mr.transform.parent && mr.transform.parent.name == "Fuselage")
            {
                mOriMeshRendererList.Add(mr);
            }
        }

        // On failure Start returns before any shader values are set, and mReplaced stays false.
        if (!owner.GetComponent<Aircraft>().ReplaceShaderTo(CharacterShaderFeature.Stealth))
        {
            return;
        }
        mReplaced = true;

        // A random offset at one-tenth scale makes separate instances sample different areas of
        // the main texture.
        mTemp.SetTextureOffset("_MainTex", new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)));
        mTemp.SetTextureScale("_MainTex", new Vector2(0.1f, 0.1f));
        mTemp.SetFloat("_BurnValue", 0f);
        mTemp.SetFloat("_EdgeValue", 0f);

        // When the local aircraft does not scout the owner, the value is the fixed 0.05.
        mShowingRatio = owner.BeScouted(Aircraft.Self) ? GetShowingRatio() : 0.05f;
        mTemp.SetFloat("_TransparentValue", mShowingRatio);
    }

    void ShowEnablilty(bool enable)
    {
        ParticleSystem[] systems;
        systems = owner.gameObject.GetComponentsInChildren<ParticleSystem>();

        foreach (var system in systems)
        {
            system.enableEmission = enable;
        }

        var renderer = owner.gameObject.GetComponentsInChildren<TrailRenderer>();

        foreach (var trailRenderer in renderer)
        {
            trailRenderer.enabled = enable;
        }
    }

    protected override void OnBeginAnimUpdateStart()
    {
        if (owner.IsSelfPlayer())
        {
            // Only the local player's own aircraft gets the tints; both handles are kept so they
            // can be cleared later.
            mRedSignature = Singleton<EffectManager>.Instance.SetScreenEffect(ScreenEffectType.Saturation, 0.4f);
            mGreenSignature = Singleton<EffectManager>.Instance.SetScreenEffect(ScreenEffectType.Enhance, new Color(0f, 0.1f, 0f));
        }
    }

    protected override void BeginAnimUpdate(float progress, float relativeProgress)
    {
        if (!mIsShowingMask && progress > 0.7f)
        {
            mIsShowingMask = true;
            ShowEnablilty(false);
        }

        float newValue = owner.BeScouted(Aircraft.Self) ? GetShowingRatio() : 0.05f;
        if (newValue != mShowingRatio)
        {
            mShowingRatio = newValue;
            mTemp.SetFloat("_TransparentValue", mShowingRatio);
        }

        foreach (var mr in mOriMeshRendererList)
        {
            var color = mr.material.GetColor("_Color");
            // The alpha is written every frame, even when mShowingRatio did not change.
            color.a = newValue;
            mr.material.SetColor("_Color", color);
        }

        if (mReplaced)
        {
            mTemp.SetFloat("_BurnValue", progress);
            mTemp.SetFloat("_EdgeValue", Mathf.Min(0.1f, progress));
        }

        // At full begin progress the effect is applied to the owner.
        if (progress >= 1f)
        {
            Apply(owner, true);
        }
    }

    /// <summary>
    /// 正常update
    /// </summary>
    protected override void NormalUpdate(float progress, float relativeProgress)
    {
        base.NormalUpdate(progress, relativeProgress);
        float newValue;
        if (owner.BeScouted(Aircraft.Self))
        {
             newValue = GetShowingRatio();
        }
        else
        {
            newValue = 0.05f;
        }

        if (newValue != mShowingRatio)
        {
            mShowingRatio = newValue;
            mTemp.SetFloat("_TransparentValue", mShowingRatio);
        }

        foreach (var mr in mOriMeshRendererList)
        {
            var color = mr.material.GetColor("_Color");
            color.a = newValue;
            mr.material.SetColor("_Color", color);
        }
    }


    protected override void EndAnimUpdate(float progress, float relativeProgress)
    {
        float newValue;

        // Both screen effects are set together, so a non-null red handle means the green one also
        // needs clearing.
        if (mIsShowingMask && progress > 0.3f)
        {
            mIsShowingMask = false;
            ShowEnablilty(true);

            if (mRedSignature != null)
            {
                Singleton<EffectManager>.Instance.ClearScreenEffect(mRedSignature);
                mRedSignature = null;
                Singleton<EffectManager>.Instance.ClearScreenEffect(mGreenSignature);
                mGreenSignature = null;
            }
        }

        if (owner.BeScouted(Aircraft.Self))
        {
            newValue = GetShowingRatio();
        }
        else
        {
            newValue = 0.05f;
        }

        if (newValue != mShowingRatio)
        {
            mShowingRatio = newValue;
            mTemp.SetFloat("_TransparentValue", mShowingRatio);
        }

        foreach (var mr in mOriMeshRendererList)
        {
            var color = mr.material.GetColor("_Color");
            color.a = newValue;
            mr.material.SetColor("_Color", color);
        }

        // Reversed ramp: at progress 0.5, burn is 0.5 and edge is capped at 0.1; at 0.95 both are
        // 0.05. Unlike the begin phase, this runs even if the shader was not replaced.
        mTemp.SetFloat("_BurnValue", 1f - progress);
        mTemp.SetFloat("_EdgeValue", Mathf.Min(0.1f, 1f - progress));
    }

    /// <summary>
    /// 清理
    /// </summary>
    protected override void CleanUp()
    {
        // The shader is restored only if it was swapped and CleanUpOnDestory allows it.
        if (mReplaced && CleanUpOnDestory)
        {
            // 结束演出时清理
            owner.GetComponent<Aircraft>().RestoreShaderFrom(CharacterShaderFeature.Stealth);
        }
        // Particles and trails are re-enabled in all cases, so cleanup during the begin phase does
        // not leave them hidden.
        ShowEnablilty(true);
        if (mRedSignature != null)
        {
            Singleton<EffectManager>.Instance.ClearScreenEffect(mRedSignature);
            mRedSignature = null;
            Singleton<EffectManager>.Instance.ClearScreenEffect(mGreenSignature);
            mGreenSignature = null;
        }
    }

    private float GetShowingRatio()
    {
        // Enemies of the local aircraft flicker between 0.1 and 0.7 by Perlin noise over time; for
        // example, noise 0.5 gives 0.4. The local aircraft itself gets 0.3 and its teammates get
        // 0.05.
        if (owner.TeamID != Aircraft.Self.TeamID)
        {
            return Mathf.Lerp(0.1f, 0.7f, Mathf.PerlinNoise(Time.time, 0f));
        }
        else
        {
            if (owner == Aircraft.Self)
                return 0.3f;
            return 0.05f;
        }
    }
}
