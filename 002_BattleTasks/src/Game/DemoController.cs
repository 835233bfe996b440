/*
 * Flies one aircraft through a scripted pre-race intro. Init puts it in a paired grid slot behind
 * the race path's spawn point and builds four timed path nodes that end at the given start pose.
 * Update gives the current node to the aircraft's MoveTo each frame and moves to the next node
 * when MoveTo returns true. Reaching the second node can trigger a camera shake and, for the last
 * aircraft in the room, a camera move. OnCountDown is added in Init and removed in OnDestroy, and
 * it moves the local player's camera through the last countdown values.
 */
using Protocols;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    class DemoController : MonoBehaviour
    {
        /// <summary>
        /// Filled once in Init and read in order by Update through nodeIndex. Before Init it stays
        /// empty, so Update returns at once.
        /// </summary>
        List<PathNode> pathNodes = new List<PathNode>();

        /// <summary>
        /// One waypoint for MoveTo: where to go, which way to face, when to arrive and at what
        /// speed.
        /// </summary>
        struct PathNode
        {
            public Vector3 position;
            public Vector3 direction;
            public float time;
            public float speed;

            public PathNode(Vector3 position, Vector3 direction, float time, float speed)
            {
                this.position = position;
                this.direction = direction;
                this.time = time;
                this.speed = speed;
            }
        }

        public void Init(Vector3 aPos, Vector3 aDir)
        {
            aircraft = gameObject.GetComponent<AircraftControl>();
            spawnPoint = MySceneManager.RacePath.SpawnPoint;

            // n2 and n3 are 80 apart along the spawn axis; rowSpacing is that spacing and scales the row
            // offset below.
            Vector3 n2 = spawnPoint.position - spawnPoint.forward * 140;
            Vector3 n3 = spawnPoint.position - spawnPoint.forward * 220;
            float rowSpacing = (n3 - n2).magnitude;

            // Grid slots come in pairs: with rowSpacing = 80, slot 3 gives 3 / 2 = 1 (integer), so it sits
            // 80 * (1 + 15 / 80) = 95 back from n2, 3 % 2 * 2 - 1 = +1 puts it 13 to the right,
            // and the height uses a float halving, so 1.5 * 5 = 7.5 up.
            Vector3 slotPosition = n2 - spawnPoint.forward * rowSpacing * (1 + aircraft.Index / 2 * 15 / rowSpacing) + spawnPoint.right * (aircraft.Index % 2 * 2 - 1) * 13 + spawnPoint.up * (float)aircraft.Index / 2 * 5;
            transform.position = slotPosition;

            float t0 = Time.time;
            // Entry point 10 further back than n2 and 2 down, offset 5 sideways: even indices go
            // left (-1) and odd indices go right (+1).
            Vector3 n1 = n2 - spawnPoint.forward * 10 + spawnPoint.right * (aircraft.Index % 2 * 2 - 1) * 5 + spawnPoint.up * -2;
            Vector3 posEnd = aPos - aDir * 50;
            // Each row pair starts the final approach 0.5 later. Index 3 is pair 1, so t1 = tEnd -
            // StartCountDownSeconds + 0.5.
            float t1 = Time.time + GlobalVar.Const.StartWaitTime / 1000 - GlobalVar.StartCountDownSeconds + aircraft.Index / 2 * 0.5f;
            float tEnd = Time.time + GlobalVar.Const.StartWaitTime / 1000;

            PathNode node1 = new PathNode(slotPosition, (n2 - slotPosition).normalized, t0, 50f);
            // Staggered by row pair: index 3 is due at t0 + 0.5 + 0.6 = t0 + 1.1.
            PathNode node2 = new PathNode(n1, (posEnd - n1).normalized, t0 + 0.5f + aircraft.Index / 2 * 0.6f, 100f);
            PathNode node3 = new PathNode(posEnd, Vector3.zero, t1, 15f);
            PathNode node4 = new PathNode(aPos, aDir, tEnd, 12.5f);
            pathNodes.Add(node1);
            pathNodes.Add(node2);
            pathNodes.Add(node3);
            pathNodes.Add(node4);

            aircraft.SyncRotation();
            aircraft.Speed = 25f;

            if (aircraft.Index == 0)
            {
                // Only index 0 sets the opening shot, so it is set once rather than once per
                // aircraft.
                CameraControl.Instance.Animate(null, n3, null, n2, 0, 0);
            }

            Singleton<BattleRoom>.Instance.onCountDown.AddListener(new UnityAction<BattleState, int>(OnCountDown));
        }

        int nodeIndex = 0;
        AircraftControl aircraft;
        Coroutine cameraRoutine;

        void Update()
        {
            // Once all four nodes are reached, the aircraft is left alone and the debug lines
            // stop.
            if (nodeIndex >= pathNodes.Count)
            {
                return;
            }

            for (int i = 0; i < pathNodes.Count - 1; i++)
            {
                PathNode from = pathNodes[i];
                PathNode to = pathNodes[i + 1];
                Debug.DrawLine(from.position, to.position);
            }

            PathNode node = pathNodes[nodeIndex];
            // When MoveTo returns false, nodeIndex stays the same and the same node is tried again
            // next frame.
            if (!aircraft.MoveTo(node.position, 5, node.direction, -1f, node.time, node.speed))
            {
                return;
            }
            nodeIndex++;

            // nodeIndex is 2 on one frame only, right after the entry point n1 is reached.
            if (nodeIndex != 2)
            {
                return;
            }
            if (aircraft.Index % 2 == 0 && GameInfo.subMode != GameSubMode.Tutorial && !GameInfo.StrafeMode)
            {
                CameraControl.Instance.Shake(0.01f);
            }
            // Only the highest-index aircraft in the room's list does this, so the camera move
            // happens once.
            if (aircraft.Index == Singleton<BattleRoom>.Instance.m_aircrafts.Count - 1)
            {
                CameraControl.Instance.Animate(null, spawnPoint.TransformPoint(new Vector3(0, 0, -100)), null, spawnPoint.TransformPoint(new Vector3(0, 0, -30)), 0, 0);
                CameraControl.Instance.Animate(null, spawnPoint.TransformPoint(new Vector3(0, 0, -100)), null, spawnPoint.TransformPoint(new Vector3(0, 0, -10)), 0, 3);
            }
        }

        void OnCountDown(BattleState state, int count)
        {
            // Every controller listens to the same event, so this check lets only the local
            // player's aircraft move the camera.
            if (!aircraft.IsSelfPlayer())
            {
                return;
            }
            if (count == 2)
            {
                // The camera is placed ahead by half the last node's speed (12.5 * 0.5 = 6.25), 7
                // to the right and 2 up.
                CameraControl.Instance.Animate(transform, Vector3.zero, null, transform.position + spawnPoint.forward * pathNodes[pathNodes.Count - 1].speed * .5f + spawnPoint.right * (7) + spawnPoint.up * 2, 0, 0f);
            }
            else if (count == 1)
            {
                CameraControl.Instance.Animate(transform, new Vector3(0, 0, 100), transform, new Vector3(0, 0, -5), 0, 0f);
                CameraControl.Instance.Animate(transform, new Vector3(0, 2.5f, 100), transform, new Vector3(0, 2.5f, -7), 0, 0.8f);
            }
            else if (count == 0)
            {
                CameraControl.Instance.Follow(transform);
            }
        }

        void OnDestroy()
        {
            // Unsubscribes the handler added in Init so the shared event stops calling a destroyed
            // component.
            Singleton<BattleRoom>.Instance.onCountDown.RemoveListener(new UnityAction<BattleState, int>(OnCountDown));
        }

        IEnumerator CameraFollowRoutine()
        {
            while (true)
            {
                Vector3 cameraPosition = CameraControl.Instance.transform.position;
                // Needs at least three nodes, so Init must have run. Node 2's direction is
                // Vector3.zero, so the target is posEnd itself.
                PathNode node = pathNodes[2];
                // Steps the camera toward the target at 10 units per second. The loop never ends
                // by itself.
                cameraPosition = Vector3.MoveTowards(cameraPosition, node.position - node.direction * 100, 10 * Time.smoothDeltaTime);
                CameraControl.Instance.transform.position = cameraPosition;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Set in Init from the race path. Update and OnCountDown use it later for camera offsets.
        /// </summary>
        Transform spawnPoint;
    }
}
