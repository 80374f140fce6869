/*
 * Holds one recorded roulette spin as ball keys (position, rotation, sound, volume) and wheel
 * angle keys, plus a TrackEdit window of start and end key indices that all lookups respect. Every
 * query first shifts its time by the start key's time, so time zero is the window start, and it
 * stops interpolating at the end key. Before Optimize runs, queries scan the keys for the
 * bracketing pair. Afterwards the keys sit at fixed 1/60 s steps from zero, so the pair is found
 * by index. SaveToFile optimizes the track and writes a versioned binary record, which
 * LoadFromFile reads back; LoadFromFile also accepts records without the header.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;

public class Track
{
    /// <summary>
    /// One ball sample. Sound and Volume are read as step values and are not interpolated.
    /// </summary>
    public struct BallAnimKey
    {
        public float            Time;
        public Vector3          Position;
        public Quaternion       Rotation;
        public BallSoundType    Sound;
        public float            Volume;

        public BallAnimKey(float _Time, Vector3 _Position, Quaternion _Rotation, BallSoundType _Sound, float _Volume)
        {
            Time        = _Time;
            Position    = _Position;
            Rotation    = _Rotation;
            Sound       = _Sound;
            Volume      = _Volume;
        }
    }

    /// <summary>
    /// Angle is in degrees, as the 360 wrap and the radians-to-degrees factor in
    /// ApproximateWhellAngle show.
    /// </summary>
    public struct WheelAnimKey
    {
        public float            Time;
        public float            Angle;

        public WheelAnimKey(float _Time, float _Angle)
        {
            Time = _Time;
            Angle = _Angle;
        }
    }

    public enum BallSoundType                       
    {
        NONE            = 0,
        METAL_STRIKE    = 1,
        WOOD_STRIKE     = 2,
        FINAL_STRIKE    = 3,
        STRIKE_OUT      = 4,
        DOT             = 5,
        LOOP_WOOD       = 6,
        LOOP_PLASTIC    = 7,
        LOOP_OUT        = 8,
        IDLE            = 9,
        LAUNCH          = 10
    }

    /// <summary>
    /// Written after the signature. LoadFromFile reads start/end keys only from version 3 and
    /// quaternions only from version 4.
    /// </summary>
    private int TRACK_DATA_VERRSTION = 4;
    /// <summary>
    /// Header written before the version. A record whose leading values don't match it is read as
    /// headerless.
    /// </summary>
    private int[] TRACK_VERSION_SUPPORT_SIGNATURE = new int[] { 2, 38, 38 };

    /// <summary>
    /// Last optimized frame whose volume was returned, so ApproximateBallVolume reports each frame
    /// only once.
    /// </summary>
    private int m_LastVolumeFrame = -1;

    public Track()
    {
        BallKeys = new List<BallAnimKey>();
        WheelKeys = new List<WheelAnimKey>();
        // Lookups index both key lists through this window, so each list needs at least one key
        // before any query.
        TrackEdit = new TrackEdit(0 , 0);
    }

    public Track(BinaryReader _reader) : this ()
    {
        LoadFromFile(_reader);
    }

    /// <summary>
    /// Sampling rate of optimized keys. Key i then sits at i/60 s, which the index lookups rely on.
    /// </summary>
    public float FPS { get { return (float)60; } }

    public int WinZone          { get; set; }

    public List<BallAnimKey> BallKeys     { get; set; }

    public List<WheelAnimKey> WheelKeys    { get; set; }

    public float LastWheelSpeed { get; set; }

    public bool Optimized { get; private set; }

    public TrackEdit TrackEdit { get; private set; }

    /// <summary>
    /// Uses the later of the ball and wheel times at each window edge, floored at zero. For
    /// example, ends of 5.0 and 4.8 with starts of 1.0 and 0.9 give 5.0 - 1.0 = 4.0 s.
    /// </summary>
    public float AnimationDuration
    {
        get
        {
            float EndTime       = Mathf.Max( BallKeys[TrackEdit.EndKey].Time , WheelKeys[TrackEdit.EndKey].Time);
            float StartTime     = Mathf.Max( BallKeys[TrackEdit.StartKey].Time, WheelKeys[TrackEdit.StartKey].Time );
            return Mathf.Max(0, EndTime - StartTime);
        }
    }

    public float OriginDuration
    {
        get 
        { 
            // Full recorded length, ignoring the TrackEdit window.
            return Mathf.Max(BallKeys[BallKeys.Count - 1].Time, WheelKeys[WheelKeys.Count - 1].Time);
        }
    }

    public int LastKeyIndex
    {
        get
        {
            // Highest index valid in both lists; for example, 300 ball keys and 280 wheel keys
            // give 279.
            return Mathf.Min(BallKeys.Count - 1, WheelKeys.Count - 1);
        }
    }
    
    public void SaveToFile(BinaryWriter _writer)
    {
        // Optimizing first means every saved record holds resampled keys and a true Optimized
        // flag.
        Optimize();

        foreach(int sig in TRACK_VERSION_SUPPORT_SIGNATURE)
        {
            _writer.Write(sig);
        }

        _writer.Write(TRACK_DATA_VERRSTION);
        
        _writer.Write(TrackEdit.StartKey);
        _writer.Write(TrackEdit.EndKey);
        _writer.Write(Optimized);
        _writer.Write(WinZone);

        // Each ball key is ten 4-byte values: time, position, rotation, sound as an int, and
        // volume. The field order must match LoadFromFile.
        _writer.Write(BallKeys.Count);
        foreach (BallAnimKey ballKey in BallKeys)
        {
            _writer.Write(ballKey.Time);

            _writer.Write(ballKey.Position.x);
            _writer.Write(ballKey.Position.y);
            _writer.Write(ballKey.Position.z);

            _writer.Write(ballKey.Rotation.x);
            _writer.Write(ballKey.Rotation.y);
            _writer.Write(ballKey.Rotation.z);
            _writer.Write(ballKey.Rotation.w);

            _writer.Write((int)ballKey.Sound);
            _writer.Write(ballKey.Volume);
        }
        _writer.Write(WheelKeys.Count);
        foreach( WheelAnimKey whellKey in WheelKeys )
        {
            _writer.Write(whellKey.Time);
            _writer.Write(whellKey.Angle);
        }
        _writer.Write(LastWheelSpeed);
    }

    public void LoadFromFile(BinaryReader _reader)
    {
        // oldVersion ends true only when every signature value matches. A mismatch rewinds the
        // stream to where the record began and leaves version at -1.
        bool oldVersion = true;
        long originalPosition = _reader.BaseStream.Position;
        foreach(int sig in TRACK_VERSION_SUPPORT_SIGNATURE)
        {
            if( _reader.PeekChar() != sig )
            {
                oldVersion = false;
                _reader.BaseStream.Seek(originalPosition, SeekOrigin.Begin);
                break;
            }

            _reader.ReadInt32();
        }

        // -1 fails both checks below, so a headerless record has no start/end keys and no
        // rotations.
        int version = -1;
        if( oldVersion )
        {
            version = _reader.ReadInt32();
        }

        bool hasStartEndKeys = version >= 3;
        bool bHaveQuat = version >= 4;

        if ( hasStartEndKeys )
        {
            TrackEdit.StartKey      = _reader.ReadInt32();
            TrackEdit.EndKey        = _reader.ReadInt32();
        }

        Optimized                   = _reader.ReadBoolean();
        WinZone                     = _reader.ReadInt32();

        int ballKeysCount = _reader.ReadInt32();
        BallKeys = new List<BallAnimKey>();
        for (int i = 0; i < ballKeysCount; ++i)
        {
            // Without rotations (before version 4) each key gets the identity rotation. The
            // argument order follows the read order of SaveToFile's fields.
            BallKeys.Add(new BallAnimKey(
                                                        _reader.ReadSingle(), 
                                                        new Vector3(
                                                                    _reader.ReadSingle(), 
                                                                    _reader.ReadSingle(), 
                                                                    _reader.ReadSingle()
                                                                    ),
                                                        bHaveQuat ? new Quaternion(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle()) : Quaternion.identity,
                                                        (BallSoundType)_reader.ReadInt32(),
                                                        _reader.ReadSingle()
                                                        ));
        }

        int wheelKeysCount = _reader.ReadInt32();
        WheelKeys = new List<WheelAnimKey>();
        for (int i = 0; i < wheelKeysCount; ++i)
        {
            WheelKeys.Add(new WheelAnimKey(_reader.ReadSingle(), _reader.ReadSingle()));
        }

        LastWheelSpeed              = _reader.ReadSingle();

        // Headerless records span the whole track. This waits until both lists are loaded because
        // LastKeyIndex reads their counts.
        if( !hasStartEndKeys )
        {
            TrackEdit.StartKey = 0;
            TrackEdit.EndKey = LastKeyIndex;
        }
    }

    public void Optimize()
    {
        // Runs only once; later calls leave the keys and the window unchanged.
        if ( Optimized )
        {
            return;
        }

        // The window edges are kept as fractions of the last index and mapped onto the new key
        // count at the end. For example, StartKey 33 of 99 becomes 0.333, and with 301 new keys
        // (last index 300) it maps back to 100.
        float startRelative = ((float)TrackEdit.StartKey / (float)LastKeyIndex);
        float endRelative   = ((float)TrackEdit.EndKey / (float)LastKeyIndex);
        // Zeroing StartKey makes FixBallTime and FixWheelTime offset by the first key's time
        // during sampling.
        TrackEdit.StartKey  = 0;

        if (BallKeys != null && BallKeys.Count > 0)
        {
            List<BallAnimKey> optBallKeys = new List<BallAnimKey>();
            TrackEdit.EndKey = BallKeys.Count - 1;
            float frameTime = 1.0f / FPS;

            // The loop samples while still in raw mode (Optimized is false), so the approximations
            // search the original keys. Times pass through FixBallTime, so the window is first
            // widened to cover every key.
            for (float t = 0; t <= BallKeys[BallKeys.Count - 1].Time; t += frameTime)
            {
                optBallKeys.Add(new BallAnimKey(t, ApproximateBallPosition(t), ApproximateBallRotation(t), GetBallSound(t), ApproximateBallVolume(t)));
            }

            BallKeys = optBallKeys;
        }

        if (WheelKeys != null && WheelKeys.Count > 0)
        {
            List<WheelAnimKey> optWheelKeys = new List<WheelAnimKey>();
            // The same widening is applied to the wheel list. The ball keys are already replaced
            // here, but ApproximateWhellAngle reads only WheelKeys, which are still raw.
            TrackEdit.EndKey = WheelKeys.Count - 1;

            float frameTime = 1.0f / FPS;

            // Optimized is still false, so ApproximateWhellAngle scans the raw wheel keys.
            for (float t = 0; t <= WheelKeys[WheelKeys.Count-1].Time; t += frameTime)
            {
                optWheelKeys.Add(new WheelAnimKey(t, ApproximateWhellAngle(t)));
            }

            WheelKeys = optWheelKeys;
        }

        // Clamping keeps the edges valid when rounding or a shorter list would overshoot.
        TrackEdit.StartKey = Mathf.Clamp(Mathf.RoundToInt( LastKeyIndex * startRelative ) , 0, LastKeyIndex);
        TrackEdit.EndKey   = Mathf.Clamp(Mathf.RoundToInt( LastKeyIndex * endRelative ) , 0, LastKeyIndex);
        Optimized = true;
    }

    public bool IsCompleteBallAnim( float _time )
    {
        _time = FixBallTime(_time);
        // Compares against the end key's absolute time after the shift. For example, with the
        // start key at 1.0 s and the end key at 4.0 s, the animation completes at _time 3.0.
        return _time >= BallKeys[TrackEdit.EndKey].Time;
    }

    public Vector3 ApproximateBallVelocity(float _time)
    {
        _time = FixBallTime(_time);

        // At or past the end key, or with no bracketing pair, the ball counts as stopped.
        if ( _time < BallKeys[TrackEdit.EndKey].Time )
        {
            if (!Optimized)
            {
                // Raw mode finds the first pair with prev.Time <= t < curr.Time and returns the
                // difference in positions divided by that gap.
                for (int i = 1; i < BallKeys.Count; ++i)
                {
                    BallAnimKey prevFrame = BallKeys[i - 1];
                    BallAnimKey currFrame = BallKeys[i];

                    if (currFrame.Time > _time && _time >= prevFrame.Time)
                    {
                        float deltaTime = currFrame.Time - prevFrame.Time;
                        // Duplicate key times would divide by zero, so such a gap gives zero
                        // velocity.
                        if (Mathf.Approximately(deltaTime, 0.0f))
                        {
                            return Vector3.zero;
                        }
                        else
                        {
                            return ((currFrame.Position - prevFrame.Position) * (1.0f / deltaTime));
                        }
                    }
                }
            }
            else
            {
                // Optimized keys are 1/60 s apart from zero, so the pair is key floor(t * 60) and
                // the next one. For example, t = 0.5 uses keys 30 and 31.
                int frame = Mathf.FloorToInt(_time * FPS);
                if ( frame >= 0 && frame < BallKeys.Count - 1)
                {
                    BallAnimKey prevFrame = BallKeys[frame];
                    BallAnimKey currFrame = BallKeys[frame + 1];
                    float deltaTime = currFrame.Time - prevFrame.Time;
                    if (Mathf.Approximately(deltaTime, 0.0f))
                    {
                        return Vector3.zero;
                    }
                    else
                    {
                        return ((currFrame.Position - prevFrame.Position) * (1.0f / deltaTime));
                    }
                }
            }
        }

        return Vector3.zero;
    }

    public Quaternion ApproximateBallRotation(float _time)
    {
            _time = FixBallTime(_time);

            if (_time < BallKeys[TrackEdit.EndKey].Time)
            {
                if (!Optimized)
                {
                    for (int i = 1; i < BallKeys.Count; ++i)
                    {
                        BallAnimKey prevFrame = BallKeys[i - 1];
                        BallAnimKey currFrame = BallKeys[i];

                        if (currFrame.Time > _time && _time >= prevFrame.Time)
                        {
                            float lerpVal = (_time - prevFrame.Time) / (currFrame.Time - prevFrame.Time);
                            return Quaternion.Lerp(prevFrame.Rotation, currFrame.Rotation, lerpVal);
                        }
                    }
                }
                else
                {
                    int frame = Mathf.FloorToInt(_time * FPS);
                    if (frame >= 0 && frame < BallKeys.Count - 1)
                    {
                        BallAnimKey prevFrame = BallKeys[frame];
                        BallAnimKey currFrame = BallKeys[frame + 1];
                        float lerpVal = (_time - prevFrame.Time) / (currFrame.Time - prevFrame.Time);
                        return Quaternion.Lerp(prevFrame.Rotation, currFrame.Rotation, lerpVal);
                    }
                }
            }

            // Past the window, or with no bracketing pair, the rotation holds at the end key.
            return BallKeys[TrackEdit.EndKey].Rotation;
    }

    public Vector3 ApproximateBallPosition(float _time)
    {
        _time = FixBallTime(_time);

        if (_time < BallKeys[TrackEdit.EndKey].Time)
        {

            if (!Optimized)
            {
                for (int i = 1; i < BallKeys.Count; ++i)
                {
                    BallAnimKey prevFrame = BallKeys[i - 1];
                    BallAnimKey currFrame = BallKeys[i];

                    if (currFrame.Time > _time && _time >= prevFrame.Time)
                    {
                        float lerpVal = (_time - prevFrame.Time) / (currFrame.Time - prevFrame.Time);
                        return Vector3.Lerp(prevFrame.Position, currFrame.Position, lerpVal);
                    }
                }
            }
            else
            {
                int frame = Mathf.FloorToInt(_time * FPS);
                if( frame >= 0 && frame < BallKeys.Count - 1)
                {
                    BallAnimKey prevFrame = BallKeys[frame];
                    BallAnimKey currFrame = BallKeys[frame + 1];
                    float lerpVal = (_time - prevFrame.Time) / (currFrame.Time - prevFrame.Time);
                    return Vector3.Lerp(prevFrame.Position, currFrame.Position, lerpVal);
                }
            }
        }

        // After the end key, or with no bracketing pair, the ball rests at the end key's position.
        return BallKeys[ TrackEdit.EndKey ].Position;
    }

    public float ApproximateBallVolume(float _time)
    {

        _time = FixBallTime(_time);

        if (_time < BallKeys[TrackEdit.EndKey].Time)
        {
            if (!Optimized)
            {
                for (int i = 1; i < BallKeys.Count; ++i)
                {
                    BallAnimKey prevFrame = BallKeys[i - 1];
                    BallAnimKey currFrame = BallKeys[i];

                    if (currFrame.Time > _time && _time >= prevFrame.Time)
                    {                       
                        // Volume steps: the whole gap takes the later key's value, not a blend.
                        return currFrame.Volume;
                    }
                }
            }
            else
            {
                // Each optimized frame reports its volume once, and another call landing in the
                // same frame gets -1. For example, t = 0.50 and t = 0.51 both hit frame 30, so the
                // second call returns -1.
                int frame = Mathf.FloorToInt(_time * FPS);
                if (frame >= 0 && frame < BallKeys.Count - 1 && frame != m_LastVolumeFrame )
                {
                    BallAnimKey currFrame = BallKeys[frame];
                    m_LastVolumeFrame = frame;
                    return currFrame.Volume;
                }
                else
                {
                    // -1 also covers a frame outside the key range.
                    return -1;
                }
            }
        }

        // Past the end key, and in raw mode when no pair brackets the time, the volume is 0.
        return (0);
    }

    public BallSoundType GetBallSound(float _time)
    {
        _time = FixBallTime(_time);

        if (_time < BallKeys[TrackEdit.EndKey].Time)
        {
            if (!Optimized)
            {
                for (int i = 1; i < BallKeys.Count; ++i)
                {
                    BallAnimKey prevFrame = BallKeys[i - 1];
                    BallAnimKey currFrame = BallKeys[i];

                    if (currFrame.Time > _time && _time >= prevFrame.Time)
                    {
                        // Raw mode takes the later key's sound, while optimized mode below takes
                        // the key at or before the time, so the two modes can differ by one key.
                        return currFrame.Sound;
                    }
                }
            }
            else
            {
                int frame = Mathf.FloorToInt(_time * FPS);
                if (frame >= 0 && frame < BallKeys.Count - 1)
                {
                    BallAnimKey currFrame = BallKeys[frame];
                    return currFrame.Sound;
                }
            }
        }

        return BallSoundType.NONE;
    }

    public bool IsCompleteWheelAnim( float _time )
    {
        _time = FixWheelTime(_time);
        // Unlike IsCompleteBallAnim, this tests the last wheel key rather than the window's end
        // key.
        return _time >= WheelKeys[WheelKeys.Count - 1].Time;
    }

    public float ApproximateWhellAngle( float _time )
    {
        _time = FixWheelTime(_time);

        if (_time < WheelKeys[TrackEdit.EndKey].Time)
        {
            if (!Optimized)
            {
                for (int i = 1; i < WheelKeys.Count; ++i)
                {
                    WheelAnimKey prevFrame = WheelKeys[i - 1];
                    WheelAnimKey currFrame = WheelKeys[i];

                    if (_time >= prevFrame.Time && currFrame.Time > _time)
                    {
                        float lerpVal = (_time - prevFrame.Time) / (currFrame.Time - prevFrame.Time);
                        // A drop in angle is taken as a wrap past 360, so the lerp keeps turning
                        // forward. For example, 350 to 10 at the halfway point gives 360.
                        if (currFrame.Angle >= prevFrame.Angle)
                        {
                            return Mathf.Lerp(prevFrame.Angle, currFrame.Angle, lerpVal);
                        }
                        else
                        {
                            return Mathf.Lerp(prevFrame.Angle, currFrame.Angle + 360.0f, lerpVal);
                        }
                    }
                }
            }
            else
            {
                int frame = Mathf.FloorToInt(_time * FPS);
                if ( frame >= 0 && frame < WheelKeys.Count - 1 )
                {
                    WheelAnimKey prevFrame = WheelKeys[frame];
                    WheelAnimKey currFrame = WheelKeys[frame + 1];

                    float lerpVal = (_time - prevFrame.Time) / (currFrame.Time - prevFrame.Time);
                    if (currFrame.Angle >= prevFrame.Angle)
                    {
                        return Mathf.Lerp(prevFrame.Angle, currFrame.Angle, lerpVal);
                    }
                    else
                    {
                        return Mathf.Lerp(prevFrame.Angle, currFrame.Angle + 360.0f, lerpVal);
                    }
                }
            }
        }

        WheelAnimKey lastFrame = WheelKeys[ TrackEdit.EndKey ];
        // Beyond the end key the angle is extrapolated at LastWheelSpeed, converted at 57.29578
        // degrees per radian, treating the speed as radians per second. For example, a speed of 1
        // at 2 s past the key adds about 114.6.
        return lastFrame.Angle + (57.29578f) * (LastWheelSpeed) * (_time - lastFrame.Time);
    }

    private float FixBallTime( float _Time )
    {
        // Turns window-relative time into absolute key time. For example, a start key at 1.5 s
        // with _Time 0 gives 1.5.
        return _Time + BallKeys[TrackEdit.StartKey].Time;
    }

    private float FixWheelTime( float _Time )
    {
        // Same shift for the wheel keys, using the same StartKey index.
        return _Time + WheelKeys[TrackEdit.StartKey].Time;
    }
}
