/*
 * Sets a dust effect material up for alpha-blended transparent rendering, and offers a coroutine
 * that times asset loading, then compares Unity's Instantiate and DestroyImmediate with an
 * InstancePool built from the same prefab. The coroutine only advances when Unity's coroutine
 * scheduler runs it. Its stages must stay in order, because later stages reuse the prefab and
 * array from earlier ones.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using UnityEngineExt;
public class ToolKit {
	public static void SetDustMaterial() {
		Material fxDust = null;
		fxDust = AssetManager.Load<Material>("Materials/fx/Dust/DustFX");
		// The result colour is src*alpha + dst*(1-alpha), and depth writes are off so objects
		// behind the dust still draw.
		fxDust.SetOverrideTag("RenderType", "Transparent");
		fxDust.SetInt("_SrcBlend", (int)BlendMode.SrcAlpha);
		fxDust.SetInt("_DstBlend", (int)BlendMode.OneMinusSrcAlpha);
		fxDust.SetInt("_ZWrite", 0);
		fxDust.SetInt("_Mode", 0);
		fxDust.EnableKeyword("_ALPHA_BLEND_ON");
		fxDust.EnableKeyword("_ALPHABLEND_ON");
		// 3000 is Unity's Transparent queue, so the dust draws after opaque geometry.
		fxDust.renderQueue = 3000;
	}
	
	
	/// <summary>
	/// Each timed step is followed by a 0.1 second wait, so every ten-step stage lasts at least one
	/// second and each step starts on a later frame.
	/// </summary>
	public static IEnumerator PerformanceTest() {
		const int channelMax = 10;
		float startTime;
		float tempTime;
		float tempInstantiateTime;
		float tempDestroyTime;
		int i;
		
		GameObject asset;
		string assetName = "Prefab/EffectPrefab/GiftPop";
		
		//强制加载资源到内存
		for (i = 0; i < channelMax; i++) {
			startTime = Time.realtimeSinceStartup;
			GameObject loaded = AssetManager.Load<GameObject>(assetName);
			// Elapsed seconds are multiplied by 1000 in the log to show milliseconds.
			tempTime = Time.realtimeSinceStartup - startTime;
			Debug.LogFormat("load {0} cost -- {1}", tempTime * 1000, loaded.GetHashCode());
			yield return new WaitForSeconds(0.1F);
		}
		
		asset = null;
		for (i = 0; i < channelMax; i++) {
			startTime = Time.realtimeSinceStartup;
			GameObject loaded = AssetManager.Load<GameObject>(assetName);
			tempTime = Time.realtimeSinceStartup - startTime;
			Debug.LogFormat("UNITY load {0} cost -- {1}", tempTime * 1000, loaded.GetHashCode());
			// The last loaded result is kept as the prefab for both the Unity and pool tests.
			asset = loaded;
			yield return new WaitForSeconds(0.1F);
		}
		
		//Unity原生测试
		GameObject[] instances = new GameObject[channelMax];
		for (i = 0; i < channelMax; i++) {
			startTime = Time.realtimeSinceStartup;
			instances[i] = GameObject.Instantiate(asset);
			tempInstantiateTime = Time.realtimeSinceStartup - startTime;
			Debug.LogFormat("UNITY instantiate {0} cost -- {1}", tempInstantiateTime * 1000, instances[i].GetHashCode());
			yield return new WaitForSeconds(0.1F);
		}
		
		for (i = 0; i < channelMax; i++) {
			startTime = Time.realtimeSinceStartup;
			GameObject.DestroyImmediate(instances[i]);
			tempDestroyTime = Time.realtimeSinceStartup - startTime;
			Debug.LogFormat("UNITY destroy {0} cost -- {1}", tempDestroyTime * 1000, instances[i].GetHashCode());
			yield return new WaitForSeconds(0.1F);
		}
		
		//对象池接口测试
		InstancePool pool = new InstancePool(asset, channelMax);
		for (i = 0; i < channelMax; i++) {
			startTime = Time.realtimeSinceStartup;
			GameObject instance = pool.Instantiate();
			// This stage times a take-and-return pair together, while the next two stages time the
			// two halves separately with ten objects out at once, reusing the instances array.
			pool.Destroy(instance, 0f);
			tempTime = Time.realtimeSinceStartup - startTime;
			Debug.LogFormat("ORI instantiate and destroy {0} cost -- {1}", tempTime * 1000, instance.GetHashCode());
			yield return new WaitForSeconds(0.1F);
		}
		
		for (i = 0; i < channelMax; i++) {
			startTime = Time.realtimeSinceStartup;
			instances[i] = pool.Instantiate();
			tempInstantiateTime = Time.realtimeSinceStartup - startTime;
			Debug.LogFormat("ORI instantiate {0} cost -- {1}", tempInstantiateTime * 1000, instances[i].GetHashCode());
			yield return new WaitForSeconds(0.1F);
		}
		
		for (i = 0; i < channelMax; i++) {
			startTime = Time.realtimeSinceStartup;
			pool.Destroy(instances[i], 0f);
			tempDestroyTime = Time.realtimeSinceStartup - startTime;
			Debug.LogFormat("ORI destroy {0} cost -- {1}", tempDestroyTime * 1000, instances[i].GetHashCode());
			yield return new WaitForSeconds(0.1F);
		}
	}
}
