using UnityEngine;
using UnityEngineExt;
using DG.Tweening;
using System.Collections.Generic;

public class FXBolt : FXBase {
	float xScale;

	float range;
	float speed;
	Vector3 forward;

	LiveLightning m_lightning;
	Transform Ball ;
	Transform Halo ;
	Vector3 haloScale ;

	Transform Ball2 ;
	Vector3 toTarget ;
	ParticleSystem starSun ;
	ParticleSystem End ;
	HashSet<Entity> CancleEntity ;
	Light BallLight ;

	float oldIet;
	float lastIet ;
	float increseWs;
	float lastSpeedWs;
	float lightInterval;
	LineRenderer lightRenderer ;
	Vector3 endPoint ;
	Camera tcamera ;

	//UDA自动生成
	#if UNITY_EDITOR
	[UDA.UDAProperty("m_lightning", "UnityEngineExt.LiveLightning", UDA.UDAPropertyAttribute.EPropertyType.Component, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_m_lightning;
	[UDA.UDAProperty("Ball", "UnityEngine.Transform", UDA.UDAPropertyAttribute.EPropertyType.Transform, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_Ball;
	[UDA.UDAProperty("Halo", "UnityEngine.Transform", UDA.UDAPropertyAttribute.EPropertyType.Transform, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public , UDA.UDAPropertyAttribute.EPropertyEditorFlag.None,  "")] System.Type TypePropertyElement_Halo;
	[UDA.UDAProperty("haloScale", "UnityEngine.Vector3", UDA.UDAPropertyAttribute.EPropertyType.Vector3, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_haloScale;
	[UDA.UDAProperty("Ball2", "UnityEngine.Transform", UDA.UDAPropertyAttribute.EPropertyType.Transform, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_Ball2;
	[UDA.UDAProperty("toTarget", "UnityEngine.Vector3", UDA.UDAPropertyAttribute.EPropertyType.Vector3, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_toTarget;
	[UDA.UDAProperty("starSun", "UnityEngine.ParticleSystem", UDA.UDAPropertyAttribute.EPropertyType.Component, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_starSun;
	[UDA.UDAProperty("End", "UnityEngine.ParticleSystem", UDA.UDAPropertyAttribute.EPropertyType.Component, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_End;
	[UDA.UDAProperty("CancleEntity", "System.Collections.Generic.HashSet<Entity>", UDA.UDAPropertyAttribute.EPropertyType.Object, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_CancleEntity;
	[UDA.UDAProperty("BallLight", "UnityEngine.Light", UDA.UDAPropertyAttribute.EPropertyType.Component, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_BallLight;
	[UDA.UDAProperty("oldIet", "System.Single", UDA.UDAPropertyAttribute.EPropertyType.Float, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_oldIet;
	[UDA.UDAProperty("lastIet", "System.Single", UDA.UDAPropertyAttribute.EPropertyType.Float, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_lastIet;
	[UDA.UDAProperty("increseWs", "System.Single", UDA.UDAPropertyAttribute.EPropertyType.Float, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_increseWs;
	[UDA.UDAProperty("lastSpeedWs", "System.Single", UDA.UDAPropertyAttribute.EPropertyType.Float, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_lastSpeedWs;
	[UDA.UDAProperty("lightInterval", "System.Single", UDA.UDAPropertyAttribute.EPropertyType.Float, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_lightInterval;
	[UDA.UDAProperty("lightRenderer", "UnityEngine.LineRenderer", UDA.UDAPropertyAttribute.EPropertyType.Component, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_lightRenderer;
	[UDA.UDAProperty("endPoint", "UnityEngine.Vector3", UDA.UDAPropertyAttribute.EPropertyType.Vector3, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_endPoint;
	[UDA.UDAProperty("tcamera", "UnityEngine.Camera", UDA.UDAPropertyAttribute.EPropertyType.Object, UDA.UDAPropertyAttribute.EPropertyAccessFlag.Public, UDA.UDAPropertyAttribute.EPropertyEditorFlag.None, "")] System.Type TypeProperty_tcamera;
	#endif
	
	void Awake() {
	}

	void Start()
	{
		speed = skillConfig.MoveSpeed;
		if (owner is Keeper)
		{
			speed /= 3f;
		}
		range = skillConfig.DamageRadius;
		xScale = range * 2f;
		Ball = base.transform.Find("Ball");
		Halo = base.transform.Find("Halo");
		haloScale = Vector3.one * range * 0.2f;
		Ball2 = base.transform.Find("Ball2");
		toTarget = Vector3.one * range * 2f;
		starSun = base.transform.Find("StarSun").GetComponent<ParticleSystem>();
		starSun.Stop();
		End = base.transform.Find("End").GetComponent<ParticleSystem>();
		End.Stop();
		lightRenderer = base.transform.Find("Line").GetComponent<LineRenderer>();
		m_lightning.material = base.gameObject.GetComponent<LineRenderer>().material;
		m_lightning.CreateBall(base.transform, Vector3.zero, range);
		m_lightning.Play(-1f);
		CancleEntity = new HashSet<Entity>();
		BallLight = base.gameObject.GetComponentInChildren<Light>();
		oldIet = BallLight.intensity;
		tcamera = CameraControl.GetShotCamera();
		forward = base.transform.forward;
	}

	protected override void OnBeginAnimUpdateStart() {
		starSun.Play();
		DG.Tweening.ShortcutExtensions.DOScale(Ball, xScale, skillConfig.BeginTime / 1000f).SetEase(DG.Tweening.Ease.Linear);
		DG.Tweening.ShortcutExtensions.DOShakePosition(Halo, 10f, 0.05f, 50, 90f);
		lightRenderer.enabled = owner.TeamID != Aircraft.Self.TeamID;
		lightRenderer.SetPosition(0, base.transform.position + forward * speed * Time.smoothDeltaTime);
		endPoint = base.transform.position + forward * speed * Duration;
		RaycastHit hitInfo;
		if (Physics.Raycast(base.transform.position, forward, out hitInfo, speed * Duration, GameLayers.SolidMask))
		{
			endPoint = hitInfo.point - forward * range;
		}
		lightRenderer.SetPosition(1, endPoint);
		float distance = Vector3.Distance(base.transform.position + forward * speed * Time.smoothDeltaTime, endPoint);
		lightRenderer.material.mainTextureScale = new Vector2(distance / 2f, 1f);
	}

	protected override void BeginAnimUpdate(float progress, float relativeProgress) {
		Halo.LookAt(tcamera.transform);
		Ball2.LookAt(tcamera.transform);
		if (!owner.IsValid())
		{
			Cancle();
		}
		if (progress < 0.7f && progress - lastIet > 0.1f)
		{
			lastIet = progress;
			BallLight.intensity = Random.Range(0f, 3f);
		}
		if (progress >= 1f)
		{
			BallLight.intensity = oldIet;
		}
		NormalUpdate(0f, 0f);
	}

	protected override void NormalUpdate(float progress, float relativeProgress) {
		Halo.LookAt(tcamera.transform);
		Ball2.LookAt(tcamera.transform);
		Vector3 vector = owner.transform.forward * owner.GetComponent<Renderer>().bounds.size.z / 2f;
		starSun.transform.position = vector + owner.transform.position;
		if (progress != 1f)
		{
			lightRenderer.SetPosition(0, base.transform.position + forward * speed * Time.smoothDeltaTime);
			float distance = Vector3.Distance(base.transform.position + forward * speed * Time.smoothDeltaTime, endPoint);
			lightRenderer.material.mainTextureScale = new Vector2(distance / 2f, 1f);
		}
		Vector3 nextPosition = base.transform.position + forward * Time.smoothDeltaTime * speed;
		if (Physics.CheckSphere(nextPosition, 2f, GameLayers.SolidMask))
		{
			Cancle();
		}
		else
		{
			base.transform.position = nextPosition;
		}
		m_lightning.Update();
		List<Entity> list = new List<Entity>();
		foreach (Entity entity in Entity.AllEntities)
		{
			Vector3 offset = entity.transform.position - base.transform.position;
			float sqrMagnitude = offset.sqrMagnitude;
			if (!(sqrMagnitude < range * range))
			{
				continue;
			}
			if (CancleEntity.Contains(entity))
			{
				continue;
			}
			if (!entity.IsAttackableBy(owner, true, false))
			{
				continue;
			}
			Aircraft aircraft = entity as Aircraft;
			if ((bool)aircraft)
			{
				aircraft.StartLightning(1f);
			}
			CancleEntity.Add(entity);
			list.Add(entity);
		}
		foreach (Entity entity in list)
		{
			Apply(entity);
		}
	}

	protected override void OnEndAnimUpdateStart() {
		End.Play();
		base.gameObject.GetComponent<AnimationParameter>().TuneLightIntensityBySize(BallLight);
		Ball2.gameObject.SetActive(false);
		lightRenderer.enabled = false;
	}

	protected override void EndAnimUpdate(float progress, float relativeProgress) {
		xScale = Mathf.Lerp(1f, 0f, progress);
		base.transform.localScale = Vector3.one * xScale;
		NormalUpdate(1f, 1f);
	}
}
