/*
 * Moves the main camera in one of three modes, chosen by calls to Follow and Animate: a chase view
 * behind an aircraft, a timed interpolation between start and end camera and look points, or no
 * movement. Each LateUpdate runs the current mode and then Shaker, which adds random jitter from a
 * decaying intensity plus an overspeed term. Follow mode also drifts the camera after death or
 * knockout, scales field of view and blur with forward speed, and pushes the camera off walls with
 * a sphere cast. It also publishes HUD offsets that the bias and angle properties return. FOV and
 * quality preferences are applied at Start and then through a listener that OnDisable removes.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngineExt;

public class CameraControl : MonoBehaviour
{
    enum ViewMode
    {
        NotFollow,
        Follow,
        Animate
    }

    /// <summary>
    /// Starts as NotFollow, the enum's zero value, in which LateUpdate moves the camera only
    /// through Shaker.
    /// </summary>
    private ViewMode _viewMode;
    private Transform _target;
    /// <summary>
    /// When _target is set, these are local to it: z along its forward, x along its horizontal
    /// right, y along world up. Without a target they are world positions.
    /// </summary>
    private Vector3 _lookStart;
    private Vector3 _lookEnd;
    private Vector3 _lookPoint;
    private Transform _carrier;
    /// <summary>
    /// Camera offsets in the same kind of frame as the look points, relative to _carrier when one
    /// is set and world positions otherwise.
    /// </summary>
    private Vector3 _offsetStart;
    private Vector3 _offsetEnd;
    private Vector3 _offset;
    private float _animateStartTime;
    private float _animateEndTime;
    /// <summary>
    /// A negative value turns off FOV fitting. A positive value is the share of screen width that
    /// the target mesh's width should fill in Animate mode.
    /// </summary>
    private float _animateScreenRatio;
    /// <summary>
    /// Together with _screenRatio, sets the base follow distance so that an object this wide spans
    /// that share of the screen at the base FOV.
    /// </summary>
    [SerializeField] private float _targetSize;
    [SerializeField] private float _screenRatio;
    [SerializeField] private float _defaultDistance;
    [SerializeField] private float _defaultHeight;
    /// <summary>
    /// The smoothed follow distance. It is set to zero after the death camera ends, so the camera
    /// eases back out from the target.
    /// </summary>
    private float _distance;
    private float _height;
    private Vector3 _obstacleOffset;
    private float _rollAngle;
    private AircraftControl _aircraft;
    private Bounds _targetBounds;
    private Vector2 _frontSightLerp;
    private Vector2 _dashBoardLerp;
    private float _zAxisDegrees;
    [SerializeField] private int _debugViewIndex;
    private float _fixedRotationSpeed;
    private float _chaseRotationSpeed;
    private float _resetValue;
    private Vector2 _angularLag;
    /// <summary>
    /// The base FOV from preferences. Follow mode scales it by speed, and Animate uses it as the
    /// default and as the cap.
    /// </summary>
    private float _fieldOfView;
    private Vector3 _deathVelocity;
    private bool _deathCameraStarted;
    private List<Aircraft> _aircrafts;
    private ParticleSystem _fxTail;
    private Color _startColor;
    private float _shakeDamping;
    private float _shakeIntensity;
    private Camera _currentCamera;
    /// <summary>
    /// Holds the previous frame's _backward, so view 2 can snap its rotation on the frame the
    /// direction toggles.
    /// </summary>
    private bool _lastBackward;
    private bool _backward;
    private PostEffects _postEffects;
    private Vector2 _backwardLerp;
    private Bool3 _backwardValid;
    private Vector3 _backwardAngles;
    private bool _backwardAim;

    public static CameraControl Instance
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Looks up the component on Camera.main on every call, so it returns null if the main
            // camera has no CameraControl.
            return Camera.main.gameObject.GetComponent<CameraControl>();
        }
    }

    public float FieldOfView
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { _fieldOfView = value; }
    }

    public bool Backward
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return _backward; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // Outside preview mode this also switches the player's aircraft aim. Its result
            // decides whether view 2 steers by the backward bias or just chases the reversed
            // orientation.
            _backward = value;
            if(!GameInfo.PreviewMode)
                _backwardAim = Aircraft.Self.SetBackwardAim(value);
        }
    }

    public Vector2 BackwardBias
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return _backwardLerp; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
        _currentCamera = GetComponent<Camera>();
        // Places the loaded prefab 25 units ahead of the camera as a child. Its first
        // ParticleSystem is the speed tail that FollowMode fades in and out.
        var p = Instantiate(AssetManager.Load<GameObject>(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(102830)), transform.position, transform.rotation);
        p.transform.parent = transform;
        p.transform.localPosition = new Vector3(0, 0, 25);
        _fxTail = p.GetComponentInChildren<ParticleSystem>();
        if (_fxTail != null)
        {
            // The original colour is kept so that only alpha is replaced each frame.
            _startColor = _fxTail.startColor;
        }
        _distance = _defaultDistance;
        _height = _defaultHeight;
        _postEffects = GetComponent<PostEffects>();

        // Applies the stored settings once before subscribing, so the first frame already uses
        // them.
        OnPlayerPrefChanged(PlayerPrefKey.FOV);
        OnPlayerPrefChanged(PlayerPrefKey.Quality);
        PlayerPrefData.onChanged.AddListener(OnPlayerPrefChanged);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnDisable()
    {
        PlayerPrefData.onChanged.RemoveListener(OnPlayerPrefChanged);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnPlayerPrefChanged(PlayerPrefKey key)
    {
        if (key == PlayerPrefKey.FOV)
        {
            FieldOfView = PlayerPrefData.FOV;
        }
        else if (key == PlayerPrefKey.Quality)
        {
            // Without a PostEffects component, the depth texture mode below is left unchanged too.
            if (!_postEffects)
                return;

            var q = PlayerPrefData.Quality;
            // Fastest disables post effects, and Good and Fantastic enable them with downsample 8
            // and 4. Any other level leaves both settings as they were.
            if (q == QualityLevel.Fastest)
            {
                _postEffects.enabled = false;
            }
            else if (q == QualityLevel.Good)
            {
                _postEffects.enabled = true;
                _postEffects.DownSample = 8;
            }
            else if (q == QualityLevel.Fantastic)
            {
                _postEffects.enabled = true;
                _postEffects.DownSample = 4;
            }

            // Relies on enum order: only levels from Simple upward get a depth texture.
            if (q < QualityLevel.Simple)
                Camera.main.depthTextureMode = DepthTextureMode.None;
            else
                Camera.main.depthTextureMode = DepthTextureMode.Depth;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void LateUpdate()
    {
        // The tail is stopped and cleared as soon as the followed aircraft leaves Fly, whatever
        // the view mode.
        if (_fxTail && _fxTail.isPlaying && _aircraft && _aircraft.State != BattleState.Fly)
        {
            _fxTail.Stop();
            _fxTail.Clear();
        }
        if (_viewMode == ViewMode.Follow)
        {
            FollowMode();
        }
        else if (_viewMode == ViewMode.Animate)
        {
            // Blur is zeroed so that speed blur does not carry into animated shots.
            if (_postEffects != null)
            {
                _postEffects.SampleStrength = 0f;
                _postEffects.SampleDistance = 0f;
            }
            AnimateMode();
        }
        // Runs last in every mode, so jitter is added on top of the final pose.
        Shaker();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void FollowMode()
    {
        // A target without AircraftControl leaves the camera where it is, with blur off.
        if (_aircraft == null)
        {
            if (_postEffects != null)
            {
                _postEffects.SampleStrength = 0f;
                _postEffects.SampleDistance = 0f;
            }
            return;
        }

        if (_aircraft.IsDead() || _aircraft.State == BattleState.NotFinish || _aircraft.State == BattleState.Knockout)
        {
            // The drift velocity is chosen once per death episode.
            if (!_deathCameraStarted)
            {
                _deathCameraStarted = true;
                // A knocked-out aircraft that is still alive drifts with its current velocity. A
                // dead aircraft with the matching skill ID drifts backward at half its basic max
                // speed, and any other dead aircraft drifts with its last velocity.
                if (!_aircraft.IsDead())
                    _deathVelocity = _aircraft.Velocity;
                else if (_aircraft.SelfSkillID == Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(42938))
                    _deathVelocity = -_aircraft.BasicMaxSpeed * _aircraft.transform.forward / 2f;
                else
                    _deathVelocity = _aircraft.LastVelocity;

                // Reflects the drift off solid surfaces within 40 units. If the drift still hits a
                // wall on the fifth reflection (bounces has reached 4), it is zeroed instead.
                var bounces = 0;
                RaycastHit wallHit;
                while (Physics.Raycast(_aircraft.transform.position, _deathVelocity, out wallHit, 40f, GameLayers.SolidMask))
                {
                    _deathVelocity = Vector3.Reflect(_deathVelocity, wallHit.normal);
                    if (bounces++ > 3)
                    {
                        _deathVelocity = Vector3.zero;
                        break;
                    }
                }
            }
            // Decays toward zero at about 1 per second. At 60 fps each frame keeps roughly 98.3%
            // of the speed.
            _deathVelocity = Vector3.Lerp(_deathVelocity, Vector3.zero, Time.smoothDeltaTime * 1f);
            transform.position += _deathVelocity * Time.smoothDeltaTime;
            if (_postEffects != null)
            {
                _postEffects.SampleStrength = 0f;
                _postEffects.SampleDistance = 0f;
            }
            return;
        }

        // On the first frame back in normal flight, the smoothed state is reset and the rotation
        // snaps to the aircraft's camera rotation.
        if (_deathCameraStarted)
        {
            _deathCameraStarted = false;
            _distance = 0f;
            _resetValue = 0f;
            _angularLag = Vector2.zero;
            _currentCamera.fieldOfView = _fieldOfView;
            transform.rotation = _aircraft.CameraRotation;
            if (_backward)
            {
                // Turns 180° around the aircraft's up axis, then mirrors the roll as 360 - roll so
                // that the horizon tilts the right way in the reversed view.
                var roll = _aircraft.CameraRotation.eulerAngles.z;
                transform.rotation = Quaternion.AngleAxis(180f, _aircraft.transform.up) * _aircraft.CameraRotation;
                transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 360f - roll);
            }
            _frontSightLerp = Vector2.zero;
            _dashBoardLerp = Vector2.zero;
            _zAxisDegrees = 0f;
        }

        // Ratio is forward speed over basic max speed, floored at 0. Boost is 0 up to a ratio of 1
        // and 1 from 1.5. For example, a ratio of 1.25 gives a boost of 0.5, so the strength is
        // 2.5 and the distance is 1.
        var ratio = Vector3.Dot(_aircraft.Velocity, _target.forward) / _aircraft.BasicMaxSpeed;
        ratio = Mathf.Max(0f, ratio);
        var boost = Mathf.Clamp01((ratio - 1f) * 2f);
        // Skipped while paused, so the last blur values stay.
        if (_postEffects != null && Time.timeScale != 0f)
        {
            _postEffects.SampleStrength = boost * 5f;
            _postEffects.SampleDistance = boost * 2f;
        }

        // Alpha rises from 0 at a ratio of 0.9 to 1 at 1.4. A ratio of 1.0 gives 0.2.
        var tailAlpha = Mathf.Clamp01((ratio - 0.9f) * 2f);
        if (_fxTail != null)
        {
            if (tailAlpha != 0f)
            {
                if (!_fxTail.isPlaying)
                    _fxTail.Play();
            }
            else if (_fxTail.isPlaying)
            {
                _fxTail.Stop();
            }
            var color = _startColor;
            color.a = tailAlpha;
            _fxTail.startColor = color;
        }

        // In Fly the rate is 1. Otherwise the smoothing rates grow as the camera gets closer, with
        // a floor of 0.2. For example, a default of 10 and a current distance of 5 give 2.
        var lerpScale = _aircraft.State == BattleState.Fly ? 1f : Mathf.Max(_defaultDistance / _distance, 0.2f);
        // Continuous at a ratio of 1: 0.7 when stopped, 1 at basic max speed, and 1.65 at a ratio
        // of 1.5. The result is capped at 120°.
        var fovScale = ratio < 1f ? 0.7f + ratio * 0.3f : ratio * 1.3f - 0.3f;
        var targetFov = _fieldOfView * fovScale;
        if (targetFov > 120f)
            targetFov = 120f;
        _currentCamera.fieldOfView = Mathf.Lerp(_currentCamera.fieldOfView, targetFov, Time.deltaTime * 3f * lerpScale);

        // Horizontal view width at distance d is 2·d·tan(fov/2)·aspect. Solving width =
        // _targetSize/_screenRatio for d gives this. For example, size 10, ratio 0.5, aspect 2 and
        // 60° give about 8.66, plus a third of the size. It uses the base FOV, so zooming does not
        // change it.
        var distance = _targetSize / _screenRatio / 2f / _currentCamera.aspect / Mathf.Tan(_fieldOfView / 2f * Mathf.Deg2Rad);
        distance += _targetSize / 3f;
        // Reset every frame so that Shaker adds only this frame's roll.
        _zAxisDegrees = 0f;

        // The number pad keys pick the view. Keypad4 writes _backward directly and bypasses the
        // Backward setter, so the aircraft's aim is not updated.
        if (Input.GetKeyDown(KeyCode.Keypad1))
            _debugViewIndex = 1;
        else if (Input.GetKeyDown(KeyCode.Keypad2))
            _debugViewIndex = 2;
        else if (Input.GetKeyDown(KeyCode.Keypad3))
            _debugViewIndex = 3;
        else if (Input.GetKeyDown(KeyCode.Keypad4))
            _backward = !_backward;

        if (_debugViewIndex == 1)
        {
            // View 1 is a fixed offset in the target's frame, 2 units up and 6 forward.
            transform.position = _target.position;
            transform.rotation = Quaternion.Slerp(transform.rotation, _target.rotation, _fixedRotationSpeed * Time.smoothDeltaTime);
            transform.Translate(new Vector3(0f, 2f, 6f));
        }
        else if (_debugViewIndex == 2)
        {
            // The turn speed is reduced once the aircraft turns faster than 40 degrees per second.
            // At 80 it is halved.
            float baseSpeed = PlayerPrefData.ControlMode > 1 ? 30 : 60;
            if (_target.GetComponent<FollowPath>())
                baseSpeed = 6f;
            var rotationSpeed = baseSpeed * Mathf.Min(1f, 40f / (((Vector2)_aircraft.EulerAngularVelocity).magnitude + 0.01f));

            // On the frame the direction toggles, the rotation snaps instead of slerping.
            if (_backward != _lastBackward)
            {
                if (_backward)
                {
                    var roll = _aircraft.CameraRotation.eulerAngles.z;
                    transform.rotation = Quaternion.AngleAxis(180f, _aircraft.transform.up) * _aircraft.CameraRotation;
                    transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 360f - roll);
                }
                else
                {
                    transform.rotation = _aircraft.CameraRotation;
                }
            }
            else if (!_backward)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, _aircraft.CameraRotation, Time.smoothDeltaTime * rotationSpeed);
            }
            else if (!_backwardAim)
            {
                var roll = _aircraft.CameraRotation.eulerAngles.z;
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(180f, _aircraft.transform.up) * _aircraft.CameraRotation, Time.smoothDeltaTime * rotationSpeed * lerpScale);
                transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 360f - roll);
            }
            else if (_backwardValid.x || _backwardValid.y)
            {
                // Bias is added every frame, so it acts as a turn rate: yaw from x, and pitch from
                // y at two thirds. Pitch in the upper half-turn is clamped to 300–360 or 180–240,
                // so 280 becomes 300. Roll is zeroed.
                _backwardAngles = new Vector3(-_backwardLerp.y * 2f / 3f, _backwardLerp.x, 0f);
                transform.rotation *= Quaternion.Euler(_backwardAngles);
                var pitch = transform.eulerAngles.x;
                if (pitch > 180f)
                {
                    if (pitch > 270f)
                        pitch = Mathf.Clamp(pitch, 300f, 360f);
                    else
                        pitch = Mathf.Clamp(pitch, 180f, 240f);
                }
                transform.eulerAngles = new Vector3(pitch, transform.eulerAngles.y, 0f);
            }
            else
            {
                // With neither axis valid, the reversed view holds its current rotation.
                _backwardAngles = Vector3.zero;
            }

            _lastBackward = _backward;

            var angularVelocity = _aircraft.EulerAngularVelocity;
            // Converts angular velocity into pixels per FOV degree of screen height. The dashboard
            // eases toward -1/16 of that, and the front sight bias stays at zero in this view.
            var screenLag = new Vector2(angularVelocity.y / _currentCamera.fieldOfView * Screen.height, -angularVelocity.x / _currentCamera.fieldOfView * Screen.height) / 4f;
            _frontSightLerp = Vector2.zero;
            _dashBoardLerp = Vector2.Lerp(_dashBoardLerp, -screenLag / 4f, Time.smoothDeltaTime * 5f * lerpScale);

            var rotation = transform.rotation;
            // Pitch lag divides by 2.5 for positive rates and 3.5 for negative ones. A pitch rate
            // of 10 gives a target of 2. The lag offsets only the position, not the aim.
            var lagTarget = new Vector2(angularVelocity.x / (3f - 0.5f * Mathf.Sign(angularVelocity.x)), angularVelocity.y / 3f) * 0.5f;
            _angularLag = Vector2.Lerp(_angularLag, lagTarget, Time.smoothDeltaTime * 3f * lerpScale);
            rotation *= Quaternion.Euler(-_angularLag);

            transform.position = _target.position;
            var scale = _aircraft.transform.localScale.magnitude;
            // The distance grows with fovScale and the acceleration share. It is floored at the
            // mesh's rear extent times scale, so the camera stays behind the model.
            var followDistance = distance * (fovScale + 0.5f * _aircraft.ASpeed / _aircraft.MaxAcceleration);
            followDistance = Mathf.Max(followDistance, -_targetBounds.min.z * scale);
            _distance = Mathf.Lerp(_distance, followDistance, Time.smoothDeltaTime * 2f * lerpScale);
            transform.position -= rotation * Vector3.forward * _distance;

            // Height is applied along a direction halfway between the target's up and the camera's
            // up.
            var up = Vector3.Lerp(_target.up, transform.up, 0.5f);
            var eye = transform.position + up * _defaultHeight;
            var direction = eye - _target.position;
            var length = direction.magnitude;
            direction /= length;

            RaycastHit hit;
            // On a hit, the camera is pushed sideways by the intruding length times the sine of
            // the angle between the wall normal and the target's forward. A wall facing straight
            // along forward gives no push, and the push points away from the hit, perpendicular to
            // forward.
            if (Physics.SphereCast(_target.position, 1f, direction, out hit, length, GameLayers.SolidMask))
            {
                var facing = Vector3.Dot(hit.normal, _target.forward);
                var side = Mathf.Sqrt(Mathf.Clamp01(1f - facing * facing));
                var push = (_distance - hit.distance) * side;
                var away = Vector3.ProjectOnPlane(_target.position - hit.point, _target.forward);
                away.Normalize();
                _obstacleOffset = Vector3.Lerp(_obstacleOffset, away * push, Time.smoothDeltaTime * lerpScale * 0.5f);
            }
            else
            {
                _obstacleOffset = Vector3.Lerp(_obstacleOffset, Vector3.zero, Time.smoothDeltaTime * lerpScale * 0.5f);
            }

            _height = Mathf.Lerp(_height, _defaultHeight, Time.smoothDeltaTime * 6f * lerpScale);
            transform.position += up * _height;
            transform.position += _obstacleOffset;

            // Roll is the angle between the aircraft's up, projected onto the view plane, and the
            // camera's up. It is mapped to 0–360, with leans toward the camera's right given 360 -
            // angle.
            var aircraftUp = Vector3.ProjectOnPlane(_aircraft.transform.up, transform.forward);
            _rollAngle = Vector3.Angle(aircraftUp, transform.up);
            if (Vector3.Dot(aircraftUp, transform.right) > 0f)
                _rollAngle = 360f - _rollAngle;
        }
        else if (_debugViewIndex == 3)
        {
            // View 3 sits rigidly behind the target's rotation at the base distance.
            transform.position = _target.position;
            transform.position -= _target.rotation * Vector3.forward * distance;
            transform.rotation = Quaternion.Slerp(transform.rotation, _target.rotation, _chaseRotationSpeed * Time.smoothDeltaTime);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void AnimateMode()
    {
        // Clamped to 0–1, and 0 when the start and end times are equal.
        var progress = Mathf.InverseLerp(_animateStartTime, _animateEndTime, Time.time);

        Vector3 cameraPosition;
        Vector3 lookPoint;

        if (_carrier)
        {
            _offset = Vector3.Slerp(_offsetStart, _offsetEnd, progress);
            // Slerping makes the path arc around the carrier. Cross(-forward, up) is the carrier's
            // horizontal right.
            cameraPosition = _carrier.position + _carrier.forward * _offset.z + Vector3.Cross(-_carrier.forward, Vector3.up) * _offset.x + Vector3.up * _offset.y;
        }
        else
        {
            _offset = Vector3.Lerp(_offsetStart, _offsetEnd, progress);
            cameraPosition = _offset;
        }

        if (_target)
        {
            _lookPoint = Vector3.Slerp(_lookStart, _lookEnd, progress);
            lookPoint = _target.position + _target.forward * _lookPoint.z + Vector3.Cross(-_target.forward, Vector3.up) * _lookPoint.x + Vector3.up * _lookPoint.y;
        }
        else
        {
            _lookPoint = Vector3.Lerp(_lookStart, _lookEnd, progress);
            lookPoint = _lookPoint;
        }

        // A zero vector is guarded against so that LookRotation is not given a degenerate
        // direction.
        var toTarget = lookPoint - cameraPosition;
        Quaternion relativeRotation;
        if (toTarget.sqrMagnitude != 0) relativeRotation = Quaternion.LookRotation(toTarget);
        else relativeRotation = Quaternion.identity;

        // A timed shot moves 90% of the way to the path point each frame (100% while recording)
        // and eases rotation at 4 per second. An instant shot snaps.
        if (_animateStartTime != _animateEndTime)
        {
            transform.position = Vector3.Lerp(
                transform.position,
                cameraPosition, GameInfo.Recoding ? 1f : 0.9f);
            transform.rotation = Quaternion.Slerp(transform.rotation, relativeRotation, Time.smoothDeltaTime * 4);
        }
        else
        {
            transform.position = cameraPosition;
            transform.rotation = relativeRotation;
        }

        if (_animateScreenRatio > 0f)
        {
            var scale = Vector3.Distance(transform.position, _target.position);
            // Picks the angle at which the mesh width fills _animateScreenRatio of the view,
            // divided by aspect. For example, width 10, ratio 0.5, distance 20 and aspect 1.78
            // give about 29.9°. The result is capped at the base FOV.
            var projectWidth = 2 * Mathf.Atan(_targetBounds.size.x / _animateScreenRatio / 2 / scale) / _currentCamera.aspect * Mathf.Rad2Deg;
            if (projectWidth > _fieldOfView)
                projectWidth = _fieldOfView;
            _currentCamera.fieldOfView = projectWidth;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Shaker()
    {
        var speedShake = 0f;
        if (_aircraft != null && _aircraft.State == BattleState.Fly)
        {
            // Rises linearly to 0.01 at double the basic max speed. For example, 50% over max
            // gives 0.005.
            if (_aircraft.Speed > _aircraft.BasicMaxSpeed)
                speedShake = Mathf.Lerp(0f, 0.01f, (_aircraft.Speed - _aircraft.BasicMaxSpeed) / _aircraft.BasicMaxSpeed);
            else
                speedShake = 0f;
        }

        if (_shakeIntensity + speedShake > 0)
        {
            // Jitter reaches 10× intensity in units and 40× intensity in degrees, so the default
            // Shake of 0.02 gives up to 0.2 units and 0.8°.
            transform.position = transform.position + Random.insideUnitSphere * (_shakeIntensity + speedShake) * 10;
            var eulerAngles = Random.insideUnitSphere * (_shakeIntensity + speedShake) * 40;

            // Only the explicit intensity decays here. The speed term is recomputed every frame.
            _shakeIntensity = Mathf.MoveTowards(_shakeIntensity, 0, _shakeDamping * Time.smoothDeltaTime);

            transform.rotation = transform.rotation * Quaternion.Euler(eulerAngles);
            // The shake rotation is converted to pixels and added to the dashboard bias, so the
            // HUD follows the shake.
            _dashBoardLerp.x += -eulerAngles.y / _currentCamera.fieldOfView * Screen.height;
            _dashBoardLerp.y += eulerAngles.x / _currentCamera.fieldOfView * Screen.height;
            _zAxisDegrees += -eulerAngles.z;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Follow(Transform target)
    {
        // Calling again with the current target keeps the smoothed state unchanged.
        if (_viewMode == ViewMode.Follow && _target == target)
            return;

        Debug.LogFormat(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(102896), target);
        _viewMode = ViewMode.Follow;
        _target = target;
        _aircraft = target.GetComponent<AircraftControl>();
        // The bounds come from the target's MeshFilter, and they later set the minimum follow
        // distance.
        _targetBounds = target.GetComponent<MeshFilter>().sharedMesh.bounds;

        // Distance and height start from the camera's current position, so the chase eases in from
        // there. A camera above the target gives a positive height.
        var offset = _target.position - transform.position;
        var flatOffset = new Vector3(offset.x, 0f, offset.z);
        _distance = flatOffset.magnitude;
        _height = -offset.y;
        _obstacleOffset = Vector3.zero;
        _animateScreenRatio = -1f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Animate(Transform target, Vector3 targetPosition, Transform carrier, Vector3 cameraPosition, float fov = 0, float time = 0)
    {
        // Computed before the mode is overwritten, so a chained call on the same target or carrier
        // continues from the current interpolated points.
        var sameTarget = _viewMode == ViewMode.Animate && target == _target;
        var sameCarrier = _viewMode == ViewMode.Animate && carrier == _carrier;

        _viewMode = ViewMode.Animate;
        _carrier = carrier;
        _target = target;

        // A positive fov is set directly. A negative fov turns on width fitting with that ratio,
        // so -0.5 makes the mesh width fill half the screen. Zero restores the base FOV.
        if (fov != 0)
        {
            if(fov > 0)
            {
                _currentCamera.fieldOfView = fov;
                _animateScreenRatio = -1f;
            }
            else
            {
                _animateScreenRatio = -fov;
            }
        }
        else
        {
            _currentCamera.fieldOfView = _fieldOfView;
            _animateScreenRatio = -1f;
        }

        _offsetEnd = cameraPosition;
        _lookEnd = targetPosition;
        _animateStartTime = Time.time;
        _animateEndTime = _animateStartTime + time;

        if (_target)
        {
            var meshFilter = target.GetComponent<MeshFilter>();
            if (meshFilter)
                _targetBounds = meshFilter.sharedMesh.bounds;
        }

        if (time != 0)
        {
            if (sameCarrier)
            {
                _offsetStart = _offset;
            }
            else if (_carrier)
            {
                // Expresses the current camera position in the carrier's frame (its forward, unit
                // scale), so the path starts where the camera is now.
                var carrierMatrix = Matrix4x4.TRS(_carrier.position, Quaternion.LookRotation(_carrier.forward), Vector3.one);
                _offsetStart = carrierMatrix.inverse.MultiplyPoint(transform.position);
            }
            else
            {
                _offsetStart = transform.position;
            }

            if (sameTarget)
            {
                _lookStart = _lookPoint;
            }
            else if (_target)
            {
                var targetMatrix = Matrix4x4.TRS(_target.position, Quaternion.LookRotation(_target.forward), Vector3.one);
                // The start look point lies ahead along the current view, 10 units beyond the
                // target's distance, stored in the target's frame.
                var lookDistance = Vector3.Distance(_target.position, transform.position) + 10f;
                _lookStart = targetMatrix.inverse.MultiplyPoint(transform.position + transform.forward * lookDistance);
            }
            else
            {
                _lookStart = transform.position + transform.forward * 10000f;
            }
        }
        else
        {
            // With zero time, start equals end and the pose is applied at once.
            _offsetStart = _offsetEnd;
            _lookStart = _lookEnd;
            AnimateMode();
        }
    }

    public float FrontSightRollingAngle
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return _rollAngle;
        }
    }

    public Vector2 FrontSightBias
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return _frontSightLerp;
        }
    }

    public Vector2 DasdboardBias
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return _dashBoardLerp;
        }
    }

    public float DashboardAngleZ
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return _zAxisDegrees;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Shake(float intensity = 0.02f)
    {
        _shakeIntensity = intensity;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Camera GetShotCamera()
    {
        // In preview mode, returns the first camera carrying CameraBeside, falling back to the
        // main camera.
        if (!GameInfo.PreviewMode)
        {
            return Camera.main;
        }
        var allCameras = Camera.allCameras;
        for (var index = 0; index < allCameras.Length; index++)
        {
            var cameraObject = allCameras[index];
            if (cameraObject.GetComponent<CameraBeside>() != null)
            {
                return cameraObject;
            }
        }
        return Camera.main;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetBackwardBias(Vector2 bias, Bool3 valid)
    {
        // Read by view 2 each frame while backward aim is on. It is applied as an incremental
        // rotation every frame.
        _backwardLerp = bias;
        _backwardValid = valid;
    }
}
