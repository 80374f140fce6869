/*
 * Holds the current scene for m_AnimationTime seconds, then switches: Awake caps the frame rate at
 * 60, and Start runs a coroutine that waits and loads the Casino scene in Single mode, which
 * unloads the current scene.
 */
using System.Collections;
using UnityEngine;
//------------------------------------------------------------------------
public class ViberLogo : MonoBehaviour
{
    // Inspector fields
    [SerializeField] private float m_AnimationTime;    
    //------------------------------------------------------------------------
    private void Awake()
    {
        UnityEngine.Application.targetFrameRate = 60;
    }
    //------------------------------------------------------------------------
    private void Start()
    {
        StartCoroutine(OpenScene());
    }
    //------------------------------------------------------------------------
    private IEnumerator OpenScene()
    {
        // Counts scaled time, so a timeScale of 0 stalls the wait.
        yield return new UnityEngine.WaitForSeconds(m_AnimationTime);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Casino", UnityEngine.SceneManagement.LoadSceneMode.Single);
    }
}
