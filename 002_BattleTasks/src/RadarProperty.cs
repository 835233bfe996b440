/*
 * Draws a filled four-cornered radar chart for the player's current vehicle. Start finds the four
 * axis children and calls Refresh, which reads the vehicle and constant configs, maps four stats
 * to a 0–100 scale and passes them through UpdateDate to refresh. refresh turns each value into a
 * point along its axis and marks the graphic dirty, so OnPopulateMesh rebuilds the quad. While
 * enabled, player info changes rerun Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using Protocols;

public class RadarProperty : Graphic
{
    RectTransform[] axes;
    /// <summary>
    /// UI大小，用于和数值比例
    /// </summary>
    long[] sizes = { 100, 100, 100, 100 };
    /// <summary>
    /// 数据
    /// </summary>
    float[] dates = new float[4];
    /// <summary>
    /// 在图里的坐标
    /// </summary>
    Vector3[] poss = new Vector3[4];

    /// <summary>
    /// 飞机配置
    /// </summary>
    private AircraftAttrConfig vehicleConfig;
    /// <summary>
    /// 常量配置
    /// </summary>
    private ConstConfig constConfig;

    protected override void Start()
    {
        // Children named axis0 to axis3 set both the order of the corners and each axis's
        // full-length endpoint through its anchoredPosition.
        axes = new RectTransform[4];
        for (int i = 0; i < axes.Length; i++)
            axes[i] = transform.Find("axis" + i) as RectTransform;
        Refresh();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Pairing this with the removal in OnDisable keeps updates limited to while the component
        // is active.
        Singleton<PlayerManager>.Instance.onPlayerInfoChanged.AddListener(Refresh);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Singleton<PlayerManager>.Instance.onPlayerInfoChanged.RemoveListener(Refresh);
    }


    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="speed">SPEED</param>
    /// <param name="motility">POWER</param>
    /// <param name="armour">MANEUVER</param>
    /// <param name="charge">HP</param>
    public void UpdateDate(float speed, float motility, float armour, float charge)
    {
        dates[0] = speed;
        dates[1] = motility;
        dates[2] = armour;
        dates[3] = charge;

        refresh();
    }

    public void refresh()
    {
        for (int i = 0; i < axes.Length; i++)
        {
            // With dates[i] = 50 and sizes[i] = 100, scale is 0.5, so the corner sits halfway from
            // the origin to that axis child's position.
            float scale = dates[i] / sizes[i];
            poss[i] = axes[i].anchoredPosition * scale;
        }
        SetAllDirty();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        Color color = new Color(31f / 255f, 126f / 255f, 167f / 255f);
        // The four vertices are added in axis order so the triangles (0,1,2) and (0,2,3) fan
        // across the whole quad.
        vh.AddVert(poss[0], color, Vector2.zero);
        vh.AddVert(poss[1], color, Vector2.zero);
        vh.AddVert(poss[2], color, Vector2.zero);
        vh.AddVert(poss[3], color, Vector2.zero);

        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(0, 2, 3);
    }

    private void Refresh()
    {
        string vehicleCode = Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id;
        AircraftAttrConfig vehicleConfig = ConfigManager.GetAircraftAttrConfig(vehicleCode + "1");
        constConfig = ConfigManager.GetConstConfig();
        //按照属性值/最大值的比率填充UI范围
        sizes[0] = 100;
        sizes[1] = 100;
        sizes[2] = 100;
        sizes[3] = 100;
        // With MaxSpeed 150, RateSpeedMin 100 and RateSpeedMax 200, speed is 50 × 100 / 100 = 50.
        float speed = (vehicleConfig.MaxSpeed - constConfig.RateSpeedMin) * 100 / (constConfig.RateSpeedMax - constConfig.RateSpeedMin);
        float motility = (vehicleConfig.BoostPower - constConfig.RatePowerMin) * 100 / (constConfig.RatePowerMax - constConfig.RatePowerMin);
        float armour = (vehicleConfig.Maneuverability - constConfig.RateManeuMin) * 100 / (constConfig.RateManeuMax - constConfig.RateManeuMin);
        float charge = (vehicleConfig.MaxHP - constConfig.RateHPMin) * 100 / (constConfig.RateHPMax - constConfig.RateHPMin);
        UpdateDate(speed, motility, armour, charge);
    }
}
