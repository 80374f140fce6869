using System;
using UnityEngine;

/// <summary>
/// A profile section whose content is a grid of equal tiles (the cups): opened for the first time
/// (NeedLoad) it shows a loader and calls LoadContent, which asks the server and, when the reply
/// is in, clears Loading and calls UpdateSection again; then the tiles are laid out in rows of
/// NumItemsPerLine, each ItemAreaSize big (spread over the whole width when StretchRaw), by
/// CreateItem, followed by what CreateLoadMore adds.
/// </summary>
public abstract class UIPlayerSectionTiled : UIPlayerSection
{
	#region Fields
	private Vector2 m_ItemSize;
	private bool m_Loading;
	private UILoader m_Loader;
	#endregion

	#region Properties
	/// <summary>The size of one item.</summary>
	protected Vector2 ItemSize
	{
		get { return m_ItemSize; }
	}

	/// <summary>The place one tile takes (the item and its spacing).</summary>
	protected virtual Vector2 ItemAreaSize
	{
		get { return m_ItemSize; }
	}

	/// <summary>How many tiles the section has.</summary>
	protected abstract int NumItems { get; }

	/// <summary>Whether the content must be (re)loaded before it is shown.</summary>
	protected virtual bool NeedLoad
	{
		get { return false; }
	}

	/// <summary>Whether the tiles of a row spread over the whole width.</summary>
	protected virtual bool StretchRaw
	{
		get { return false; }
	}

	/// <summary>Whether a load runs now.</summary>
	protected bool Loading
	{
		get { return m_Loading; }
		set
		{
			m_Loading = value;
			if (!m_Loading && m_Loader.IsNotNULL())
			{
				m_Loader.Remove();
				m_Loader = null;
			}
		}
	}

	/// <summary>How many tiles fit in a row.</summary>
	protected int NumItemsPerLine
	{
		get
		{
			float width = ItemAreaSize.x;
			return width > 0f ? Mathf.Max(1, Mathf.FloorToInt(RectInLCS.width / width)) : 1;
		}
	}
	#endregion

	#region Public
	/// <summary>
	/// Creates the section for _Player with tiles of _ItemSize.
	/// </summary>
	public void Create(Rect _Rect, PlayerInfo _Player, Vector2 _ItemSize)
	{
		m_ItemSize = _ItemSize;
		base.Create(_Rect, _Player);
	}
	#endregion

	#region Protected
	/// <summary>
	/// Asks for the content; the reply must clear Loading and call UpdateSection.
	/// </summary>
	protected virtual void LoadContent()
	{
		Loading = false;
	}

	/// <summary>
	/// Creates tile number _Index with its top-left corner at (_xOffset, _yOffset) of Group.
	/// </summary>
	protected abstract void CreateItem(int _Index, float _xOffset, float _yOffset);

	/// <summary>
	/// Adds what follows the tiles (e.g. a "more" button) at _yOffset and moves it past that.
	/// </summary>
	protected virtual void CreateLoadMore(ref float _yOffset)
	{
	}

	protected override void UpdateSection(bool _Instant, bool _SendPackage = true)
	{
		if (IsNULL(Group))
		{
			return;
		}

		Group.RemoveAllNodes();
		m_Loader = null;
		float y = 0f;

		if (Toggle.Toggled)
		{
			if (NeedLoad && !m_Loading && _SendPackage)
			{
				m_Loading = true;
				LoadContent();
			}

			if (m_Loading)
			{
				m_Loader = UILoader.Create(Group, "loader", new Rect(0f, 0f, RectInLCS.width, 40f), string.Empty);
				y = 40f;
			}
			else
			{
				int perLine = NumItemsPerLine;
				Vector2 area = ItemAreaSize;
				float step = area.x;
				float left = 0f;
				if (StretchRaw)
				{
					step = RectInLCS.width / perLine;
					left = 0.5f * (step - area.x);
				}
				else
				{
					left = 0.5f * (RectInLCS.width - perLine * area.x);
				}

				int count = NumItems;
				for (int i = 0; i < count; i++)
				{
					int row = i / perLine;
					int col = i % perLine;
					CreateItem(i, left + col * step, row * area.y);
				}
				int rows = (count + perLine - 1) / perLine;
				y = rows * area.y;
				CreateLoadMore(ref y);
			}
		}

		Group.Rect = new Rect(0f, kToggleMaxHeight, RectInLCS.width, y);
		ApplyBoundChildRectToSelf();
		MoveParentIterator(_Instant);
	}
	#endregion
}
