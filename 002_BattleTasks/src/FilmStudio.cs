/*
 * Renders this object's children into its own UI element: Awake builds three directional lights
 * and a perspective camera as children, Start creates a RenderTexture sized to the RectTransform
 * and hands it to both the camera and the RawImage, Update spins the lights about world up, and
 * OnDestroy frees the texture. Start relies on Awake having set mCamera, and the object needs both
 * a RectTransform and a RawImage.
 */
using UnityEngine;

public class FilmStudio : MonoBehaviour
{
	Camera mCamera;
	RenderTexture mRT;
	GameObject mRoleLightObj;
	GameObject mSceneLightObj;
	GameObject mModelLightObj;
	
	// 构造
	void Awake()
	{
		// 角色光源
		mRoleLightObj = new GameObject("RoleLightObj");
		// Parenting keeps the light with this object and removes it when the object is destroyed.
		mRoleLightObj.transform.parent = this.transform;
		// 方向
		mRoleLightObj.transform.Rotate(new Vector3(60f, 0f, 0f));

		Light roleLight = mRoleLightObj.AddComponent<Light>();
		roleLight.type = LightType.Directional;
		// 模拟场景内的主光源强度
		roleLight.intensity = 1f;
		// 软阴影
		roleLight.shadows = LightShadows.Soft;  
		// 阴影偏移，防止锯齿
		roleLight.shadowBias = 0.1f; 
		roleLight.shadowNormalBias = 0f;
		// 光源只影响第5层（UI）
		roleLight.cullingMask = 32;

		// 场景光源
		mSceneLightObj = new GameObject("SceneLightObj");
		mSceneLightObj.transform.parent = this.transform;
		// 方向
		mSceneLightObj.transform.Rotate(new Vector3(15f, 120f, 0f));

		Light sceneLight = mSceneLightObj.AddComponent<Light>();
		sceneLight.type = LightType.Directional;
		sceneLight.intensity = 0f;
		sceneLight.shadows = LightShadows.None;
		// 光源只影响第5层（UI）
		sceneLight.cullingMask = 32;

		// 模型光源
		mModelLightObj = new GameObject("ModelLightObj");
		mModelLightObj.transform.parent = this.transform;
		// 方向
		mModelLightObj.transform.Rotate(new Vector3(-75f, 240f, 0f));

		Light modelLight = mModelLightObj.AddComponent<Light>();
		modelLight.type = LightType.Directional;
		modelLight.intensity = 0f;
		// 是否投影
		modelLight.shadows = LightShadows.None;
		// 光源只影响第5层（UI）
		modelLight.cullingMask = 32;

		// 摄像机
		GameObject camObj = new GameObject("FilmStudioCamera");
		camObj.transform.parent = this.transform;
		Camera cam = camObj.AddComponent<Camera>();
		mCamera = cam;
		
		// 用纯色清屏，与cam.backgroundColor配合使用
		cam.clearFlags = CameraClearFlags.SolidColor;  
		// 摄像机背景颜色
		cam.backgroundColor = new Color(156 / 255f, 202 / 255f, 226 / 255f, 0);
		
		// 透视投影
        cam.orthographic = false;
        // 设置视场角
        cam.fieldOfView = 30f;
        // 渲染所有层
        cam.cullingMask = -1;
		cam.nearClipPlane = 1f;
		cam.farClipPlane = 10000f;
		// 不生成深度纹理
		cam.depthTextureMode = DepthTextureMode.None;
	}

	void Start ()
	{	
		// 获取rwaimage
		RectTransform bgTransform = gameObject.GetComponent<RectTransform> ();

		// Width and height are truncated to whole pixels, so a 300.6 x 200.4 rect gives a 300 x
		// 200 texture with a 16-bit depth buffer.
		mRT = new RenderTexture ((int)bgTransform.rect.width, (int)bgTransform.rect.height, 16, RenderTextureFormat.ARGB32);

		// Antialiasing must be set before Create(); a quality setting of 0 leaves the texture
		// without MSAA.
		if (QualitySettings.antiAliasing > 0)
			mRT.antiAliasing = QualitySettings.antiAliasing;

		mRT.filterMode = FilterMode.Bilinear;
		mRT.Create ();                   

		// 设置相机的目标
		mCamera.targetTexture = mRT;
		
		// 将摄像机的结果显示到UI的RawImage上。
		gameObject.GetComponent<UnityEngine.UI.RawImage>().texture = mRT;
	}
	
	void Update ()
	{

		// Angles are degrees per second about world up, so at 10 the role light takes 36 seconds
		// per turn, the others 18 and 12.
		mRoleLightObj.transform.Rotate(Vector3.up, Time.smoothDeltaTime * 10f, Space.World);
		mSceneLightObj.transform.Rotate(Vector3.up, Time.smoothDeltaTime * 20f, Space.World);
		mModelLightObj.transform.Rotate(Vector3.up, Time.smoothDeltaTime * 30f, Space.World);
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
	{
		// A Unity object tests false when null or already destroyed.
		if (mRT)
		{
			// 重置，以免闪出上次保存为结果
			mRT.DiscardContents();
			Destroy(mRT);
		}
	}
	
	public Camera GetCamera()
	{
		return mCamera;
	}
}
