/*
 * Drives a wingman that repairs its owner while the owner flies with the matching skill. Start
 * picks a mesh by index, parents a hidden effect to the weapon point and records the mesh's
 * starting yaw. Each frame, Update compares the owner's HP with MaxHP and a cooldown timer. When
 * the owner is damaged, RepairAnimation swings the mesh out, fades the effect in and loops a
 * sound. Once the swing completes, a timer starts and then fires the skill. At full HP, Resume
 * swings the mesh back and fades the effect out.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class WingPlaneRepairer : WingPlane
{
	private void Start()
	{
		if (this.m_index == 1)
		{
			this.m_mesh1 = base.transform.Find("mesh1");
			this.m_decoration = this.m_mesh1.Find("Decoration");
		}
		else
		{
			this.m_mesh1 = base.transform.Find("mesh2");
			this.m_decoration = this.m_mesh1.Find("Decoration");
		}

		GameObject original = UnityEngineExt.AssetManager.Load<GameObject>("Fx/Vehicle/FX_ui_CaiyongwujhNEW2");
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original);
		gameObject.layer = GameLayers.WeaponLayer;
		this.m_fx = gameObject.transform;
		this.m_fx.localScale = new Vector3(60f, 80f, 80f);
		this.m_fx.SetParent(this.GetWeaponPoint(this.m_skill, false), false);
		this.m_fx.localPosition = Vector3.zero;
		this.m_mtl = this.m_fx.GetComponent<MeshRenderer>().material;
		this.m_color = this.m_mtl.GetColor("_TintColor");
		this.m_valu = this.m_color.a;
		// Keep the effect invisible until a repair starts, while m_valu keeps its authored alpha
		// as the fade-in target.
		this.m_color.a = 0f;
		this.m_mtl.SetColor("_TintColor", this.m_color);
		this.LookShot();
		this.m_jiongStartAngle = this.m_mesh1.localEulerAngles.y;
		// A start yaw of at most 180 swings the mesh to +90, otherwise to -90; for example, a yaw
		// of 270 gives a sign of -1.
		this.m_leftSign = ((this.m_jiongStartAngle <= 180f) ? 1 : -1);
		this.m_canRepair = false;
		this.m_repairSoundName = ConfigManager.GetSoundConfig().Wingman_Repair;
	}

	protected override void Update()
	{
		base.Update();
		if (this.m_owner.State == BattleState.Fly && this.m_skill.ID == Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(44706))
		{
			// Full HP clears any pending timer and, if the mesh is deployed, folds it back.
			if (this.m_owner.HP == this.m_owner.MaxHP)
			{
				this.m_cooldown = 0f;
				if (this.m_canRepair)
				{
					this.Resume();
				}
			}
			else if (this.m_cooldown == 0f)
			{
				// A zero cooldown means no timer is pending. A deployed mesh arms one, so a CD of
				// 3000 ms fires 3 s later. An idle mesh starts deploying unless its swing is
				// already running.
				if (this.m_canRepair)
				{
					this.m_cooldown = Time.time + this.m_skill.CD / 1000f;
				}
				else if (this.m_owTween == null)
				{
					this.RepairAnimation();
				}
			}
			else if (Time.time > this.m_cooldown)
			{
				// Net players play the skill locally and clear the timer here, while UseSkill
				// clears it on the other path.
				if (Owner.IsNetPlayer())
				{
					List<Entity> li = new List<Entity>();
					li.Add(this.m_owner);
					Owner.sfxManager.PlayLocalSkill(this.m_skill.ID, li, this);
					this.m_cooldown = 0f;
				}
				else
				{
					this.UseSkill(this.m_owner);
				}
			}
			// Spins the decoration 6 degrees per frame while deployed, so its speed follows the
			// frame rate.
			if (this.m_canRepair)
			{
				Vector3 angles = this.m_decoration.localEulerAngles;
				this.m_decoration.localRotation = Quaternion.Euler(new Vector3(angles.x, angles.y, angles.z + 6f));
			}
		}
		this.LookShot();
	}

	private void RepairAnimation()
	{
		float alpha = 0f;
		float volume = 0f;
		if (this.m_owTween != null)
		{
			this.m_owTween.Kill(false);
		}
		if (this.m_mspTween != null)
		{
			this.m_mspTween.Kill(false);
		}
		if (this.m_volumeTween != null)
		{
			this.m_volumeTween.Kill(false);
			this.StopSound(this.m_soundId, 0f);
		}
		// m_canRepair turns true only after the 0.2 s swing ends, so Update arms the timer no
		// earlier than that.
		this.m_owTween = this.m_mesh1.DOLocalRotate(new Vector3(0f, 90f * this.m_leftSign, 0f), 0.2f, RotateMode.Fast).SetEase(Ease.InOutQuad).OnComplete(delegate()
		{
			this.m_canRepair = true;
			this.m_owTween = null;
		});
		this.m_mspTween = DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, this.m_valu, 0.5f).OnUpdate(delegate()
		{
			this.m_color.a = alpha;
			this.m_mtl.SetColor("_TintColor", this.m_color);
		});
		// Calls StopSound for the looping repair sound when this 2 s tween completes.
		this.m_volumeTween = DOTween.To(() => volume, delegate(float x)
		{
			volume = x;
		}, 1f, 2f).OnComplete(delegate()
		{
			this.StopSound(this.m_soundId, 5f);
		});
		this.m_soundId = this.PlaySound(this.m_repairSoundName, true);
	}

	private void Resume()
	{
		this.m_canRepair = false;
		if (this.m_owTween != null)
		{
			this.m_owTween.Kill(false);
		}
		if (this.m_mspTween != null)
		{
			this.m_mspTween.Kill(false);
		}
		if (this.m_volumeTween != null)
		{
			this.m_volumeTween.Kill(false);
		}
		this.m_owTween = this.m_mesh1.DOLocalRotate(new Vector3(0f, this.m_jiongStartAngle, 0f), 0.2f, RotateMode.Fast).SetEase(Ease.InOutQuad).OnComplete(delegate()
		{
			this.m_owTween = null;
		});
		// The fade-out starts from the current alpha, so interrupting a fade-in does not jump.
		float alpha = this.m_color.a;
		this.m_mspTween = DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 0f, 0.5f).OnUpdate(delegate()
		{
			this.m_color.a = alpha;
			this.m_mtl.SetColor("_TintColor", this.m_color);
		}).OnComplete(delegate()
		{
			this.StopSound(this.m_soundId, 0.5f);
		});
	}

	private void LookShot()
	{
		this.m_fx.LookAt(this.m_owner.transform, CameraControl.GetShotCamera().transform.position);
	}

	public override void UseSkill(Entity target)
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (!this.m_skillenable)
		{
			return;
		}
		if (this.m_skill.ID != Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(44706))
		{
			return;
		}
		// Clearing the cooldown lets Update arm a new cycle while the owner stays damaged.
		this.m_owner.OnSkill(this.m_skill.ID, target, this);
		this.m_cooldown = 0f;
	}

	public override Transform GetWeaponPoint(SkillConfig skillConfig, bool use = false)
	{
		// An index above 0 uses the left emitter, otherwise the right one. The object's own
		// transform is used when that emitter is missing.
		Transform transform = (this.m_index <= 0) ? this.m_emitterRight : this.m_emitterLeft;
		if (transform)
		{
			return transform;
		}
		return base.transform;
	}

	/// <summary>
	/// Zero when idle; otherwise the Time.time at which the next repair fires.
	/// </summary>
	private float m_cooldown;

	private Transform m_mesh1;

	private Transform m_decoration;

	private bool m_canRepair;

	private float m_jiongStartAngle;

	private float m_leftSign;

	private Tween m_owTween;

	private Transform m_fx;

	private Tween m_mspTween;

	private Tween m_volumeTween;

	private Material m_mtl;

	private float m_valu;

	private Color m_color;

	private string m_repairSoundName;

	private int m_soundId;
}
