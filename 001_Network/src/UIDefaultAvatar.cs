using System;
using UnityEngine;
using Network.Packets;

/// <summary>
/// The choice of the stock avatars (UIDialogAvatar): a grid of the avatars the game ships
/// ("default_avatar_1" ..); a tap makes it the player's avatar ("default_N"), tells the server
/// (SAVEAVATAR) and closes the dialog. A refusal puts the previous avatar back.
/// </summary>
public class UIDefaultAvatar : UINode
{
	#region Constants

	public const string ID = "UIDefaultAvatar";

	/// <summary>How many stock avatars there are.</summary>
	public const int AVATARS_COUNT = 12;

	private const int COLUMNS = 6;
	private const float CELL_GAP = 12f;

	#endregion

	#region Fields

	private Action m_Close;

	#endregion

	#region Static

	public static UIDefaultAvatar Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
	{
		UIDefaultAvatar node = UITools.CreateObject<UIDefaultAvatar>(_Group, _ID);
		node.Create(_Rect, _Close);
		return node;
	}

	/// <summary>The avatar name of stock avatar _Index (1-based), as the player's profile keeps it.</summary>
	public static string GetAvatarName(int _Index)
	{
		return "default_" + _Index;
	}

	#endregion

	#region Private

	private void Create(Rect _Rect, Action _Close)
	{
		Create(_Rect);
		m_Close = _Close;

		int rows = (AVATARS_COUNT + COLUMNS - 1) / COLUMNS;
		float cell = Mathf.Min((RectInLCS.width - CELL_GAP * (COLUMNS + 1)) / COLUMNS, (RectInLCS.height - CELL_GAP * (rows + 1)) / rows);
		float left = RectInLCS.x + (RectInLCS.width - (cell * COLUMNS + CELL_GAP * (COLUMNS - 1))) / 2f;
		float top = RectInLCS.y + (RectInLCS.height - (cell * rows + CELL_GAP * (rows - 1))) / 2f;

		for (int i = 0; i < AVATARS_COUNT; i++)
		{
			int index = i + 1;
			Rect rect = new Rect(left + (i % COLUMNS) * (cell + CELL_GAP), top + (i / COLUMNS) * (cell + CELL_GAP), cell, cell);
			UIButton.Create(this, "avatar_" + index, rect, string.Empty, UIRender.GetStyle("default_avatar_" + index), () => Select(index));
		}
	}

	private void Select(int _Index)
	{
		PlayerInfo player = Account.instance.Info;
		if (player != null)
		{
			string previous = player.Avatar;
			player.Avatar = GetAvatarName(_Index);
			GameClient.instance.Send(new SaveAvatar(null,
				(string _Error) =>
				{
					player.Avatar = previous;
					Print.LogError("SAVEAVATAR: " + _Error);
				}, null));
		}
		if (m_Close != null)
			m_Close();
	}

	#endregion
}
