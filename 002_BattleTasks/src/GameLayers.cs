/*
 * Looks up Unity layer indices and layer bitmasks by name once and keeps them in static fields for
 * the rest of the game to read. The static constructor fills every field before the first access
 * to any member. Fields named Layer, plus GuidanceTrigger and MapTrigger, hold a layer index from
 * NameToLayer. Fields named Mask hold a bitmask from GetMask for physics queries.
 */
using UnityEngine;

public class GameLayers 
{
    public static int VehicleMask;

    public static int VehicleLayer;

    public static int SolidMask;

    public static int SolidLayer;

    public static int PowerUpLayer;

    public static int SpeedUpLayer;

    public static int BoundMask;

    public static int BoundLayer;

    public static int WeaponMask;

    public static int WeaponLayer;

    public static int CheckPointLayer;

    public static int FractureLayer;

    /// <summary>
    /// Holds a layer index, not a mask, like every field here without Mask in its name.
    /// </summary>
    public static int GuidanceTrigger;

    public static int WingmanLayer;

    public static int TravelVehicleLayer;

    public static int TravelVehicleMask;

    public static int TravelWeaponLayer;

    public static int TravelWeaponMask;

    public static int MapTrigger;

    public static int TurretLayer;

    public static int TurretMask;
    /// <summary>
    /// A name missing from the project's layer settings gives -1 from NameToLayer and 0 from
    /// GetMask.
    /// </summary>
    static GameLayers() 
    {
        VehicleLayer = LayerMask.NameToLayer("Vehicle");
        // The mask is one bit at the layer's index: if "Vehicle" is layer 8, VehicleMask is 1 << 8
        // = 256.
        VehicleMask = LayerMask.GetMask("Vehicle");

        SolidLayer = LayerMask.NameToLayer("Solid");
        SolidMask = LayerMask.GetMask("Solid");

        // No mask is built for this layer, so code must compare against the index, for example
        // with gameObject.layer.
        PowerUpLayer = LayerMask.NameToLayer("PowerUp");

        SpeedUpLayer = LayerMask.NameToLayer("SpeedUp");

        BoundLayer = LayerMask.NameToLayer("Bound");
        BoundMask = LayerMask.GetMask("Bound");

        WeaponLayer = LayerMask.NameToLayer("Weapon");
        WeaponMask = LayerMask.GetMask("Weapon");
         
        CheckPointLayer = LayerMask.NameToLayer("CheckPoint");

        FractureLayer = LayerMask.NameToLayer("Fracture");

        GuidanceTrigger = LayerMask.NameToLayer("GuidanceTrigger");

        WingmanLayer = LayerMask.NameToLayer("Wingman");

        TravelVehicleLayer = LayerMask.NameToLayer("TravelVehicle");
        TravelVehicleMask = LayerMask.GetMask("TravelVehicle");

        TravelWeaponLayer = LayerMask.NameToLayer("TravelWeapon");
        TravelWeaponMask = LayerMask.GetMask("TravelWeapon");

        MapTrigger = LayerMask.NameToLayer("MapTrigger");

        TurretLayer = LayerMask.NameToLayer("Turret");
        TurretMask = LayerMask.GetMask("Turret");
    }
}
