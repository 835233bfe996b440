using UnityEngine;
using UnityEngineExt;

/// <summary>
/// The preview scene's looped path (its nodes given directly): it follows whichever aircraft is
/// shown, and places one at a distance along the loop.
/// </summary>
public class RacePath : RacePathNew
{
    public RacePath(Transform[] nodes, Transform follower)
        : base(nodes, follower, int.MaxValue)
    {
        SetLoopback(true);
    }

    public ProgressResult Progress(Transform follower)
    {
        m_follower = follower;
        return Progress();
    }

    public void SetDistance(Transform follower, float distance)
    {
        m_follower = follower;
        SetDistance(distance);
        Vector3 position = follower.position;
        Quaternion rotation = follower.rotation;
        int node = NextNode;
        PositionFromDistance(distance, ref position, ref rotation, ref node);
        follower.position = position;
        follower.rotation = rotation;
    }
}
