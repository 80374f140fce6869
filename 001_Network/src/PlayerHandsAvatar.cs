using UnityEngine;

/// <summary>
/// The hands of a seated player's figure (the real dealer's scene moves chips to them). Without
/// art it only keeps the pose it was asked for.
/// </summary>
public class PlayerHandsAvatar : MonoBehaviour
{
	#region Public

	/// <summary>The last pose played ("Idle" when none).</summary>
	public string Pose { get; private set; }

	/// <summary>Plays a pose by name.</summary>
	public void Play(string _Pose)
	{
		Pose = string.IsNullOrEmpty(_Pose) ? "Idle" : _Pose;
	}

	#endregion

	#region Unity

	void Awake()
	{
		Pose = "Idle";
	}

	#endregion
}
