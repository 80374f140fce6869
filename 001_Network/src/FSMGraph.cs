using System;
using System.Collections.Generic;

/// <summary>
/// A graph of states joined by lines (FSMTransition). Goto finds the shortest way from the
/// current state to the target and runs its lines one after another, one step a frame in Update;
/// at the target it runs the target's view point, if one is registered. A Goto during a move
/// lets the running line finish and goes on from its end to the new target. OnStartChangeState
/// and OnFinishChangeState are told the target when a move begins and when it is reached.
/// </summary>
public class FSMGraph
{
	#region Types

	/// <summary>A line of the graph as walked from one state: the line and the end it leads to.</summary>
	private class Edge
	{
		public FSMTransition Transition;
		public Enum Target;
	}

	#endregion

	#region Fields

	private readonly Dictionary<Enum, List<Edge>> m_Edges = new Dictionary<Enum, List<Edge>>();
	private readonly Dictionary<Enum, FSMTransition> m_ViewPoints = new Dictionary<Enum, FSMTransition>();
	private readonly Queue<Edge> m_Path = new Queue<Edge>();

	private Edge m_Running;
	private bool m_RunningStarted;
	private bool m_Changing;

	#endregion

	#region Events

	/// <summary>Told the target state when a move begins.</summary>
	public event Action<Enum> OnStartChangeState;

	/// <summary>Told the target state when it is reached.</summary>
	public event Action<Enum> OnFinishChangeState;

	#endregion

	#region Properties

	/// <summary>The state the graph stands in (during a move: the start of the running line).</summary>
	public Enum CurrentState { get; private set; }

	/// <summary>The state the graph goes to (the current one when it stands still; null before Init).</summary>
	public Enum DestState { get; private set; }

	/// <summary>True while lines are being run.</summary>
	public bool IsChanging
	{
		get { return m_Changing; }
	}

	#endregion

	#region Build

	/// <summary>
	/// Registers a line usable one way: from SrcState to DstState, or, with _Backward, from
	/// DstState back to SrcState. A line with the same state at both ends is that state's view point.
	/// </summary>
	public void CreateSingleLine(FSMTransition _Transition, bool _Backward = false)
	{
		if (_Transition == null)
			return;

		if (_Transition.IsViewPoint)
		{
			m_ViewPoints[_Transition.SrcState] = _Transition;
			return;
		}

		if (_Backward)
			AddEdge(_Transition.DstState, _Transition, _Transition.SrcState);
		else
			AddEdge(_Transition.SrcState, _Transition, _Transition.DstState);
	}

	/// <summary>Registers a line usable both ways (backwards it is run towards SrcState).</summary>
	public void CreateDoubleLine(FSMTransition _Transition)
	{
		CreateSingleLine(_Transition, false);
		CreateSingleLine(_Transition, true);
	}

	/// <summary>
	/// Stands the graph in _State; its view point is run on the next Update, so the pose is set
	/// once the scene around it exists.
	/// </summary>
	public void Init(Enum _State)
	{
		m_Path.Clear();
		m_Running = null;
		CurrentState = _State;
		DestState = _State;
		m_Changing = false;

		FSMTransition view;
		if (_State != null && m_ViewPoints.TryGetValue(_State, out view))
		{
			m_Running = new Edge { Transition = view, Target = _State };
			m_RunningStarted = false;
		}
	}

	#endregion

	#region Move

	/// <summary>Goes to _State by the shortest way (nothing when no way leads there).</summary>
	public void Goto(Enum _State)
	{
		if (_State == null)
			return;

		Enum from = m_Running != null && !m_Running.Transition.IsViewPoint ? m_Running.Target : CurrentState;
		List<Edge> path = FindPath(from, _State);
		if (path == null)
		{
			Print.LogWarning(string.Format("FSMGraph: no way from {0} to {1}", from, _State));
			return;
		}

		m_Path.Clear();
		foreach (Edge edge in path)
			m_Path.Enqueue(edge);

		FSMTransition view;
		if (m_ViewPoints.TryGetValue(_State, out view))
			m_Path.Enqueue(new Edge { Transition = view, Target = _State });

		// A view point still waiting from Init is replaced by the new way.
		if (m_Running != null && m_Running.Transition.IsViewPoint && !m_RunningStarted)
			m_Running = null;

		DestState = _State;
		m_Changing = true;
		if (OnStartChangeState != null)
			OnStartChangeState(_State);
	}

	/// <summary>Runs one frame of the running line and starts the next one when it is done.</summary>
	public void Update()
	{
		if (m_Running == null)
		{
			if (m_Path.Count == 0)
			{
				FinishChange();
				return;
			}
			m_Running = m_Path.Dequeue();
			m_RunningStarted = false;
		}

		Edge edge = m_Running;
		if (!m_RunningStarted)
		{
			m_RunningStarted = true;
			edge.Transition.OnStart(edge.Target);
		}

		if (edge.Transition.OnUpdate(edge.Target))
		{
			edge.Transition.OnFinish(edge.Target);
			CurrentState = edge.Target;
			if (ReferenceEquals(m_Running, edge))
				m_Running = null;
			if (m_Path.Count == 0 && m_Running == null)
				FinishChange();
		}
	}

	#endregion

	#region Private

	private void FinishChange()
	{
		if (!m_Changing)
			return;
		m_Changing = false;
		if (OnFinishChangeState != null)
			OnFinishChangeState(DestState);
	}

	private void AddEdge(Enum _From, FSMTransition _Transition, Enum _To)
	{
		List<Edge> list;
		if (!m_Edges.TryGetValue(_From, out list))
		{
			list = new List<Edge>();
			m_Edges[_From] = list;
		}
		list.Add(new Edge { Transition = _Transition, Target = _To });
	}

	/// <summary>The fewest lines from _From to _To (empty when they are the same; null when unreachable).</summary>
	private List<Edge> FindPath(Enum _From, Enum _To)
	{
		if (_From == null || Equals(_From, _To))
			return new List<Edge>();

		Dictionary<Enum, Edge> cameBy = new Dictionary<Enum, Edge>();
		Dictionary<Enum, Enum> previous = new Dictionary<Enum, Enum>();
		Queue<Enum> open = new Queue<Enum>();
		HashSet<Enum> seen = new HashSet<Enum>();
		open.Enqueue(_From);
		seen.Add(_From);

		while (open.Count > 0)
		{
			Enum state = open.Dequeue();
			List<Edge> edges;
			if (!m_Edges.TryGetValue(state, out edges))
				continue;

			foreach (Edge edge in edges)
			{
				if (seen.Contains(edge.Target))
					continue;
				seen.Add(edge.Target);
				cameBy[edge.Target] = edge;
				previous[edge.Target] = state;
				if (Equals(edge.Target, _To))
				{
					List<Edge> path = new List<Edge>();
					for (Enum s = _To; !Equals(s, _From); s = previous[s])
						path.Add(cameBy[s]);
					path.Reverse();
					return path;
				}
				open.Enqueue(edge.Target);
			}
		}
		return null;
	}

	#endregion
}
