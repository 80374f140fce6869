using System;
using UnityEngine;

/// <summary>
/// A folding section of a player's profile (achievements, property, collections, cups, the
/// moderator's info): a header toggle with the section's name, and under it the Group node that
/// the subclass fills in UpdateSection while the toggle is on. After the content changed the
/// subclass sizes Group, calls ApplyBoundChildRectToSelf and MoveParentIterator, which lays out
/// the lists the section stands in again. Opening a section logs LogProfileEvent.
/// EnableSection hides or shows the whole section.
/// </summary>
public abstract class UIPlayerSection : UINode
{
	#region Constants
	/// <summary>The height of the header toggle; Group starts below it.</summary>
	protected const float kToggleMaxHeight = 55f;
	/// <summary>The height of a section's content when there is nothing to list.</summary>
	protected const float kMinHeight = 160f;
	#endregion

	#region Fields
	private PlayerInfo m_Player;
	private UIToggle m_Toggle;
	private UINode m_Group;
	private bool m_EnableSection = true;
	#endregion

	#region Properties
	/// <summary>The player whose profile the section belongs to.</summary>
	public PlayerInfo Player
	{
		get { return m_Player; }
		protected set { m_Player = value; }
	}

	/// <summary>The header toggle: on while the section is open.</summary>
	public UIToggle Toggle
	{
		get { return m_Toggle; }
	}

	/// <summary>The node holding the content, below the header.</summary>
	public UINode Group
	{
		get { return m_Group; }
		protected set { m_Group = value; }
	}

	/// <summary>Whether the section is open.</summary>
	public bool Opened
	{
		get { return m_Toggle.IsNotNULL() && m_Toggle.Toggled; }
	}

	/// <summary>
	/// Shows (true) or hides (false) the whole section; the lists around it close the gap.
	/// </summary>
	public bool EnableSection
	{
		get { return m_EnableSection; }
		set
		{
			if (m_EnableSection == value)
			{
				return;
			}
			m_EnableSection = value;
			gameObject.SetActive(value);
			MoveParentIterator(true);
		}
	}

	/// <summary>The title in the header.</summary>
	protected abstract string SectionName { get; }
	#endregion

	#region Public
	/// <summary>
	/// Creates the header and the empty, closed content of the section for _Player.
	/// </summary>
	public virtual void Create(Rect _Rect, PlayerInfo _Player)
	{
		base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, kToggleMaxHeight));

		m_Player = _Player;

		m_Toggle = UIToggle.Create(
			this,
			"section_toggle",
			new Rect(0f, 0f, _Rect.width, kToggleMaxHeight),
			false,
			SectionName,
			UIRender.GetStyle("profile_section_toggle"),
			OnToggle);

		m_Group = UINode.Create(this, "section_group", new Rect(0f, kToggleMaxHeight, _Rect.width, 0f));
	}

	/// <summary>
	/// Opens the section (nothing when it is open already).
	/// </summary>
	public void OpenSection()
	{
		if (m_Toggle.IsNULL() || m_Toggle.Toggled)
		{
			return;
		}
		m_Toggle.Toggled = true;
		OnToggle(true);
	}

	/// <summary>
	/// Closes the section.
	/// </summary>
	public void CloseSection()
	{
		if (m_Toggle.IsNULL() || !m_Toggle.Toggled)
		{
			return;
		}
		m_Toggle.Toggled = false;
		OnToggle(false);
	}

	/// <summary>
	/// Builds the content again (asking the server again where the section loads data).
	/// </summary>
	public virtual void Reload()
	{
		UpdateSection(true, true);
	}
	#endregion

	#region Protected
	/// <summary>
	/// Builds the content for the toggle's state; _SendPackage allows asking the server.
	/// </summary>
	protected virtual void UpdateSection(bool _Instant, bool _SendPackage = true)
	{
		if (m_Group.IsNULL())
		{
			return;
		}
		m_Group.RemoveAllNodes();
		m_Group.Rect = new Rect(0f, kToggleMaxHeight, RectInLCS.width, 0f);
		ApplyBoundChildRectToSelf();
		MoveParentIterator(_Instant);
	}

	/// <summary>
	/// Logs that the section was opened.
	/// </summary>
	protected virtual void LogProfileEvent()
	{
	}

	/// <summary>
	/// Lays out again every list above the section (the profile, the list it scrolls in), so
	/// that they follow the section's new height.
	/// </summary>
	protected void MoveParentIterator(bool _Instant)
	{
		for (UINode parent = Parent; parent.IsNotNULL(); parent = parent.Parent)
		{
			UILinkedList list = parent as UILinkedList;
			if (list != null)
			{
				list.CommitChanges();
			}
		}
	}

	protected override void DoEnable()
	{
		base.DoEnable();
	}

	protected override void DoDisable()
	{
		base.DoDisable();
	}
	#endregion

	#region Private
	private void OnToggle(bool _Toggled)
	{
		if (_Toggled)
		{
			LogProfileEvent();
		}
		UpdateSection(false, true);
	}
	#endregion
}
