using UnityEngine;
using Xunit;

/// <summary>
/// The screens' nodes nest in their parents from the start: a dialog opened from the lobby's menu
/// bar stands under its button, lays its list out row under row, and a tap on an inner button reaches it.
/// </summary>
[Collection("Session")]
public class UILayoutTests
{
	private readonly NetworkSession m_Session;

	public UILayoutTests(NetworkSession _Session)
	{
		m_Session = _Session;
	}

	[Fact]
	public void ProfileFromTheMenuBarStacksItsRowsAndItsNickEditButtonTakesTheTap()
	{
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("menu_bar_button_profile") != null, 10f));
		if (UIRender.HostTap("game_selector/close")) EngineHost.Run(1f);	// the first lobby opens the game selector: it closes first
		Assert.True(UIRender.HostTap("menu_bar_button_profile"));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("nick/edit_button") != null, 5f));

		Rect info = UIRender.HostFindNode("content/info").RectInWCS;
		Rect icons = UIRender.HostFindNode("content/profile_icons").RectInWCS;
		Assert.True(icons.y >= info.yMax, icons + " under " + info);
		// The menu bar's dialog (its rect the bound of its frame and arrow) points the arrow at the button it opened from.
		float button = UIRender.HostFindNode("menu_bar_button_profile").RectInWCS.center.x;
		float arrow = UIRender.HostFindNode("MENU_BAR_DIALOG/data/dialog_arrow").RectInWCS.center.x;
		Assert.True(Mathf.Abs(arrow - button) < 1f, arrow + " over " + button);

		Assert.True(UIRender.HostTap("nick/edit_button"));
		UITextField field = UITextField.Focused;
		Assert.NotNull(field);
		Assert.Equal("nick", field.Parent.name);

		UIRender.HostKey(KeyCode.Escape);	// stops editing, the text goes back
		EngineHost.Run(0.1f);
		if (UIRender.HostFindNode("nick/edit_button") != null)
			UIRender.HostKey(KeyCode.Escape);	// closes the dialog (a key more would ask to quit the app)
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("nick/edit_button") == null, 5f));
		Assert.Null(UITextField.Focused);
	}
}
