/*
 * Keeps a camera beside a FlyControl target, offset along a direction in the target's rotation
 * frame and scaled by normalCameraDistance. SetTarget switches targets and starts an eased blend
 * from the previous target's view. LateUpdate computes the pose each frame, then adds a forward
 * shake from Perlin noise and the target's overload factor. The drag callbacks rotate the offset
 * direction around axes fixed at drag start; with commonDirection set, the dragged offset becomes
 * the static default restored on enable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CameraBeside : MonoBehaviour {
	Transform mTargetT;
	Transform mLastBesideT;
	FlyControl mTargetF;
	FlyControl mLastBesideF;
	public float normalCameraDistance;
	static Vector3 sInitDistanceOff = new Vector3(1, 0.5f, 0.3f).normalized;
	Vector3 mPositionOff = sInitDistanceOff;
	bool cachePositionOff;
	float AnimEndTime;
	float animTime;
	Vector2 sDgPos;
	Vector3 DGE2d;
	Camera camera;
	int DPId;
	bool DOn;
	float lastOverloadFactor;
	float pDisp;
	Vector3 nmlV2;
	Vector3 nmlV3;
	void Start() {
		camera = gameObject.GetComponent<Camera>();
	}
	void OnEnable() {
		if(cachePositionOff) {
			mPositionOff = sInitDistanceOff;
		}
	}
	void LateUpdate() {
		Vector3 tarPos; Quaternion tarRot;
		if(!mTargetT) {
			return;
		}
		tarRot = mTargetF.Rotation * Quaternion.LookRotation(-mPositionOff);
		tarPos = mTargetT.position + mTargetF.Rotation * mPositionOff * normalCameraDistance;
		if(mLastBesideT && Time.time - AnimEndTime < animTime) {
			// The eased blend is 0.5*(1+sin((t-0.5)π)) with t clamped to 0..1, so it is 0 at t=0,
			// 0.5 at t=0.5 and 1 at t=1.
			var lerpFactor = 0.5f * (1 + Mathf.Sin((Mathf.Clamp01((Time.time - AnimEndTime) / animTime) - 0.5f) * Mathf.PI));
			var lookR = mLastBesideF.Rotation * Quaternion.LookRotation(-mPositionOff, Vector3.up);
			transform.rotation = Quaternion.Slerp(lookR, tarRot, lerpFactor);
			transform.position = Vector3.Lerp(mLastBesideT.position + mLastBesideF.Rotation * mPositionOff * normalCameraDistance, 
				tarPos, lerpFactor);
		} else if(DOn || (!mLastBesideT && Time.time - AnimEndTime <= animTime)) {
			transform.rotation = tarRot;
			transform.position = tarPos;
		} else {
			// With the factor smoothDeltaTime*20, rotation closes about a third of the gap per
			// frame at 60 fps.
			transform.rotation = Quaternion.Slerp(transform.rotation, tarRot, Time.smoothDeltaTime * 20);
			transform.position = tarPos;
		}
		// A rise of more than 0.5 in one frame tweens pDisp to 1 over 0.2s, then back to 0 over
		// 1s, pulling the camera back along the target's forward.
		bool overloadJump = mTargetF.OverloadFactor - lastOverloadFactor > 0.5f;
		lastOverloadFactor = mTargetF.OverloadFactor;
		if(overloadJump) {
			DOTween.To(() => pDisp, x => pDisp = x, 1f, 0.2f).SetEase(Ease.InCubic).OnComplete(() => {
				DOTween.To(() => pDisp, x => pDisp = x, 0f, 1f).SetEase(Ease.Linear);
			});
		}
		transform.position += mTargetT.forward * (Mathf.PerlinNoise(0, Time.time * 1f * mTargetF.OverloadFactor) * 0.5f - pDisp);
	}
	public void SetTarget(Transform target, float animTime, bool commonDirection = true) {
		// An animTime of 0 drops the previous target so no blend runs.
		mLastBesideT = (animTime == 0) ? null : mTargetT;
		mLastBesideF = mTargetF;
		AnimEndTime = Time.time;
		mTargetT = target;
		mTargetF = target.GetComponent<FlyControl>();
		this.animTime = animTime;
		cachePositionOff = commonDirection;
    }
	public void OnBeginDrag(PointerEventData eventData) {
		if(DOn) return;
		DOn = true;
		DPId = eventData.pointerId;
		sDgPos = eventData.position;
		DGE2d = mPositionOff;
		nmlV2 = Vector3.Cross(Vector3.up, DGE2d);
		nmlV3 = Vector3.Cross(nmlV2, DGE2d);
	}
	public void OnDrag(PointerEventData eventData) {
		if(eventData.pointerId != DPId) {
			return;
		}
		// Each screen height of drag turns the offset 350 degrees.
		Vector2 hAngel = (eventData.position - sDgPos) * 350 / camera.pixelHeight;
		mPositionOff = Quaternion.AngleAxis(-hAngel.x, nmlV3) * DGE2d;
		mPositionOff = Quaternion.AngleAxis(hAngel.y, nmlV2) * mPositionOff;
		if(cachePositionOff) {
			sInitDistanceOff = mPositionOff;
		}
	}
	public void OnEndDrag(PointerEventData eventData) {
		if(eventData.pointerId == DPId)
			DOn = false;
	}
}
