/// <summary>
/// One row of the AircraftAttrConfig table; ConfigManager fills the fields by column name, and
/// blank numeric cells stay 0.
/// </summary>
public class AircraftAttrConfig
{
    public string ID;
    public long AimLockTime;
    public long AimRange;
    public long Attack;
    public long AttackSpeed;
    public long BoostPower;
    public long BoostUse;
    public long Maneuverability;
    public long MaxAcceleration;
    public long MaxHP;
    public long MaxSpeed;
    public long Stability;
}
