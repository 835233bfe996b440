#if UNITY_EDITOR
#endif
using Protocols;
using UnityEngine;
using DG.Tweening;

public class Player_InitData {
    public AircraftConfig config;
    public PlayerBattleInfo playerInfo;
    public Vector3 spawnPos;
    public Vector3 spawnDirection;
    public float spawnDistance;
    public BattleState state;
    public int index = 0;
    public bool enemy = false;
}
