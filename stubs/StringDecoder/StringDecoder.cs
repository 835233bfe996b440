// Stand-in for the obfuscator's hidden-string table and the names that read it: the text is not shipped, so an id
// answers an opaque key made from its decimal digits ("#73104"); views name hidden children by that key.
namespace Mm4oTFMvDxfofOptOhn
{
    public static class h7pwFhMZfPVKcRZ4n6w
    {
        public static string Jtim2KgS1JV(int id)
        {
            return "#" + id;
        }
    }
}

namespace Brisanix
{
    public static class Language
    {
        public static class LanguageTable
        {
            public static string GetContent(int id)
            {
                return Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(id);
            }
        }
    }
}

public static class StringTable
{
    public static string Get(int id)
    {
        return Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(id);
    }
}

public static class Localization
{
    public static string Get(int id)
    {
        return Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(id);
    }
}

public static class HiddenStringExtensions
{
    public static string Lang(this int id)
    {
        return Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(id);
    }
}

// The same table read by an encoded name: the key is the encoded name itself.
public static class FBjgNWxsoxIjxrljOxtGy
{
    public static string lxuFiGTvMMPGRIqAEayZ(string encoded)
    {
        return "#" + encoded;
    }
}
