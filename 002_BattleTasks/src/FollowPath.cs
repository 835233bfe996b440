/*
 * Steers an aircraft through a looping list of path-node transforms, one node at a time. Init
 * stores the nodes, the start index, optional pickup items per node and the direction, then picks
 * the first target. Each frame, Update dodges an obstacle ahead if it finds a clear detour, else
 * chases a chosen item, else flies to the point picked on the current node, wrapping progress at
 * either end. SetNewTarget turns the current progress into that point, or into an item to chase.
 * The fields progress, target, targetPlayer and needInGround carry this state between frames.
 */
using UnityEngine;
using System.Collections.Generic;
using Protocols;

/*
 * 飞船轨迹飞行
 */

public class FollowPath : MonoBehaviour
{
    int progress = 0;              // 飞机当前飞到第几个路点
    Vector3 target;               // 飞机当前的目标坐标
    List<Transform> pathNodes;     // 每个路点的Transform
    List<List<Transform>> itemsOfPathNodes;   // 每个路点旁边的道具
    Transform targetPlayer;           // 当前追踪的道具Transform
    bool needInGround;					// 飞机是否正在避障
    Vector3 currentTarget;              // 避障时的目标坐标
    AircraftControl aircraft;
    /// <summary>
    /// Holds a collider no detour was found for, so later frames skip it until a detour succeeds
    /// and this is cleared.
    /// </summary>
    Collider aircraftHitOld;		// 飞机撞到了什么！
    /// <summary>
    /// Stays 0 for the player's own aircraft, so incoming enemy shots never trigger a dodge for it.
    /// </summary>
    float AVOIDANCE_DISTANCE;		// 飞机探测距离
    bool needReverse;			// 飞机是否反向沿路点飞行
    /// <summary>
    /// Set when the target was pulled toward an item on the current node; only used to pick the
    /// debug line colour.
    /// </summary>
    bool canChange;
    /// <summary>
    /// Zero means no timer; otherwise the Time.time at which Update destroys this component.
    /// </summary>
    float stayAfterBattleEndTime;
    /// <summary>
    /// Gates the debug drawing and the game pause when no detour is found.
    /// </summary>
    bool isEnemyRace;
    int AI;
    /// <summary>
    /// Index of one of the eight lateral offset slots in SetNewTarget, so aircraft on the same node
    /// aim at different points.
    /// </summary>
    int reser;

    /// <summary>
    /// pathNodes must be non-empty, and itemsOfPathNodes, when given, needs an entry for every node
    /// index.
    /// </summary>
    public void Init(List<Transform> pathNodes, int nextNode, List<List<Transform>> itemsOfPathNodes = null, bool reverse = false)
    {
        this.aircraft = gameObject.GetComponent<AircraftControl>();

		this.pathNodes = pathNodes;
		this.progress = nextNode;
        needReverse = reverse;
        // Runs before the field is overwritten below, so it only sees items left over from an
        // earlier Init call.
        if (needReverse && this.itemsOfPathNodes != null) 
		{
			Debug.LogError("提醒：如果之后不销毁新车这一行必须要？！");
		}
		// Returning here leaves AI, reser and the target unset, and Update then logs an error
		// every frame.
		if (this.pathNodes == null || this.pathNodes.Count == 0) { 
			Debug.LogError("机车轨迹路点数组未初始化");
			return;
		}
        this.itemsOfPathNodes = itemsOfPathNodes;

        if (aircraft.IsSelfPlayer())
        {
            AI = 0;
        }
        else
        {
            AI = SingletonTemplate<MySceneManager>.Inst().AI;
            // For example, BasicMaxSpeed 40 and AI 5 give 40/2*5/10+10 = 20.
            AVOIDANCE_DISTANCE = aircraft.BasicMaxSpeed / 2 * AI / 10 + 10;
        }
        isEnemyRace = isEnemyRace && aircraft.IsSelfPlayer();

        if (aircraft.IsSelfPlayer())
        {
            reser = 0;
        }
        else
        {
            // Index 13 gives slot 5, the offset (0.2, -0.5).
            reser = aircraft.Index % 8;
        }

        SetNewTarget();
    }

    /// <summary>
    /// Drops any item being chased so the new start node is targeted straight away.
    /// </summary>
    public void SetPathStart(int start)
    {
        progress = start;
        targetPlayer = null;
        SetNewTarget();
    }

    void Update(){
        if (pathNodes == null || pathNodes.Count == 0) {
            Debug.LogError("路点数组为空");
            return;
        }

        if (aircraft.IsDead()) {
            return;
        }

        // 战斗结束后停留时间到了则销毁
        if (stayAfterBattleEndTime > 0 && Time.time >= stayAfterBattleEndTime) {
            // Destroys only this component, not the aircraft's GameObject.
            Destroy(this);
            return;
        }

        if (isEnemyRace) {
            // 画出当前路点的范围
            Vector3 leftTop = pathNodes[progress].TransformPoint(new Vector3(-0.5f, 0.5f, 0));
            Vector3 rightTop = pathNodes[progress].TransformPoint(new Vector3(0.5f, 0.5f, 0));
            Vector3 rightBottom = pathNodes[progress].TransformPoint(new Vector3(0.5f, -0.5f, 0));
            Vector3 leftBottom = pathNodes[progress].TransformPoint(new Vector3(-0.5f, -0.5f, 0));
            Debug.DrawLine(leftTop, rightTop, Color.blue);
            Debug.DrawLine(rightTop, rightBottom, Color.blue);
            Debug.DrawLine(rightBottom, leftBottom, Color.blue);
            Debug.DrawLine(leftBottom, leftTop, Color.blue);
        }

        // 探测前方的障碍物
        if (!needInGround && aircraft.State == BattleState.Fly) {
            RaycastHit aircraftHit = aircraft.ForwardHitInfo;
            bool hitObstacle = false;
            // Only hits closer than half the current speed count, and never the collider
            // remembered from a failed dodge.
            if (aircraftHit.collider && aircraftHit.collider != aircraftHitOld && aircraftHit.distance < aircraft.Speed * 0.5f) {
                if (aircraftHit.collider.gameObject.layer != GameLayers.WeaponLayer) {
                    hitObstacle = true;
                } else {
                    // 敌人的子弹且没有护盾时才躲避
                    bool isEnemy = false;
                    FXBase fx = aircraftHit.collider.gameObject.GetComponentInParent<FXBase>();
                    if (fx) {
                        isEnemy = aircraft.TeamID != fx.owner.TeamID;
                    }
                    // A shot is dodged only if it belongs to another team, is within
                    // AVOIDANCE_DISTANCE, and the aircraft has no shield and no buffer state 3.
                    if (isEnemy && aircraftHit.distance < AVOIDANCE_DISTANCE && aircraft.Shield <= 0 && !aircraft.HasState((BufferState)3)) {
                        hitObstacle = true;
                    }
                }
            }

            if (hitObstacle) {
                // The direction to the node, projected onto the plane across the flight direction,
                // sets the side on which detours are tried.
                Vector3 currentDirection = pathNodes[progress].position - transform.position;
                currentDirection = Vector3.ProjectOnPlane(currentDirection, transform.forward);
                currentDirection.Normalize();
                for (int temp = 0; temp < 8; temp++) {
                    // temp/4 is integer division, so temps 0-3 try four points 90° apart at radius
                    // 5 and temps 4-7 repeat them at radius 10; temp 5 is 450°, i.e. 90°, at
                    // radius 10.
                    currentTarget = aircraftHit.point + Quaternion.AngleAxis(temp * 90, transform.forward) * currentDirection * 5 * (temp / 4 + 1);
                    Vector3 avoidDirection = (currentTarget - transform.position).normalized;
                    RaycastHit hitInfo2;
                    // The first candidate with a clear straight line past the hit distance plus 10
                    // becomes the detour.
                    if (!Physics.Raycast(transform.position, avoidDirection, out hitInfo2, aircraftHit.distance + 10, GameLayers.SolidMask | GameLayers.BoundMask | GameLayers.WeaponMask)) {
                        needInGround = true;
                        aircraftHitOld = null;
                        break;
                    }
                }

                if (!needInGround) {
                    // No clear detour: remember this collider so it isn't retried every frame
                    // while the aircraft keeps flying.
                    aircraftHitOld = aircraftHit.collider;
                    if (isEnemyRace) {
                        Debug.Log("找不到避障方向");
                        Debug.DrawLine(transform.position, aircraftHit.point, Color.green, 0.1f);
                        Debug.DrawLine(transform.position, currentTarget, Color.red, 0.1f);
                        Time.timeScale = 0;
                    }
                }
            }
        }

        // 避障中则飞向避障点
        if (needInGround) {
            if (isEnemyRace) {
                Debug.DrawLine(transform.position, currentTarget, Color.yellow);
            }
            // The early return below keeps item chasing and path following paused until the detour
            // point is reached.
            if (aircraft.MoveTo(currentTarget, 25, Vector3.zero)) {
                needInGround = false;
                SetNewTarget();
            }
            return;
        }

        // 追踪道具
        if (targetPlayer) {
            if (isEnemyRace) {
                Debug.DrawLine(transform.position, targetPlayer.position, Color.blue);
            }
            // Reaching the item, or the item being deactivated, makes SetNewTarget choose again.
            if (aircraft.MoveTo(targetPlayer.position, 25, targetPlayer.forward, 0.5f)) {
                SetNewTarget();
            } else if (!targetPlayer.gameObject.activeInHierarchy) {
                SetNewTarget();
            }
            return;
        }

        if (isEnemyRace) {
            Debug.DrawLine(transform.position, target, canChange ? Color.gray : Color.white);
        }

        // 到达路点后飞向下一个路点
        if (aircraft.MoveTo(target, 25, pathNodes[progress].forward * (needReverse ? -1 : 1), 0.5f)) {
            if (aircraft.State != BattleState.Fly) {
                aircraft.RacePath.Progress();
            }
            if (needReverse) {
                progress--;
                // With 10 nodes in reverse, going below node 0 wraps to node 9.
                if (progress < 0) {
                    progress = pathNodes.Count - 1;
                }
            } else {
                progress++;
                if (progress >= pathNodes.Count) {
                    progress = 0;
                }
            }
            SetNewTarget();
        }
    }

    void SetNewTarget()
    {
        targetPlayer = null;

        // 优先寻找上一个路点旁边容易转向的道具
        if (itemsOfPathNodes != null) {
            // Looks at index progress-1 in either direction; at progress 0 this step is skipped,
            // with no wrap to the last node.
            int start = progress - 1;
            if (start >= 0) {
                List<Transform> pathNodesItem = itemsOfPathNodes[start];
                if (pathNodesItem != null) {
                    float minCast = Mathf.Infinity;
                    foreach (var item in pathNodesItem) {
                        if (!item.gameObject.activeInHierarchy)
                        {
                            continue;
                        }
                        Vector3 targetDirection = item.position - transform.position;
                        float angle = Vector3.Angle(transform.forward, targetDirection);
                        // Turn time divided by travel time: angle 20°, turn rate 100, distance 50,
                        // speed 25 gives 0.2/2 = 0.1, which is accepted.
                        float cast = angle / aircraft.MaxRotateAngularVelocity.y / (targetDirection.magnitude / aircraft.Speed);
                        if (angle > 30)
                        {
                            continue;
                        }
                        if (cast > 0.7f)
                        {
                            continue;
                        }
                        if (cast < minCast) {
                            minCast = cast;
                            targetPlayer = item;
                        }
                    }
                    if (targetPlayer) {
                        return;
                    }
                }
            }
        }

        Vector3[] pathDirectionsOffset = new Vector3[] {
                new Vector3(-0.125f, 0, 0),
                new Vector3(0.125f, 0, 0),
                new Vector3(-0.2f, 0.5f, 0),
                new Vector3(0.2f, 0.5f, 0),
                new Vector3(-0.2f, -0.5f, 0),
                new Vector3(0.2f, -0.5f, 0),
                new Vector3(-0.5f, 0, 0),
                new Vector3(0.5f, 0, 0),
            };
        // Offsets are in the node's local frame, whose edges lie at ±0.5 as drawn in the debug
        // square.
        Vector3 localTarget = pathDirectionsOffset[reser];
        canChange = false;

        // 靠近当前路点旁边的道具
        if (itemsOfPathNodes != null) {
            // Assumes itemsOfPathNodes has as many entries as pathNodes.
            List<Transform> pathNodesItem = itemsOfPathNodes[progress];
            if (pathNodesItem != null) {
                float minDis = Mathf.Infinity;
                Vector3 nearestPos = localTarget;
                foreach (var item in pathNodesItem) {
                    if (!item.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    Vector3 localPos = pathNodes[progress].InverseTransformPoint(item.transform.position);
                    // Items farther ahead along the node's local z than the current speed are
                    // ignored.
                    if (localPos.z > aircraft.Speed)
                    {
                        continue;
                    }
                    localPos.z = 0;
                    Vector3 localMove = localTarget - localPos;
                    float localSqrMag = localMove.sqrMagnitude;

                    if (localSqrMag < minDis) {
                        minDis = localSqrMag;
                        nearestPos = localPos;
                        canChange = true;
                    }
                }
                // With no usable item, nearestPos equals localTarget and the lerp changes nothing.
                localTarget = Vector3.Lerp(localTarget, nearestPos, 0.8f);
            }
        }

        // 限制目标点在路点范围内
        Vector3 scale = pathNodes[progress].lossyScale;
        // The margin is 5 world units: scale.x 40 gives 0.5-0.125 = 0.375, and any scale.x of 10
        // or less pins x to the centre.
        float litmitAngle = Mathf.Clamp01(0.5f - 5 / scale.x);
        float limitPitch = Mathf.Clamp01(0.5f - 2 / scale.y);
        localTarget.x = Mathf.Clamp(localTarget.x, -litmitAngle, litmitAngle);
        localTarget.y = Mathf.Clamp(localTarget.y, -limitPitch, limitPitch);
        target = pathNodes[progress].TransformPoint(localTarget);
    }

    public void StayAfterBattle()
    {
        // Calling again pushes the end time back to 10 seconds from now.
        stayAfterBattleEndTime = Time.time + 10;
    }
}
