using System;

/// <summary>
/// One line of an FSMGraph: the work of going from SrcState to DstState. The graph may run it
/// forwards (towards DstState) or backwards (towards SrcState, IsBackward). A line whose two ends
/// are the same state is a view point: it is run to settle in that state. OnStart is called once
/// when the line begins, OnUpdate every frame until it returns true.
/// </summary>
public class FSMTransition
{
	#region Properties

	/// <summary>The state the line starts from.</summary>
	public Enum SrcState { get; private set; }

	/// <summary>The state the line leads to.</summary>
	public Enum DstState { get; private set; }

	/// <summary>True for a view point (the same state at both ends).</summary>
	public bool IsViewPoint
	{
		get { return Equals(SrcState, DstState); }
	}

	#endregion

	#region Construct

	public FSMTransition(Enum _SrcState, Enum _DstState)
	{
		SrcState = _SrcState;
		DstState = _DstState;
	}

	#endregion

	#region Public

	/// <summary>True when the line is run towards its source state.</summary>
	public bool IsBackward(Enum _Target)
	{
		return !IsViewPoint && Equals(_Target, SrcState);
	}

	/// <summary>The state the line ends in when run towards _Target.</summary>
	public Enum GetEnd(Enum _Target)
	{
		return IsBackward(_Target) ? SrcState : DstState;
	}

	/// <summary>The line begins, run towards _Target (SrcState or DstState).</summary>
	public virtual void OnStart(Enum _Target)
	{
	}

	/// <summary>A frame of the line; true when it is done (by default at once).</summary>
	public virtual bool OnUpdate(Enum _Target)
	{
		return true;
	}

	/// <summary>The line is done.</summary>
	public virtual void OnFinish(Enum _Target)
	{
	}

	public override string ToString()
	{
		return string.Format("{0} -> {1}", SrcState, DstState);
	}

	#endregion
}
