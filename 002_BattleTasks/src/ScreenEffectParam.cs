/*
 * Plain data holder pairing an effect type with a value, color and expiry time.
 */
using UnityEngine;

public class ScreenEffectParam
{
    public ScreenEffectType type;
    public float value;
    public Color color;
    public float expireTime;
}
