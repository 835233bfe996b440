/*
 * Flashes the owning aircraft orange, fading to black over one second, and starts its one-shot
 * luminous animation.
 */
using DG.Tweening;
using UnityEngine;

public class FXFlexibleArmor : FXBase
{
    void Start()
    {
        var aircraft = owner as Aircraft;
        var col = new Color( 1f, 0.7529412f, 0f, 1f );
        aircraft.AddHighLight( t =>
        {
            var val = 1 - t;

            return col * val;
        }, 1f );
        aircraft.LuminousAnimation( LuminousAnimationType.Ones );
    }
}
