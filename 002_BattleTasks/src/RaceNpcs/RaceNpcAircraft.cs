/*
 * Race NPC aircraft with halved HP and two speed presets fixed at Init. SwitchPlaneID activates it
 * with one preset, starts a distance watcher and subscribes OnKilled. Despawn is reached from
 * death in Update or from the watcher. It unsubscribes, drops the object from NpcManager's scene
 * list, removes any FollowPath and deactivates the object.
 */
using Protocols;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace RaceNpcs
{
	internal class RaceAircraft : AircraftControl
	{
		private int forwardSpeed;

		private int backwardSpeed;

		public override void Init(Player_InitData a)
        {
            base.Init(a);
            // HP is halved, so 200 becomes 100.
            MaxHP = (int)(MaxHP * 0.5f);
            HP = MaxHP;
            // The presets are 60% and 130% of the base speed, so 100 gives 60 and 130. Computing
            // them once here keeps repeated SwitchPlaneID calls from compounding.
            forwardSpeed = (int)(BasicMaxSpeed * 0.6);
            backwardSpeed = (int)(BasicMaxSpeed * 1.3);
        }

		// NpcManager asks for the reverse-direction spawn with reverse true.
		public void SwitchPlaneID(int index, bool reverse)
        {
            bool forward = !reverse;
            if (forward)
            {
                BasicMaxSpeed = forwardSpeed;
            }
            else
            {
                BasicMaxSpeed = backwardSpeed;
            }
            HP = MaxHP;
            Index = index;
            UnityEngineExt.GameObjectExtensions.Show(base.gameObject, true);
            GetComponent<BoxCollider>().enabled = true;
            StartCoroutine(WatchDistance(forward));
            // Despawn removes this listener, so reuse does not stack duplicates. UnityEvent
            // matches an equal delegate.
            onKilled.AddListener(new UnityAction<Aircraft, Unit, string, DeathType>(OnKilled));
        }

		protected override void Update()
        {
            base.Update();
            // Despawn deactivates the object, so this fires once per death.
            if (State == BattleState.Die)
            {
                Despawn();
            }
        }

		private IEnumerator WatchDistance(bool forward)
        {
            while (true)
            {
                float sqrDistance = (base.transform.position - Aircraft.Self.transform.position).sqrMagnitude;
                // 490000 is 700 squared, so this checks for more than 700 units from the player.
                if (sqrDistance > 490000f)
                {
                    // Reverse spawns vanish at that range. Forward ones vanish only once behind
                    // the player's facing, where the dot product is below zero.
                    if (!forward)
                    {
                        Despawn();
                    }
                    else if (Vector3.Dot(Aircraft.Self.transform.forward, base.transform.position - Aircraft.Self.transform.position) < 0f)
                    {
                        Despawn();
                    }
                }
                // The check runs twice a second.
                yield return new WaitForSeconds(0.5f);
            }
        }

		private void Despawn()
		{
            onKilled.RemoveListener(new UnityAction<Aircraft, Unit, string, DeathType>(OnKilled));
            if (Singleton<NpcManager>.Instance.ExistInScene.Contains(base.gameObject))
            {
                Singleton<NpcManager>.Instance.ExistInScene.Remove(base.gameObject);
            }
            FollowPath followPath = base.gameObject.GetComponent<FollowPath>();
            if (followPath)
            {
                UnityEngine.Object.Destroy(followPath);
            }
            // Deactivating the object also stops the WatchDistance coroutine. SwitchPlaneID starts
            // a new one.
            base.gameObject.SetActive(false);
        }

		private void OnKilled(Aircraft a, Unit b, string d, Protocols.DeathType e)
        {
            // Only kills by the local player are reported to the PVE mode.
            if (b == Aircraft.Self)
            {
                SingletonTemplate<PVEGameModeManager>.Instance.OnTurretorNPCKilled();
            }
        }
	}
}
