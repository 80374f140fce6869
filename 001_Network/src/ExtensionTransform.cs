using UnityEngine;

/// <summary>
/// Extension methods of Transform.
/// </summary>
public static class ExtensionTransform
{
	/// <summary>
	/// The first transform named _Name in the hierarchy under _Root, the root included, searched
	/// depth first; null when there is none.
	/// </summary>
	public static Transform Search(this Transform _Root, string _Name)
	{
		if (_Root == null)
			return null;
		if (_Root.name == _Name)
			return _Root;
		for (int i = 0; i < _Root.childCount; i++)
		{
			Transform found = Search(_Root.GetChild(i), _Name);
			if (found != null)
				return found;
		}
		return null;
	}
}
