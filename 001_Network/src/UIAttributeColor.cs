using UnityEngine;

/// <summary>
/// A colour multiplied into the drawn colour of the root and its whole subtree (used for fades).
/// </summary>
public class UIAttributeColor : UIAttribute
{
	/// <summary>The type id (set by UIAttributePrebuild.Init).</summary>
	public static int ID = 1;

	private Color m_Value = Color.white;

	public UIAttributeColor(UINode _Root) : base(_Root) { }

	public override int TypeID { get { return ID; } }

	public override bool Inherited { get { return true; } }

	/// <summary>The colour multiplied into the subtree.</summary>
	public Color Value
	{
		get { return m_Value; }
		set { m_Value = value; Apply(); }
	}

	/// <summary>The alpha multiplied into the subtree.</summary>
	public float Alpha
	{
		get { return m_Value.a; }
		set { m_Value.a = value; Apply(); }
	}

	private void Apply()
	{
		if (ExtensionUINode.IsNotNULL(Root))
		{
			UINode parent = Root.Parent;
			Root.UpdateColor(parent != null ? parent.GetColorFinal() : Color.white);
		}
	}
}
