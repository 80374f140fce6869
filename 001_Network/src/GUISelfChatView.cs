using UnityEngine;

/// <summary>
/// The chat bubble of the player himself at an SD roulette table, where no seat view stands for
/// him: his own chat lines show in a bubble above the control bar, at the middle of the screen,
/// its arrow pointing down, then fade.
/// </summary>
public class GUISelfChatView : GUIChatView
{
	#region Constants

	private const float MAX_BALOON_WIDTH = 360f;

	/// <summary>The distance of the bubble's bottom from the bottom of the screen (above the bar).</summary>
	private const float BOTTOM_OFFSET = 160f;

	#endregion

	#region Fields

	private ulong m_PlayerID;

	#endregion

	#region Properties

	/// <summary>The player whose lines the bubble shows (the account).</summary>
	public ulong PlayerID { get { return m_PlayerID; } }

	protected override UIStyle LeftStyle
	{
		get { return UIRender.GetStyle("chat_baloon_bottom_left"); }
	}

	protected override UIStyle RightStyle
	{
		get { return UIRender.GetStyle("chat_baloon_bottom_right"); }
	}

	#endregion

	#region Creation

	/// <summary>Makes the bubble under the table's message root.</summary>
	public static GUISelfChatView Instantiate(Roulette _Roulette, ulong _PlayerID)
	{
		GUISelfChatView view = UITools.CreateObject<GUISelfChatView>(_Roulette.UIRootForMessage, "SelfChatView");
		view.m_PlayerID = _PlayerID;
		view.Create(_Roulette);
		return view;
	}

	#endregion

	#region Methods

	protected override UIStyle GetTextStyle(string _Text)
	{
		return UIRender.GetStyle("chat_baloon_text");
	}

	/// <summary>Only the lines of the bubble's player are shown.</summary>
	public override void ProcessMessage(ChatText _Text)
	{
		if (_Text != null && _Text.PlayerID != m_PlayerID)
			return;
		base.ProcessMessage(_Text);
	}

	protected override void BuildMessage()
	{
		m_Message = m_ChatText != null ? (m_ChatText.Text ?? string.Empty) : string.Empty;

		Vector2 size = CalcBaloonSize(m_Message, MAX_BALOON_WIDTH);
		float x = (UICamera.width - size.x) / 2f;
		float y = UICamera.height - BOTTOM_OFFSET - size.y;

		// The place is in screen coordinates; the bubble is placed under its parent.
		if (Parent.IsNotNULL())
		{
			x -= Parent.RectInWCS.x;
			y -= Parent.RectInWCS.y;
		}
		Rect = new Rect(x, y, size.x, size.y);
		WindowRect = new Rect(0f, 0f, size.x, size.y);
		ArrowOffset = size.x / 2f;

		base.BuildMessage();
	}

	#endregion
}
