using UnityEngine;

public partial class PowerUpInfo
{
    /// <summary>
    /// Starts at 1; 0 means none.
    /// </summary>
    public int guid;            //The global id in the game
    public string ID;           //道具中的能力ID
    public bool eaten;          //the flag of 是否吃到
    public int count;
    /// <summary>
    /// Server time at which an eaten item reappears.
    /// </summary>
    public long spawnTime;
}
