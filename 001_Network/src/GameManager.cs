using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start class that scene "Casino" holds: the code reaches it as GameManager.instance.
/// </summary>
public class GameManager : MonoBehaviour
{
	#region Properties
	public static GameManager instance { get; private set; }
	#endregion

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Starts the app anew from scene "Casino", so every text and setting is read again.
	/// </summary>
	public void RestartApp()
	{
		SceneManager.LoadScene("Casino", LoadSceneMode.Single);
	}
}
