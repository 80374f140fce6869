/*
 * Holds the sound clip arrays for one ball model, and Ball picks from them at random. Metal, wood
 * and final strikes use m_BallStrike1, 2 and 3, and dot hits use m_BallStrikeDot. The rolling
 * loops use m_BallLoopWood and m_BallLoopPlastic, and the throw uses m_BallLaunch. OnDestroy drops
 * every clip reference.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/BallSoundStore")]
public class BallSoundStore : MonoBehaviour {
    public AudioClip[]  m_BallStrike1;
    public AudioClip[]  m_BallStrike2;
    public AudioClip[]  m_BallStrike3;
    public AudioClip[]  m_BallStrikeOut;
    public AudioClip[]  m_BallStrikeDot;
    
    public AudioClip[]  m_BallLoopWood;
    public AudioClip[]  m_BallLoopPlastic;
    public AudioClip[]  m_BallLoopOut;
    public AudioClip[]  m_BallLaunch;

    void OnDestroy() {
        m_BallStrike1       = null;
        m_BallStrike2       = null;
        m_BallStrike3       = null;
        m_BallStrikeOut     = null;
        m_BallStrikeDot     = null;
        m_BallLoopWood      = null;
        m_BallLoopPlastic   = null;
        m_BallLoopOut       = null;
        m_BallLaunch        = null;
    }
}
