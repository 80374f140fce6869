/*
 * Drives the roulette ball's motion and sound. Without a track, or before the drop time, the ball
 * circles the rim, starting fast and slowing linearly to DefaultSpeed over the speed-up time. Play
 * schedules the drop so the track's recorded positions take over at the requested angle. SpinState
 * calls Play, then Sample each frame, then Stop; after Stop, Update keeps replaying the track on
 * real time. Sampling feeds CheckAudioState and UpdateLoopVolume, which pick clips from the
 * model's BallSoundStore and shape pitch, low-pass and volume from speed and listener distance,
 * all routed through BallSampler.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Common/Ball")]
public class Ball : MonoBehaviour, IBallSampler {
    /// <summary>
    /// Negative, so CheckAudioState reads the track's sound keys 0.1 s ahead of the time used for
    /// the ball's position.
    /// </summary>
    private const float             m_SoundLatency                      = -0.1f;
    /// <summary>
    /// Scales metal and final strike volumes down to 90%.
    /// </summary>
    private const float             INNER_STRIKE_VOLUME_REDUCE_FACTOR   = 0.9f;
    /// <summary>
    /// Threshold on the difference between ball and wheel angular speeds; below it,
    /// FixPlastincLoopVolume treats the difference as zero and mutes the plastic loop.
    /// </summary>
    private const float             RELATIVE_PLASTIC_W_MIN_FACTOR       = 90.0f;
    /// <summary>
    /// Speed-up time at which the starting speed reaches m_SpeedUpStartValueForLongTiming; longer
    /// times are clamped to that speed.
    /// </summary>
    public const float              LONG_LAUNCH_BALL_TIME               = 4f;
    public const float              SHORT_LAUNCH_BALL_TIME              = 2f;
    
    /// <summary>
    /// Backing field of AudioState; assign through the property so the clip and playback change
    /// with it.
    /// </summary>
    private Track.BallSoundType     m_AudtioState                       = Track.BallSoundType.NONE;
    /// <summary>
    /// Time.time of the last state switch, so a one-shot strike can replay only after its clip has
    /// run.
    /// </summary>
    private float                   m_LastAudioTime                     = 0f;
    /// <summary>
    /// Set by SetAudioStateWithDelay and cleared by every SetAudioState call.
    /// </summary>
    private bool                    m_ActualAudioSwitch                 = false;
    
    /// <summary>
    /// Time at which the recorded track takes over from the rim loop.
    /// </summary>
    private float                   m_DropTime                          = 0f;       // track time
    /// <summary>
    /// Time at which the current rim loop began; InnerSample measures the loop rotation from it.
    /// </summary>
    private float                   m_LoopTime                          = 0f;       // track time
    /// <summary>
    /// While playing, the last sampled time; after Stop, the offset between Time.time and track
    /// time.
    /// </summary>
    private float                   m_CurrTime                          = 0f;       // wheel time
    private TrackListStore.TrackDesc m_Track                            = null;     // track
    private bool                    m_Play                              = false;    // play flag
    /// <summary>
    /// True after Stop: Sample is then ignored and Update advances the track on its own clock.
    /// </summary>
    private bool                    m_Free                              = false;
    private Roulette                m_Roulette                          = null;
    /// <summary>
    /// Where the current model came from, so ValidateView can put it back before swapping models.
    /// </summary>
    private Transform               m_PrevModelParent                   = null;
    private GameObject              m_Model                             = null;
    
    private Vector3                 m_PrevModelPos                      = Vector3.zero;
    [SerializeField]
    private BallSoundStore          m_BallSounds                        = null;
    /// <summary>
    /// Starting rim speed in degrees per second for speed-up times of LONG_LAUNCH_BALL_TIME or
    /// more.
    /// </summary>
    private float                   m_SpeedUpStartValueForLongTiming    = 3000.0f;
    /// <summary>
    /// Recomputed from the speed-up time on every Play call.
    /// </summary>
    private float                   m_SpeedUpStartValue                 = 0f;
    /// <summary>
    /// Seconds over which the rim speed falls from m_SpeedUpStartValue to DefaultSpeed; also the
    /// value the three-argument Play passes on.
    /// </summary>
    private float                   m_SpeedUpTime                       = 3f;
    /// <summary>
    /// Pitch rises by this fraction of the relative speed excess; see UpdatePitch.
    /// </summary>
    private float                   m_PitchModuleFactor                 = 0.1f;
    /// <summary>
    /// Low-pass cutoff in hertz for the wood loop while the ball is not past the far edge of the
    /// distance band.
    /// </summary>
    private float                   m_LowPassMinLimit                   = 13000.0f;
    private float                   m_StartVolume                       = 0.95f;                // StartVolume - value on 1stRange (from 0 to SpeedUpStartValue)
    private float                   m_VolumeModulationFactor            = 0.305f;               // In the range between 1.0 and 0.7 of StartVolume - volume modulation during first chamber
    /// <summary>
    /// Wood loop volume before the effect volume is applied; rebuilt on every UpdateLoopVolume
    /// call.
    /// </summary>
    private float                   m_SpinBallVolume                    = 1.0f;

    private Vector3                 m_TrackBallVelocity                 = Vector3.zero;         // track ball velosity
    private Vector3                 m_PrevBallWorldPosition             = Vector3.zero;
    private float                   m_BallWorldAngularVelocity          = 0.0f;
    /// <summary>
    /// Plastic loop volume when the loop started; FixPlastincLoopVolume scales down from it.
    /// </summary>
    private float                   m_OriginPlasticLoopVolume           = 0.0f;
    /// <summary>
    /// -1 means the launch sound has not played since the last Stop; otherwise it holds the
    /// Time.time when the launch sound started.
    /// </summary>
    private float                   m_LaunchBallTime                    = -1;
    public TrackListStore.TrackDesc CurrentTrack { get { return m_Roulette.CurrentTrackDesc; } }
    public bool                     TrackReverse { get { return m_Roulette.TrackReverse; } }
    public Transform                Axis { get { return m_Roulette.transform; } }
    public float                    WheelAngularVelocity { get { return m_Roulette.Wheel.WorldAngularVelocity;} }
    public Camera                   ListenerCamera { get; set; }
    public IBallSampler             BallSampler { get; set; }
    public bool                     IsPlaying { get { return m_Play; } }
    /// <summary>
    /// Steady rim speed in degrees per second once the speed-up is over.
    /// </summary>
    public float                    DefaultSpeed { get { return 438.0f; } }
    public float                    DropTime { get { return m_DropTime; } }
    /// <summary>
    /// Constant acceleration that takes the speed from m_SpeedUpStartValue to DefaultSpeed in
    /// m_SpeedUpTime. For example, 3 s from 2359.5 gives (438-2359.5)/3 = -640.5. It is zero when
    /// the time is about zero.
    /// </summary>
    private float                   SpeedDownAcceleration {
        get {
            
            return Mathf.Approximately(0, m_SpeedUpTime) ? 0 : ((DefaultSpeed - m_SpeedUpStartValue) / m_SpeedUpTime);
        }
    }
    /// <summary>
    /// Degrees covered during the speed-up, t·v0 + a·t²/2. With the numbers above: 3·2359.5 -
    /// 640.5·9/2 = 4196.25.
    /// </summary>
    private float                   AcceleratedBallPath {
        get {
            return Mathf.Approximately(0, m_SpeedUpTime) ? 0 : m_SpeedUpTime * m_SpeedUpStartValue +
                SpeedDownAcceleration * m_SpeedUpTime * m_SpeedUpTime / 2.0f;
        }
    }
    /// <summary>
    /// Speed-up path measured against the wheel: adds the wheel start speed, converted from
    /// radians, over the same time.
    /// </summary>
    private float                   RelativeAcceleratedPath {
        get {
            float delta = BallSampler.CurrentTrack.WheelStartSpeed * Mathf.Rad2Deg * m_SpeedUpTime;
            return AcceleratedBallPath + delta;
        }
    }
    public float                    CurrentSpeed { get; set; }
    /// <summary>
    /// Any state but NONE picks a random clip and multiplies the current source volume by the
    /// effect volume. The result therefore depends on the volume set just before, for example the
    /// track volume from CheckAudioState. The state is stored even when the AudioSource is
    /// disabled.
    /// </summary>
    private Track.BallSoundType     AudioState {
        get {
            return m_AudtioState;
        }
        set {
            m_AudtioState = value;
            if (!GetComponent<AudioSource>().enabled) {
                return;
            }
            switch (value) {
            case Track.BallSoundType.NONE:
                GetComponent<AudioSource>().Stop();
                GetComponent<AudioSource>().clip = null;
                GetComponent<AudioSource>().loop = false;
                break;
            case Track.BallSoundType.LOOP_WOOD:
                SetRandomClip(m_BallSounds.m_BallLoopWood);
                GetComponent<AudioSource>().loop = true;
                GetComponent<AudioSource>().volume *= SoundManager.instance.EffectVol;
                GetComponent<AudioSource>().Play();
                break;
            case Track.BallSoundType.LOOP_PLASTIC:
                SetRandomClip(m_BallSounds.m_BallLoopPlastic);
                GetComponent<AudioSource>().loop = true;
                GetComponent<AudioSource>().volume *= SoundManager.instance.EffectVol;
                GetComponent<AudioSource>().Play();
                // Captured after the effect volume is applied; FixPlastincLoopVolume scales from
                // this value.
                m_OriginPlasticLoopVolume = GetComponent<AudioSource>().volume;
                FixPlastincLoopVolume();
                break;
            case Track.BallSoundType.METAL_STRIKE:
                // Strikes stop the source and play as a one-shot at the world origin, leaving the
                // chosen clip on the source.
                SetRandomClip(m_BallSounds.m_BallStrike1);
                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().Stop();
                GetComponent<AudioSource>().volume *= SoundManager.instance.EffectVol * INNER_STRIKE_VOLUME_REDUCE_FACTOR;
                AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, Vector3.zero , GetComponent<AudioSource>().volume);
                break;
            case Track.BallSoundType.WOOD_STRIKE:
                SetRandomClip(m_BallSounds.m_BallStrike2);
                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().Stop();
                GetComponent<AudioSource>().volume *= SoundManager.instance.EffectVol;
                AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, Vector3.zero , GetComponent<AudioSource>().volume);
                break;
            case Track.BallSoundType.FINAL_STRIKE:
                SetRandomClip(m_BallSounds.m_BallStrike3);
                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().Stop();
                GetComponent<AudioSource>().volume *= SoundManager.instance.EffectVol * INNER_STRIKE_VOLUME_REDUCE_FACTOR;
                AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, Vector3.zero , GetComponent<AudioSource>().volume);
                break;
            case Track.BallSoundType.DOT:
                SetRandomClip(m_BallSounds.m_BallStrikeDot);
                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().volume *= SoundManager.instance.EffectVol;
                GetComponent<AudioSource>().Play();
                break;
            case Track.BallSoundType.LAUNCH:
                SetRandomClip(m_BallSounds.m_BallLaunch);
                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().volume *= SoundManager.instance.EffectVol;
                GetComponent<AudioSource>().Play();
                break;
            }
        }
    }

    /// <summary>
    /// Swaps in the model for the roulette's current ball type. The previous model goes back to its
    /// old parent and local position. The new one is parented under the ball at its origin and
    /// supplies the sound store. Also sets ListenerCamera, which the distance-based audio reads.
    /// </summary>
    public void ValidateView() {
        if (ExtensionUINode.IsNotNULL(m_Roulette)) {
            if (m_Model != null) {
                m_Model.transform.parent = m_PrevModelParent;
                m_Model.transform.localPosition = m_PrevModelPos;
            }
            m_Model = null;
            m_Model = m_Roulette.GetBallModelByType(m_Roulette.TrackBallType);
            if (m_Model != null) {
                m_PrevModelPos = m_Model.transform.localPosition;
                m_PrevModelParent = m_Model.transform.parent;
                m_Model.transform.parent = transform;
                m_Model.transform.localPosition = Vector3.zero;
                m_BallSounds = m_Model.GetComponent<BallSoundStore>();
            }
            ListenerCamera = m_Roulette.GUICamera.Camera;
        }
    }

    /// <summary>
    /// Uses the current m_SpeedUpTime: the last value given to the four-argument overload, or 3 s
    /// initially.
    /// </summary>
    public void Play(float _BeginTime, TrackListStore.TrackDesc _Track, float _Angle) {
        Play(_BeginTime, _Track, _Angle, m_SpeedUpTime);
    }
    
    public void Play(float _BeginTime, TrackListStore.TrackDesc _Track, float _Angle, float _SpeedUpTime) {
        // Linear in the speed-up time up to 4 s: 2 s gives 438 + 2562·0.5 = 1719, 3 s gives
        // 2359.5, and 4 s or more gives 3000 degrees per second.
        m_SpeedUpStartValue = DefaultSpeed + (m_SpeedUpStartValueForLongTiming - DefaultSpeed) * Mathf.Clamp01(_SpeedUpTime / LONG_LAUNCH_BALL_TIME);
        m_SpeedUpTime = _SpeedUpTime;
        // The ball is already looping without a track, so its phase is kept instead of restarting
        // the loop.
        if (m_Track == null && m_Play) {
            // Time elapsed since the earlier loop's drop time.
            float br = (m_CurrTime - m_DropTime);
            if (_Track != null) {
                float speed = BallSampler.CurrentTrack.WheelStartSpeed * Mathf.Rad2Deg + DefaultSpeed;
                float loopLength = 0;
                float speedUpPath = Mathf.Max(0, br - m_SpeedUpTime);
                float speedUpDuration = Mathf.Max(0, m_SpeedUpTime - br);
                // Angle still to travel, between _Angle and _Angle + 360 degrees, so that the path
                // already covered plus this reaches _Angle.
                loopLength = _Angle + 360 - Mathf.Repeat(speedUpPath * speed + RelativeAcceleratedPath, 360);
                // The drop waits for that angle at the combined ball and wheel speed, plus any
                // speed-up time not yet spent.
                m_DropTime = _BeginTime + loopLength / speed + speedUpDuration;
                // Backdates the loop start so InnerSample continues the rotation already shown.
                m_LoopTime = _BeginTime - br;
            } else {
                // Still no track, so the loop phase stays continuous.
                m_DropTime = _BeginTime - br;
            }
        } else {
            // Not continuing a trackless loop: the drop time is simply _BeginTime.
            m_DropTime = _BeginTime;
        }
        m_Free = false;
        m_Play = true;
        m_Track = _Track;
        m_CurrTime = _BeginTime;
        // Places the ball at the track's start point straight away, mirrored in z for reversed
        // tracks, before the first Sample.
        transform.rotation = Quaternion.identity;
        Vector3 p = BallSampler.CurrentTrack.StartBallPoint;
        if (BallSampler.TrackReverse) {
            p.z = -p.z;
        }
        transform.position = BallSampler.Axis.TransformPoint(p);
    }
    
    /// <summary>
    /// Samples the final pose at _EndTime, silences the ball and re-arms the launch sound.
    /// </summary>
    public void Stop(float _EndTime) {
        m_Play = false;
        m_Free = true;
        // Lets Update sample at _EndTime plus the real time elapsed since Stop.
        m_CurrTime = Time.time - _EndTime;
        if (m_Track != null) {
            InnerSample(_EndTime);
        }
        SetAudioState(Track.BallSoundType.NONE);
        GetComponent<AudioSource>().Stop();
        m_LaunchBallTime = -1;
    }
    
    public void Sample(float _Time) {
        if (m_Free) {
            return;
        }
        m_CurrTime = _Time;
        InnerSample(_Time);
        // Goes through BallSampler, so another sampler can drive the volume.
        BallSampler.UpdateLoopVolume();
    }
    
    // Monobehaviour
    
    void Awake() {
        m_Roulette = GameObject.FindObjectOfType<Roulette>();
        // Defaults to this component; another IBallSampler can be assigned later.
        BallSampler = this;
    }
    
    void Update() {
        // After Stop, keeps the track animation running on Time.time.
        if (m_Free && m_Track != null) {
            InnerSample(Time.time - m_CurrTime);
        }
    }
    
    // Internal
    
    public void UpdateLoopVolume() {
        UpdateW();
        UpdatePitch();
        UpdateLowPass();
        if (AudioState == Track.BallSoundType.LOOP_WOOD) {
            UpdateSpeedUpBallVolume();
            UpdateListenerVolume();
            GetComponent<AudioSource>().volume = m_SpinBallVolume * SoundManager.instance.EffectVol;
        }
        FixPlastincLoopVolume();
    }

    private void FixPlastincLoopVolume() {
        if (AudioState == Track.BallSoundType.LOOP_PLASTIC) {
            // Ball speed relative to the wheel; small differences count as zero, so the plastic
            // loop goes silent when the ball moves with the wheel.
            float deltaW = m_BallWorldAngularVelocity - BallSampler.WheelAngularVelocity;
            if (Mathf.Abs(deltaW) < RELATIVE_PLASTIC_W_MIN_FACTOR) {
                deltaW = 0.0f;
            }
            // For example, deltaW 219 with WheelStartSpeed 0 gives 219/438 = 0.5, half the
            // original plastic volume.
            float ratioSpeedFactor = Mathf.Clamp01(Mathf.Abs(deltaW) / (DefaultSpeed - BallSampler.CurrentTrack.WheelStartSpeed));
            GetComponent<AudioSource>().volume = m_OriginPlasticLoopVolume * ratioSpeedFactor;
        }
    }

    /// <summary>
    /// Estimates the ball's signed angular speed around the vertical axis, in degrees per second.
    /// It takes the ball's movement since the last call, uses the horizontal velocity times the
    /// sine of its angle to the radius, and divides by the radius.
    /// </summary>
    private void UpdateW() {
        Vector3 ballRadius = new Vector3(transform.position.x, 0.0f, transform.position.z);
        m_TrackBallVelocity = (transform.position - m_PrevBallWorldPosition) / Time.deltaTime;
        m_PrevBallWorldPosition = transform.position;
        Vector3 ballVelocity = new Vector3(m_TrackBallVelocity.x, 0.0f, m_TrackBallVelocity.z);
        
        float deltaAngle = Mathf.Sin(Mathf.Deg2Rad * GetAngle(ballRadius, ballVelocity));
        Vector3 w = new Vector3(0.0f, ballVelocity.magnitude * ballRadius.magnitude * deltaAngle, 0.0f);
        // |v|·|r|·sin/|r|² reduces to |v|·sin/|r| radians per second.
        Vector3 localAngularVelocity = w / (ballRadius.magnitude * ballRadius.magnitude);
        m_BallWorldAngularVelocity = Mathf.Sign(localAngularVelocity.y) * localAngularVelocity.magnitude * Mathf.Rad2Deg;
    }

    private void UpdatePitch() {
        // Relative excess over DefaultSpeed. For example, 2359.5 gives about 4.39 and a pitch of
        // about 1.44.
        float speedDelta = (CurrentSpeed - DefaultSpeed) / DefaultSpeed;
        if (AudioState == Track.BallSoundType.LOOP_WOOD || AudioState == Track.BallSoundType.LAUNCH) {
            GetComponent<AudioSource>().pitch = Mathf.Clamp(1.0f + speedDelta * m_PitchModuleFactor, -3.0f, 3.0f);
        }
        else {
            GetComponent<AudioSource>().pitch = 1.0f;
        }
    }

    /// <summary>
    /// For the wood loop, the cutoff stays at 13000 Hz until the ball is past the far edge of the
    /// band, then rises by 9000 Hz per 3.5 units up to 22000. For example, 1.75 past the edge gives
    /// 17500 Hz.
    /// </summary>
    private void UpdateLowPass() {
        float distMinFromCenter = GetMinBalLDistance();
        float distMaxFromCenter = GetMaxBallDistance();
        float distFactor = Mathf.Clamp01((GetDistance() - distMaxFromCenter) / (distMaxFromCenter - distMinFromCenter));
        if (AudioState == Track.BallSoundType.LOOP_WOOD) {
            gameObject.GetComponent<AudioLowPassFilter>().cutoffFrequency = m_LowPassMinLimit + distFactor * (22000.0f - m_LowPassMinLimit);
        }
        else {
            gameObject.GetComponent<AudioLowPassFilter>().cutoffFrequency = 22000.0f;
        }
    }

    /// <summary>
    /// The factor is 1 at the start speed and 0 at DefaultSpeed, mapping the volume between 1.0 and
    /// 0.95; halfway gives 0.975. At or above the start speed, or when the start speed equals
    /// DefaultSpeed, the volume is m_StartVolume.
    /// </summary>
    private void UpdateSpeedUpBallVolume() {
        float spinVolumeFactor = Mathf.Approximately(m_SpeedUpStartValue, DefaultSpeed)? 1.0f : (CurrentSpeed - DefaultSpeed) / (m_SpeedUpStartValue - DefaultSpeed);
        float targetVolume = m_StartVolume + spinVolumeFactor * (1.0f - m_StartVolume);
        m_SpinBallVolume = targetVolume;
        if (spinVolumeFactor >= 1.0f) {
            m_SpinBallVolume = m_StartVolume;
        }
    }

    /// <summary>
    /// Lowers the wood loop by up to 0.305 as the ball gets nearer the listener. The factor is 1 at
    /// the near edge of the band and 0 at the far edge; at the axis distance it is 0.5, so 0.95
    /// becomes 0.7975.
    /// </summary>
    private void UpdateListenerVolume() {
        float distMinFromCenter = GetMinBalLDistance();
        float distMaxFromCenter = GetMaxBallDistance();
        float factor = (distMaxFromCenter - GetDistance()) / (distMaxFromCenter - distMinFromCenter);
        factor = Mathf.Clamp01(factor);
        m_SpinBallVolume = m_SpinBallVolume - m_VolumeModulationFactor + m_VolumeModulationFactor * (1.0f - factor);
    }

    /// <summary>
    /// Near and far edges of a 3.5-unit band centred on the horizontal distance from the listener
    /// to the axis.
    /// </summary>
    private float GetMinBalLDistance() {
        return GetDistanceToCenter() - 1.75f;
    }
    
    private float GetMaxBallDistance() {
        return GetDistanceToCenter() + 1.75f;
    }

    /// <summary>
    /// Horizontal distances only; height is ignored.
    /// </summary>
    private float GetDistanceToCenter() {
        Vector3 distToCenter = ListenerCamera.transform.position - BallSampler.Axis.position;
        distToCenter.y = 0;
        return distToCenter.magnitude;
    }

    private float GetDistance() {
        Vector3 dist = ListenerCamera.transform.position - transform.position;
        dist.y = 0;
        return dist.magnitude;
    }

    private void InnerSample(float _Time) {
        // Negative while the ball is still on its pre-drop loop.
        float time = _Time - m_DropTime;
        if (m_Track != null) {
            if (time >= 0) {
                m_TrackBallVelocity = m_Track.Track.ApproximateBallVelocity(time);
                Vector3 p = m_Track.Track.ApproximateBallPosition(time);
                // Rebuilds the pose from scratch on each sample: yaw by the loop rotation before
                // the drop, then by the wheel once the recorded animation ends, then move to the
                // track point.
                transform.position = Vector3.zero;
                transform.rotation = Quaternion.identity;
                float loopDelta = m_DropTime - m_LoopTime;
                float speedUpPath = Mathf.Max(0, loopDelta - m_SpeedUpTime);
                // Loop rotation up to the drop: the constant-speed part past the speed-up plus the
                // speed-up path, applied as a negative yaw.
                transform.Rotate(0, -(speedUpPath * DefaultSpeed + AcceleratedBallPath), 0);
                // Once the recorded ball animation is over, the ball is turned with the wheel at
                // its last speed for the time beyond the recorded wheel segment.
                if (m_Track.Track.IsCompleteBallAnim(time)) {
                    Track.WheelAnimKey keyEnd = m_Track.Track.WheelKeys[m_Track.Track.TrackEdit.EndKey];
                    Track.WheelAnimKey keyStart = m_Track.Track.WheelKeys[m_Track.Track.TrackEdit.StartKey];
                    transform.Rotate(0, Mathf.Rad2Deg * m_Track.Track.LastWheelSpeed * (time - keyEnd.Time + keyStart.Time) , 0);
                }
                // Translate works in local space, so the track point is rotated by the yaw set
                // above.
                transform.Translate(BallSampler.Axis.TransformPoint(p));
                transform.rotation = transform.rotation * m_Track.Track.ApproximateBallRotation(time);
                
                BallSampler.CheckAudioState(m_Track.StartBallPoint, p, time, m_Track.Track);
            } else {
                CurrentSpeed = DefaultSpeed;
                transform.position = Vector3.zero;
                transform.rotation = Quaternion.identity;
                // Same speed-up curve as the trackless branch, measured from m_LoopTime instead of
                // the drop time.
                float loopDelta = _Time - m_LoopTime;
                float speedUpPath = Mathf.Max(0, loopDelta - m_SpeedUpTime);
                float delta = 0.0f;
                if (loopDelta < m_SpeedUpTime) {
                    delta = m_SpeedUpStartValue * loopDelta + SpeedDownAcceleration * loopDelta * loopDelta / 2.0f;
                    CurrentSpeed = m_SpeedUpStartValue + loopDelta * SpeedDownAcceleration;
                } else { 
                    delta = AcceleratedBallPath; 
                }
                transform.Rotate(0, -(speedUpPath * DefaultSpeed + delta), 0);
                transform.Translate(m_Track.StartBallPoint);
                BallSampler.SetAudioState(Track.BallSoundType.LOOP_WOOD);
            }
        } else {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            CurrentSpeed = DefaultSpeed;
            float delta = 0.0f;
            // With a 3 s speed-up from 2359.5: at 1 s, delta = 2359.5 - 320.25 = 2039.25 and speed
            // is 1719; at 5 s, delta = 2·438 + 4196.25 = 5072.25.
            if (time < m_SpeedUpTime) {
                delta = m_SpeedUpStartValue * time + SpeedDownAcceleration * time * time / 2.0f;
                CurrentSpeed = m_SpeedUpStartValue + time * SpeedDownAcceleration;
            } else { 
                delta = (time - m_SpeedUpTime) * DefaultSpeed + AcceleratedBallPath;
            }
            transform.Rotate(0, -delta, 0);
            transform.Translate(BallSampler.Axis.TransformPoint(BallSampler.CurrentTrack.StartBallPoint));
            BallSampler.SetAudioState(Track.BallSoundType.LOOP_WOOD);
        }
        // Mirrors the final world position in z for reversed tracks, after every branch above.
        if (BallSampler.TrackReverse) {
            Vector3 pos = transform.position;
            pos.z = -pos.z;
            transform.position = pos;
        }
    }
    
    private IEnumerator SetAudioStateWithDelay(float _Delay, Track.BallSoundType _State, System.Action _Finished) {
        // A SetAudioState call during the wait clears this flag and cancels the delayed switch.
        m_ActualAudioSwitch = true;
        yield return new WaitForSeconds(_Delay);
        if (m_ActualAudioSwitch) {
            SetAudioState(_State);
        }
        if (_Finished != null) {
            yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length);
            if (m_ActualAudioSwitch) {
                _Finished.Invoke();
            }
        }
    }
    
    public void CheckAudioState(Vector3 _StartBallPos, Vector3 _CurPos, float _DelataTime, Track _Track) {
        // A negative volume from the track leaves the audio unchanged.
        float cvol = _Track.ApproximateBallVolume(_DelataTime - m_SoundLatency);
        if (cvol < 0) {
            return;
        }
        // Set before switching, so the AudioState setter scales this track volume by the effect
        // volume.
        GetComponent<AudioSource>().volume = cvol;
        switch (_Track.GetBallSound(_DelataTime - m_SoundLatency)) {
        // Stops the source without changing AudioState.
        case Track.BallSoundType.NONE:
            GetComponent<AudioSource>().clip = null;
            GetComponent<AudioSource>().volume = 1.0f;
            GetComponent<AudioSource>().Stop();
            break;
        case Track.BallSoundType.METAL_STRIKE:
            BallSampler.SetAudioState(Track.BallSoundType.METAL_STRIKE);
            break;
        case Track.BallSoundType.WOOD_STRIKE:
            BallSampler.SetAudioState(Track.BallSoundType.WOOD_STRIKE);
            break;
        case Track.BallSoundType.FINAL_STRIKE:
            BallSampler.SetAudioState(Track.BallSoundType.FINAL_STRIKE);
            break;
        case Track.BallSoundType.LOOP_WOOD:
            BallSampler.SetAudioState(Track.BallSoundType.LOOP_WOOD);
            break;
        case Track.BallSoundType.LOOP_PLASTIC:
            BallSampler.SetAudioState(Track.BallSoundType.LOOP_PLASTIC);
            break;
        case Track.BallSoundType.DOT:
            BallSampler.SetAudioState(Track.BallSoundType.DOT);
            break;
        }
    }
    
    /// <summary>
    /// The int overload of Range excludes the upper bound, so any element can be chosen.
    /// </summary>
    private void SetRandomClip(AudioClip[] _Clips) {
        int index = Random.Range(0, _Clips.Length);
        GetComponent<AudioSource>().clip = _Clips[index];
    }
    
    /// <summary>
    /// Switches only when the state changes, with two exceptions. The first wood-loop request after
    /// Stop plays the launch sound instead. Later wood-loop requests wait until the launch clip has
    /// played at its current pitch; a 2 s clip at pitch 1.25 lasts 1.6 s.
    /// </summary>
    public void SetAudioState(Track.BallSoundType _State) {
        if (AudioState != _State) {
            // Delay Launch Ball sound
            if (_State == Track.BallSoundType.LOOP_WOOD && Mathf.Approximately(m_LaunchBallTime, -1)) {
                m_LaunchBallTime = Time.time;
                _State = Track.BallSoundType.LAUNCH;
            } else if (_State == Track.BallSoundType.LOOP_WOOD && AudioState == Track.BallSoundType.LAUNCH && GetComponent<AudioSource>().clip != null &&
                Time.time - m_LaunchBallTime < GetComponent<AudioSource>().clip.length / GetComponent<AudioSource>().pitch) {
                return;
            }
            AudioState = _State;
            m_LastAudioTime = Time.time;
        }
        else if (GetComponent<AudioSource>().clip != null && Time.time - m_LastAudioTime >= GetComponent<AudioSource>().clip.length
            && AudioState != Track.BallSoundType.LOOP_WOOD && AudioState != Track.BallSoundType.LOOP_PLASTIC){
            // Reached for a repeated one-shot state once its clip length has passed since the last
            // switch; loop states never restart here.
            AudioState = _State;
            m_LastAudioTime = Time.time;
        }
        m_ActualAudioSwitch = false;
    }
    
    /// <summary>
    /// Angle from _B to _A in the horizontal plane, kept in the 0 to 360 degree range.
    /// </summary>
    private float GetAngle(Vector3 _A, Vector3 _B) {
        float a = GetAngle(_A);
        float b = GetAngle(_B);
        return Mathf.Repeat((a - b), 360);
    }

    /// <summary>
    /// Acos of x gives 0 to 180 degrees, and a negative z moves the angle to the other half; for
    /// example, (0,0,-1) gives 270.
    /// </summary>
    private float GetAngle(Vector3 _V) {
        Vector2 v = new Vector2(_V.x, _V.z);
        v.Normalize();
        float d = Mathf.Rad2Deg * Mathf.Asin(v.y);
        float a = Mathf.Rad2Deg * Mathf.Acos(v.x);
        if (d < 0) {
            a = 360 - a;
        }
        float av = Mathf.Repeat(a, 360);
        return av;
    }
}
