/*
 * Turns attack, control-state and parry events from the player's aircraft into transient screen
 * overlays such as lightning bolts, blood splashes, cracks, glitches and pulsing jammer tints.
 * Start resolves the child anchor transforms, loads the prefabs and finds the camera and canvas.
 * OnEnable then routes the aircraft's events to the handlers, and each handler spawns or reuses a
 * prefab under its anchor. The handlers place screen-space points on the canvas plane with
 * ScreenToWorldPoint and fade CanvasGroups with DOTween. Most clones destroy themselves when their
 * fade ends, while the jammer, parry, interference and glitch objects are created once and then
 * reused.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngineExt;
using Random = UnityEngine.Random;

public class ScreenEffect : MonoBehaviour
{
    #region 变量

    private GameObject m_Cracked;
    private GameObject m_CriticalDbeending;

    private GameObject m_DefensePrefab;

    private GameObject m_HealingBullet;

    private GameObject m_InterferenceView;

    private GameObject m_Lightning;

    private GameObject m_Maiming;
    private GameObject m_ParalysisPrefab;
    private GameObject m_ParryPrefab;
    private GameObject m_PorkPrefab;
    private GameObject m_ProhibitionPrefab;
    private GameObject m_Punctuga;

    private GameObject m_Romote_Hacking;
    private GameObject m_RomotingView;
    private Camera main_camera;

    private Canvas parentCanvas;
    private Vector3 sceneCenterPosition;
    private Transform t_BloodScreenEffect;
    private Transform t_CanvasMapping;
    private Transform t_HealingEffect;
    private Transform t_InterferenceEffect;
    private Transform t_Jammer_effect;
    private Transform t_LightningEffect;
    private Transform t_Paralysis_effect;
    private Transform t_RedEffectScreen;
    /// <summary>
    /// Start of the perimeter walk for Critical.Dbeending splashes, set in
    /// CriticalDbeendingBehavior and read by ScreenLineMaiming.
    /// </summary>
    private int bleedingOffset;
    /// <summary>
    /// Random start along the screen border for the six lightning bolts, paired with
    /// totalLightning, which holds the border length in pixels.
    /// </summary>
    private int lightningOffset;
    private int totalLightning;
    /// <summary>
    /// Perimeter length of the inner half-size rectangle used for splash placement;
    /// ScreenLineMaiming takes it modulo, so it must be set before any splash is placed.
    /// </summary>
    private int totalTime;

    #endregion

    #region Init

    // Use this for initialization
    private void Start()
    {
        t_LightningEffect = transform.Find(ResourcePath.Screen_LightningEffect);
        t_BloodScreenEffect = transform.Find(ResourcePath.Screen_BloodScreenEffect);
        t_Paralysis_effect = transform.Find(ResourcePath.Screen_Paralysis_effect);
        t_InterferenceEffect = transform.Find(ResourcePath.Screen_InterferenceEffect);
        t_Jammer_effect = transform.Find(ResourcePath.Screen_Romote_effect);
        t_RedEffectScreen = transform.Find(ResourcePath.RedEffectS);
        t_HealingEffect = transform.Find(ResourcePath.Screen_HealingEffect);
        t_CanvasMapping = transform.Find(ResourcePath.CanvasMapping);
        m_Lightning = AssetManager.Load(ResourcePath.screenEffect + "Ares_Lightning") as GameObject;
        m_ParalysisPrefab = AssetManager.Load(ResourcePath.screenEffect + "Negative_Paralysis") as GameObject;
        m_Cracked = AssetManager.Load(ResourcePath.screenEffect + "Negative_Circuits_Cracked") as GameObject;
        m_Punctuga = AssetManager.Load(ResourcePath.screenEffect + "Negative_Punctuga") as GameObject;
        m_CriticalDbeending =
            AssetManager.Load(ResourcePath.screenEffect + "Ares_Critical_Dbeending") as GameObject;
        m_PorkPrefab = AssetManager.Load(ResourcePath.screenEffect + "Ares_Broken") as GameObject;
        m_ProhibitionPrefab = AssetManager.Load(ResourcePath.screenEffect + "Negative_Romote_Hacking_2") as GameObject;
        m_ParryPrefab = AssetManager.Load(ResourcePath.screenEffect + "Negative_Circuits_Block_return") as GameObject;
        m_DefensePrefab = AssetManager.Load(ResourcePath.screenEffect + "Defend_Armored_2") as GameObject;
        m_Maiming = AssetManager.Load(ResourcePath.screenEffect + "Ares_Maiming") as GameObject;
        // This object is built from the defense prefab but is driven only through its GlitchScreen
        // component by PlayGlitch and the UnControllable release.
        if (m_HealingBullet == null)
        {
            m_HealingBullet = Instantiate(m_DefensePrefab);
            m_HealingBullet.transform.SetParent(t_HealingEffect, false);
        }
        // Both lookups run once; every later placement depends on them to get the camera-to-canvas
        // depth.
        main_camera = GameObject.Find(ResourcePath.Main_camera).transform.GetComponent<Camera>();
        parentCanvas = Utility.FindInParents<Canvas>(gameObject);
    }

    #endregion

    #region 相应相关

    /// <summary>
    /// Unity calls OnEnable before Start on the first activation, so the handlers assume the fields
    /// set in Start are already filled when an event arrives. The Aircraft.Self singleton must
    /// exist at this point.
    /// </summary>
    private void OnEnable()
    {
        Aircraft.Self.onAttackedEvent.AddListener(Onattackeded);
        Aircraft.Self.onBuferStateChanged.AddListener(OnControlStateChanged);
        Aircraft.Self.onGeneralEvent.AddListener(OnGeneralEvent);
    }


    /// <summary>
    /// Removes exactly the three listeners added in OnEnable, so a disable and re-enable cycle
    /// never registers a handler twice.
    /// </summary>
    private void OnDisable()
    {
        Aircraft.Self.onAttackedEvent.RemoveListener(Onattackeded);
        Aircraft.Self.onBuferStateChanged.RemoveListener(OnControlStateChanged);
        Aircraft.Self.onGeneralEvent.RemoveListener(OnGeneralEvent);
    }

    private void OnControlStateChanged(BufferState newState, bool newValue)
    {
        GlitchScreen component;
        if (newState == BufferState.Imprisoned)
        {
            if (newValue)
            {
                ImprisonmentBehavior();
            }
            else
            {
                // Killing the CanvasGroup tweens stops the DifuseBehavior/DifuseFadeOut chain,
                // which continues only through OnComplete. The one-second fade to 0 then hides the
                // tint, and the hacking object itself stays alive.
                t_Jammer_effect.GetComponent<CanvasGroup>().DOKill();
                t_Jammer_effect.GetComponent<CanvasGroup>().DOFade(0f, 1f).SetEase(Ease.Linear);
            }
        }
        else if (newState == BufferState.UnControllable)
        {
            if (newValue)
            {
                PlayGlitch();
            }
            else
            {
                component = m_HealingBullet.GetComponent<GlitchScreen>();
                component.Stop();
            }
        }
    }

    /// <summary>
    /// The checks are independent string comparisons; an unmatched key does nothing.
    /// </summary>
    private void Onattackeded(string str)
    {
        if (str == "Arthur.WeaponSilence")
            LightningBehavior();
        if (str == "Critical.Dbeending")
            CriticalDbeendingBehavior();
        if (str == "Punctuga")
            ParalysisEffect();
        if (str == "ExecutionerFutureTech.Cracked")
            PorkBehavior();
        if (str == "Armored")
            ArmoredBehavior();
        if (str == "RomoteHacking")
            minorEffectRander();
    }

    private void OnGeneralEvent(GeneralEventType _type)
    {
        if (_type == GeneralEventType.Parry)
            ParryBehavior();
    }

    #endregion

    #region 杂项

    /// <summary>
    /// Picks a point on the edge of a half-size rectangle centred on the screen and spaced by
    /// thirds from bleedingOffset. The point is wrapped into [0, totalTime) and then pushed outward
    /// with jitter by screenMaimingPosi. z is the camera-to-canvas distance, so ScreenToWorldPoint
    /// lands on the canvas plane.
    /// </summary>
    private Vector3 ScreenLineMaiming(int index)
    {
        var halfWidth = Screen.width/2;
        var halfHeight = Screen.height/2;
        var interval = totalTime/3;
        var z = parentCanvas.transform.position.z - main_camera.transform.position.z;
        var index_line = bleedingOffset + interval*index;
        index_line = (index_line + totalTime)%totalTime;
        int x;
        int y;
        screenMaimingPosi(index_line, out x, out y, halfWidth, halfHeight);
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Maps a distance along the screen border to pixels, walking clockwise from the top-left
    /// corner: along the top, down the right edge, back along the bottom, then up the left edge.
    /// For a 1920x1080 screen, index 2500 is at most 3000, so it is on the right edge at x 1920 and
    /// y 1080-580=500.
    /// </summary>
    private void screenPositonConvert(int index_object, out int x, out int y)
    {
        x = 0;
        y = 0;
        if (index_object <= Screen.width)
        {
            x = index_object;
            y = Screen.height;
        }
        else if (index_object <= Screen.width + Screen.height)
        {
            x = Screen.width;
            y = Screen.height - (index_object - Screen.width);
        }
        else if (index_object <= Screen.width + Screen.height + Screen.width)
        {
            x = Screen.width - (index_object - (Screen.width + Screen.height));
            y = 0;
        }
        else if (index_object <= 2*Screen.width + 2*Screen.height)
        {
            x = 0;
            y = index_object - (2*Screen.width + Screen.height);
        }
    }

    /// <summary>
    /// Uses the same clockwise walk as screenPositonConvert, but on a half-size rectangle offset by
    /// a quarter screen, which puts it in the middle of the screen.
    /// </summary>
    private void screenMaimingPosi(int index_line, out int x, out int y, int halfWidth, int halfHeight)
    {
        x = 0;
        y = 0;
        var quarterWidth = Screen.width/4;
        var quarterHeight = Screen.height/4;
        if (index_line <= halfWidth)
        {
            x = index_line + quarterWidth;
            y = halfHeight + quarterHeight;
        }
        else if (index_line <= halfWidth + halfHeight)
        {
            x = quarterWidth + halfWidth;
            y = halfHeight - (index_line - halfWidth) + quarterHeight;
        }
        else if (index_line <= halfWidth + halfHeight + halfWidth)
        {
            x = halfWidth - (index_line - (halfWidth + halfHeight)) + quarterWidth;
            y = quarterHeight;
        }
        else if (index_line <= 2*halfWidth + 2*halfHeight)
        {
            x = quarterWidth;
            y = index_line - (2*halfWidth + halfHeight) + quarterHeight;
        }
        // Pushes the point away from the centre. For a 1920x1080 screen, index_line 500 gives x
        // 980 and y 810, and the jitter then moves x into [1140,1300) and y into [810,877).
        // Random.Range with int arguments excludes its maximum.
        if (x <= Screen.width/2)
            x = Random.Range(x - 2*quarterWidth/3, x - quarterWidth/3);
        else
            x = Random.Range(x + quarterWidth/3, x + 2*quarterWidth/3);
        if (y <= Screen.height/2)
            y = Random.Range(y - quarterHeight/4, y);
        else
            y = Random.Range(y, y + quarterHeight/4);
    }

    #endregion

    #region 具体实现

    /// <summary>
    /// The centre is stored first so that setLightningTransform can aim every bolt at it.
    /// </summary>
    private void LightningBehavior()
    {
        sceneCenterPosition = main_camera.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height/2,
            parentCanvas.transform.position.z - main_camera.transform.position.z));
        var animName = "Negative_lightning";
        var order = new[] {0, 1, 2, 3, 4, 5};
        // After the shuffle, the slots at order[0] and order[3] use variant _1, order[1] and
        // order[4] use _2, and order[2] and order[5] use _3. Each variant therefore appears twice,
        // in random positions.
        OtherExtensions.Shuffle(order);
        for (var num = 0; num < 6; num++)
        {
            // The border length and offset are set before the first clone is placed, because
            // LightningScreenPosition reads them.
            if (num == 0)
            {
                totalLightning = 2*Screen.width + 2*Screen.height;
                lightningOffset = Random.Range(0, totalLightning/6);
            }
            if (num == order[0] || num == order[3])
                LightningEffectClone(animName + "_1", .5f, new Vector3(0f, 0f, 160f), num + 1);
            else if (num == order[1] || num == order[4])
                LightningEffectClone(animName + "_2", .5f, new Vector3(0f, 0f, 102f), num + 1);
            else
                LightningEffectClone(animName + "_3", .5f, new Vector3(0f, 0f, 140f), num + 1);
        }
    }

    private void LightningEffectClone(string name, float time, Vector3 total_angle, int index)
    {
        float degree;
        // The same random value goes to InitAnim and extends the lifetime, so each bolt disappears
        // at a different moment.
        degree = Random.Range(0f, 1f);
        var lightning = Instantiate(m_Lightning);
        var animInit = lightning.GetComponent<ScreenAnim>();
        animInit.InitAnim(name, time, 4, degree, false);

        // A zero-length fade with a delay hides the bolt at once after time+degree seconds, and
        // its completion destroys the bolt.
        lightning.GetComponent<CanvasGroup>().DOFade(0f, 0f)
            .SetDelay(time + degree)
            .SetEase(Ease.Linear).OnComplete(() => Destroy(lightning));

        setLightningTransform(lightning, LightningScreenPosition(index), total_angle);
    }

    private void setLightningTransform(GameObject obj, Vector3 vect3, Vector3 total_angle)
    {
        obj.transform.SetParent(t_LightningEffect, false);
        obj.transform.position = main_camera.ScreenToWorldPoint(vect3);
        var num = 0;
        while (num < obj.transform.childCount)
        {
            obj.transform.GetChild(num).Rotate(total_angle);
            num++;
        }
        // Points the bolt's local right axis from its border position toward the screen centre.
        var position = sceneCenterPosition - obj.transform.position;
        obj.transform.right = position.normalized;
    }

    /// <summary>
    /// The six bolts sit about one sixth of the border apart, starting at lightningOffset. Each one
    /// is jittered by up to one eighteenth of the border. For a 1920x1080 screen the border is
    /// 6000, so the interval is 1000 and the jitter range is 333; the modulo wraps centres past
    /// 6000 back to the start.
    /// </summary>
    private Vector3 LightningScreenPosition(int index)
    {
        var interval = totalLightning/6;
        var range = totalLightning/18;
        var z = parentCanvas.transform.position.z - main_camera.transform.position.z;
        var center = lightningOffset + interval*index;
        var randNum = Random.Range(center - range, center + range);
        randNum = (randNum + totalLightning)%totalLightning;
        int x;
        int y;
        screenPositonConvert(randNum, out x, out y);
        return new Vector3(x, y, z);
    }

    private void CriticalDbeendingBehavior()
    {
        var key = "Critical_Dbeending";
        var index = Random.Range(0, 3);
        // Integer halving before doubling means an odd width+height loses one pixel, which keeps
        // totalTime equal to 2*halfWidth+2*halfHeight in ScreenLineMaiming.
        totalTime = 2*((Screen.width + Screen.height)/2);
        bleedingOffset = Random.Range(0, totalTime);

        // Only one splash is spawned per hit. The chosen variant also picks which third of the
        // inner rectangle it lands on.
        if (index == 0)
            punctugaCloneEffect(key + ".A", .4f, index + 1);
        else if (index == 1)
            punctugaCloneEffect(key + ".B", .4f, index + 1);
        else
            punctugaCloneEffect(key + ".C", .4f, index + 1);
    }

    private void punctugaCloneEffect(string name, float time, int index)
    {
        var brokenScreen = Instantiate(m_CriticalDbeending);
        var component = brokenScreen.GetComponent<ScreenAnim>();
        component.InitAnim(name, time, 3, 0f, false);
        // The splash stays fully visible for 0.5 to 1.5 seconds after its animation time, then
        // fades for half a second and is destroyed.
        var delay = Random.Range(.5f, 1.5f);
        component.GetComponent<CanvasGroup>().DOFade(0f, .5f)
            .SetDelay(time + delay)
            .SetEase(Ease.Linear).OnComplete(() => Destroy(brokenScreen));
        brokenScreen.transform.SetParent(t_BloodScreenEffect, false);
        brokenScreen.transform.Rotate(new Vector3(0f, 0f, Random.Range(0, 360)));
        brokenScreen.transform.position = main_camera.ScreenToWorldPoint(ScreenLineMaiming(index));
    }

    private void ParalysisEffect()
    {
        // Random.Range(0, 4) returns 0 to 3, and a roll of 3 matches no case, so one hit in four
        // spawns nothing.
        switch (Random.Range(0, 4))
        {
            case 0:
                var paralysis = Instantiate(m_ParalysisPrefab);
                ParalysisCloneEffect(paralysis, DnValueConvert());
                break;
            case 1:
                var cracked = Instantiate(m_Cracked);
                ParalysisCloneEffect(cracked, DnValueConvert());
                break;
            case 2:
                var punctuga = Instantiate(m_Punctuga);
                ParalysisCloneEffect(punctuga, DnValueConvert());
                break;
        }
    }

    /// <summary>
    /// Redraws until the point falls outside the central box from 3/8 to 5/8 of each axis, which
    /// keeps effects away from the middle. For 1920x1080 that box is x 720..1200 and y 405..675.
    /// The int maximum is excluded, so Screen.width+1 makes the right edge reachable.
    /// </summary>
    private Vector3 DnValueConvert()
    {
        var randNumX = Random.Range(0, Screen.width + 1);
        var randNumY = Random.Range(0, Screen.height + 1);
        var z = parentCanvas.transform.position.z - main_camera.transform.position.z;
        while (randNumX >= (Screen.width/8)*3 && randNumX <= (Screen.width/8)*5 &&
               randNumY >= (Screen.height/8)*3 && randNumY <= (Screen.height/8)*5)
        {
            randNumX = Random.Range(0, Screen.width + 1);
            randNumY = Random.Range(0, Screen.height + 1);
        }
        return new Vector3(randNumX, randNumY, z);
    }

    private void ParalysisCloneEffect(GameObject effect, Vector3 position)
    {
        effect.transform.SetParent(t_Paralysis_effect, false);
        effect.transform.position = main_camera.ScreenToWorldPoint(position);
        effect.transform.Rotate(new Vector3(0f, 0f, Random.Range(0, 360)));
        var canvasGroup = effect.GetComponent<CanvasGroup>();
        // Alpha is reset to 1 in case the prefab is saved faded. The clone then fades out over one
        // second and destroys itself.
        canvasGroup.alpha = 1f;
        canvasGroup.DOFade(0f, 1f).SetEase(Ease.InQuad).OnComplete(() => Destroy(effect));
    }

    /// <summary>
    /// The hacking overlay is created once and reactivated on later imprisonments. Existing fades
    /// are killed and alpha is zeroed so that the pulse always starts from transparent.
    /// </summary>
    private void ImprisonmentBehavior()
    {
        if (m_Romote_Hacking != null)
        {
            m_Romote_Hacking.gameObject.SetActive(true);
        }
        else
        {
            m_Romote_Hacking = Instantiate(m_ProhibitionPrefab);
            m_Romote_Hacking.transform.SetParent(t_Jammer_effect, false);
        }
        var canvasGroup = t_Jammer_effect.GetComponent<CanvasGroup>();
        canvasGroup.DOKill();
        canvasGroup.alpha = 0f;
        DifuseBehavior();
    }

    /// <summary>
    /// Together with DifuseFadeOut and DifuseLoop, this forms an endless pulse: fade to 1 in 0.5s,
    /// then to 0.2 in 0.5s, then repeat. Only killing the CanvasGroup tweens, as the Imprisoned
    /// release does, ends it.
    /// </summary>
    private void DifuseBehavior()
    {
        t_Jammer_effect.DOKill();
        t_Jammer_effect.GetComponent<CanvasGroup>().DOFade(1f, .5f).SetEase(Ease.Linear)
            .OnComplete(DifuseFadeOut);
    }

    private void ParryBehavior()
    {
        float num;
        if (m_RomotingView == null)
        {
            m_RomotingView = Instantiate(m_ParryPrefab);
            m_RomotingView.transform.SetParent(t_RedEffectScreen, false);
        }
        // Each parry adds 0.3 to the current alpha, clamped to 1, so quick repeats stack. A parry
        // at alpha 0.5 during the fade-out jumps to 0.8 in 0.05s, then fades to 0 over 0.5s.
        var canvasGroup = t_RedEffectScreen.GetComponent<CanvasGroup>();
        canvasGroup.DOKill();
        num = canvasGroup.alpha;
        num += .3f;
        num = Mathf.Clamp01(num);
        canvasGroup.DOFade(num, .05f).SetEase(Ease.OutQuad)
            .OnComplete(() => canvasGroup.DOFade(0f, .5f).SetEase(Ease.Linear));
    }

    /// <summary>
    /// Shares the red overlay and its lazily created child with ParryBehavior, but always rises to
    /// full alpha over half a second before fading out.
    /// </summary>
    private void ArmoredBehavior()
    {
        if (m_RomotingView == null)
        {
            m_RomotingView = Instantiate(m_ParryPrefab);
            m_RomotingView.transform.SetParent(t_RedEffectScreen, false);
        }
        var canvasGroup = t_RedEffectScreen.GetComponent<CanvasGroup>();
        canvasGroup.DOKill();
        canvasGroup.DOFade(1f, .5f).SetEase(Ease.OutQuad)
            .OnComplete(() => canvasGroup.DOFade(0f, .5f).SetEase(Ease.Linear));
    }

    private void PorkBehavior()
    {
        float num;
        if (m_InterferenceView != null)
        {
            m_InterferenceView.gameObject.SetActive(true);
        }
        else
        {
            m_InterferenceView = Instantiate(m_PorkPrefab);
            m_InterferenceView.transform.SetParent(t_InterferenceEffect, false);
        }
        // Uses the same stacking rule as ParryBehavior: kill the running fade, raise alpha by 0.3
        // clamped to 1, flash, then fade to 0.
        var canvasGroup = t_InterferenceEffect.GetComponent<CanvasGroup>();
        canvasGroup.DOKill();
        num = canvasGroup.alpha;
        num += .3f;
        num = Mathf.Clamp01(num);
        canvasGroup.DOFade(num, .05f).SetEase(Ease.OutQuad)
            .OnComplete(() => canvasGroup.DOFade(0f, .5f).SetEase(Ease.Linear));
    }

    private void PlayGlitch()
    {
        m_HealingBullet.GetComponent<GlitchScreen>().Play();
    }

    private void minorEffectRander()
    {
        var particle = Instantiate(m_Maiming);
        particle.transform.SetParent(t_CanvasMapping, false);
        var shape = particle.GetComponent<ParticleSystem>().shape;
        // Scales the particle shape length by this object's rect width relative to 1920. A
        // 960-wide rect halves the length, so the effect spans the same share of the screen.
        shape.length = shape.length*(GetComponent<RectTransform>().rect.width/1920f);
        // Destroyed after three seconds through the coroutine rather than a tween, because the
        // particle has no fade.
        StartCoroutine(DestroyDelayed(particle, 3f));
    }

    #endregion

    #region 协成

    /// <summary>
    /// Waits the given number of scaled-time seconds before destroying the object. The wait stops
    /// if this component is disabled or destroyed, because the coroutine runs on it.
    /// </summary>
    private IEnumerator DestroyDelayed(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(obj);
    }

    #endregion

    #region 所有复写匿名Anonymous方法

    private void DifuseFadeOut()
    {
        t_Jammer_effect.DOKill();
        t_Jammer_effect.GetComponent<CanvasGroup>().DOFade(.2f, .5f).SetEase(Ease.OutCubic)
            .OnComplete(DifuseLoop);
    }

    /// <summary>
    /// Restarts the fade-in. Together with DifuseFadeOut it makes the callback cycle that keeps the
    /// jammer pulse going.
    /// </summary>
    private void DifuseLoop()
    {
        DifuseBehavior();
    }

    #endregion
}
