using System;

/// <summary>
/// The object layers the table scenes use for hit-testing, and the masks made from them.
/// </summary>
public static class Layers
{
	#region Constants
	/// <summary>Screen buttons placed in the 3D scene (bet info buttons, enlargers).</summary>
	public const int Button = 8;
	/// <summary>Betting cells of the roulette layout.</summary>
	public const int Cell = 9;
	/// <summary>Announce (racetrack) sectors of the roulette layout.</summary>
	public const int Anonce = 10;
	/// <summary>The table cloth, hit when a dragged chip is dropped beside every cell.</summary>
	public const int TablePlane = 11;
	#endregion

	#region Methods
	/// <summary>A mask with one bit per layer; layers outside 0..31 are skipped.</summary>
	public static int GetFlags(params int[] _Layers)
	{
		int mask = 0;
		if (_Layers == null)
			return 0;
		foreach (int layer in _Layers)
			if (layer >= 0 && layer < 32)
				mask |= 1 << layer;
		return mask;
	}

	/// <summary>True when _Layer is in _Mask.</summary>
	public static bool InMask(int _Layer, int _Mask)
	{
		return _Layer >= 0 && _Layer < 32 && (_Mask & (1 << _Layer)) != 0;
	}
	#endregion
}
