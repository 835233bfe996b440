// Stand-in for UnityEngineExt's texture extensions (the maker's library); the stand-in engine keeps no pixels.
using UnityEngine;

namespace UnityEngineExt
{
    public static class TextureExtensions
    {
        // A pixel of a compressed texture, read through a decompressed copy.
        public static Color DecompressPixel(this Texture2D texture, int x, int y)
        {
            return texture.GetPixel(x, y);
        }

        // A copy in which every pixel within tolerance of one colour takes another.
        public static Texture2D ReplaceColor(this Texture2D texture, Color from, Color to, float tolerance)
        {
            return new Texture2D(texture.width, texture.height) { name = texture.name };
        }
    }
}
