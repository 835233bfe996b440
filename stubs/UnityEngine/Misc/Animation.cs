// Stand-in for the Unity engine's Animation and Animator: components that keep their settings (nothing is animated), for running the game's code outside Unity.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
    }
}
