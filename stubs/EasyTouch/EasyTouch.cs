// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): the touch manager, made on first use as the plug-in does; the game only sets its picking option.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch : MonoBehaviour
    {
        private static EasyTouch s_instance;

        // Whether a touch over the UI also picks the 3D object under it.
        public bool enablePickOverUI;

        public static EasyTouch instance
        {
            get
            {
                if (!s_instance)
                {
                    s_instance = new GameObject("EasyTouch").AddComponent<EasyTouch>();
                }
                return s_instance;
            }
        }
    }
}
