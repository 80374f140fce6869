using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI framework's rules as the screens rely on them: taps go through UIRender's dispatch to the
/// front-most node that takes touches, a text dialog opens and its button closes it, and node rects
/// nest in their parents (placed at their create rect, moved by Offset) and padding.
/// </summary>
public class UIFrameworkTests
{
	private static UINode StartScreen()
	{
		EngineHost.PrefsPath = Path.Combine(Path.GetTempPath(), "casino-uitest-" + Guid.NewGuid().ToString("N"), "prefs.txt");
		EngineHost.Reset();
		// A screen's root, put on screen as UIDialogModal puts its own: a root group covering the view.
		UINode root = UITools.CreateObject<UINode>(null, "screen_root");
		UIRender.RegisterGroup(root, UICamera.viewPort, UIPriority.Normal);
		return root;
	}

	[Fact]
	public void TapReachesTheButtonThroughANodeThatTakesNoTouches()
	{
		UINode root = StartScreen();
		int taps = 0;
		UIButton.Create(root, "button_play", new Rect(100f, 100f, 120f, 50f), "Play", UIStyle.none, () => taps++);
		UINode cover = UINode.Create(root, "cover", UICamera.viewPort);	// plain (no touch events), made later: in front
		EngineHost.Run(0.1f);

		Assert.True(UIRender.HostTap("screen_root/button_play"));
		Assert.Equal(1, taps);
		UIRender.HostTapAt(new Vector2(300f, 250f));	// on the cover only
		Assert.Equal(1, taps);

		// A button in front takes the tap: the one behind gets nothing.
		int frontTaps = 0;
		UIButton.Create(cover, "button_front", new Rect(90f, 90f, 200f, 100f), "Front", UIStyle.none, () => frontTaps++);
		UIRender.HostTapAt(new Vector2(160f, 125f));
		Assert.Equal(1, taps);
		Assert.Equal(1, frontTaps);
	}

	[Fact]
	public void TextDialogOpensAndItsButtonRunsItsDelegateAndClosesIt()
	{
		StartScreen();
		int ran = 0;
		UIDialogModal dialog = UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, "Title", "Message",
			new UIContentButton[] { new UIContentButton { Text = "OK", Delegate = () => ran++ } });
		EngineHost.Run(0.1f);
		Assert.NotNull(UIRender.HostFindNode(UIDialogModal.DEFAULT_ID));
		Assert.Same(dialog, UIDialogModal.Find(UIDialogModal.DEFAULT_ID));

		Assert.True(UIRender.HostTap(UIDialogModal.DEFAULT_ID + "/window/content/text_page/button_0"));
		Assert.Equal(1, ran);
		EngineHost.Run(0.1f);
		Assert.Null(UIRender.HostFindNode(UIDialogModal.DEFAULT_ID));
		Assert.Null(UIDialogModal.Find(UIDialogModal.DEFAULT_ID));
		Assert.True(dialog == null);	// destroyed
	}

	[Fact]
	public void ChildRectsFollowTheParentsOffsetAndPaddingComesBack()
	{
		UINode root = StartScreen();
		UINode panel = UINode.Create(root, "panel", new Rect(10f, 20f, 200f, 100f));
		int taps = 0;
		UIButton button = UIButton.Create(panel, "button", new Rect(5f, 5f, 50f, 30f), "B", UIStyle.none, () => taps++);
		panel.Offset = new Vector2(40f, 60f);	// as UIDialogModal centres its content
		EngineHost.Run(0.1f);

		// A node sits at its create rect's top-left in the parent; its own rect starts at its origin.
		Assert.Equal(new Rect(0f, 0f, 50f, 30f), button.RectInLCS);
		Assert.Equal(new Rect(5f, 5f, 50f, 30f), button.Rect);
		Assert.Equal(new Rect(55f, 85f, 50f, 30f), button.RectInWCS);
		Assert.Equal(new Rect(50f, 80f, 200f, 100f), panel.RectInWCS);
		panel.Offset = Vector2.zero;	// the place stays, only the displacement goes
		Assert.Equal(new Rect(15f, 25f, 50f, 30f), button.RectInWCS);
		panel.Offset = new Vector2(40f, 60f);
		button.RectInWCS = new Rect(100f, 100f, 50f, 30f);
		Assert.Equal(new Rect(45f, 15f, 50f, 30f), button.RectInLCS);

		// Taps hit where the button is on screen, not where its local numbers say.
		UIRender.HostTapAt(new Vector2(65f, 55f));
		Assert.Equal(0, taps);
		UIRender.HostTapAt(new Vector2(125f, 115f));
		Assert.Equal(1, taps);

		// Padding: Remove(Add(r)) is r; a touch margin grows the area a tap hits, and only by it.
		RectOffs pad = new RectOffs(4f, 6f, 8f, 10f);
		Rect r = button.RectInLCS;
		Assert.Equal(r, pad.Remove(pad.Add(r)));
		Assert.Equal(new Rect(41f, 7f, 60f, 48f), pad.Add(r));
		button.TouchOffset = pad;
		UIRender.HostTapAt(new Vector2(155f, 138f));	// inside the right and bottom margins
		Assert.Equal(2, taps);
		UIRender.HostTapAt(new Vector2(157f, 141f));	// beyond them
		Assert.Equal(2, taps);
	}
}
