/*
 * Rotates the wheel transform about its y axis from a time value. It uses either a constant spin
 * from a start angle or, once a track is set and its drop time is reached, that track's
 * wheel-angle curve. Play sets the timing base (drop and loop times) and the track, Sample moves
 * the wheel to a given time while it is not free, and Stop frees it so Update keeps sampling from
 * real time. Track, speed, direction and ball data come through WheelSampler, which Awake points
 * at this object. Update also measures the wheel's angular velocity each frame.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/Wheel")]
public class Wheel : MonoBehaviour, IWheelSampler, ISample
{
    /// <summary>
    /// 38 entries, returned by GetCells for American tables; an entry's index is what
    /// GetNumberIndexByCellType returns for that cell.
    /// </summary>
    private static CellType[] WheelType38 = new CellType[]{
        CellType.Number1,  CellType.Number13, CellType.Number36, CellType.Number24, CellType.Number3,  CellType.Number15,
        CellType.Number34, CellType.Number22, CellType.Number5,  CellType.Number17, CellType.Number32, CellType.Number20,
        CellType.Number7,  CellType.Number11, CellType.Number30, CellType.Number26, CellType.Number9,  CellType.Number28,
        CellType.Number0,  CellType.Number2,  CellType.Number14, CellType.Number35, CellType.Number23, CellType.Number4,
        CellType.Number16, CellType.Number33, CellType.Number21, CellType.Number6,  CellType.Number18, CellType.Number31,
        CellType.Number19, CellType.Number8,  CellType.Number12, CellType.Number29, CellType.Number25, CellType.Number10,
        CellType.Number27, CellType.Number00
        };

    /// <summary>
    /// 37 entries, returned by GetCells for French and European tables.
    /// </summary>
    public static CellType[] WheelType37 = new CellType[]{
        CellType.Number23, CellType.Number8,  CellType.Number30, CellType.Number11, CellType.Number36, CellType.Number13,
        CellType.Number27, CellType.Number6,  CellType.Number34, CellType.Number17, CellType.Number25, CellType.Number2,
        CellType.Number21, CellType.Number4,  CellType.Number19, CellType.Number15, CellType.Number32, CellType.Number0,
        CellType.Number26, CellType.Number3,  CellType.Number35, CellType.Number12, CellType.Number28, CellType.Number7,
        CellType.Number29, CellType.Number18, CellType.Number22, CellType.Number9,  CellType.Number31, CellType.Number14,
        CellType.Number20, CellType.Number1,  CellType.Number33, CellType.Number16, CellType.Number24, CellType.Number5,
        CellType.Number10
        };

    /// <summary>
    /// Time from which InnerSample measures offset; with a track, a non-negative offset switches
    /// the wheel to the track curve.
    /// </summary>
    private float m_DropTime;
    /// <summary>
    /// Base time of the constant spin before the drop when a track is set.
    /// </summary>
    private float m_LoopTime;
    /// <summary>
    /// Last sampled time while the wheel is driven; after Stop it is the real-time origin, so
    /// Time.time minus it continues from the stop time.
    /// </summary>
    private float m_CurrTime;
    /// <summary>
    /// Set by Stop and cleared by Play; while it is set, Sample is ignored and Update drives the
    /// wheel.
    /// </summary>
    private bool m_Free;
    private float m_PrevRotationY;
    private TrackListStore.TrackDesc m_Track;
    private Roulette m_Roulette;

    private void Awake()
    {
        m_Roulette = (Roulette)FindObjectOfType(typeof(Roulette));
        WheelSampler = this;
    }

    private void Update()
    {
        UpdateW();
        // After Stop, keeps turning the wheel along the track. Example: Stop(5) at Time.time 100
        // sets m_CurrTime to 95, so one second later the wheel is sampled at 6.
        if (m_Free && m_Track != null)
            {
            InnerSample(Time.time - m_CurrTime);
            }
    }

    private void UpdateW()
    {
        // Shortest signed difference of the Euler angles, so a wrap from 359 to 1 degree gives
        // +2 rather than a jump.
        float dY = Mathf.DeltaAngle(m_PrevRotationY, transform.eulerAngles.y);
        m_PrevRotationY = transform.eulerAngles.y;
        // Degrees per second. Example: 2 degrees in a 0.02 s frame gives 100; a zero deltaTime
        // gives an infinite or NaN value.
        WorldAngularVelocity = dY / Time.deltaTime;
    }


    public TrackListStore.TrackDesc CurrentTrack
    {
        get
        {
            return m_Roulette.CurrentTrackDesc;
        }
    }

    public bool TrackReverse
    {
        get
        {
            return m_Roulette.TrackReverse;
        }
    }

    public Ball Ball
    {
        get
        {
            return m_Roulette.Ball;
        }
    }

    public float WorldAngularVelocity
    {
        get;
        private set;
    }

    /// <summary>
    /// Source of CurrentTrack, TrackReverse and Ball for Play and InnerSample. Awake sets it to
    /// this object, whose properties forward to Roulette, and it can be replaced from outside.
    /// </summary>
    public IWheelSampler WheelSampler
    {
        get;
        set;
    }

    /// <summary>
    /// Linear search that returns the first index holding _Cell, or -1 if it is absent; a null
    /// array, as GetCells returns for other types, throws.
    /// </summary>
    public static int GetNumberIndexByCellType(CellType[] _WhellCells, CellType _Cell)
    {
        for(int i = 0 ; i < _WhellCells.Length ; ++i)
        {
            if( _WhellCells[i] == _Cell )
            {
                return i;
            }
        }

        return -1;
    }

    public static CellType[] GetCells(RouletteType _Type)
    {
        switch(_Type)
        {
        case RouletteType.American:
            return WheelType38;
        case RouletteType.French:
        case RouletteType.European:
            return WheelType37;
        default:
            return null;
        }
    }

    /// <summary>
    /// When no track was active, offset is how far past the drop the previous free spin had run,
    /// and the new base times are shifted by it so the angle carries on. Example without a track:
    /// m_CurrTime 10 and m_DropTime 4 give offset 6; Play(20, null) sets m_DropTime to 14, so
    /// sampling at 20 again uses offset 6 and the same angle.
    /// </summary>
    public void Play(float _BeginTime, TrackListStore.TrackDesc _Track, float _Angle)
    {
        if (m_Track == null)
            {
            float offset = (m_CurrTime-m_DropTime);
            if (_Track != null)
                {
                // With a new track, the loop base is shifted instead, so the pre-drop formula at
                // _BeginTime gives the angle the free spin had, provided CurrentTrack's speed and
                // start angle are unchanged; the drop time now comes from the ball.
                m_LoopTime = _BeginTime - offset;
                m_DropTime = WheelSampler.Ball.DropTime;
                }
            else
                {
                m_DropTime = _BeginTime - offset;
                }
            }
        else
            {
            m_DropTime = _BeginTime;
            }

        m_Free = false;
        m_Track = _Track;
        m_CurrTime = _BeginTime;

        // Resets the orientation to a -90 degree turn about x; InnerSample later replaces only the
        // y Euler angle and keeps the other two.
        transform.rotation = Quaternion.identity;
        transform.Rotate(-90.0f, 0, 0);
    }

    /// <summary>
    /// Frees the wheel and poses it at _EndTime; m_CurrTime becomes the real-time origin Update
    /// uses to continue from there.
    /// </summary>
    public void Stop(float _EndTime)
    {
        m_CurrTime = Time.time - _EndTime;
        m_Free = true;
        if (m_Track != null)
            {
            InnerSample(_EndTime);
            }
    }



    public void PlaySound()
    {
        m_Roulette.SoundStore.PlaySfx2D("StartSpoin", -1.0f, false);
    }

    /// <summary>
    /// Ignored after Stop until Play is called again.
    /// </summary>
    public void Sample(float _Time)
    {
        if (m_Free)
        {
            return;
        }
        m_CurrTime = _Time;
        InnerSample(_Time);
    }

    private void InnerSample(float _Time)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // returns instead of touching a destroyed transform.
        if (this == null || transform == null)
        {
            return;
        }

        float offset = _Time-m_DropTime;
        if (m_Track != null)
            {
            // After the drop, the angle is the spin built up from m_LoopTime to the drop at
            // CurrentTrack's speed, plus m_Track's wheel-angle curve at offset. Speeds are
            // multiplied by 57.29578, the value of Mathf.Rad2Deg.
            if (offset >= 0.0f)
                {
                Vector3 e = transform.eulerAngles;
                e.y = WheelSampler.CurrentTrack.WheelStartSpeed * 57.29578f * (m_DropTime - m_LoopTime)
                    + m_Track.Track.ApproximateWhellAngle(offset);

                // Negating y mirrors the whole angle, start angle included.
                if (WheelSampler.TrackReverse)
                {
                    e.y = -e.y;
                }
                transform.eulerAngles = e;

                }
            else
                {
                // Before the drop, the wheel turns at the constant start speed from
                // StartWheelAngle, counted from m_LoopTime.
                Vector3 e = transform.eulerAngles;
                e.y = WheelSampler.CurrentTrack.WheelStartSpeed * 57.29578f * (_Time - m_LoopTime)
                    + WheelSampler.CurrentTrack.StartWheelAngle;

                if (WheelSampler.TrackReverse)
                {
                    e.y = -e.y;
                }
                transform.eulerAngles = e;

                }
            }
        else
            {
            // Without a track, the constant spin is counted from m_DropTime, so a negative offset
            // places the wheel behind StartWheelAngle.
            Vector3 e = transform.eulerAngles;
            e.y = WheelSampler.CurrentTrack.WheelStartSpeed * 57.29578f * offset + WheelSampler.CurrentTrack.StartWheelAngle;
            if (WheelSampler.TrackReverse)
            {
                e.y = -e.y;
            }
            transform.eulerAngles = e;
            }
    }
}
