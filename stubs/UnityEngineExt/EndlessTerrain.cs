// Stand-in for UnityEngineExt.EndlessTerrain (the maker's map builder): layers and visibility of a map's special parts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngineExt
{
    [Flags]
    public enum MapSpecialType
    {
        None = 0,
        Solid = 1,
        Bound = 2,
        TeachBox = 4,
        PowerUp = 8,
        Obstacle = 16,
        Decoration = 32,
        GroundDecal = 64,
        Turret = 128,
        SpeedUp = 256,
        FreeWind = 512,
    }

    // A map names its special parts by type: every object named after a MapSpecialType value (e.g.
    // "Solid") is that part, with all it holds.
    public static class EndlessTerrain
    {
        static GameObject s_map;

        static IEnumerable<Transform> Parts(GameObject map, MapSpecialType type)
        {
            if (map == null)
                yield break;
            foreach (Transform t in map.GetComponentsInChildren<Transform>(true))
            {
                MapSpecialType named;
                if (t.name.Length > 0 && char.IsLetter(t.name[0]) && Enum.TryParse(t.name, out named) && named != MapSpecialType.None && (type & named) == named)
                    yield return t;
            }
        }

        public static void SetLayer(GameObject map, MapSpecialType type, int layer)
        {
            foreach (Transform part in Parts(map, type))
            {
                part.gameObject.SetLayerRecursively(layer);
            }
        }

        // Builds the map for this match: the special types given are shown, the others are left out.
        public static void Mosaic(GameObject map, TextAsset mosaic, int seed, int distance, float factor, float scale, MapSpecialType specialTypes, bool reverse)
        {
            s_map = map;
            foreach (MapSpecialType type in Enum.GetValues(typeof(MapSpecialType)))
            {
                if (type != MapSpecialType.None)
                    SetSpecialVisiblity(type, (specialTypes & type) != 0);
            }
        }

        public static void SetSpecialVisiblity(MapSpecialType type, bool visible)
        {
            foreach (Transform part in Parts(s_map, type))
            {
                part.gameObject.SetActive(visible);
            }
        }
    }
}
