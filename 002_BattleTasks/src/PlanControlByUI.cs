/*
 * Turns touches on a battle control surface into aircraft input and two gestures. Every press,
 * drag and release is forwarded to the player aircraft. Each press also records its time and
 * position per pointer, and is vetoed if it lands near a collected button. A short tap inside the
 * rocker circle triggers a roll toward the release side. With vector thrust on while flying, a
 * short, still tap calls SelfOverLoad and plays the aim animation at the tap point. Preference
 * changes keep the tap tolerance, the thrust flag and the button list current, and the listener is
 * attached only while enabled.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlanControlByUI : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    private PlayerAircraft player;
    private List<Transform> uiToScaleTune = new List<Transform>();
    private GameObject speedUpAim;
    private Transform circle;

    private Transform ico;
    private Canvas gameCanvas;

    /// <summary>
    /// Per-axis tap tolerance in screen pixels. The starting value is replaced in Start through
    /// OnAimDataChanged.
    /// </summary>
    private Vector2 gesturePoint = new Vector2(125f, 20f);
    /// <summary>
    /// Press time and position are keyed by pointerId, so several fingers are tracked apart. The
    /// next press of the same id overwrites an entry, and entries are never removed.
    /// </summary>
    private Dictionary<int, float> pointDownTime = new Dictionary<int, float>();
    private Dictionary<int, Vector2> pointDownPosition = new Dictionary<int, Vector2>();

    /// <summary>
    /// False when the current press began near a collected button, which blocks the thrust tap. It
    /// is set back to true at the end of OnPointerUp.
    /// </summary>
    private bool pointDownOK;
    /// <summary>
    /// True while no aim animation runs. It is cleared when a thrust tap starts and set again when
    /// the ring's scale tween completes, so taps within that 0.3 s are ignored.
    /// </summary>
    private bool AimShowed = true;

    private bool HasVectorThrust;

    private BattleUIBtn Btn;
    /// <summary>
    /// ServerTime of the last press inside the rocker circle, read by DoDoubleClickGesture.
    /// </summary>
    private long pointerClicked;
    private Vector2 clickPosition;

    private void Awake()
    {
        // Caches the player aircraft once, and press, drag and release input goes to this
        // reference.
        player = Aircraft.Self;
        speedUpAim = this.transform.Find("Aim").gameObject;    
        
        circle = speedUpAim.transform.Find("outCircle");
        ico = transform.Find("icon");
    }

    private void OnEnable()
    {
        PlayerPrefData.onChanged.AddListener(OnAimDataChanged);
    }

    private void Start()
    {
        SearchUIToScaleTune(this.transform);
        gameCanvas = Utility.FindInParents<Canvas>(gameObject);
        // Applies the current touch and thrust settings now, since the listener only reacts to
        // later changes.
        OnAimDataChanged(PlayerPrefKey.TouchSensitive);
        OnAimDataChanged(PlayerPrefKey.SpeedUpMode);
        Btn = GetComponent<BattleUIBtn>();
    }

    private void OnDisable()
    {
        PlayerPrefData.onChanged.RemoveListener(OnAimDataChanged);
    }

    private void Update()
    {

    }


    public void OnPointerDown(PointerEventData eventData)
    {
        player.InputFromEventSystem(eventData, TouchPhase.Began);

        pointDownTime[eventData.pointerId] = Time.time;
        pointDownPosition[eventData.pointerId] = eventData.position;

        // Must run on the press, because OnPointerUp reads the pointDownOK it may clear.
        CanMove(eventData);

        if (PlayerPrefData.AvoidMode != 0)
        {
            return;
        }

        // Distance from the rocker centre decides whether this press can start a quick turn.
        // Presses outside leave the earlier pointerClicked untouched.
        float collider = Vector2.Distance(eventData.position, Btn.RockPostion);
        if (collider <= Btn.RockRad)
        {
            //快速转弯
            pointerClicked = Singleton<PlayerManager>.Instance.ServerTime;
            clickPosition = eventData.position;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        player.InputFromEventSystem(eventData, TouchPhase.Moved);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        player.InputFromEventSystem(eventData, TouchPhase.Ended);
        // Runs before the checks below, so the quick turn does not depend on flight state or
        // vector thrust.
        DoDoubleClickGesture(eventData);

        if (Aircraft.Self.State != BattleState.Fly)
        {
            return;
        }
        if (!HasVectorThrust)
        {
            return;
        }

        // The 0.3 default makes the strict time test fail when no press was recorded for this
        // pointer.
        float mindDistanceForTime = 0.3f;
        float mindDistanceForXAxis = 0;
        float mindDistanceForYAxis = 0;
        foreach (var item in pointDownTime)
        {
            if (eventData.pointerId == item.Key)
            {
                mindDistanceForTime = Time.time - item.Value;
                Vector2 PointBeforePointUp = pointDownPosition[item.Key];
                mindDistanceForXAxis = Mathf.Abs(PointBeforePointUp.x - eventData.position.x);
                mindDistanceForYAxis = Mathf.Abs(PointBeforePointUp.y - eventData.position.y);
                break;
            }
        }

        // Example: with a 32 px tolerance, a release 0.2 s after the press, 10 px right and 5 px
        // up, passes, while a 40 px slide fails.
        if (mindDistanceForTime < 0.3f
            && mindDistanceForXAxis < gesturePoint.x
            && mindDistanceForYAxis < gesturePoint.y
            && pointDownOK)
        {
            if (!AimShowed)
            {
                return;
            }
            if (GameInfo.StrafeMode)
            {
                return;
            }
            AimShowed = false;
            Aircraft.Self.SelfOverLoad();
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(eventData.pointerEnter.transform as RectTransform, eventData.position, eventData.pressEventCamera, out Vector3 MousePos))
            {
                SetSpeedUpAnim(MousePos);
            }
        }

        // The returns above skip this reset, so a vetoed press keeps pointDownOK false until a
        // later release reaches this line.
        pointDownOK = true;
    }

    //快速转弯
    private void DoDoubleClickGesture(PointerEventData eventData)
    {
        // Checks a single quick tap, not two: pressed inside the rocker, then released within 200
        // ServerTime units and within 1% of screen width, e.g. 19.2 px on a 1920 px wide screen.
        if (PlayerPrefData.AvoidMode != 0)
        {
            return;
        }
        if (Singleton<PlayerManager>.Instance.ServerTime - pointerClicked > 200)
        {
            return;
        }
        if (Vector2.Distance(eventData.position, clickPosition) > Screen.width * 0.01)
        {
            return;
        }
        PlayerAircraft aircraft = Aircraft.Self;
        // Rolls one way when released right of the rocker centre, and the other way when released
        // left of it or on it.
        aircraft.RollTouch(Btn.RockPostion.x < eventData.position.x);
    }

    /// <summary>
    /// 准星动画
    /// </summary>
    /// <param name="MousePos"></param>
    public void SetSpeedUpAnim(Vector3 MousePos)
    {
        speedUpAim.GetComponent<RectTransform>().position = MousePos;
        DOTween.Kill(circle.GetComponent<ColorTune>());
        DOTween.Kill(ico.GetComponent<ColorTune>());
        speedUpAim.GetComponent<CanvasGroup>().alpha = 1;

        ColorTune circleColorTune = circle.GetComponent<ColorTune>();
        ColorTune icoColorTune = ico.GetComponent<ColorTune>();

        // The aim fades out over 0.4 s, outlasting the 0.3 s ring tween, so the reset in
        // OnComplete happens while it is still fading.
        speedUpAim.GetComponent<CanvasGroup>().DOFade(0f, 0.4f).SetEase(Ease.InOutCubic);

        circle.DOScale(new Vector3(2, 2, 2), 0.3f)
        .OnComplete(() =>
        {
            circle.DOScale(new Vector3(1, 1, 1), 0);
            circle.GetComponent<ColorTune>().Brightness = 1;
            ico.GetComponent<ColorTune>().Brightness = 1;
            AimShowed = true;
        });
        {
            // Icon brightness rises to 2 in 0.1 s and ring brightness in 0.3 s. Both are set back
            // to 1 by the scale tween's OnComplete.
            DOTween.To
            (
                () =>
                {
                    return icoColorTune.Brightness;
                }
                ,
                r =>
                {
                    icoColorTune.Brightness = r;
                },
                2.0f,
                .1f
            ).SetEase(Ease.Linear);
            //外环亮度
            DOTween.To
            (
                () =>
                    {
                        return circleColorTune.Brightness;
                    }
                ,
                r =>
                {
                    circleColorTune.Brightness = r;
                },
                2.0f,
                .3f
            ).SetEase(Ease.Linear);
        }
    }

    private void OnAimDataChanged(PlayerPrefKey key)
    {
        float scale = 0f;
        if (key == PlayerPrefKey.TouchSensitive || key == PlayerPrefKey.Resolution)
        {
            scale = 1f;
            if (PlayerPrefData.Resolution == ResolutionLevel.Div1_25)
            {
                scale = 0.8f;
            }
            else if (PlayerPrefData.Resolution == ResolutionLevel.Div1_5)
            {
                scale = 2.0f / 3.0f;
            }
            // Tolerance is 0.08 × dpi × scale, so at 400 dpi it is 32 px, or about 21.3 px with
            // Div1_5. If Screen.dpi reports 0, both become 0 and no tap passes the strict test.
            gesturePoint.x = 0.4f * Screen.dpi * scale * 0.2f;
            gesturePoint.y = 0.4f * Screen.dpi * scale * 0.2f;
        }
        if (key == PlayerPrefKey.ControlMode)
        {
            uiToScaleTune.Clear();
            // Rescans one frame later, so the search sees the active states as they are after this
            // frame. The list stays empty until then.
            StartCoroutine(CorFindAllScaleTune());
        }
        if (key == PlayerPrefKey.SpeedUpMode)
        {
            HasVectorThrust = PlayerPrefData.SpeedUpMode == 1;
        }
    }

    IEnumerator CorFindAllScaleTune()
    {
        yield return null;
        SearchUIToScaleTune(this.transform);
    }

    private void SearchUIToScaleTune(Transform root)
    {
        // Skips a whole inactive subtree, since activeSelf is checked before recursing.
        if (!root.gameObject.activeSelf)
            return;
        if (root.name == BattleUIBtn.QuickTurn.CachedName())
        {
            uiToScaleTune.Add(root);
        }
        // A transform that matches both tests is added twice.
        if (root.GetComponent<Button>())
        {
            uiToScaleTune.Add(root);
        }
        if (root.childCount <= 0)
            return;
        foreach (Transform item in root)
        {
            SearchUIToScaleTune(item);
        }
    }


    private void CanMove(PointerEventData eventData)
    {
        RectTransform canvasRect = this.gameCanvas.transform as RectTransform;
        for (int i = 0; i < uiToScaleTune.Count; i++)
        {
            Rect rect = uiToScaleTune[i].GetComponent<RectTransform>().rect;
            float height = rect.height;
            // Both points are converted into the same canvas space, so their distance can be
            // compared with the element's size.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, uiToScaleTune[i].position, gameCanvas.GetComponent<Camera>(), out Vector2 uiPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, eventData.position, eventData.pressEventCamera, out Vector2 touchPos);
            Vector2 dis = (uiPos - touchPos);
            // Example: an element 100 units tall vetoes touches closer than 100 units to its
            // position, and the first hit ends the loop.
            if (dis.magnitude < height / 2f + 50f)
            {
                pointDownOK = false;
                return;
            }
        }
    }

}
