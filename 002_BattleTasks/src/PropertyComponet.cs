/*
 * Drives five attribute bars in a UI panel, each made of a Unity Slider plus a child text that
 * shows the value as a percentage of a configured range. Awake finds the bars by child path and
 * sets each slider's range from the constant config. Init then sets the sliders and texts to an
 * attribute set at once, while DoAnimation tweens them to a new set over 1.5 seconds with DOTween.
 * Awake has to run before either call, since both read the cached bars and config.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PropertyComponet : MonoBehaviour
{
    /// <summary>
    /// Indexed 0 speed, 1 power, 2 maneuverability, 3 HP, 4 attack; every method relies on this
    /// order matching the config fields it reads.
    /// </summary>
    private Transform[] _bars;

    /// <summary>
    /// Read once in Awake and reused by Init and DoAnimation for the percentage text.
    /// </summary>
    private ConstConfig _constConfig;

    private void Awake()
    {
        _bars = new Transform[5];
        for (int i = 0; i < _bars.Length; i++)
        {
            // Looks up Bar_1/Process through Bar_5/Process; i + 1 shifts the zero-based index to
            // the one-based child names. A missing child leaves a null entry, and the first
            // GetComponent on it below will throw.
            _bars[i] = transform.Find("Bar_" + (i + 1) + "/Process");
        }

        _constConfig = ConfigManager.GetConstConfig();

        // Each range is set before any value is assigned, because a Slider clamps its value into
        // [minValue, maxValue]. Init and DoAnimation depend on these bounds being in place.
        _bars[0].GetComponent<Slider>().maxValue = _constConfig.RateSpeedMax;
        _bars[0].GetComponent<Slider>().minValue = _constConfig.RateSpeedMin;

        _bars[1].GetComponent<Slider>().maxValue = _constConfig.RatePowerMax;
        _bars[1].GetComponent<Slider>().minValue = _constConfig.RatePowerMin;

        _bars[2].GetComponent<Slider>().maxValue = _constConfig.RateManeuMax;
        _bars[2].GetComponent<Slider>().minValue = _constConfig.RateManeuMin;

        _bars[3].GetComponent<Slider>().maxValue = _constConfig.RateHPMax;
        _bars[3].GetComponent<Slider>().minValue = _constConfig.RateHPMin;

        _bars[4].GetComponent<Slider>().maxValue = _constConfig.RateAttackMax;
        _bars[4].GetComponent<Slider>().minValue = _constConfig.RateAttackMin;

        _bars[0].Find("CurrentEffectText").GetComponent<Slider>().maxValue = _constConfig.RateSpeedMax;
        _bars[0].Find("CurrentEffectText").GetComponent<Slider>().minValue = _constConfig.RateSpeedMin;

        _bars[1].Find("CurrentEffectText").GetComponent<Slider>().maxValue = _constConfig.RatePowerMax;
        _bars[1].Find("CurrentEffectText").GetComponent<Slider>().minValue = _constConfig.RatePowerMin;

        _bars[2].Find("CurrentEffectText").GetComponent<Slider>().maxValue = _constConfig.RateManeuMax;
        _bars[2].Find("CurrentEffectText").GetComponent<Slider>().minValue = _constConfig.RateManeuMin;

        _bars[3].Find("CurrentEffectText").GetComponent<Slider>().maxValue = _constConfig.RateHPMax;
        _bars[3].Find("CurrentEffectText").GetComponent<Slider>().minValue = _constConfig.RateHPMin;

        _bars[4].Find("CurrentEffectText").GetComponent<Slider>().maxValue = _constConfig.RateAttackMax;
        _bars[4].Find("CurrentEffectText").GetComponent<Slider>().minValue = _constConfig.RateAttackMin;
    }

    /// <summary>
    /// Sets values immediately with no tween, so the bars and texts show a starting state that
    /// DoAnimation can later animate away from.
    /// </summary>
    public void Init(AircraftAttrConfig currentEffectDataConfig, AircraftAttrConfig maxEffectDataConfig)
    {
        _bars[0].GetComponent<Slider>().value = currentEffectDataConfig.MaxSpeed;
        _bars[1].GetComponent<Slider>().value = currentEffectDataConfig.BoostPower;
        _bars[2].GetComponent<Slider>().value = currentEffectDataConfig.Maneuverability;
        _bars[3].GetComponent<Slider>().value = currentEffectDataConfig.MaxHP;
        _bars[4].GetComponent<Slider>().value = currentEffectDataConfig.Attack;

        // Maps the raw value into a 0 to 100 figure within the configured range. For example, with
        // min 10, max 60 and speed 35: (35 - 10) * 100 / (60 - 10) = 2500 / 50 = 50.
        _bars[0].Find("CurrentEffectText").GetComponent<Text>().text =
            ((currentEffectDataConfig.MaxSpeed - _constConfig.RateSpeedMin) * 100L /
             (_constConfig.RateSpeedMax - _constConfig.RateSpeedMin)).ToString();
        _bars[1].Find("CurrentEffectText").GetComponent<Text>().text =
            ((currentEffectDataConfig.BoostPower - _constConfig.RatePowerMin) * 100L /
             (_constConfig.RatePowerMax - _constConfig.RatePowerMin)).ToString();
        _bars[2].Find("CurrentEffectText").GetComponent<Text>().text =
            ((currentEffectDataConfig.Maneuverability - _constConfig.RateManeuMin) * 100L /
             (_constConfig.RateManeuMax - _constConfig.RateManeuMin)).ToString();
        _bars[3].Find("CurrentEffectText").GetComponent<Text>().text =
            ((currentEffectDataConfig.MaxHP - _constConfig.RateHPMin) * 100L / (_constConfig.RateHPMax - _constConfig.RateHPMin)).ToString();
        _bars[4].Find("CurrentEffectText").GetComponent<Text>().text =
            ((currentEffectDataConfig.Attack - _constConfig.RateAttackMin) * 100L /
             (_constConfig.RateAttackMax - _constConfig.RateAttackMin)).ToString();
    }

    /// <summary>
    /// Tweens each slider from whatever value it currently shows toward the new one, so the
    /// starting point is whatever Init or an earlier animation left behind.
    /// </summary>
    public void DoAnimation(AircraftAttrConfig currentEffectDataConfig)
    {
        _bars[0].GetComponent<Slider>().DOValue(currentEffectDataConfig.MaxSpeed, 1.5f);
        _bars[1].GetComponent<Slider>().DOValue(currentEffectDataConfig.BoostPower, 1.5f);
        _bars[2].GetComponent<Slider>().DOValue(currentEffectDataConfig.Maneuverability, 1.5f);
        _bars[3].GetComponent<Slider>().DOValue(currentEffectDataConfig.MaxHP, 1.5f);
        _bars[4].GetComponent<Slider>().DOValue(currentEffectDataConfig.Attack, 1.5f);

        // Uses the same percentage formula as Init. DOText animates the string over the same 1.5
        // seconds as the slider tweens, so the texts and bars finish together.
        _bars[0].Find("CurrentEffectText").GetComponent<Text>().DOText(
            ((currentEffectDataConfig.MaxSpeed - _constConfig.RateSpeedMin) * 100L /
             (_constConfig.RateSpeedMax - _constConfig.RateSpeedMin)).ToString(), 1.5f);
        _bars[1].Find("CurrentEffectText").GetComponent<Text>().DOText(
            ((currentEffectDataConfig.BoostPower - _constConfig.RatePowerMin) * 100L /
             (_constConfig.RatePowerMax - _constConfig.RatePowerMin)).ToString(), 1.5f);
        _bars[2].Find("CurrentEffectText").GetComponent<Text>().DOText(
            ((currentEffectDataConfig.Maneuverability - _constConfig.RateManeuMin) * 100L /
             (_constConfig.RateManeuMax - _constConfig.RateManeuMin)).ToString(), 1.5f);
        _bars[3].Find("CurrentEffectText").GetComponent<Text>().DOText(
            ((currentEffectDataConfig.MaxHP - _constConfig.RateHPMin) * 100L / (_constConfig.RateHPMax - _constConfig.RateHPMin)).ToString(), 1.5f);
        _bars[4].Find("CurrentEffectText").GetComponent<Text>().DOText(
            ((currentEffectDataConfig.Attack - _constConfig.RateAttackMin) * 100L /
             (_constConfig.RateAttackMax - _constConfig.RateAttackMin)).ToString(), 1.5f);
    }
}
