/*
 * Sets a state on the owner for the buff's life and removes it again on removal. UnControllable
 * also adds a screen effect for the local player, and Invincible adds a pulsing highlight.
 */
using UnityEngine;

//状态改变类buffer，如硬直
public class StateTimeBuffer : TimeBuffer 
{
    public BufferState bufferState;

    // A buffer from the BuffConfig table names its state in data.state.
    public StateTimeBuffer(BufferData data)
        : base(data)
    {
        // If the name doesn't parse, bufferState is left at the enum's default value.
        System.Enum.TryParse(data.state, out bufferState);
    }

    public StateTimeBuffer(BufferData data, BufferState state)
        : base(data)
    {
        bufferState = state;
    }

    /// <summary>
    /// 执行状态添加
    /// </summary>
    override public void AddBuffer()
    {
        owner.SetState(bufferState);
        switch (bufferState)
        {
            case BufferState.UnControllable: //不受控类技能
                if (owner.IsSelfPlayer())
                {
                    Singleton<EffectManager>.Instance.SetScreenEffect(ScreenEffectType.Enhance, 0.5f, 0.3f);
                }
                break;
            case BufferState.Invincible:
                {
                    Aircraft aircraft = this.owner.GetComponent<Aircraft>();
                    // PingPong bounces between 0 and 0.125, which is scaled to a rate from 0.2 to
                    // 1; at a = 0.0625 the rate is 0.6, dimming the orange colour.
                    aircraft.AddHighLight((float a) => { Color baseColor = new Color(1, 0.5f, 0.2f); float rate = Mathf.PingPong(a, 0.5f * 0.25f) / (0.5f * 0.25f) * 0.8f + 0.2f; return baseColor * rate; }, duration);
                }
                break;
        } 
    }

    /// <summary>
    /// 执行状态移除
    /// </summary>
    override public void RemoveBuffer()
    {
        owner.RemoveState(bufferState);
    }
}
