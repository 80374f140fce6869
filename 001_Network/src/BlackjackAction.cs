/// <summary>
/// One step of a dealer or card animation, run by a BlackjackActionsPool one after another:
/// Start once, Update each frame until the action calls Pop, then Stop. Abort ends it early
/// (the pool is cleared); Stop is not called then.
/// </summary>
public abstract class BlackjackAction
{
	#region Public

	/// <summary>
	/// The pool running this action; set by the pool when it starts the action.
	/// </summary>
	public BlackjackActionsPool Pool { get; set; }

	/// <summary>
	/// True once Start has run.
	/// </summary>
	public bool IsStarted { get; private set; }

	/// <summary>
	/// True once the action has called Pop (or was aborted).
	/// </summary>
	public bool IsFinished { get; private set; }

	public virtual void Start() { }

	public virtual void Stop() { }

	public virtual void Update() { }

	public virtual void Abort() { }

	#endregion

	#region Pool

	/// <summary>
	/// Called by the pool just before Start.
	/// </summary>
	internal void MarkStarted(BlackjackActionsPool _Pool)
	{
		Pool = _Pool;
		IsStarted = true;
		IsFinished = false;
	}

	/// <summary>
	/// Called by the pool when the action is aborted.
	/// </summary>
	internal void MarkAborted()
	{
		IsFinished = true;
	}

	#endregion

	#region Protected

	/// <summary>Queues _Action in this action's pool, after the actions already there.</summary>
	protected void Add(BlackjackAction _Action)
	{
		if (_Action == null)
			return;
		if (Pool != null)
			Pool.Add(_Action);
		else
			_Action.Start();
	}

	/// <summary>
	/// Ends this action: the pool stops it and starts the next one.
	/// </summary>
	protected void Pop()
	{
		if (IsFinished)
		{
			return;
		}
		IsFinished = true;
		if (Pool != null)
		{
			Pool.OnActionPopped(this);
		}
	}

	#endregion
}
