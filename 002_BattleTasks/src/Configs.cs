namespace Configs
{
    // Buff property names (BuffConfig.Property) read by DynamicAttrBuffer, named by their use; each value is the
    // opaque key of its trailing number.
    public static class Language
    {
        public const string ReadHp = "111";
        public const string ReadEnergy = "112";
        public const string ReadShield = "113";
        public const string ReadSpeed = "114";
        public const string Ignored = "115";
        public const string UnknownPropertyLog = "117";
        public const string WriteHp = "118";
        public const string WriteEnergy = "119";
        public const string WriteShield = "120";
        public const string WriteSpeed = "121";
        public const string ClearShieldOnRemove = "122";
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
