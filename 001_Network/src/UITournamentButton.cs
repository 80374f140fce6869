/*
 * Template for large tournament tiles. Create builds the frame, caption, short description, cup
 * icon, play button and help button, taking texts, styles and sizes from abstract hooks that each
 * subclass supplies. The play button's action runs the caller's close action first, then
 * OnPlayButtonClicked. Subclasses may override CreatePlayButton to replace the button.
 */
using System;
using UnityEngine;

public abstract class UITournamentButton : UINode
{
	protected UINode m_ShortLabelText;

	protected abstract float GetCupIconSize();

	protected abstract UIStyle GetCupIcon();

	protected abstract string GetCaptioLabelText();

	protected abstract string GetShortDescLabelText();

	protected abstract float GetHelpNodeWidth();

	protected abstract string GetHelpButtonTitle();

	protected abstract string GetHelpButtonDesc();

	protected abstract void OnPlayButtonClicked();

	protected abstract UIStyle GetFrameBgStyle();

	/// <summary>
	/// Appends "_hd" to the frame style name when the app runs in HD.
	/// </summary>
	private UIStyle FrameStyle
	{
		get
		{
			return UIRender.GetStyle(string.Format("button_frame_shadow{0}", (!AppConfig.IS_HD) ? string.Empty : "_hd"));
		}
	}

	/// <summary>
	/// base.Create runs first, and all later placement is computed from RectInLCS. The icon starts
	/// at yMin+104, below the description strip, which ends at 69+28=97.
	/// </summary>
	protected void Create(Rect _Rect, Action _Close)
	{
		base.Create(_Rect);
		UINode rootNode = UINode.Create(this, "tournaments_sng_root", RectInLCS);
		UIUtils.CreateDialogFrame(rootNode, "frame", RectInLCS, FrameStyle, GetFrameBgStyle());
		CreateCaptionLabel(rootNode, GetCaptioLabelText());
		CreateShortDescrLabel(rootNode, GetShortDescLabelText());
		float cupIconSize = GetCupIconSize();
		UIWebImage.Create(rootNode, "icon", new Rect(RectInLCS.center.x - cupIconSize / 2f, RectInLCS.yMin + 104f, cupIconSize, cupIconSize), GetCupIcon());
		CreatePlayButton(rootNode, delegate
		{
			if (_Close != null)
			{
				_Close();
			}
			OnPlayButtonClicked();
		});
		CreateHelpButton(RectInLCS, GetHelpButtonTitle(), GetHelpButtonDesc());
	}

	private void CreateCaptionLabel(UINode _Parent, string _Text)
	{
		float labelWidth = _Parent.RectInLCS.width - 45f;
		UIText.Create(_Parent, "label_caption", new Rect(_Parent.RectInLCS.center.x - labelWidth / 2f, 14f, labelWidth, 57f), _Text.ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_title"));
	}

	private void CreateShortDescrLabel(UINode _Parent, string _Text)
	{
		float labelWidth = _Parent.RectInLCS.width - 30f;
		m_ShortLabelText = UIText.Create(_Parent, "label_short_descr", new Rect(_Parent.RectInLCS.center.x - labelWidth / 2f, 69f, labelWidth, 28f), _Text.ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_short_descr"));
	}

	/// <summary>
	/// The 213x50 button is centred, with its top 69px above the bottom edge, leaving 19px below
	/// it. Condition is false when no action is given.
	/// </summary>
	protected virtual void CreatePlayButton(UINode _Parent, Action _Action, UIStyle _Style = null)
	{
		float buttonWidth = 213f;
		UIButton playButton = UIButton.Create(_Parent, "button_play", new Rect(_Parent.RectInLCS.center.x - buttonWidth / 2f, _Parent.RectInLCS.yMax - 69f, buttonWidth, 50f), interactable: true, worldPosition: false, visibility: false, content: Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant(), atlasElement: null, elementStyle: _Style ?? UIRender.GetStyle("tournaments_window_button_play"), eventHandler: _Action, hoverModificator: UIButtonHoverModificator.AppearingEffect);
		playButton.Condition = _Action != null;
	}

	/// <summary>
	/// The 37px icon sits in the top-right corner, and the 80x80 button anchored at the same corner
	/// enlarges the tap area. button is declared before assignment so the click lambda can pass its
	/// own rectangle to the tip.
	/// </summary>
	private void CreateHelpButton(Rect _Rect, string _HeaderText, string _BodyText)
	{
		UINode image = UIImage.Create(this, "tournament_help_button_image", new Rect(_Rect.xMax - 37f, _Rect.yMin + 1f, 37f, 37f), UIRender.GetStyle("help_icon2"));
		UINode button = null;
		button = UIButton.Create(this, "tournament_help_button", new Rect(_Rect.xMax - 80f, _Rect.yMin, 80f, 80f), null, null, delegate
		{
			float tipWidth = GetHelpNodeWidth();
			float height = 200f;
			float x = RectInWCS.center.x - tipWidth / 2f;
			// The tip is centred on this node and starts 3px below the icon.
			float tipY = image.RectInWCS.yMax + 20f - 17f;
			// Moves the tip right so its right edge reaches at least the icon's xMin+64. Example:
			// icon xMin 900 and tip spanning 380 to 950 gives 964-950=14, so x becomes 394; a tip
			// already ending at 970 gives -6 and stays put.
			float shortfall = image.RectInWCS.xMin + 34f + 30f - (x + tipWidth);
			if (shortfall > 0f)
			{
				x += shortfall;
			}
			UITip.Instantiate(new Rect(x, tipY, tipWidth, height), button.RectInWCS, _HeaderText, UIRender.GetStyle("tournaments_window_text_header"), _BodyText, UIRender.GetStyle("tournaments_window_text_body"), image.RectInWCS.center.x, UITip.TriangleAlign.Top, image);
		});
	}
}
