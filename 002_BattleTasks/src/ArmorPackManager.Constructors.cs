using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;

public partial class ArmorPackManager
{
    /// <summary>
    /// Packs are copies of the map's armour pack (PowerUp_Diamond) that bounce in the cross-section
    /// the battle's aircraft start in (CreateAircraft's slots, 3 by 1, 7 apart); every aircraft's
    /// death is heard.
    /// </summary>
    public ArmorPackManager()
    {
        mArmorPackPrefab = AssetManager.Load<GameObject>("Maps/PowerUp_Diamond");
        mEdgeX = 42f;
        mEdgeY = 14f;
        foreach (Aircraft aircraft in Singleton<BattleRoom>.Instance.m_aircrafts)
        {
            aircraft.onStateChanged.AddListener(OnAircraftStateChanged);
        }
    }

    private partial class PackPath
    {
        /// <summary>
        /// A path that bounces at 45 degrees inside a rectangle of the given size centred on the
        /// origin, starting from one of its corners; it ends where it meets a corner again.
        /// </summary>
        public PackPath(Vector2 edge, Vector2 start)
        {
            mBorderX1 = -edge.x / 2f;
            mBorderX2 = edge.x / 2f;
            mBorderY1 = -edge.y / 2f;
            mBorderY2 = edge.y / 2f;
            mPathStart = start;
            mOffset = start;
            mEdgeCross = new List<Vector2>
            {
                new Vector2(mBorderX1, mBorderY1),
                new Vector2(mBorderX1, mBorderY2),
                new Vector2(mBorderX2, mBorderY1),
                new Vector2(mBorderX2, mBorderY2),
            };
            mLineSlope = 1f;
            mCurrentSegmentLength = -1f;
            BuildPath();
        }
    }
}
