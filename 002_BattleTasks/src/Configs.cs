namespace Configs
{
    // Buff property names (BuffConfig.Property) read by DynamicAttrBuffer; obfuscated, so each value is the
    // opaque key of its trailing number.
    public static class Language
    {
        public const string DquashiaishZeoxYZaCdmbd111 = "111";
        public const string DquashiaishZeoxYZaCdmbd112 = "112";
        public const string DquashiaishZeoxYZaCdmbd113 = "113";
        public const string DquashiaishZeoxYZaCdmbd114 = "114";
        public const string DquashiaishZeoxYZaCdmbd115 = "115";
        public const string DquashiaishZeoxYZaCdmbd117 = "117";
        public const string DquashiaishZeoxYZaCdmbd118 = "118";
        public const string DquashiaishZeoxYZaCdmbd119 = "119";
        public const string DquashiaishZeoxYZaCdmbd120 = "120";
        public const string DquashiaishZeoxYZaCdmbd121 = "121";
        public const string DquashiaishZeoxYZaCdmbd122 = "122";
    }

    // Child names in the turret views: weapon points start with FinalFire, the barrel is FinalAnimatorComponent.
    public static class INSTANCE
    {
        public class ColonyMissile
        {
            public readonly string FinalFire = "FirePoint";
            public readonly string FinalAnimatorComponent = "Barrel";
        }

        private static readonly ColonyMissile s_colonyMissile = new ColonyMissile();

        public static ColonyMissile GetColonyMissile() => s_colonyMissile;
    }
}

namespace Constants
{
    public static class Constants
    {
        public const string battle_level_config_prefix = "Level"; // as GlobalVar.ConfigPre_Level
    }
}
