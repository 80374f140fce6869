/*
 * Loads, keeps and saves every recorded track for one combination of roulette type, ball and wheel
 * speed, with the file name built by GetListFileName. When persistent, data comes from a .bytes
 * file under the Tracks folder of Application.dataPath; otherwise it comes from an asset bundle
 * asset of that name. The record holds the start ball point, the start wheel speed and a track
 * count, followed by each Track's own binary record. The constructor and SaveTracks read and write
 * these in the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class TrackList
{
    public TrackList(bool _Persistent, RouletteType _Type, BallType _Ball, WheelSpeed _WheelSpeed)
    {
        Type = _Type;
        Ball = _Ball;
        WheelSpeed = _WheelSpeed;
        Tracks = new List<Track>();

        try
        {
            using (BinaryReader reader = GetReader(_Persistent, _Type, _Ball, _WheelSpeed))
            {
                StartBallPoint = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                StartWheelSpeed = reader.ReadSingle();

                int size = reader.ReadInt32();
                for (int I = 0; I < size; ++I)
                {
                    Tracks.Add(new Track(reader));                 
                }
            }
        }
        catch (Exception e)
        {
            // Any read failure logs the error and leaves no tracks rather than a partial list.
            // This includes a null reader from GetReader, which makes the first read throw.
            Print.LogError(e.ToString());
            Tracks = new List<Track>();
        }
    }

    public List<Track> Tracks { get; private set; }

    public Vector3 StartBallPoint { get; set; }

    public float StartWheelSpeed { get; set; }

    private RouletteType Type { get; set; }

    private BallType Ball { get; set; }

    private WheelSpeed WheelSpeed { get; set; }

    public bool SaveTracks( bool _Persistent)
    {
        try
        {
            // Non-persistent saves use this bare name, so the file is written relative to the
            // process's working directory.
            string fileName = TrackList.GetListFileName( Type, Ball, WheelSpeed) + ".bytes";  

            if ( _Persistent )
            {
                string persistentDir = System.IO.Path.Combine(Application.dataPath, "Tracks");

                if (!System.IO.Directory.Exists(persistentDir))
                {
                    System.IO.Directory.CreateDirectory(persistentDir);
                }
                
                fileName = System.IO.Path.Combine(persistentDir, fileName);
            }

            // FileMode.Create overwrites any existing list.
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(StartBallPoint.x);
                writer.Write(StartBallPoint.y);
                writer.Write(StartBallPoint.z);

                writer.Write(StartWheelSpeed);

                writer.Write(Tracks.Count);

                foreach (Track track in Tracks)
                {
                    // SaveToFile optimizes each track first, so saving also resamples the
                    // in-memory tracks.
                    track.SaveToFile(writer);
                }
            }

            Print.Log("Save " + Tracks.Count + " tracks");
            
            return true;
        }
        catch (Exception e)
        {
            Print.LogError( e.ToString() );
            return false;
        }
    }

    public Track GetTrack(int _Magic)
    {
        if (Tracks.Count == 0)
        {
            return null;
        }

        // Picks a track by modulo; for example, magic 23 with 7 tracks gives index 2. Returns null
        // when the list is empty.
        return Tracks[_Magic % Tracks.Count];
    }

    public void Add(Track _Track)
    {
        Tracks.Add(_Track);
    }

    private BinaryReader GetReader( bool _Persistent, RouletteType _Type, BallType _Ball, WheelSpeed _WheelSpeed)
    {
        if ( _Persistent )
        {
            string fileName = System.IO.Path.Combine(
                                    System.IO.Path.Combine(Application.dataPath, "Tracks"),
                                    TrackList.GetListFileName(_Type, _Ball, _WheelSpeed) + ".bytes"); 

            // A missing file throws here, and the constructor's catch handles it.
            return new BinaryReader(System.IO.File.Open(fileName, FileMode.Open));
        }
        else
        {
            string fileName = TrackList.GetListFileName(_Type, _Ball, _WheelSpeed);
            
            // The asset bundle name has no .bytes extension, unlike the file path.
            TextAsset trackAsset = AssetBundleManager.instance.LoadAsset(fileName) as TextAsset;
            if (trackAsset != null)
            {
                return new BinaryReader(new MemoryStream(trackAsset.bytes));
            }
            else
            {
                Print.LogError("Couldn't load reader: " + fileName);
                return null;
            }
        }
    }

    public static string GetListFileName(RouletteType _Type, BallType _Ball, WheelSpeed _WheelSpeed)
    {
        // For example, American, B18 and FAST give RouletteR38B18FAST. An unmatched part adds
        // nothing.
        return String.Format( "Roulette{0}{1}{2}" ,   GetPartNameByRoulette( _Type),
                                                      GetPartNameByBall( _Ball ),
                                                      GetPartNameByWheelSpeed( _WheelSpeed) );
    }

    public static string GetPartNameByRoulette( RouletteType _Type )
    {
        switch(_Type)
        {
            case RouletteType.American: return "R38";
            // European and French share one name part, so they load the same track files.
            case RouletteType.European: 
            case RouletteType.French:   return "R37";
        }

        return string.Empty;
    }

    public static string GetPartNameByBall(BallType _Ball)
    {
        switch (_Ball)
        {
            case BallType.B18: return "B18";
            case BallType.B21: return "B21";
        }

        return string.Empty;
    }

    public static string GetPartNameByWheelSpeed( WheelSpeed _Wheel )
    {
        switch( _Wheel )
        {
            case WheelSpeed.FAST:   return "FAST";
            case WheelSpeed.SLOW:   return "SLOW";
        }

        return string.Empty;
    }
}
