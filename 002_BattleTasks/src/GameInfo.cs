/*
 * Static settings shared across the game describe the current match mode; nothing resets them
 * here, so each value persists until reassigned.
 */
using Protocols;

public class GameInfo
{
    public static GameType gameType = GameType.LocalPlay;
    public static TeamType teamType = TeamType.One;
    public static GameSubMode subMode = GameSubMode.OnePlayer_Normal;
    public static bool Recoding = false;
    public static bool PreviewMode = false;
    // The battle award the PVP panel shows as the most a battle pays: first place's.
    public const string ConfigID = "rank_reward_1";


    /// <summary>
    /// Recomputed from subMode on every read, so it is true only while subMode is one of the two
    /// Strage sub-modes.
    /// </summary>
    public static bool StrafeMode
    {
        get
        {
            return subMode == GameSubMode.OnePlayer_Strage || subMode == GameSubMode.TwoPlayer_Strage;
        }
    }
}
