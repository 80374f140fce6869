using System.Collections.Generic;

/// <summary>
/// A combination of sprite suffixes (HD, Retina, VIP) that a sprite is asked for or was found with.
/// Its string form is the file name suffix ("@hd_qd"), appended to the resource name; the
/// downgraded versions are the fallbacks tried when a resource with the full set is missing.
/// </summary>
public class UISuffixSet
{
	#region Fields

	/// <summary>No suffix.</summary>
	public static readonly UISuffixSet None = new UISuffixSet(UISuffix.None);

	/// <summary>The separator between a resource name and its suffix.</summary>
	public const string SEPARATOR = "@";

	private readonly UISuffix m_Set;

	#endregion

	#region Public

	public UISuffixSet(UISuffix _Set)
	{
		m_Set = _Set;
	}

	/// <summary>The flags of the set.</summary>
	public UISuffix Set { get { return m_Set; } }

	/// <summary>The set holds the Retina (quad density) flag: its sprites have twice the pixels.</summary>
	public bool HasRetina { get { return (m_Set & UISuffix.Retina) != 0; } }

	/// <summary>The set holds the HD flag.</summary>
	public bool HasHD { get { return (m_Set & UISuffix.HD) != 0; } }

	/// <summary>The set holds the VIP flag.</summary>
	public bool HasVIP { get { return (m_Set & UISuffix.VIP) != 0; } }

	/// <summary>
	/// The set itself, then every smaller combination of its flags, from the most to the least
	/// valued (VIP counts most, then Retina, then HD), ending with None: e.g. HD|Retina gives
	/// HD|Retina, Retina, HD, None.
	/// </summary>
	public IEnumerable<UISuffixSet> DowngradedVersionsForSprites()
	{
		int full = (int)m_Set;
		for (int value = full; value >= 0; value--)
		{
			if ((value & ~full) != 0)
				continue;
			yield return value == full ? this : (value == 0 ? None : new UISuffixSet((UISuffix)value));
		}
	}

	/// <summary>The file name suffix, e.g. "@hd_qd" (empty for None).</summary>
	public override string ToString()
	{
		return m_Set.ToFilenameSuffix(SEPARATOR);
	}

	public override bool Equals(object _Other)
	{
		UISuffixSet other = _Other as UISuffixSet;
		return other != null && other.m_Set == m_Set;
	}

	public override int GetHashCode()
	{
		return (int)m_Set;
	}

	#endregion
}
