using UnityEngine;

/// <summary>
/// The animated copy of a card (the skinned card model the dealer's clips move): its root bone
/// and the back and face materials.
/// </summary>
public class AnimationCard : MonoBehaviour
{
	#region Fields

	private Transform m_RootTransform;

	#endregion

	#region Public

	/// <summary>The bone the clips move; the card follows it.</summary>
	public Transform RootTransform
	{
		get { return m_RootTransform != null ? m_RootTransform : transform; }
		set { m_RootTransform = value; }
	}

	/// <summary>The card's back.</summary>
	public Material BackMaterial { get; set; }

	/// <summary>The card's face.</summary>
	public Material FaceMaterial { get; set; }

	#endregion

	#region Unity

	void Awake()
	{
		if (m_RootTransform == null)
		{
			Transform root = transform.FindChild("Root");
			if (root == null)
			{
				GameObject go = new GameObject("Root");
				go.transform.parent = transform;
				root = go.transform;
			}
			m_RootTransform = root;
		}
	}

	#endregion
}
