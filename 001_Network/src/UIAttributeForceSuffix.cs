using UnityEngine;

/// <summary>
/// Forces a sprite suffix (e.g. VIP art) on the images of the subtree.
/// </summary>
public class UIAttributeForceSuffix : UIAttribute
{
	/// <summary>The suffix values, as the callers name them.</summary>
	public static class Suffixes
	{
		public const UISuffix None = UISuffix.None;
		public const UISuffix HD = UISuffix.HD;
		public const UISuffix Retina = UISuffix.Retina;
		public const UISuffix VIP = UISuffix.VIP;
	}

	/// <summary>The type id (set by UIAttributePrebuild.Init).</summary>
	public static int ID = 2;

	private UISuffix m_Suffix;

	public UIAttributeForceSuffix(UINode _Root) : this(_Root, UISuffix.None) { }

	public UIAttributeForceSuffix(UINode _Root, UISuffix _Suffix) : base(_Root)
	{
		m_Suffix = _Suffix;
		Recursive = true;
	}

	public override int TypeID { get { return ID; } }

	public override bool Inherited { get { return true; } }

	/// <summary>The forced suffix.</summary>
	public UISuffix Suffix { get { return m_Suffix; } }
}
