// Stand-in for UnityEngine's Resolution (Unity engine API), for running the game's code outside Unity.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }
}
