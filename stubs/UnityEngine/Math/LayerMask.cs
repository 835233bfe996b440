// Stand-in for UnityEngine's LayerMask (Unity engine API), for running the game's code outside Unity.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Index is the layer number: Unity's built-in layers, then the game's layers from 8 up.
        private static readonly string[] s_layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Vehicle", "Solid", "PowerUp", "SpeedUp", "Bound", "Weapon", "CheckPoint", "Fracture",
            "GuidanceTrigger", "Wingman", "TravelVehicle", "TravelWeapon", "MapTrigger", "Turret", "Obstacle", "Vehicles",
        };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        /// <summary>
        /// The lookup uses the fixed table above, unlike Unity, which reads the project's layer
        /// settings. A layer added or renamed there stays unknown here, and also in LayerToName and
        /// GetMask.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(s_layerNames, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < s_layerNames.Length ? s_layerNames[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
