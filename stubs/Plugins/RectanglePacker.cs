// Stand-in for the Nuclex framework's rectangle packers (Nuclex.Game.Packing: RectanglePacker and
// ArevaloRectanglePacker, with the Point it places at), which the runtime atlases use to lay
// sprites out on a texture. It packs for real with Javier Arevalo's anchor algorithm, as Nuclex
// does: the used area starts at 1 x 1 and doubles (height first while it is the smaller side) up
// to the packing area, and each rectangle goes to the lowest-ranked free anchor, pushed left or up
// as far as it can. The three-argument constructor is the game's addition: a packer of a new size
// that keeps what another packer has already placed (to grow an atlas without moving its sprites).
using System;
using System.Collections.Generic;

/// <summary>
/// A placement in whole pixels.
/// </summary>
public struct Point : IEquatable<Point>
{
	public int X;
	public int Y;

	public Point(int _X, int _Y)
	{
		X = _X;
		Y = _Y;
	}

	public bool Equals(Point _Other)
	{
		return X == _Other.X && Y == _Other.Y;
	}

	public override bool Equals(object _Other)
	{
		return _Other is Point && Equals((Point)_Other);
	}

	public override int GetHashCode()
	{
		return X * 397 ^ Y;
	}

	public static bool operator ==(Point _A, Point _B)
	{
		return _A.Equals(_B);
	}

	public static bool operator !=(Point _A, Point _B)
	{
		return !_A.Equals(_B);
	}

	public override string ToString()
	{
		return "{X:" + X + " Y:" + Y + "}";
	}
}

/// <summary>
/// Packs rectangles into an area of fixed size.
/// </summary>
public abstract class RectanglePacker
{
	private readonly int m_PackingAreaWidth;
	private readonly int m_PackingAreaHeight;

	protected RectanglePacker(int _PackingAreaWidth, int _PackingAreaHeight)
	{
		m_PackingAreaWidth = _PackingAreaWidth;
		m_PackingAreaHeight = _PackingAreaHeight;
	}

	/// <summary>
	/// The width of the area rectangles are packed into.
	/// </summary>
	public int PackingAreaWidth
	{
		get { return m_PackingAreaWidth; }
	}

	/// <summary>
	/// The height of the area rectangles are packed into.
	/// </summary>
	public int PackingAreaHeight
	{
		get { return m_PackingAreaHeight; }
	}

	/// <summary>
	/// Places a rectangle; throws when it does not fit.
	/// </summary>
	public Point Pack(int _RectangleWidth, int _RectangleHeight)
	{
		Point point;
		if (!TryPack(_RectangleWidth, _RectangleHeight, out point))
			throw new InvalidOperationException("Rectangle does not fit in packing area");
		return point;
	}

	/// <summary>
	/// Places a rectangle: false when it does not fit.
	/// </summary>
	public abstract bool TryPack(int _RectangleWidth, int _RectangleHeight, out Point _Placement);
}

/// <summary>
/// Javier Arevalo's packer: rectangles go to anchors (the top-right and bottom-left corners of what
/// is placed), the anchor nearest the origin first.
/// </summary>
public class ArevaloRectanglePacker : RectanglePacker
{
	private struct Box
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Box(int _X, int _Y, int _Width, int _Height)
		{
			X = _X;
			Y = _Y;
			Width = _Width;
			Height = _Height;
		}

		public int Right { get { return X + Width; } }
		public int Bottom { get { return Y + Height; } }

		public bool Intersects(Box _Other)
		{
			return _Other.X < Right && X < _Other.Right && _Other.Y < Bottom && Y < _Other.Bottom;
		}
	}

	private class AnchorRankComparer : IComparer<Point>
	{
		public static readonly AnchorRankComparer Default = new AnchorRankComparer();

		public int Compare(Point _Left, Point _Right)
		{
			return (_Left.X + _Left.Y) - (_Right.X + _Right.Y);
		}
	}

	private int m_ActualPackingAreaWidth = 1;
	private int m_ActualPackingAreaHeight = 1;
	private readonly List<Box> m_PackedRectangles = new List<Box>();
	private readonly List<Point> m_Anchors = new List<Point>();

	public ArevaloRectanglePacker(int _PackingAreaWidth, int _PackingAreaHeight) : base(_PackingAreaWidth, _PackingAreaHeight)
	{
		m_Anchors.Add(new Point(0, 0));
	}

	/// <summary>
	/// A packer of the given size holding what _Source has placed (the area it used and its free
	/// anchors), so that packing goes on around the rectangles already there.
	/// </summary>
	public ArevaloRectanglePacker(int _PackingAreaWidth, int _PackingAreaHeight, ArevaloRectanglePacker _Source) : base(_PackingAreaWidth, _PackingAreaHeight)
	{
		if (_Source == null)
		{
			m_Anchors.Add(new Point(0, 0));
			return;
		}
		m_PackedRectangles.AddRange(_Source.m_PackedRectangles);
		m_Anchors.AddRange(_Source.m_Anchors);
		m_ActualPackingAreaWidth = Math.Max(1, Math.Min(_Source.m_ActualPackingAreaWidth, _PackingAreaWidth));
		m_ActualPackingAreaHeight = Math.Max(1, Math.Min(_Source.m_ActualPackingAreaHeight, _PackingAreaHeight));
	}

	public override bool TryPack(int _RectangleWidth, int _RectangleHeight, out Point _Placement)
	{
		if (_RectangleWidth <= 0 || _RectangleHeight <= 0 || _RectangleWidth > PackingAreaWidth || _RectangleHeight > PackingAreaHeight)
		{
			_Placement = new Point();
			return false;
		}

		int anchorIndex = SelectAnchorRecursive(_RectangleWidth, _RectangleHeight, m_ActualPackingAreaWidth, m_ActualPackingAreaHeight);
		if (anchorIndex == -1)
		{
			_Placement = new Point();
			return false;
		}

		_Placement = m_Anchors[anchorIndex];
		OptimizePlacement(ref _Placement, _RectangleWidth, _RectangleHeight);

		// The anchor is used up if the rectangle covers it (it may have been pushed off it).
		bool blocksAnchor = ((_Placement.X + _RectangleWidth) > m_Anchors[anchorIndex].X) && ((_Placement.Y + _RectangleHeight) > m_Anchors[anchorIndex].Y);
		if (blocksAnchor)
			m_Anchors.RemoveAt(anchorIndex);

		InsertAnchor(new Point(_Placement.X + _RectangleWidth, _Placement.Y));
		InsertAnchor(new Point(_Placement.X, _Placement.Y + _RectangleHeight));

		m_PackedRectangles.Add(new Box(_Placement.X, _Placement.Y, _RectangleWidth, _RectangleHeight));
		return true;
	}

	/// <summary>
	/// Pushes the placement left or up, whichever goes further, while it stays free.
	/// </summary>
	private void OptimizePlacement(ref Point _Placement, int _RectangleWidth, int _RectangleHeight)
	{
		Box box = new Box(_Placement.X, _Placement.Y, _RectangleWidth, _RectangleHeight);

		int leftMost = _Placement.X;
		while (IsFree(box, PackingAreaWidth, PackingAreaHeight))
		{
			leftMost = box.X;
			--box.X;
		}

		box.X = _Placement.X;
		int topMost = _Placement.Y;
		while (IsFree(box, PackingAreaWidth, PackingAreaHeight))
		{
			topMost = box.Y;
			--box.Y;
		}

		if ((_Placement.X - leftMost) > (_Placement.Y - topMost))
			_Placement.X = leftMost;
		else
			_Placement.Y = topMost;
	}

	/// <summary>
	/// The first free anchor within the tested area, enlarging it (doubling) until the rectangle
	/// fits or the area is the whole packing area; -1 if it never fits.
	/// </summary>
	private int SelectAnchorRecursive(int _RectangleWidth, int _RectangleHeight, int _TestedPackingAreaWidth, int _TestedPackingAreaHeight)
	{
		while (true)
		{
			int freeAnchorIndex = FindFirstFreeAnchor(_RectangleWidth, _RectangleHeight, _TestedPackingAreaWidth, _TestedPackingAreaHeight);
			if (freeAnchorIndex != -1)
			{
				m_ActualPackingAreaWidth = _TestedPackingAreaWidth;
				m_ActualPackingAreaHeight = _TestedPackingAreaHeight;
				return freeAnchorIndex;
			}

			bool canEnlargeWidth = (_TestedPackingAreaWidth < PackingAreaWidth);
			bool canEnlargeHeight = (_TestedPackingAreaHeight < PackingAreaHeight);
			bool shouldEnlargeHeight = (!canEnlargeWidth) || (_TestedPackingAreaHeight < _TestedPackingAreaWidth);

			if (canEnlargeHeight && shouldEnlargeHeight)
				_TestedPackingAreaHeight = Math.Min(_TestedPackingAreaHeight * 2, PackingAreaHeight);
			else if (canEnlargeWidth)
				_TestedPackingAreaWidth = Math.Min(_TestedPackingAreaWidth * 2, PackingAreaWidth);
			else
				return -1;
		}
	}

	private int FindFirstFreeAnchor(int _RectangleWidth, int _RectangleHeight, int _TestedPackingAreaWidth, int _TestedPackingAreaHeight)
	{
		Box potentialLocation = new Box(0, 0, _RectangleWidth, _RectangleHeight);
		for (int index = 0; index < m_Anchors.Count; ++index)
		{
			potentialLocation.X = m_Anchors[index].X;
			potentialLocation.Y = m_Anchors[index].Y;
			if (IsFree(potentialLocation, _TestedPackingAreaWidth, _TestedPackingAreaHeight))
				return index;
		}
		return -1;
	}

	private bool IsFree(Box _Box, int _TestedPackingAreaWidth, int _TestedPackingAreaHeight)
	{
		bool leavesPackingArea = (_Box.X < 0) || (_Box.Y < 0) || (_Box.Right > _TestedPackingAreaWidth) || (_Box.Bottom > _TestedPackingAreaHeight);
		if (leavesPackingArea)
			return false;
		for (int index = 0; index < m_PackedRectangles.Count; ++index)
		{
			if (m_PackedRectangles[index].Intersects(_Box))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Keeps the anchors sorted by rank (X + Y).
	/// </summary>
	private void InsertAnchor(Point _Anchor)
	{
		int insertIndex = m_Anchors.BinarySearch(_Anchor, AnchorRankComparer.Default);
		if (insertIndex < 0)
			insertIndex = ~insertIndex;
		m_Anchors.Insert(insertIndex, _Anchor);
	}
}
