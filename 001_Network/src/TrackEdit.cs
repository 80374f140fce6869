/*
 * Start and end key indices bounding a Track's playback window.
 */
using UnityEngine;

public class TrackEdit
{
    public int      StartKey;
    public int      EndKey;

    public TrackEdit( int _StartKey, int _EndKey )
    {
        StartKey = _StartKey;
        EndKey = _EndKey;
    }
}
