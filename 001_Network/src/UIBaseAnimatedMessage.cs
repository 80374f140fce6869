using UnityEngine;

/// <summary>
/// A text message that slides in by AnimationDistance, stays a while and slides back out, then
/// removes itself and tells its queue. Subclasses give the place (GetTargetRect, PositionOffset),
/// the style and the text, make the label, then call UpdateSize and UpdatePosition.
/// </summary>
public abstract class UIBaseAnimatedMessage : UINode
{
	#region Fields

	/// <summary>The height of a one-line message.</summary>
	protected const float HEIGHT = 50f;
	/// <summary>The widest a message gets (longer texts wrap).</summary>
	protected const float MAX_WIDTH = 300f;
	/// <summary>Seconds to slide in, and to slide out.</summary>
	protected const float MOVE_TIME = 0.3f;
	/// <summary>Seconds a message stays.</summary>
	protected const float SHOW_TIME = 3f;
	/// <summary>Seconds a message stays while others wait.</summary>
	protected const float SHORT_SHOW_TIME = 1f;

	protected string m_Message = string.Empty;
	protected Rect m_TargetRect;
	protected Vector2 m_StartPosition;
	protected Vector2 m_EndPosition;
	protected UIStyle m_TextStyle = UIStyle.none;
	protected UILabel m_Label;
	protected UIBaseMessageQueue m_Queue;
	protected float m_StartTime;

	private bool m_Finished = false;

	#endregion

	#region Settings for subclasses

	/// <summary>Where the message stands relative to its usual place.</summary>
	protected virtual Vector2 PositionOffset { get { return Vector2.zero; } }

	/// <summary>How far the message slides.</summary>
	protected virtual Vector2 AnimationDistance { get { return new Vector2(0f, HEIGHT); } }

	/// <summary>The style of the text.</summary>
	protected virtual UIStyle MessageStyle { get { return UIRender.GetStyle("message"); } }

	/// <summary>The rect the message takes when shown.</summary>
	protected abstract Rect GetTargetRect();

	/// <summary>The whole text shown.</summary>
	protected abstract string GetFullMessage();

	/// <summary>Moves the message after its size changed (e.g. to keep one edge in place).</summary>
	protected virtual void AlignPosition() { }

	#endregion

	#region Public

	/// <summary>The queue told when the message has left.</summary>
	public UIBaseMessageQueue Queue { get { return m_Queue; } set { m_Queue = value; } }

	/// <summary>The text.</summary>
	public string Message { get { return m_Message; } }

	/// <summary>The message has left.</summary>
	public bool Finished { get { return m_Finished; } }

	/// <summary>The text, for the screen print.</summary>
	public override string DisplayText { get { return GetFullMessage() ?? string.Empty; } }

	/// <summary>Seconds since the message was made.</summary>
	public float Age { get { return Time.time - m_StartTime; } }

	/// <summary>The seconds the message stays before sliding out (shorter while others wait).</summary>
	public float ShowTime { get { return m_Queue != null && m_Queue.HasPending ? SHORT_SHOW_TIME : SHOW_TIME; } }

	/// <summary>Makes the message leave now (slides out from where it is).</summary>
	public void Hide()
	{
		float leaveAt = MOVE_TIME + ShowTime;
		if (Age < leaveAt)
			m_StartTime = Time.time - leaveAt;
	}

	#endregion

	#region Layout

	/// <summary>Fits the rect (and the label) to the text: no wider than MAX_WIDTH, at least HEIGHT high.</summary>
	protected void UpdateSize()
	{
		string text = GetFullMessage() ?? string.Empty;
		UIStyle style = m_TextStyle ?? UIStyle.none;
		float width = Mathf.Min(MAX_WIDTH, style.CalcWidth(text, true));
		width = Mathf.Max(width, Mathf.Min(MAX_WIDTH, HEIGHT));
		float height = Mathf.Max(HEIGHT, style.CalcHeight(text, width, true));
		Rect rect = RectInLCS;
		RectInLCS = new Rect(rect.x, rect.y, width, height);
		if (m_Label.IsNotNULL())
			m_Label.RectInLCS = RectInLCS;
	}

	/// <summary>The label keeps the message's rect when it moves or grows.</summary>
	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Label.IsNotNULL())
			m_Label.RectInLCS = _New;
	}

	/// <summary>Sets where the slide starts (moved back by AnimationDistance) and ends (the target place), then AlignPosition.</summary>
	protected void UpdatePosition()
	{
		m_EndPosition = Vector2.zero;
		m_StartPosition = m_EndPosition + AnimationDistance;
		AlignPosition();
		Offset = m_StartPosition;
	}

	#endregion

	#region Loop

	/// <summary>Slides in, stays, slides out, then leaves.</summary>
	protected override void DoUpdate()
	{
		base.DoUpdate();
		if (m_Finished)
			return;
		float age = Age;
		float stay = ShowTime;
		if (age < MOVE_TIME)
		{
			Offset = Vector2.Lerp(m_StartPosition, m_EndPosition, Mathf.SmoothStep(0f, 1f, age / MOVE_TIME));
		}
		else if (age < MOVE_TIME + stay)
		{
			Offset = m_EndPosition;
		}
		else if (age < 2f * MOVE_TIME + stay)
		{
			float t = (age - MOVE_TIME - stay) / MOVE_TIME;
			Offset = Vector2.Lerp(m_EndPosition, m_StartPosition, Mathf.SmoothStep(0f, 1f, t));
			Alpha = 1f - t;
		}
		else
		{
			Finish();
		}
	}

	/// <summary>Leaves: the queue shows its next message and the node is removed.</summary>
	protected void Finish()
	{
		if (m_Finished)
			return;
		m_Finished = true;
		UIBaseMessageQueue queue = m_Queue;
		Remove();
		if (queue != null)
			queue.OnMessageFinished(this);
	}

	protected override void DoDestroy()
	{
		// A message destroyed from outside (e.g. with its holder) only frees its place in the
		// queue: the next message waits for the next Message call, so none is made in a dying holder.
		if (!m_Finished)
		{
			m_Finished = true;
			if (m_Queue != null)
				m_Queue.OnMessageDestroyed(this);
		}
		base.DoDestroy();
	}

	#endregion
}
