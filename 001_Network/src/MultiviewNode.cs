using UnityEngine;

/// <summary>
/// A view (a menu page or a table) that is attached to a slot of the MultiviewManager. Only the
/// views of the shown slot are enabled; the others wait disabled.
/// </summary>
[AddComponentMenu("UI/Multiview Node")]
public class MultiviewNode : UINode
{
	private MultiviewSlot? m_Slot = null;
	private bool m_ViewEnabled = false;

	/// <summary>The slot the view is attached to (TopLeft when detached).</summary>
	public MultiviewSlot Slot { get { return m_Slot ?? MultiviewSlot.TopLeft; } }

	/// <summary>The view is attached to a slot.</summary>
	public bool IsAttached { get { return m_Slot.HasValue; } }

	/// <summary>The view's name (its object name).</summary>
	public string Name { get { return name; } }

	/// <summary>The view is the one shown.</summary>
	public bool ViewEnabled { get { return m_ViewEnabled; } }

	/// <summary>Called when the view is attached to a slot, under the slot's group node.</summary>
	public virtual void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		m_Slot = _Slot;
	}

	/// <summary>Called when the view is detached from its slot.</summary>
	public virtual void OnDetachView()
	{
		m_Slot = null;
	}

	/// <summary>Called when the view's slot is shown.</summary>
	public virtual void OnShow() { }

	/// <summary>Enables or disables the view (the manager calls it when the shown slot changes).</summary>
	public void SetViewEnabled(bool _Enabled)
	{
		if (m_ViewEnabled == _Enabled) return;
		m_ViewEnabled = _Enabled;
		if (_Enabled) OnEnableView();
		else OnDisableView();
	}

	/// <summary>Called when the view becomes the shown one.</summary>
	protected virtual void OnEnableView() { }

	/// <summary>Called when the view stops being shown.</summary>
	protected virtual void OnDisableView() { }
}
