/*
 * Merges the fast and slow wheel-speed track lists for one roulette and ball type into a single
 * list of descriptors sorted by animation duration. GetTrack then either picks any descriptor by
 * modulo or, given a duration range in milliseconds, picks among the tracks that fit. In the
 * second case it records the leftover time as FreeSpinDuration.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackListStore
{
    public class TrackDesc
    {
        public TrackDesc()
        {

        }

        public WheelSpeed   WheelSpeed      { get; set; }
        public float        WheelStartSpeed { get; set; }

        public Track        Track           { get; set; }
        
        /// <summary>
        /// Taken from the track's start key, not from the TrackList's stored StartBallPoint.
        /// </summary>
        public Vector3 StartBallPoint       { get { return Track.BallKeys[ Track.TrackEdit.StartKey ].Position; } }
        public float StartWheelAngle   { get { return Track.WheelKeys[ Track.TrackEdit.StartKey ].Angle; } }

        public float        FreeSpinDuration { get; set; }
    }

    private TrackList m_Fast;
    private TrackList m_Slow;
    private List<TrackDesc> m_Tracks = new List<TrackDesc>();
    
    public TrackListStore( RouletteType _Type, BallType _Ball )
    {
        m_Fast = new TrackList( false, _Type, _Ball, WheelSpeed.FAST );
        m_Slow = new TrackList( false, _Type, _Ball, WheelSpeed.SLOW );

        foreach (Track track in m_Fast.Tracks)
        {
            m_Tracks.Add( new TrackDesc() 
            { 
                WheelSpeed      = WheelSpeed.FAST, 
                Track           = track, 
                WheelStartSpeed = m_Fast.StartWheelSpeed 
            } );
        }

        foreach( Track track in m_Slow.Tracks )
        {
            m_Tracks.Add(new TrackDesc() 
            { 
                WheelSpeed      = WheelSpeed.SLOW, 
                Track           = track,
                WheelStartSpeed = m_Slow.StartWheelSpeed 
            });
        }

        // Ascending duration order lets GetTrack stop scanning at the first track that reaches
        // _Max.
        m_Tracks.Sort( CompareTracks );
    }

    public TrackDesc GetTrack( int _Magic, float _Min = -1f, float _Max = -1f )
    {
        _Min /= 1000;   // To Seconds
        _Max /= 1000;   // To Second

        int first = -1;
        int last = -1;
        int I = 0;
        // A negative minimum or a non-positive maximum, as with the defaults, skips range
        // matching.
        bool noMinMax = _Min < 0 || _Max <= 0;
        if (noMinMax)
        {
            TrackDesc track = (m_Tracks.Count == 0 ? null : m_Tracks[ _Magic % m_Tracks.Count ] );
            if (track != null)
            {
                track.FreeSpinDuration = 0.0f;
            }
            return track;
        }

        // first is the first track inside [min, max], and last is the last track shorter than max.
        // For example, durations of 3, 4, 5 and 6 s with a range of 4000-5500 ms give first 1 and
        // last 2.
        foreach (TrackDesc track in m_Tracks)
        {
            if (first == -1 && track.Track.AnimationDuration >= _Min && track.Track.AnimationDuration <= _Max)
            {
                first = I;
            }
            if (track.Track.AnimationDuration < _Max)
            {
                last = I;
            }
            else
            {
                break;
            }
            ++I;
        }

        if (first == -1 || last == -1)
        {
            Print.LogError(string.Format("Couldn't find track, magic: {0}, min: {1}, max: {2}", _Magic, _Min, _Max));
            
            TrackDesc track = (m_Tracks.Count == 0 ? null : m_Tracks[ _Magic % m_Tracks.Count ] );
            if (track != null)
            {
                track.FreeSpinDuration = 0.0f;
            }
            
            return track;
        }

        // Continuing the example, magic 7 picks index 1 + 7 % 2 = 2, the 5 s track, with 0.5 s of
        // free spin.
        TrackDesc trackDesc = m_Tracks[first + (_Magic % (last - first + 1))];
        // Written on the shared descriptor, so a later call returning the same track overwrites
        // it.
        trackDesc.FreeSpinDuration = _Max - trackDesc.Track.AnimationDuration;

        return trackDesc;
    }

    private static int CompareTracks( TrackDesc _Track1, TrackDesc _Track2 )
    {
        float d1 = _Track1.Track.AnimationDuration;
        float d2 = _Track2.Track.AnimationDuration;

        // Durations within float tolerance compare equal; otherwise the shorter track sorts first.
        if ( Mathf.Approximately( d1, d2 ) )
        {
            return 0;
        }

        return d1 < d2 ? -1 : 1;
    }
}
