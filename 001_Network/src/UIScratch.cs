using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scratch layer of a lottery ticket. The cover of the ticket (BlocksNode) lies over the
/// numbers; the player scratches it with the finger. Each number registers a grid
/// (RegisterGrid): a net of small cells over its rect; the brush marks the cells it passes, and a
/// grid counts as scratched once SCRATCHED_PART of its cells are. A plain tap on a grid reveals it
/// whole. The layer tells:
/// <list type="bullet">
/// <item>ON_SCRATCH_BEGIN: the first cell of the ticket was scratched;</item>
/// <item>ON_BLOCK_SCRATCHED(index, last): grid number index (in the order of RegisterGrid since
/// the last Reset) became scratched, last when it was the final one;</item>
/// <item>ON_SCRATCH_FINISH: every grid is scratched;</item>
/// <item>OnRenderTextureRecreated: the screen size changed, the cover was rebuilt.</item>
/// </list>
/// While Stop is set, touches scratch nothing. Scratching inside a sound grid (RegisterSoundGrid)
/// plays the scratch sound.
/// </summary>
public class UIScratch : UINode
{
	#region Types
	/// <summary>
	/// A net of cells over one rect of the scratch layer (its local coordinates).
	/// </summary>
	public class ScratchGrid
	{
		private Rect m_Rect;
		private int m_Columns;
		private int m_Rows;
		private bool[] m_Cells;
		private int m_ScratchedCount;
		private bool m_Scratched;

		public ScratchGrid(Rect _Rect, float _CellSize)
		{
			m_Rect = _Rect;
			m_Columns = Mathf.Max(1, Mathf.CeilToInt(_Rect.width / _CellSize));
			m_Rows = Mathf.Max(1, Mathf.CeilToInt(_Rect.height / _CellSize));
			m_Cells = new bool[m_Columns * m_Rows];
		}

		/// <summary>The rect the grid covers.</summary>
		public Rect Rect { get { return m_Rect; } }

		/// <summary>The part of the cells scratched, 0..1.</summary>
		public float Progress { get { return (float)m_ScratchedCount / m_Cells.Length; } }

		/// <summary>Whether the grid counts as scratched.</summary>
		public bool Scratched { get { return m_Scratched; } }

		/// <summary>Whether a point of the layer lies on the grid, widened by _Margin.</summary>
		public bool Contains(Vector2 _Point, float _Margin)
		{
			return new Rect(m_Rect.x - _Margin, m_Rect.y - _Margin, m_Rect.width + 2f * _Margin, m_Rect.height + 2f * _Margin).Contains(_Point);
		}

		/// <summary>
		/// Marks the cells whose centres lie within _Radius of _Point; returns how many were new.
		/// </summary>
		public int ScratchCircle(Vector2 _Point, float _Radius)
		{
			if (!Contains(_Point, _Radius))
			{
				return 0;
			}
			int added = 0;
			float cellWidth = m_Rect.width / m_Columns;
			float cellHeight = m_Rect.height / m_Rows;
			float radius2 = _Radius * _Radius;
			for (int row = 0; row < m_Rows; row++)
			{
				for (int col = 0; col < m_Columns; col++)
				{
					int index = row * m_Columns + col;
					if (m_Cells[index])
					{
						continue;
					}
					Vector2 centre = new Vector2(m_Rect.x + (col + 0.5f) * cellWidth, m_Rect.y + (row + 0.5f) * cellHeight);
					if ((centre - _Point).sqrMagnitude <= radius2)
					{
						m_Cells[index] = true;
						m_ScratchedCount++;
						added++;
					}
				}
			}
			return added;
		}

		/// <summary>Marks every cell.</summary>
		public int ScratchAll()
		{
			int added = m_Cells.Length - m_ScratchedCount;
			for (int i = 0; i < m_Cells.Length; i++)
			{
				m_Cells[i] = true;
			}
			m_ScratchedCount = m_Cells.Length;
			return added;
		}

		/// <summary>
		/// Sets Scratched once the progress reaches _Part; true only on the call that set it.
		/// </summary>
		public bool CheckScratched(float _Part)
		{
			if (!m_Scratched && Progress >= _Part)
			{
				m_Scratched = true;
				return true;
			}
			return false;
		}
	}
	#endregion

	#region Constants
	/// <summary>The side of one cell of a grid, in points.</summary>
	public const float CELL_SIZE = 6f;
	/// <summary>The radius of the brush, in points.</summary>
	public const float BRUSH_RADIUS = 16f;
	/// <summary>The part of a grid's cells that makes it count as scratched.</summary>
	public const float SCRATCHED_PART = 0.6f;
	/// <summary>A touch that moved less than this (points) between down and up is a tap.</summary>
	private const float TAP_DISTANCE = 10f;
	/// <summary>Seconds between two scratch sounds.</summary>
	private const float SOUND_PERIOD = 0.15f;
	#endregion

	#region Fields
	private UINode m_BlocksNode;
	private SoundStore m_SoundStore;
	private int m_Layer = -1;
	private bool m_Stop;
	private bool m_Pressed;
	private bool m_Begun;
	private bool m_Finished;
	private Vector2 m_DownPoint;
	private Vector2 m_LastPoint;
	private float m_MovedDistance;
	private float m_LastSoundTime = -1f;
	private int m_ScreenWidth;
	private int m_ScreenHeight;
	private List<ScratchGrid> m_Grids = new List<ScratchGrid>();
	private List<Rect> m_SoundGrids = new List<Rect>();
	#endregion

	#region Events
	/// <summary>The first cell of the ticket was scratched.</summary>
	public event Action ON_SCRATCH_BEGIN;
	/// <summary>Every registered grid is scratched.</summary>
	public event Action ON_SCRATCH_FINISH;
	/// <summary>A grid became scratched: its index and whether it was the last one.</summary>
	public event Action<int, bool> ON_BLOCK_SCRATCHED;
	/// <summary>The cover was rebuilt for a new screen size.</summary>
	public event Action OnRenderTextureRecreated;
	#endregion

	#region Properties
	/// <summary>While set, touches scratch nothing.</summary>
	public bool Stop
	{
		get { return m_Stop; }
		set
		{
			m_Stop = value;
			if (m_Stop)
			{
				m_Pressed = false;
			}
		}
	}

	/// <summary>The node the cover of the ticket is built in.</summary>
	public UINode BlocksNode { get { return m_BlocksNode; } }

	/// <summary>The grids registered since the last Reset, in order.</summary>
	public List<ScratchGrid> Grids { get { return m_Grids; } }

	/// <summary>Whether every grid is scratched.</summary>
	public bool Finished { get { return m_Finished; } }

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp; }
	}
	#endregion

	#region Static
	/// <summary>
	/// Creates the scratch layer over _Rect; _Layer is the render layer of the cover (-1 for none),
	/// _SoundStore plays the scratch sound (may be null).
	/// </summary>
	public static UIScratch Create(UINode _Group, string _ID, Rect _Rect, int _Layer, SoundStore _SoundStore)
	{
		UIScratch result = UITools.CreateObject<UIScratch>(_Group, _ID);
		result.Create(_Rect, _Layer, _SoundStore);
		return result;
	}
	#endregion

	#region Public
	public void Create(Rect _Rect, int _Layer, SoundStore _SoundStore)
	{
		base.Create(_Rect);

		m_Layer = _Layer;
		m_SoundStore = _SoundStore;
		m_ScreenWidth = Screen.width;
		m_ScreenHeight = Screen.height;

		m_BlocksNode = UINode.Create(this, "blocks", new Rect(0f, 0f, _Rect.width, _Rect.height));
		m_BlocksNode.EnableAttribute(new UIAttributeScratching(m_BlocksNode));
		if (m_Layer >= 0)
		{
			gameObject.layer = m_Layer;
			m_BlocksNode.gameObject.layer = m_Layer;
		}
	}

	/// <summary>
	/// Forgets every grid and the progress: a new ticket.
	/// </summary>
	public void Reset()
	{
		m_Grids.Clear();
		m_Pressed = false;
		m_Begun = false;
		m_Finished = false;
	}

	/// <summary>
	/// Adds a grid over a rect of the layer (one number of the ticket); its index is the number of
	/// grids registered before it since Reset.
	/// </summary>
	public ScratchGrid RegisterGrid(Rect _Rect)
	{
		ScratchGrid grid = new ScratchGrid(_Rect, CELL_SIZE);
		m_Grids.Add(grid);
		m_Finished = false;
		return grid;
	}

	/// <summary>
	/// Adds a rect where scratching plays the scratch sound.
	/// </summary>
	public void RegisterSoundGrid(Rect _Rect)
	{
		m_SoundGrids.Add(_Rect);
	}

	/// <summary>
	/// Scratches with the brush at a point of the layer (local coordinates).
	/// </summary>
	public void ScratchAt(Vector2 _LocalPoint)
	{
		if (m_Stop)
		{
			return;
		}
		int added = 0;
		foreach (ScratchGrid grid in m_Grids)
		{
			added += grid.ScratchCircle(_LocalPoint, BRUSH_RADIUS);
		}
		OnScratched(_LocalPoint, added);
	}

	/// <summary>
	/// Reveals one grid whole (as a tap on it does).
	/// </summary>
	public void ScratchGridAll(int _Index)
	{
		if (m_Stop || _Index < 0 || _Index >= m_Grids.Count)
		{
			return;
		}
		ScratchGrid grid = m_Grids[_Index];
		OnScratched(grid.Rect.center, grid.ScratchAll());
	}

	/// <summary>
	/// Reveals every grid.
	/// </summary>
	public void ScratchEverything()
	{
		if (m_Stop)
		{
			return;
		}
		int added = 0;
		foreach (ScratchGrid grid in m_Grids)
		{
			added += grid.ScratchAll();
		}
		OnScratched(Vector2.zero, added);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		if (this.IsNULL())
		{
			return;
		}
		base.OnProcessEvent(_Event);
		if (m_Stop || _Event.IsUsed)
		{
			return;
		}

		Vector2 local = _Event.GetLocalPosition(transform);
		switch (_Event.Type)
		{
			case UIEventType.TouchDown:
				if (HitTest(_Event.Position))
				{
					m_Pressed = true;
					m_DownPoint = local;
					m_LastPoint = local;
					m_MovedDistance = 0f;
					SetHotControlAndFocusControl();
					ScratchAt(local);
					UseEvent(_Event);
				}
				break;

			case UIEventType.TouchMove:
				if (m_Pressed)
				{
					ScratchLine(m_LastPoint, local);
					m_MovedDistance += (local - m_LastPoint).magnitude;
					m_LastPoint = local;
					UseEvent(_Event);
				}
				break;

			case UIEventType.TouchUp:
				if (m_Pressed)
				{
					m_Pressed = false;
					ResetHotControlAndFocusControl();
					if (m_MovedDistance < TAP_DISTANCE)
					{
						// A tap reveals the number it landed on.
						for (int i = 0; i < m_Grids.Count; i++)
						{
							if (m_Grids[i].Contains(m_DownPoint, BRUSH_RADIUS))
							{
								ScratchGridAll(i);
								break;
							}
						}
					}
					UseEvent(_Event);
				}
				break;
		}
	}
	#endregion

	#region Protected
	protected override void DoUpdate()
	{
		base.DoUpdate();

		if (Screen.width != m_ScreenWidth || Screen.height != m_ScreenHeight)
		{
			m_ScreenWidth = Screen.width;
			m_ScreenHeight = Screen.height;
			if (OnRenderTextureRecreated != null)
			{
				OnRenderTextureRecreated();
			}
		}
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		ON_SCRATCH_BEGIN = null;
		ON_SCRATCH_FINISH = null;
		ON_BLOCK_SCRATCHED = null;
		OnRenderTextureRecreated = null;
	}
	#endregion

	#region Private
	/// <summary>
	/// Scratches along a segment, one brush step at a time.
	/// </summary>
	private void ScratchLine(Vector2 _From, Vector2 _To)
	{
		float length = (_To - _From).magnitude;
		int steps = Mathf.Max(1, Mathf.CeilToInt(length / (0.5f * BRUSH_RADIUS)));
		for (int i = 1; i <= steps && !m_Stop; i++)
		{
			ScratchAt(Vector2.Lerp(_From, _To, (float)i / steps));
		}
	}

	/// <summary>
	/// After cells were marked: sound, begin, the grids that became scratched and the finish.
	/// </summary>
	private void OnScratched(Vector2 _Point, int _Added)
	{
		if (_Added <= 0)
		{
			return;
		}

		PlayScratchSound(_Point);

		if (!m_Begun)
		{
			m_Begun = true;
			if (ON_SCRATCH_BEGIN != null)
			{
				ON_SCRATCH_BEGIN();
			}
		}

		for (int i = 0; i < m_Grids.Count; i++)
		{
			if (m_Grids[i].CheckScratched(SCRATCHED_PART))
			{
				bool last = AllScratched();
				if (ON_BLOCK_SCRATCHED != null)
				{
					ON_BLOCK_SCRATCHED(i, last);
				}
			}
		}

		if (!m_Finished && m_Grids.Count > 0 && AllScratched())
		{
			m_Finished = true;
			m_Pressed = false;
			if (ON_SCRATCH_FINISH != null)
			{
				ON_SCRATCH_FINISH();
			}
		}
	}

	private bool AllScratched()
	{
		foreach (ScratchGrid grid in m_Grids)
		{
			if (!grid.Scratched)
			{
				return false;
			}
		}
		return true;
	}

	private void PlayScratchSound(Vector2 _Point)
	{
		if (m_SoundStore == null || Time.time - m_LastSoundTime < SOUND_PERIOD)
		{
			return;
		}
		bool inside = m_SoundGrids.Count == 0;
		foreach (Rect rect in m_SoundGrids)
		{
			if (rect.Contains(_Point))
			{
				inside = true;
				break;
			}
		}
		if (inside)
		{
			m_LastSoundTime = Time.time;
			m_SoundStore.PlaySfx2D("lottery_scratch", -1f, true);
		}
	}
	#endregion
}
