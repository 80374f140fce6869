using System;
using UnityEngine;

/// <summary>
/// A seat of the poker table as drawn: its position on the table, its chair and sit button, the
/// side it faces, the layout of its player's parts, and which server place it stands for.
/// </summary>
public class PlacePositionConfig
{
	/// <summary>The seat's number on screen (0..8, clockwise from the bottom left).</summary>
	public int LocalIndex;

	/// <summary>The server's place the seat stands for (-1 before the table is known).</summary>
	public int PlaceIndex = -1;

	/// <summary>The top-left corner of the player's view on the table.</summary>
	public Vector2 Position;

	/// <summary>The chair, relative to the seat.</summary>
	public Rect ChairRect;

	/// <summary>The sit / invite button, relative to the seat.</summary>
	public Rect ButtonRect;

	/// <summary>The side the player faces.</summary>
	public PlayerViewOrientation Orientation;

	/// <summary>Where the player's parts stand.</summary>
	public PlayerPositionConfig PositionConfig = new PlayerPositionConfig();

	/// <summary>A copy with its own player layout.</summary>
	public PlacePositionConfig Clone()
	{
		PlacePositionConfig copy = (PlacePositionConfig)MemberwiseClone();
		copy.PositionConfig = PositionConfig != null ? PositionConfig.Clone() : new PlayerPositionConfig();
		return copy;
	}

	/// <summary>
	/// Makes the seat on the table: the seat at screen position _VisualIndex stands for the
	/// server's place _SeatPlaces[_VisualIndex] (its own index when the table names no places).
	/// </summary>
	public UIPokerPlace CreatePlace(UINode _Root, int[] _SeatPlaces, int _VisualIndex, Table _Table, bool _ButtonDisabled = false)
	{
		// The seat stands at the board's origin moved by its position: the player's view takes the place's Offset.
		UIPokerPlace place = UIPokerPlace.Create(_Root, "PokerPlace_" + LocalIndex, new Rect(0f, 0f, 0f, 0f), _Table, _ButtonDisabled);
		place.Offset = Position;

		PlacePositionConfig config = Clone();
		config.PlaceIndex = _SeatPlaces != null && _VisualIndex >= 0 && _VisualIndex < _SeatPlaces.Length ? _SeatPlaces[_VisualIndex] : _VisualIndex;

		place.LocalIndex = config.LocalIndex;
		place.PlaceIndex = config.PlaceIndex;
		place.ChairRect = config.ChairRect;
		place.ButtonRect = config.ButtonRect;
		place.Orientation = config.Orientation;
		place.PositionConfig = config.PositionConfig;
		// chair_0 is the dealer's chair: the seats' chairs count from 1.
		place.CreateChair(config.LocalIndex + 1);
		return place;
	}
}
