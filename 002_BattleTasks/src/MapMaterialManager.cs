/*
 * Builds static lookup tables from a map hierarchy, then answers per-triangle queries from raycast
 * hits. Init caches three things: material configs from ConfigManager, the colour, vertex and
 * triangle arrays of solid-layer mesh colliders, and one sample row per row of a lighting texture.
 * The lookups read the alpha of a hit triangle's first vertex colour to choose a sample row. From
 * that row they return a physics config, a tinted Material copy or a main colour, while two
 * helpers measure triangle size. Init must run before any lookup, and each call to it replaces all
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngineExt;

public class MapMaterialManager
{
    /// <summary>
    /// Indexed by SamplePixel.ConfigIndex; GetPhysicMaterial also reads entries 0 and 1 directly,
    /// so those paths need at least two configs.
    /// </summary>
    private static List<MapMaterialConfig> materialConfigList;
    /// <summary>
    /// Only MeshColliders on the solid layer are keys; their arrays are read once in Init, so later
    /// mesh edits are not seen by the lookups.
    /// </summary>
    private static Dictionary<Collider, MeshData> meshDataDict;
    /// <summary>
    /// One entry per lighting-map row; the lookups clamp indices to Count - 1 and so assume at
    /// least one row.
    /// </summary>
    private static List<SamplePixel> samplePixelList;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MapMaterialManager()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Init(Transform mapRoot)
    {
        materialConfigList = new List<MapMaterialConfig>();
        meshDataDict = new Dictionary<Collider, MeshData>();
        samplePixelList = new List<SamplePixel>();

        var materialIds = ConfigManager.GetMapMaterialIds();
        for (var i = 0; i < materialIds.Length; i++)
        {
            materialConfigList.Add(ConfigManager.GetMapMaterialConfig(materialIds[i]));
        }

        var colliders = mapRoot.GetComponentsInChildren<MeshCollider>();
        for (var i = 0; i < colliders.Length; i++)
        {
            var collider = colliders[i];
            if (collider.gameObject.layer != GameLayers.SolidLayer)
            {
                continue;
            }

            var meshData = new MeshData();
            meshData.Colors = collider.sharedMesh.colors;
            meshData.OriginalVertices = collider.sharedMesh.vertices;
            meshData.Triangles = collider.sharedMesh.triangles;
            // Dictionary.Add throws if the same collider appears twice.
            meshDataDict.Add(collider, meshData);
        }

        // Requires a child named "MapObject" under mapRoot.
        var renderers = mapRoot.Find("MapObject").gameObject.GetComponentsInChildren<MeshRenderer>();
        Texture2D lightingMap = null;
        for (var i = 0; i < renderers.Length; i++)
        {
            var renderer = renderers[i];
            // Only the first renderer whose shared material enables UseTexColor supplies the
            // lighting map; later ones are ignored.
            if (renderer.sharedMaterial.IsKeywordEnabled("UseTexColor"))
            {
                lightingMap = renderer.sharedMaterial.GetTexture("LightingMap") as Texture2D;
                break;
            }
        }

        // With no lighting map the condition fails at once and the table stays empty; otherwise
        // columns 0 to 3 of each row are read.
        for (var row = 0; lightingMap != null && row < lightingMap.height; row++)
        {
            var samplePixel = new SamplePixel();
            samplePixel.MainColor = lightingMap.GetPixel(0, row);
            samplePixel.WhiteColor = lightingMap.GetPixel(1, row);
            samplePixel.LightColor = lightingMap.GetPixel(2, row);
            var configColor = lightingMap.GetPixel(3, row);
            samplePixel.MainValue = configColor.r;
            samplePixel.Brightness = configColor.g;
            // The blue channel stores the config index scaled by 1/256; for example b = 0.0117
            // gives round(3.0) = 3. An index past the config list is logged and reset to 0.
            samplePixel.ConfigIndex = Mathf.RoundToInt(configColor.b * 256f);
            if (samplePixel.ConfigIndex >= materialConfigList.Count)
            {
                Debug.LogErrorFormat("Index out of range, map file: {0}", samplePixel.ConfigIndex);
                samplePixel.ConfigIndex = 0;
            }

            samplePixelList.Add(samplePixel);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static MapMaterialConfig GetPhysicMaterial(Collider collider, int triangleIndex)
    {
        // Bound-layer colliders get config 1, other non-mesh colliders config 0, and mesh
        // colliders off the solid layer get null.
        if (collider.gameObject.layer == GameLayers.BoundLayer)
        {
            return materialConfigList[1];
        }

        if (!(collider is MeshCollider))
        {
            return materialConfigList[0];
        }

        if (collider.gameObject.layer != GameLayers.SolidLayer)
        {
            return null;
        }

        var meshData = meshDataDict[collider];
        // The first index of triangle t is at Triangles[t * 3]; for example triangle 5 reads
        // Triangles[15].
        var vertexColor = meshData.Colors[meshData.Triangles[triangleIndex * 3]];
        // Alpha of 0.5 or more has 0.5 removed, so the upper half maps onto the same rows as the
        // lower: a = 0.75 and a = 0.25 both give round(64) = 64.
        float offset = vertexColor.a >= 0.5f ? 1 : 0;
        var index = Mathf.RoundToInt((vertexColor.a - offset * 0.5f) * 256f);
        index = Mathf.Clamp(index, 0, samplePixelList.Count - 1);
        var samplePixel = samplePixelList[index];
        return materialConfigList[samplePixel.ConfigIndex];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Material GetMaterial(Collider collider, int triangleIndex, float brightness, float whiteness)
    {
        if (!meshDataDict.ContainsKey(collider))
        {
            // Colliders with no cached mesh get an untinted "Outline Diffuse" material.
            return new Material(Shader.Find("Outline Diffuse"));
        }

        var meshData = meshDataDict[collider];
        var vertexColor = meshData.Colors[meshData.Triangles[triangleIndex * 3]];
        // Unlike GetPhysicMaterial, no 0.5 offset is removed, so a = 0.75 gives 192 before
        // clamping.
        var index = Mathf.RoundToInt(vertexColor.a * 256f);
        index = Mathf.Clamp(index, 0, samplePixelList.Count - 1);
        var samplePixel = samplePixelList[index];

        Material material;
        var renderer = collider.GetComponent<MeshRenderer>();
        if (renderer)
        {
            // Copies the renderer's material so the returned Material can be changed without
            // touching the renderer, then turns UseTexColor off on the copy.
            material = new Material(renderer.material);
            material.DisableKeyword("UseTexColor");
        }
        else
        {
            material = new Material(Shader.Find("Outline Diffuse"));
        }

        // Color.Lerp clamps t to 0..1; brightness 0 keeps the vertex colour and 1 gives white. For
        // example, grey 0.5 at brightness 0.5 becomes 0.75.
        var brightColor = Color.Lerp(vertexColor, Color.white, brightness);
        var mainColor = Color.Lerp(samplePixel.MainColor, Color.white, whiteness);
        material.color = mainColor * brightColor;
        var whiteColor = Color.Lerp(samplePixel.WhiteColor, Color.white, whiteness);
        material.SetColor("_WhiteTexColor", whiteColor);
        material.SetColor("_LightTexColor", samplePixel.LightColor);
        material.SetFloat("_MainColor", samplePixel.MainValue);
        material.SetFloat("_Brightness", samplePixel.Brightness);
        return material;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float GetTriangleMinEdge(Collider collider, int triangleIndex)
    {
        if (!meshDataDict.ContainsKey(collider))
        {
            Debug.LogErrorFormat("{0} does not contains triangle data!", collider.gameObject.name);
            return 0;
        }

        var meshData = meshDataDict[collider];
        var vertex1 = meshData.OriginalVertices[meshData.Triangles[triangleIndex * 3]];
        var vertex2 = meshData.OriginalVertices[meshData.Triangles[triangleIndex * 3 + 1]];
        var vertex3 = meshData.OriginalVertices[meshData.Triangles[triangleIndex * 3 + 2]];
        // Squared lengths are compared so only the smallest needs a square root.
        var edge1 = (vertex1 - vertex2).sqrMagnitude;
        var edge2 = (vertex2 - vertex3).sqrMagnitude;
        var edge3 = (vertex3 - vertex1).sqrMagnitude;
        var minEdge = Mathf.Min(Mathf.Min(edge1, edge2), edge3);
        return Mathf.Sqrt(minEdge);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float GetTriangleMinWidthAtPoint(Collider collider, int triangleIndex, Vector3 point)
    {
        if (!meshDataDict.ContainsKey(collider))
        {
            Debug.LogErrorFormat("{0} does not contains triangle data!", collider.gameObject.name);
            return 0;
        }

        var meshData = meshDataDict[collider];
        var vertex1 = meshData.OriginalVertices[meshData.Triangles[triangleIndex * 3]];
        var vertex2 = meshData.OriginalVertices[meshData.Triangles[triangleIndex * 3 + 1]];
        var vertex3 = meshData.OriginalVertices[meshData.Triangles[triangleIndex * 3 + 2]];
        // The vertices are in mesh-local space, so the world-space hit point is moved into the
        // collider's local space first.
        point = collider.transform.InverseTransformPoint(point);
        var height1 = MathfExt.GetTriangleHeight(point, vertex1, vertex2);
        var height2 = MathfExt.GetTriangleHeight(point, vertex2, vertex3);
        var height3 = MathfExt.GetTriangleHeight(point, vertex3, vertex1);
        var maxHeight = Mathf.Max(Mathf.Max(height1, height2), height3);
        // Sum of the three heights minus the largest equals the sum of the two smallest.
        return height1 + height2 + height3 - maxHeight;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Color GetColor(Collider collider, int triangleIndex)
    {
        // Indexes the dictionary without checking, so an uncached collider throws
        // KeyNotFoundException here.
        var meshData = meshDataDict[collider];
        var index = Mathf.RoundToInt(meshData.Colors[meshData.Triangles[triangleIndex * 3]].a * 256f);
        index = Mathf.Clamp(index, 0, samplePixelList.Count - 1);
        var samplePixel = samplePixelList[index];
        return samplePixel.MainColor;
    }

    /// <summary>
    /// Values read from one lighting-map row: pixels 0 to 2 are colours, and pixel 3 packs
    /// MainValue, Brightness and ConfigIndex into r, g and b.
    /// </summary>
    private struct SamplePixel
    {
        public Color MainColor;
        public Color WhiteColor;
        public Color LightColor;
        public float MainValue;
        public float Brightness;
        public int ConfigIndex;
    }

    private struct MeshData
    {
        public Vector3[] OriginalVertices;
        public Color[] Colors;
        public int[] Triangles;
    }
}
