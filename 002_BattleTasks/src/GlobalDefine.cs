public static class GlobalDefine
{
    // Warmed up once the configs are loaded (GameMain.UpdataAssets).
    public const string ShaderVariantCollectionPath = "Shaders/ShaderVariants.shadervariants";
}
