/// <summary>
/// One PowerUpRandConfig row; R1 to R8 are eight separate long columns, each 0 when blank.
/// </summary>
public class PowerUpRandConfig
{
    public string ID;
    public string SkillID;
    public long RequiredLevel;
    public long R1;
    public long R2;
    public long R3;
    public long R4;
    public long R5;
    public long R6;
    public long R7;
    public long R8;
}
