using System;
using System.Linq;

/// <summary>
/// Extension methods of System.Type.
/// </summary>
public static class ExtensionType
{
	/// <summary>
	/// The nearest class both types derive from (either type itself counts), or null when the only
	/// ones they share are in _Excluded (e.g. UINode, object) or they share none.
	/// </summary>
	public static Type FindBaseClassWith(this Type _Type, Type _Other, Type[] _Excluded)
	{
		if (_Type == null || _Other == null)
			return null;

		for (Type candidate = _Type; candidate != null; candidate = candidate.BaseType)
		{
			if (candidate.IsAssignableFrom(_Other))
			{
				if (_Excluded != null && _Excluded.Contains(candidate))
					return null;
				return candidate;
			}
		}
		return null;
	}
}
