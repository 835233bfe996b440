// Stand-in for UnityEngine's Keyframe (Unity engine API), for running the game's code outside Unity.
namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }

        public float value { get; set; }
    }
}
