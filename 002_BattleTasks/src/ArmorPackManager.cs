using System.Collections.Generic;
using Protocols;
using UnityEngine;

public partial class ArmorPackManager
{
	/// <summary>
	/// Per-pack state pairs the spawned transform with its own PackPath. It is a struct, but
	/// PackPath is a class, so the path's cursor changes made through a copy from the list persist.
	/// </summary>
	private struct ArmorPack
	{
		private Transform mPack;

		private PackPath mPath;

		/// <summary>
		/// Local position of the pack, relative to its parent, with the chosen rectangle corner
		/// already subtracted; GetPosition results are added back to it every frame.
		/// </summary>
		private Vector3 mInitializePosition;

		private long mInitializeTime;

		/// <summary>
		/// Spawn time plus GlobalVar.Const.ArmorPackDuration, in the same server-time units as
		/// mInitializeTime.
		/// </summary>
		private long mDeathTime;

		public ArmorPack(Transform pack, Vector3 offset, long serverTime, Vector2 edge, Vector2 rabiitOffset)
		{
			mPack = pack;
			mInitializePosition = offset;
			mInitializeTime = serverTime;
			mDeathTime = serverTime + GlobalVar.Const.ArmorPackDuration;
			mPath = new PackPath(edge, rabiitOffset);
		}

		/// <summary>
		/// Returns false when the pack should leave the manager's list: its transform was already
		/// destroyed, or its lifetime has ended. In the second case the pack is unregistered and
		/// its parent pivot object is destroyed too.
		/// </summary>
		public bool Update(long now)
		{
			if (!(mPack != null))
			{
				return false;
			}
			// The position is refreshed even on the expiring frame, before the lifetime check.
			mPack.localPosition = mInitializePosition + mPath.GetPosition(now - mInitializeTime);
			if (now < mDeathTime)
			{
				return true;
			}
			MySceneManager.PowerUpManager.RemoveArmorPack(mPack);
			Object.Destroy(mPack.parent.gameObject);
			return false;
		}
	}

	private partial class PackPath
	{
		/// <summary>
		/// Rectangle-bouncing path: a polyline of border hits, plus a cursor (current/next point,
		/// segment start and length, index) that GetPosition advances lazily.
		/// </summary>
		private float mTotalLength;

		private List<Vector2> mVertex;

		private List<float> mSegmentLength;

		private Vector2 mOffset;

		private Vector2 mPathStart;

		private List<Vector2> mEdgeCross;

		private float mBorderX1;

		private float mBorderX2;

		private float mBorderY1;

		private float mBorderY2;

		private bool mIsLoop;

		private Vector2 mCurrentPathPoint;

		private Vector2 mNextPathPoint;

		private float mSegmentStart;

		private float mCurrentSegmentLength;

		private int mSegmentIndex;

		private float mLineSlope;

		/// <summary>
		/// Traces the path with the current slope. If it does not return to mPathStart, it traces
		/// again starting at slope -1 and keeps the longer of the two traces.
		/// </summary>
		private void BuildPath()
		{
			List<Vector2> vertex = new List<Vector2>();
			List<float> segmentLength = new List<float>();
			float totalLength;
			Vector2 endPoint = CalculatePathVectors(vertex, segmentLength, out totalLength);
			if (endPoint == mPathStart)
			{
				mIsLoop = true;
			}
			else
			{
				mIsLoop = false;
				List<Vector2> otherVertex = new List<Vector2>();
				List<float> otherSegmentLength = new List<float>();
				mLineSlope = -1f;
				float otherLength;
				CalculatePathVectors(otherVertex, otherSegmentLength, out otherLength);
				if (totalLength < otherLength)
				{
					totalLength = otherLength;
					vertex = otherVertex;
					segmentLength = otherSegmentLength;
				}
			}
			mVertex = vertex;
			mSegmentLength = segmentLength;
			mTotalLength = totalLength;
		}

		/// <summary>
		/// Follows the bouncing line from mPathStart and records each border hit and segment
		/// length. Returns the last point reached.
		/// </summary>
		private Vector2 CalculatePathVectors(List<Vector2> path, List<float> pathSegmentLength, out float totalLength)
		{
			float totalPathLength = ArmorPackManager.PackPathLength;
			Vector2 vector = mPathStart;
			totalLength = 0f;
			// The path.Count == 0 clause forces the first step, since vector starts equal to
			// mPathStart. Tracing stops on a return to the start, on a point in mEdgeCross, on
			// reaching the PackPathLength budget, or on a failed cross point.
			while ((vector != mPathStart && !mEdgeCross.Contains(vector) && !(totalLength >= totalPathLength)) || path.Count == 0)
			{
				Vector2 vector2 = GetCrossPoint(vector);
				if (vector2 == Vector2.zero)
				{
					Debug.LogError("Bad Point:");
					break;
				}
				path.Add(vector2);
				float num = Vector2.Distance(vector, vector2);
				pathSegmentLength.Add(num);
				totalLength += num;
				vector = vector2;
			}
			return vector;
		}

		/// <summary>
		/// Intersects the line through point, with slope mLineSlope, with the four border lines,
		/// then picks the next hit by its position in x order. Example with borders x ±5, y ±3,
		/// slope -1 and point (5,1): the sorted hits are (-5,11), (3,3), (5,1), (9,-3); point is at
		/// index 2, so (3,3) on the top edge is returned.
		/// </summary>
		private Vector2 GetCrossPoint(Vector2 point)
		{
			List<Vector2> list = new List<Vector2>();
			list.Add(new Vector2(mBorderX1, mLineSlope * (mBorderX1 - point.x) + point.y));
			list.Add(new Vector2(mBorderX2, mLineSlope * (mBorderX2 - point.x) + point.y));
			list.Add(new Vector2((mBorderY1 - point.y) / mLineSlope + point.x, mBorderY1));
			list.Add(new Vector2((mBorderY2 - point.y) / mLineSlope + point.x, mBorderY2));
			list.Sort((a, b) => a.x.CompareTo(b.x));
			// The slope flips to its perpendicular (-1 becomes 1) for the next call, so
			// consecutive segments alternate direction. IndexOf needs an exact component match,
			// otherwise zero is returned.
			mLineSlope = -1f / mLineSlope;
			int index = list.IndexOf(point);
			if (index == 0 || index == 1)
			{
				return list[2];
			}
			if (index == 2 || index == 3)
			{
				return list[1];
			}
			return Vector2.zero;
		}

		/// <summary>
		/// time is elapsed since spawn. Example: time 4000 with PackSpeed 5 gives distance 20,
		/// which wraps modulo mTotalLength.
		/// </summary>
		public Vector3 GetPosition(long time)
		{
			if (mTotalLength <= 0f || time < 0)
			{
				return Vector3.zero;
			}
			// A segment length of -1 marks a cursor that has not been positioned yet.
			if (mCurrentSegmentLength == -1f)
			{
				InitPath();
			}
			float distance = time * ArmorPackManager.PackSpeed / 1000f;
			float segmentDistance = distance % mTotalLength - mSegmentStart;
			// The cursor is re-seeked only when the lap distance leaves the current segment.
			// Otherwise the existing segment is interpolated directly.
			if (segmentDistance > mCurrentSegmentLength || segmentDistance < 0f)
			{
				SetPoint(distance);
				segmentDistance = distance % mTotalLength - mSegmentStart;
			}
			Vector2 vector = Vector2.Lerp(mCurrentPathPoint, mNextPathPoint, segmentDistance / mCurrentSegmentLength);
			return new Vector3(vector.x, vector.y, 0f);
		}

		/// <summary>
		/// Moves the cursor to the segment that contains distance. A non-loop path is walked
		/// forward on even laps and backward on odd laps, so the pack ping-pongs. Example: total
		/// 100, distance 150 is lap 1, so it runs backward.
		/// </summary>
		private void SetPoint(float distance)
		{
			float lapDistance = distance % mTotalLength;
			// The lap distance fell behind the segment start, meaning a new lap began. The cursor
			// resets to the lap's first segment and returns without walking further.
			if (lapDistance - mSegmentStart < 0f)
			{
				if (!mIsLoop && (int)System.Math.Floor((double)(distance / mTotalLength)) % 2 != 0)
				{
					mSegmentIndex = mVertex.Count - 2;
					mCurrentPathPoint = mVertex[mVertex.Count - 1];
					mNextPathPoint = mVertex[mSegmentIndex];
					// Going backward from vertex i+1 to vertex i uses mSegmentLength[i+1], the
					// length recorded when that vertex was reached going forward.
					mCurrentSegmentLength = mSegmentLength[mSegmentIndex + 1];
					mSegmentStart = 0f;
				}
				else
				{
					InitPath();
				}
				return;
			}
			while (lapDistance > mSegmentStart + mCurrentSegmentLength)
			{
				if (!mIsLoop && (int)System.Math.Floor((double)(distance / mTotalLength)) % 2 != 0)
				{
					mSegmentIndex--;
					mCurrentPathPoint = mNextPathPoint;
					mSegmentStart += mCurrentSegmentLength;
					mCurrentSegmentLength = mSegmentLength[mSegmentIndex + 1];
					if (mSegmentIndex < 0)
					{
						// Index -1 means the last backward segment ends at mPathStart, which is
						// not stored in mVertex.
						mNextPathPoint = mPathStart;
					}
					else
					{
						mNextPathPoint = mVertex[mSegmentIndex];
					}
				}
				else
				{
					mSegmentIndex++;
					mCurrentPathPoint = mNextPathPoint;
					mNextPathPoint = mVertex[mSegmentIndex];
					mSegmentStart += mCurrentSegmentLength;
					mCurrentSegmentLength = mSegmentLength[mSegmentIndex];
				}
			}
		}

		/// <summary>
		/// Puts the cursor on the first segment, from mPathStart to mVertex[0].
		/// </summary>
		private void InitPath()
		{
			mCurrentPathPoint = mPathStart;
			mNextPathPoint = mVertex[0];
			mCurrentSegmentLength = mSegmentLength[0];
			mSegmentStart = 0f;
			mSegmentIndex = 0;
		}
	}

	private List<ArmorPack> mArmorPacks = new List<ArmorPack>();

	private static float PackSpeed = 5f;

	/// <summary>
	/// Distance budget for tracing a path: 300 × 5 = 1500.
	/// </summary>
	private static float PackPathLength = 300f * PackSpeed;

	/// <summary>
	/// Full rectangle extents. Each spawn picks the corner (±mEdgeX/2, ±mEdgeY/2).
	/// </summary>
	private float mEdgeX;

	private float mEdgeY;

	private GameObject mArmorPackPrefab;

	/// <summary>
	/// Running counter that keeps locally created pack names distinct.
	/// </summary>
	private int intAux;

	/// <summary>
	/// Spawns a pack only when an aircraft dies in a BONUS game that is neither MOYUE_HERO nor
	/// strafe mode.
	/// </summary>
	private void OnAircraftStateChanged(Aircraft aircraft, BattleState oldState, BattleState newState)
	{
		if (newState != BattleState.Die)
		{
			return;
		}
		if (GameInfo.subMode == GameSubMode.MOYUE_HERO)
		{
			return;
		}
		if (GameInfo.StrafeMode)
		{
			return;
		}
		if (GameInfo.gameType != GameType.BONUS)
		{
			return;
		}
		CreateArmorPack(aircraft);
	}

	private void CreateArmorPack(Aircraft aircraft)
	{
		Vector3 pathPosition = MySceneManager.RacePath.PositionFromDistance(aircraft.Distance);
		Vector3 direction = aircraft.transform.position - pathPosition;
		// The corner quadrant follows the signs of the aircraft's offset from the race path.
		// Example: an aircraft to the right of and below the path gives (mEdgeX/2, -mEdgeY/2).
		Vector2 vector = new Vector2(mEdgeX / 2f * ((!(direction.x >= 0f)) ? (-1) : 1), mEdgeY / 2f * ((!(direction.y >= 0f)) ? (-1) : 1));
		GameObject gameObject = new GameObject();
		gameObject.transform.position = pathPosition;
		// The pivot faces sideways to that offset and is flipped to a non-negative z, so the
		// pack's local x/y plane stands across the offset.
		gameObject.transform.forward = Vector3.Cross(direction, Vector3.up);
		Vector3 forward = gameObject.transform.forward;
		if (forward.z < 0f)
		{
			gameObject.transform.forward = -gameObject.transform.forward;
		}
		gameObject.name = "1";
		GameObject gameObject2 = Object.Instantiate(mArmorPackPrefab);
		gameObject2.transform.position = aircraft.transform.position;
		// Setting the parent keeps the world position, so localPosition becomes the aircraft's
		// offset from the pivot.
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.name += ++intAux;
		ArmorPack item = new ArmorPack(gameObject2.transform, gameObject2.transform.localPosition - new Vector3(vector.x, vector.y), Singleton<PlayerManager>.Instance.ServerTime, new Vector2(mEdgeX, mEdgeY), vector);
		mArmorPacks.Add(item);
		MySceneManager.PowerUpManager.AddArmorPack(gameObject2, 0);
	}

	/// <summary>
	/// Same construction as CreateArmorPack, but with the position, distance, time and id supplied
	/// by the caller. The id is appended to the name and passed to PowerUpManager.
	/// </summary>
	public void CreateArmorPackNet(Vector3 craftPosition, float craftDistance, int id, long serverTime)
	{
		Vector3 pathPosition = MySceneManager.RacePath.PositionFromDistance(craftDistance);
		Vector3 direction = craftPosition - pathPosition;
		Vector2 vector = new Vector2(mEdgeX / 2f * ((!(direction.x >= 0f)) ? (-1) : 1), mEdgeY / 2f * ((!(direction.y >= 0f)) ? (-1) : 1));
		GameObject gameObject = new GameObject();
		gameObject.transform.position = pathPosition;
		gameObject.transform.forward = Vector3.Cross(direction, Vector3.up);
		Vector3 forward = gameObject.transform.forward;
		if (forward.z < 0f)
		{
			gameObject.transform.forward = -gameObject.transform.forward;
		}
		gameObject.name = "1";
		GameObject gameObject2 = Object.Instantiate(mArmorPackPrefab);
		gameObject2.transform.position = craftPosition;
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.name = gameObject2.name + id;
		ArmorPack item = new ArmorPack(gameObject2.transform, gameObject2.transform.localPosition - new Vector3(vector.x, vector.y), serverTime, new Vector2(mEdgeX, mEdgeY), vector);
		mArmorPacks.Add(item);
		MySceneManager.PowerUpManager.AddArmorPack(gameObject2, id);
	}

	public void CreateArmorPackFromKeeper(Vector3 position, Vector3 forward, long serverTime, int id = 0)
	{
		// Each axis sign is an independent coin flip, because Random.Range(0, 2) returns 0 or 1.
		Vector2 vector = new Vector2(mEdgeX / 2f * ((UnityEngine.Random.Range(0, 2) != 0) ? (-1) : 1), mEdgeY / 2f * ((UnityEngine.Random.Range(0, 2) != 0) ? (-1) : 1));
		GameObject gameObject = new GameObject();
		gameObject.transform.position = position;
		gameObject.transform.forward = -forward;
		gameObject.name = "1";
		GameObject gameObject2 = Object.Instantiate(mArmorPackPrefab);
		gameObject2.transform.position = position;
		gameObject2.transform.parent = gameObject.transform;
		// Non-negative ids get the local counter as their name suffix. Negative ids are appended
		// as given.
		if (id >= 0)
		{
			gameObject2.name = gameObject2.name + ++intAux;
		}
		else
		{
			gameObject2.name = gameObject2.name + id;
		}
		ArmorPack item = new ArmorPack(gameObject2.transform, gameObject2.transform.localPosition - new Vector3(vector.x, vector.y), serverTime, new Vector2(mEdgeX, mEdgeY), vector);
		mArmorPacks.Add(item);
		MySceneManager.PowerUpManager.AddArmorPack(gameObject2, id);
	}

	/// <summary>
	/// Advances every pack to the current server time and skips the frame while that time is
	/// negative.
	/// </summary>
	public void Update()
	{
		long now = Singleton<PlayerManager>.Instance.ServerTime;
		if (now < 0)
		{
			return;
		}
		// Finished packs are collected first and removed afterwards, so the list is not changed
		// while it is being indexed.
		List<ArmorPack> list = new List<ArmorPack>();
		for (int i = 0; i < mArmorPacks.Count; i++)
		{
			if (!mArmorPacks[i].Update(now))
			{
				list.Add(mArmorPacks[i]);
			}
		}
		if (list.Count == 0)
		{
			return;
		}
		foreach (ArmorPack item in list)
		{
			mArmorPacks.Remove(item);
		}
	}
}
