using System;
using UnityEngine;

/// <summary>
/// The property section of a player's profile: while open it holds the player's property list
/// (UIPlayerPropertyList, embedded), loaded from the server, and takes its height when it
/// arrives. Reload (after a purchase or a gift) asks the server again.
/// </summary>
public class UIPlayerPropertySection : UIPlayerSection
{
	#region Constants

	/// <summary>The content starts below the header toggle.</summary>
	private const float CONTENT_TOP = 55f;
	private const float LOADER_HEIGHT = 57f;

	#endregion

	#region Fields

	private Table m_Table;
	private Action m_Close;
	private UIPlayerPropertyList m_List;

	#endregion

	#region Properties

	protected override string SectionName
	{
		get { return Language.Get("PROFILE_PROPERTY"); }
	}

	#endregion

	#region Create

	public static UIPlayerPropertySection Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, Action _Close)
	{
		UIPlayerPropertySection instance = UITools.CreateObject<UIPlayerPropertySection>(_Group, _ID);
		instance.Create(_Rect, _Player, _Table, _Close);
		return instance;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, Table _Table, Action _Close)
	{
		base.Create(_Rect, _Player);
		m_Table = _Table;
		m_Close = _Close;
	}

	#endregion

	#region Protected

	protected override void UpdateSection(bool _Instant, bool _SendPackage = true)
	{
		if (IsNULL(Group))
			return;

		Group.RemoveAllNodes();
		m_List = null;

		float height = 0f;
		if (Toggle.Toggled)
		{
			// Until the reply arrives the list shows its loader; then it tells its height.
			m_List = UIPlayerPropertyList.Create(Group, "property", new Rect(0f, 10f, RectInLCS.width, LOADER_HEIGHT - 10f), Player, true, m_Close, null);
			m_List.HeightChanged = delegate(float _Height)
			{
				if (IsNULL(this) || IsNULL(Group))
					return;
				Resize(_Height + 20f, false);
			};
			height = LOADER_HEIGHT;
		}

		Resize(height, _Instant);
	}

	protected override void LogProfileEvent()
	{
		StatisticManager.LogUIProfilePageOpen(Player, m_Table, "property");
	}

	#endregion

	#region Private

	private void Resize(float _Height, bool _Instant)
	{
		Group.Rect = new Rect(0f, CONTENT_TOP, RectInLCS.width, _Height);
		ApplyBoundChildRectToSelf();
		MoveParentIterator(_Instant);
	}

	#endregion
}
