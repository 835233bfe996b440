// Stand-in for UnityEngine's Gradient (Unity engine API), for running the game's code outside Unity.
namespace UnityEngine
{
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f)
        };
    }
}
