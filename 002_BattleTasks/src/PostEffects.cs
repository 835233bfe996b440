/*
 * Runs a shader-based, two-pass image effect on a camera's rendered frame. Start looks up the
 * shader if none is assigned, disables the component when image effects, render textures or the
 * shader are unsupported, and builds the material. Each frame, OnRenderImage shrinks the frame,
 * runs pass 0 into a small texture, then runs pass 1 from the full-size frame with that texture
 * bound. OnDisable destroys the material, and the next rendered frame creates it again.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[AddComponentMenu("ImageEffect/PostEffects")]
[ExecuteInEditMode]
public class PostEffects : MonoBehaviour
{
	public Shader RadialBlurShader;

	private Material radialBlurMaterial;

	[Range(1f, 8f)]
	public int DownSample;

	[Range(0f, 2f)]
	public float SampleDistance;

	[Range(0f, 5f)]
	public float SampleStrength;

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Start()
	{
		FindShader();
		CheckSupport();
		CreateMaterial();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void FindShader()
	{
		if (!RadialBlurShader)
		{
			RadialBlurShader = Shader.Find(new string(new char[27]
			{
				'ː', 'ڙ', '\u0081', 'ᔫ', 'ᜭ', '᤯', 'ᬱ', 'ᴳ', '᜵', '\u1837',
				'ᬹ', 'ᴻ', '᜽', 'ᤏ', 'ᬑ', 'ᴓ', '᜕', 'ᬗ', 'ᴙ', '᜛',
				'ᬝ', 'ᴟ', 'ᜡ', 'ᬣ', 'ᴥ', 'ᜩ', '\u182b'
			}));
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void CreateMaterial()
	{
		if (!radialBlurMaterial)
		{
			radialBlurMaterial = new Material(RadialBlurShader);
			// HideAndDontSave keeps this runtime material from being saved with the scene, so
			// OnDisable has to destroy it explicitly.
			radialBlurMaterial.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool CheckSupport()
	{
		if (!IsSupported())
		{
			// Turning the component off stops Unity from calling OnRenderImage on this camera.
			base.enabled = false;
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool IsSupported()
	{
		if (SystemInfo.supportsImageEffects && SystemInfo.supportsRenderTextures && RadialBlurShader.isSupported)
		{
			return true;
		}
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
	{
		// If either value is zero, the frame is copied unchanged, with no material work or
		// temporary textures.
		if (SampleDistance == 0f || SampleStrength == 0f)
		{
			Graphics.Blit(sourceTexture, destTexture);
			return;
		}
		// The material is rebuilt here because OnDisable may have destroyed it before the
		// component was enabled again.
		CreateMaterial();
		// Integer division, so a 1920x1080 frame with DownSample 4 gives 480x270.
		int width = sourceTexture.width / DownSample;
		int height = sourceTexture.height / DownSample;
		radialBlurMaterial.SetFloat(new string(new char[21]
		{
			'Ⴆ', '\u1e43', 'တ', 'ᤌ', '\u1806', 'ᬨ', '\u191e', 'ᴚ', '᜾', '᭥',
			'ᴾ', '᜻', 'ᬳ', 'ᴵ', '᜵', 'ᬰ', '᜸', '᭹', 'ᵹ', 'ᘶ',
			'ႃ'
		}), SampleDistance);
		radialBlurMaterial.SetFloat("<unreadable>", SampleStrength);
		RenderTexture downsampledTexture = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.Default);
		downsampledTexture.filterMode = FilterMode.Bilinear;
		Graphics.Blit(sourceTexture, downsampledTexture);
		RenderTexture blurredTexture = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.Default);
		blurredTexture.filterMode = FilterMode.Bilinear;
		// Pass 0 runs on the small texture, so its cost scales with the reduced size.
		Graphics.Blit(downsampledTexture, blurredTexture, radialBlurMaterial, 0);
		radialBlurMaterial.SetTexture(new string(new char[21]
		{
			'ј', '᧋', 'ї', '਋', 'ᝠ', 'ᶋ', 'ᥛ', 'ო', 'ᥣ', 'ᗕ',
			'\u0e43', 'ᥟ', 'ᦷ', '૯', '᥷', 'ܹ', '൧', '༢', 'ᤠ', '᰹',
			'ᶇ'
		}), blurredTexture);
		// Pass 1 writes at full size, reading the original frame and the blurred texture bound
		// above.
		Graphics.Blit(sourceTexture, destTexture, radialBlurMaterial, 1);
		// Both temporaries go back to the pool every frame, after their last use.
		RenderTexture.ReleaseTemporary(downsampledTexture);
		RenderTexture.ReleaseTemporary(blurredTexture);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void OnDisable()
	{
		if ((bool)radialBlurMaterial)
		{
			Object.DestroyImmediate(radialBlurMaterial);
		}
	}
}
