using UnityEngine;

/// <summary>
/// Helpers on GameObject.
/// </summary>
public static class ExtensionGameObject
{
	/// <summary>
	/// Puts the object and every object under it in the transform hierarchy on layer _Layer (the
	/// cameras and raycasts pick objects by layer, so the children have to move with their parent).
	/// </summary>
	public static void SetLayer(this GameObject _Object, int _Layer)
	{
		if (_Object == null)
			return;
		_Object.layer = _Layer;
		Transform transform = _Object.transform;
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetLayer(_Layer);
	}
}
