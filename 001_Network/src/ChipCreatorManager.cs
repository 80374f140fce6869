using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out chip stacks: one object per stack that stands in for a pile of chips with a height and
/// a colour per chip (the art's batched stack mesh; here a placeholder that holds what is set). Stacks
/// come from groups of fixed capacity (InitGroups) and go back with UtilizeStack.
/// </summary>
public class ChipCreatorManager : MonoBehaviour
{
	#region Nested types
	/// <summary>
	/// One pile of chips: where it stands, how many chips it has and the colour of each (a chip
	/// type index), plus an optional label object that shows the pile's value.
	/// </summary>
	public class ChipStack
	{
		private ChipCreatorManager m_Owner;
		private GameObject m_Object;
		private int[] m_Colors = new int[0];
		private int m_Height;
		private float m_Alpha = 1f;

		internal ChipStack(ChipCreatorManager _Owner, Vector3 _Pos)
		{
			m_Owner = _Owner;
			m_Object = new GameObject("ChipStack");
			if (_Owner != null)
				m_Object.transform.parent = _Owner.transform;
			m_Object.AddComponent<MeshRenderer>();
			SetPos(_Pos);
		}

		/// <summary>The object that shows the pile's value, if any.</summary>
		public GameObject Label { get; set; }

		/// <summary>The number of chips in the pile.</summary>
		public int Height { get { return m_Height; } }

		/// <summary>The colour (chip type index) of each chip, bottom first.</summary>
		public int[] Colors { get { return (int[])m_Colors.Clone(); } }

		/// <summary>The world position of the pile's base.</summary>
		public Vector3 Position { get { return m_Object != null ? m_Object.transform.position : Vector3.zero; } }

		/// <summary>The position of the pile's base as the manager lays it out (its offset applied).</summary>
		public Vector3 PositionOffset { get { return Position; } }

		/// <summary>The opacity last set by Fade.</summary>
		public float Alpha { get { return m_Alpha; } }

		/// <summary>The placeholder object of the pile.</summary>
		public GameObject GameObject { get { return m_Object; } }

		/// <summary>True once the pile went back to its manager.</summary>
		public bool Utilized { get; private set; }

		/// <summary>Moves the pile.</summary>
		public void SetPos(Vector3 _Pos)
		{
			if (m_Object != null)
				m_Object.transform.position = _Pos;
		}

		/// <summary>Sets the height; the colours that are missing repeat the last one (or colour 0).</summary>
		public void SetHeight(int _Height)
		{
			SetHeight(_Height, null);
		}

		/// <summary>Sets the height and the colour of each chip.</summary>
		public void SetHeight(int _Height, int[] _Colors)
		{
			m_Height = Mathf.Max(0, _Height);
			int[] colors = new int[m_Height];
			for (int i = 0; i < m_Height; ++i)
			{
				if (_Colors != null && i < _Colors.Length)
					colors[i] = _Colors[i];
				else if (i > 0)
					colors[i] = colors[i - 1];
				else
					colors[i] = m_Colors.Length > 0 ? m_Colors[0] : 0;
			}
			m_Colors = colors;
			if (m_Object != null)
				m_Object.SetActive(m_Height > 0);
		}

		/// <summary>Moves the pile to (_X, base, _Z) and sets its height and colours at once.</summary>
		public void SetAttribs(float _X, float _Z, int _Height, int[] _Colors)
		{
			SetPos(new Vector3(_X, Position.y, _Z));
			SetHeight(_Height, _Colors);
		}

		/// <summary>Takes _Count chips off the top.</summary>
		public void RemoveChips(int _Count)
		{
			int height = Mathf.Max(0, m_Height - _Count);
			int[] colors = new int[height];
			Array.Copy(m_Colors, colors, height);
			SetHeight(height, colors);
		}

		/// <summary>Sets the pile's opacity, 0 hidden to 1 opaque.</summary>
		public void Fade(float _Phase)
		{
			m_Alpha = Mathf.Clamp01(_Phase);
			if (m_Object != null)
			{
				Renderer r = m_Object.GetComponent<Renderer>();
				if (r != null)
					r.enabled = m_Alpha > 0f;
			}
		}

		/// <summary>The colour index of a chip: its type.</summary>
		public int ChipToColor(Chip _Chip)
		{
			return _Chip != null ? (int)_Chip.Type : 0;
		}

		/// <summary>The colour indices of a pile of chips.</summary>
		public int[] ChipsToColors(Chip[] _Chips)
		{
			if (_Chips == null)
				return new int[0];
			int[] colors = new int[_Chips.Length];
			for (int i = 0; i < _Chips.Length; ++i)
				colors[i] = ChipToColor(_Chips[i]);
			return colors;
		}

		/// <summary>Gives the pile back to its manager.</summary>
		public void Utilize()
		{
			if (m_Owner != null)
				m_Owner.UtilizeStack(this);
			else
				Release();
		}

		internal void Release()
		{
			Utilized = true;
			m_Height = 0;
			m_Colors = new int[0];
			if (m_Object != null)
				m_Object.SetActive(false);
		}

		internal void Reuse(Vector3 _Pos)
		{
			Utilized = false;
			Label = null;
			m_Alpha = 1f;
			SetPos(_Pos);
			SetHeight(0);
		}
	}
	#endregion

	#region Fields
	private Material m_Material;
	private Mesh m_Mesh;
	private Vector3 m_Direction;
	private Vector3 m_Rotation;
	private float m_ChipHeight = 0.04f;
	private Material m_ChipMaterial;
	private Texture2D m_ColorsTexture;
	private int m_Capacity = int.MaxValue;
	private List<ChipStack> m_Active = new List<ChipStack>();
	private Stack<ChipStack> m_Free = new Stack<ChipStack>();
	#endregion

	#region Properties
	/// <summary>The stacks handed out and not given back.</summary>
	public int ActiveCount { get { return m_Active.Count; } }
	/// <summary>The height of one chip in the stack direction.</summary>
	public float ChipHeight { get { return m_ChipHeight; } }
	#endregion

	#region Methods
	/// <summary>Creates a manager on a new object and initialises it.</summary>
	public static ChipCreatorManager Instantiate(Material _Material, Mesh _Mesh, Vector3 _Direction, Vector3 _Rotation, float _ChipHeight, Material _ChipMaterial, Texture2D _ColorsTexture)
	{
		GameObject go = new GameObject("ChipCreatorManager");
		ChipCreatorManager manager = go.AddComponent<ChipCreatorManager>();
		manager.Init(_Material, _Mesh, _Direction, _Rotation, _ChipHeight, _ChipMaterial, _ColorsTexture);
		return manager;
	}

	/// <summary>Sets the art and layout of the stacks: material, mesh, growth direction, rotation, chip height.</summary>
	public void Init(Material _Material, Mesh _Mesh, Vector3 _Direction, Vector3 _Rotation, float _ChipHeight, Material _ChipMaterial, Texture2D _ColorsTexture)
	{
		m_Material = _Material;
		m_Mesh = _Mesh;
		m_Direction = _Direction;
		m_Rotation = _Rotation;
		m_ChipHeight = _ChipHeight;
		m_ChipMaterial = _ChipMaterial;
		m_ColorsTexture = _ColorsTexture;
	}

	/// <summary>Sets the capacity: the sum of the groups' sizes (the art batches each group in one mesh).</summary>
	public void InitGroups(int[] _Groups)
	{
		int capacity = 0;
		if (_Groups != null)
			foreach (int size in _Groups)
				capacity += Mathf.Max(0, size);
		m_Capacity = capacity > 0 ? capacity : int.MaxValue;
	}

	/// <summary>
	/// A stack at _Pos, reused from the given-back ones when there are any. Past the capacity the
	/// oldest stack is taken over, as the batched art would.
	/// </summary>
	public ChipStack GetStack(Vector3 _Pos)
	{
		ChipStack stack;
		if (m_Free.Count > 0)
		{
			stack = m_Free.Pop();
			stack.Reuse(_Pos);
		}
		else if (m_Active.Count >= m_Capacity && m_Active.Count > 0)
		{
			stack = m_Active[0];
			m_Active.RemoveAt(0);
			stack.Reuse(_Pos);
		}
		else
		{
			stack = new ChipStack(this, _Pos);
			stack.SetHeight(0);
		}
		m_Active.Add(stack);
		return stack;
	}

	/// <summary>Takes a stack back; a stack of another manager, or one given back already, is ignored.</summary>
	public void UtilizeStack(ChipStack _Stack)
	{
		if (_Stack == null || !m_Active.Remove(_Stack))
			return;
		_Stack.Release();
		m_Free.Push(_Stack);
	}

	/// <summary>Orders the active stacks back to front (by distance along z) as the batched art draws them.</summary>
	public void SortGroups(bool _Force)
	{
		m_Active.Sort((a, b) => b.Position.z.CompareTo(a.Position.z));
	}
	#endregion
}
