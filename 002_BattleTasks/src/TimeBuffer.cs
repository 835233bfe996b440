/// <summary>
/// 用来描述单位buff的时效性行为器
/// </summary>
public class TimeBuffer : BaseBuffer
{
    /// <summary>
    /// Time since the last interval tick; it resets on each tick but triggers nothing here.
    /// </summary>
    private float _intervalTimer = 0;

    public TimeBuffer(BufferData data)
        : base(data)
    {
    }

    /// <summary>
    /// 刷新buff。
    /// </summary>
    override public bool Update(float delta)
    {
        _intervalTimer += delta;
        //判断是否属于持续类型buff
        if (interval > 0)
        {
            if (_intervalTimer >= interval)
            {
                _intervalTimer = 0;
            }
        }

        //判断本buff是否达到生命周期
        if (duration != -1)
        {
            // A duration of -1 never expires; otherwise, with duration 3 and delta 1 per call,
            // Update returns true on the third call.
            duration -= delta;
            if (duration <= 0)
                return true;
        }

        return false;
    }
}
