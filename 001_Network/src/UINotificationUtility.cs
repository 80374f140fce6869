/*
 * Builds the parts of a notification panel (icon, avatar, glow, title and text lines, a reward
 * row, and one or two buttons) and lays out the child nodes of a container. The creation methods
 * add nodes to the notification's IconContainer, ContentContainer or ControlContainer. Text goes
 * in at the origin, while reward parts are appended at the running right edge of their row.
 * AlignContent, StackContent or the Align and Stack methods then move every child of a container
 * into a target rect by passing each one its new rect through Create. CreateText caps each line
 * against the height its container's children already use, so create the title before the text.
 * The background colours are read from Account.instance.EnableVipSkin at each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds only static helpers and keeps no state of its own between calls.
/// </summary>
public class UINotificationUtility
{
	//
	// Enums
	//
	public enum ButtonBehaviour
	{
		/// <summary>
		/// The button stays enabled after a click.
		/// </summary>
		ActivePermanently,
		/// <summary>
		/// After the first click the handler sets Condition to false.
		/// </summary>
		ActiveForOneClick,
		/// <summary>
		/// Uses the disabled style and sets Condition to false from the start.
		/// </summary>
		Disabled,
	}

	//
	// Properties
	//
	public static NotificationStyle ContentStyle
	{
		// The presets combine NotificationStyle flags. This one has a content area only, with no
		// icon or control area.
		get
		{
			return NotificationStyle.Content;
		}
	}

	public static NotificationStyle ContentControlStyle
	{
		get
		{
			return NotificationStyle.Content | NotificationStyle.Control;
		}
	}

	public static NotificationStyle IconContentStyle
	{
		get
		{
			return NotificationStyle.Icon | NotificationStyle.Content;
		}
	}

	public static NotificationStyle IconContentControlStyle
	{
		get
		{
			return NotificationStyle.Icon | NotificationStyle.Content | NotificationStyle.Control;
		}
	}

	private static Color DefaultNotificationBgStartColor
	{
		get
		{
			// Picks one of two colour pairs on every read, so changing the VIP skin flag affects
			// only notifications created afterwards.
			return Account.instance.EnableVipSkin ? new Color32(0x3C, 0x00, 0x00, 0xFF) : new Color32(0x05, 0x23, 0x37, 0xFF);
		}
	}

	private static Color DefaultNotificationBgEndColor
	{
		get
		{
			return Account.instance.EnableVipSkin ? new Color32(0x89, 0x00, 0x00, 0xFF) : new Color32(0x37, 0x73, 0x9B, 0xFF);
		}
	}

	//
	// Methods
	//
	public static void CreateIcon(UINotification _Notification, UIStyle _Style)
	{
		// IconRect is passed both as the node rect and as the reference rect. IgnoreEvents keeps
		// the icon from taking clicks.
		UINotificationImage.Create(_Notification.IconContainer, "icon", _Notification.IconRect, _Style, _Notification.IconRect, new Color32(0xFF, 0xFF, 0xFF, 0xFF), new Color32(0xFF, 0xFF, 0xFF, 0xFF), UINotificationUtility.DefaultNotificationBgStartColor, UINotificationUtility.DefaultNotificationBgEndColor, new Color32(0x00, 0x00, 0x00, 0xFF), new Vector2(0.0f, 0.035f), 0.15f, true, true, true).IgnoreEvents = true;
	}

	public static void CreateBlankIcon(UINotification _Notification)
	{
		// Builds a borderless style from white_pattern with a fully opaque colour mask.
		UIStyle _Style = new UIStyle(UIRender.GetStyle("white_pattern"));
		_Style.Border = new RectOffset(0, 0, 0, 0);
		_Style.StateNormal.ColorMask = new Color(1f, 1f, 1f, 1f);
		// Unlike CreateIcon, this uses a zero offset, zero for the following float and three false
		// flags, and it leaves IgnoreEvents unset.
		UINotificationImage.Create(_Notification.IconContainer, "icon", _Notification.IconRect, _Style, _Notification.IconRect, new Color32(0xFF, 0xFF, 0xFF, 0xFF), new Color32(0xFF, 0xFF, 0xFF, 0x00), UINotificationUtility.DefaultNotificationBgStartColor, UINotificationUtility.DefaultNotificationBgEndColor, new Color32(0x00, 0x00, 0x00, 0xFF), new Vector2(0.0f, 0.0f), 0.0f, false, false, true);
	}

	public static void CreateAchievementIcon(UINotification _Notification, Achievement Achievement)
	{
		UINotificationUtility.CreateIcon(_Notification, AtlasManager.instance.PrefetchAchievementIcon(Achievement.Description.Icon));
		AchievementGroup achievementGroup = AchievementManager.instance.GetAchievementGroup(Achievement.Description.GroupID);
		// The rank corner is drawn only when the achievement's group exists and is visible.
		if (achievementGroup != null && achievementGroup.Visible)
		{
			UIStyle uIStyle = UIStyle.none;
			// Only ranks 1 to 5 get a corner style. Any other rank keeps UIStyle.none, but the
			// rank node is still created.
			if (Achievement.Description.Rank > 0 && Achievement.Description.Rank < 6)
			{
				uIStyle = new UIStyle(UIRender.GetStyle("achievement_corner_rank_" + Achievement.Description.Rank));
				uIStyle.StateNormal.ScaleMode = UIScaleMode.StretchToFill;
			}
			// The rect is the top-right quarter of the icon. For example, an IconRect of
			// (0,0,80,80) gives (40,0,40,40).
			UINotificationImage.Create(_Notification.IconContainer, "rank", new Rect(_Notification.IconRect.x + _Notification.IconRect.width / 2f, _Notification.IconRect.y, _Notification.IconRect.width / 2f, _Notification.IconRect.height / 2f), uIStyle, _Notification.IconRect, new Color32(0xFF, 0xFF, 0xFF, 0x00), new Color32(0xFF, 0xFF, 0xFF, 0xFF), new Color32(0xFF, 0xFF, 0xFF, 0x00), new Color32(0xFF, 0xFF, 0xFF, 0x00), new Color32(0xFF, 0xFF, 0xFF, 0x00), new Vector2(-0.15f, -0.15f), 0.15f, false, false, true).IgnoreEvents = true;
		}
	}

	public static void CreateGlow(UINotification _Notification, Color _Color)
	{
		// RectOffset.Remove shrinks IconRect by 5 on each side, so (0,0,80,80) becomes
		// (5,5,70,70). The first delegate returns DeltaTime*300, which is 360 per 1.2 units of
		// time. The second returns sin(2t) clamped to 0..1, so it stays at 0 for the negative half
		// of each cycle.
		UIAnimatedGlow.Create(_Notification.IconContainer, new RectOffset(5, 5, 5, 5).Remove(_Notification.IconRect), new UIAnimatedGlow.SpriteConfig[]
		{
			new UIAnimatedGlow.SpriteConfig(UIRender.GetStyle("dialog_quest_notification_glow_1"), (float _Time, float _DeltaTime) => _DeltaTime * 360f / 1.2f, (float _Time, float _DeltaTime) => Mathf.Clamp01(Mathf.Sin(_Time * 2f))),
			new UIAnimatedGlow.SpriteConfig(UIRender.GetStyle("dialog_quest_notification_glow_2"), (float _Time, float _DeltaTime) => _DeltaTime * 360f / 1.2f, (float _Time, float _DeltaTime) => Mathf.Clamp01(Mathf.Sin(_Time * 2f)))
		}).Color = _Color;
	}

	public static void CreateAvatar(UINotification _Notification, PlayerInfo _Player)
	{
		UIStyle _Style = UIStyle.none;
		// The order of checks matters. A null player or an avatar complaint wins over the support
		// avatar and every other case.
		if (_Player == null || _Player.HasComplaint(ComplaintManager.ComplaintType.Avatar))
		{
			_Style = UIRender.GetStyle("default_avatar");
		}
		else if (_Player.UseSupportAvatar)
		{
			_Style = UIRender.GetStyle("support_avatar");
		}
		else if (RemoteConfig.PendingAndBannedAvatarsEnabled && (_Player.Avatar.Equals("banned", StringComparison.InvariantCultureIgnoreCase) || _Player.Avatar.Equals("pending", StringComparison.InvariantCultureIgnoreCase)))
		{
			// The avatar is known here to be "banned" or "pending", ignoring case, and each value
			// maps to its own style.
			StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase;
			if (_Player.Avatar.Equals("banned", stringComparison))
			{
				_Style = UIRender.GetStyle("banned_avatar");
			}
			else if (_Player.Avatar.Equals("pending", stringComparison))
			{
				_Style = UIRender.GetStyle("pending_avatar");
			}
		}
		else
		{
			// For the player's own account, the avatar name comes from Account.instance.Info
			// rather than from the PlayerInfo record.
			_Style = AtlasManager.instance.PrefetchAvatar(_Player.ID, _Player.IsAccount ? Account.instance.Info.Avatar : _Player.Avatar);
			// Only a real prefetched style is switched to stretch. UIStyle.none is left untouched.
			if (_Style != null && !ReferenceEquals(_Style, UIStyle.none))
			{
				_Style.StateNormal.ScaleMode = UIScaleMode.StretchToFill;
			}
		}
		UINotificationImage.Create(_Notification.IconContainer, "avatar", _Notification.IconRect, _Style, _Notification.IconRect, new Color32(0xFF, 0xFF, 0xFF, 0xFF), new Color32(0xFF, 0xFF, 0xFF, 0xFF), UINotificationUtility.DefaultNotificationBgStartColor, UINotificationUtility.DefaultNotificationBgEndColor, new Color32(0x00, 0x00, 0x00, 0xFF), new Vector2(0.0f, 0.05f), 0.15f, true, true, true);
	}

	public static void CreateMessage(UINotification _Notification, string _Title, params string[] _Text)
	{
		// The title must come first, because CreateText reduces the space left for text by the
		// height of the children already in ContentContainer.
		UINotificationUtility.CreateTitle(_Notification, _Title);
		UINotificationUtility.CreateText(_Notification, _Text);
	}

	public static void CreateTitle(UINotification _Notification, string _Title)
	{
		UIStyle titleStyle = _Notification.TitleStyle;
		// The width is capped at the content width, and the height is measured at that width. A
		// 300-wide title in a 200-wide area wraps at 200, and its height is capped at
		// ContentRect.height.
		float _Width = Mathf.Min(_Notification.ContentRect.width, titleStyle.CalcScreenWidth(_Title));
		float _Height = Mathf.Min(_Notification.ContentRect.height, titleStyle.CalcScreenHeight(_Title, _Width, true));
		UIText.Create(_Notification.ContentContainer, "title", new Rect(0f, 0f, _Width, _Height), _Title, titleStyle, false, (int?) null);
	}

	public static void CreateText(UINotification _Notification, params string[] _Text)
	{
		UIStyle textStyle = _Notification.TextStyle;
		// The used height is taken once, before the loop, so lines added in this call do not
		// shrink the space left for later lines. With a content height of 100 and a 30-high title,
		// each line is capped at 100-30-10 = 60.
		float totalHeight = UINotificationUtility.GetTotalHeight(_Notification.ContentContainer, 0f);
		string[] array = _Text;
		for (int i = 0; i < array.Length; i++)
		{
			string text = array[i];
			// Null or empty entries add no node.
			if (string.IsNullOrEmpty(text))
			{
				continue;
			}
			float _Width = Mathf.Min(_Notification.ContentRect.width, textStyle.CalcScreenWidth(text));
			float _Height = Mathf.Min(_Notification.ContentRect.height - totalHeight - 10f, textStyle.CalcScreenHeight(text, _Width, true));
			// Each line is placed at the origin, so StackContent or AlignContent has to position
			// it afterwards.
			UIText.Create(_Notification.ContentContainer, "text", new Rect(0f, 0f, _Width, _Height), text, textStyle, false, (int?) null);
		}
	}

	public static void CreateReward(UINotification _Notification, HorizontalAlignment _Alignment, bool _Reward, int _ChipsReward, int _WeeklyPointsReward, int _GoldReward, int _TicketsReward)
	{
		// The row starts with zero width and a height of 30 at the content origin. Each part is
		// appended at xMax and then widens the row.
		UINode uINode = UINode.Create(_Notification.ContentContainer, "reward", new Rect(_Notification.ContentRect.x, _Notification.ContentRect.y, 0f, 30f), false);
		// _Reward gates only the label. Any positive amount below still gets its icon and number.
		if (_Reward && _ChipsReward + _WeeklyPointsReward + _GoldReward + _TicketsReward > 0)
		{
			UIStyle style = UIRender.GetStyle("dialog_quests_reward_text");
			string text = Language.Get("DAILY_QUESTS_DIALOG_REWARD", false, null);
			UINode uINode2 = UIText.Create(uINode, "label", new Rect(uINode.RectInLCS.xMax, uINode.RectInLCS.y, style.CalcScreenWidth(text), uINode.RectInLCS.height), text, style, false, (int?) null);
			uINode.RectInLCS = new Rect(uINode.RectInLCS.x, uINode.RectInLCS.y, uINode.RectInLCS.width + uINode2.RectInLCS.width, uINode.RectInLCS.height);
		}
		// The amounts are appended left to right in the order chips, weekly points, gold, tickets.
		if (_ChipsReward > 0)
		{
			UINotificationUtility.CreateReward(uINode, UIRender.GetStyle("dialog_quests_reward_chips"), _ChipsReward);
		}
		if (_WeeklyPointsReward > 0)
		{
			UINotificationUtility.CreateReward(uINode, UIRender.GetStyle("dialog_quests_reward_weekly_points"), _WeeklyPointsReward);
		}
		if (_GoldReward > 0)
		{
			UINotificationUtility.CreateReward(uINode, UIRender.GetStyle("dialog_quests_reward_gold"), _GoldReward);
		}
		if (_TicketsReward > 0)
		{
			UINotificationUtility.CreateReward(uINode, UIRender.GetStyle("dialog_quests_reward_tickets"), _TicketsReward);
		}
	}

	public static void CreateReward(UINode _Parent, UIStyle _Style, int _Value)
	{
		string text = _Value.ToString();
		// The icon is a square as tall as the row.
		float height = _Parent.RectInLCS.height;
		float num = _Style.CalcScreenWidth(text);
		UIImage.Create(_Parent, "icon", new Rect(_Parent.RectInLCS.xMax, _Parent.RectInLCS.y, height, _Parent.RectInLCS.height), _Style, false);
		UIText.Create(_Parent, "label", new Rect(_Parent.RectInLCS.xMax + height, _Parent.RectInLCS.y, num, _Parent.RectInLCS.height), text, _Style, false, (int?) null);
		// Widening the parent makes the next call append after this part. With a row of width 50,
		// height 30 and a 20-wide label, the icon sits at x=50, the label at x=80, and the width
		// becomes 100.
		_Parent.RectInLCS = new Rect(_Parent.RectInLCS.x, _Parent.RectInLCS.y, _Parent.RectInLCS.width + height + num, _Parent.RectInLCS.height);
	}

	public static void CreateButton(UINotification _Notification, string _Text, Action _Action, UINotificationUtility.ButtonBehaviour _ButtonBehaviour)
	{
		// Declared before the call so the click delegate can refer to the button it belongs to.
		UIButton button = null;
		button = UIButton.Create(_Notification.ControlContainer, "button", _Notification.ControlRect, _Text, _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.Disabled ? _Notification.ButtonAcceptStyle : _Notification.ButtonDisabledStyle, delegate
		{
			if (_Action != null)
			{
				_Action();
			}
			// ActiveForOneClick buttons are disabled here after the action runs. ActivePermanently
			// buttons stay enabled.
			if (button.IsNotNULL() && _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.ActivePermanently)
			{
				button.Condition = false;
			}
			if (_Notification.IsNotNULL())
			{
				// The notification is closed after every click, whatever the behaviour.
				_Notification.Close();
			}
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		// A Disabled button shows the disabled style and also has its Condition cleared.
		button.Condition = _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.Disabled;
	}

	public static void CreateButtons(UINotification _Notification, Action _AcceptAction, Action _DeclineAction, float _Spacing, UINotificationUtility.ButtonBehaviour _ButtonBehaviour)
	{
		Rect controlRect = _Notification.ControlRect;
		// The control rect is split into two equal halves with a gap between them. A width of 210
		// and spacing of 10 give two 100-wide buttons, with the second at x+110.
		Rect rect = new Rect(controlRect.x, controlRect.y, (controlRect.width - _Spacing) / 2f, controlRect.height);
		Rect rect2 = new Rect(controlRect.x + (controlRect.width - _Spacing) / 2f + _Spacing, controlRect.y, (controlRect.width - _Spacing) / 2f, controlRect.height);
		// Both variables are declared before either delegate so that each handler can disable both
		// buttons. decline stays null until it is created further down, which is why the handlers
		// check it with IsNotNULL.
		UIButton accept = null;
		UIButton decline = null;
		// The button text is empty; the accept and decline images created below show on top of the
		// buttons.
		accept = UIButton.Create(_Notification.ControlContainer, "accept_button", rect, string.Empty, _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.Disabled ? _Notification.ButtonAcceptStyle : _Notification.ButtonDisabledStyle, delegate
		{
			if (_AcceptAction != null)
			{
				_AcceptAction();
			}
			if (accept.IsNotNULL() && _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.ActivePermanently)
			{
				accept.Condition = false;
			}
			if (decline.IsNotNULL() && _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.ActivePermanently)
			{
				decline.Condition = false;
			}
			if (_Notification.IsNotNULL())
			{
				_Notification.Close();
			}
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		accept.Condition = _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.Disabled;
		// Decline runs its own action, then applies the same disabling and close steps as accept.
		decline = UIButton.Create(_Notification.ControlContainer, "decline_button", rect2, string.Empty, _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.Disabled ? _Notification.ButtonDeclineStyle : _Notification.ButtonDisabledStyle, delegate
		{
			if (_DeclineAction != null)
			{
				_DeclineAction();
			}
			if (accept.IsNotNULL() && _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.ActivePermanently)
			{
				accept.Condition = false;
			}
			if (decline.IsNotNULL() && _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.ActivePermanently)
			{
				decline.Condition = false;
			}
			if (_Notification.IsNotNULL())
			{
				_Notification.Close();
			}
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
		decline.Condition = _ButtonBehaviour != UINotificationUtility.ButtonBehaviour.Disabled;
		// RectOffset(0,0,0,2) trims 2 from the bottom of each button rect for its image.
		UIImage uIImage = UIImage.Create(_Notification.ControlContainer, "icon", new RectOffset(0, 0, 0, 2).Remove(rect), UIRender.GetStyle("dialog_game_notification_accept"), false);
		UIImage uIImage2 = UIImage.Create(_Notification.ControlContainer, "icon", new RectOffset(0, 0, 0, 2).Remove(rect2), UIRender.GetStyle("dialog_game_notification_decline"), false);
		// The images ignore events, so they do not take the buttons' clicks.
		uIImage.IgnoreEvents = true;
		uIImage2.IgnoreEvents = true;
	}

	public static void AlignContent(UINotification _Notification)
	{
		// Each child is centred vertically on its own and every child starts at the left edge, so
		// several children overlap. Use StackContent to place them one under another.
		UINotificationUtility.Align(_Notification.ContentContainer, _Notification.ContentRect, VerticalAlignment.Center, HorizontalAlignment.Left);
	}

	public static void StackContent(UINotification _Notification, float _Spacing = 0)
	{
		UINotificationUtility.StackVertical(_Notification.ContentContainer, _Notification.ContentRect, VerticalAlignment.Center, HorizontalAlignment.Left, _Spacing);
	}

	/// <summary>
	/// Returns the sum of the child heights plus one spacing between each pair. Three 20-high
	/// children with spacing 5 give 70. With no children the result is 0.
	/// </summary>
	public static float GetTotalHeight(UINode _Parent, float spacing = 0)
	{
		float num = 0f;
		List<UINode> childs = _Parent.GetChilds();
		using (List<UINode>.Enumerator enumerator = childs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UINode current = enumerator.Current;
				num += current.RectInLCS.height;
			}
		}
		return num + spacing * Mathf.Max(0, childs.Count - 1);
	}

	public static float GetTotalWidth(UINode _Parent, float spacing = 0)
	{
		float num = 0f;
		List<UINode> childs = _Parent.GetChilds();
		using (List<UINode>.Enumerator enumerator = childs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UINode current = enumerator.Current;
				num += current.RectInLCS.width;
			}
		}
		return num + spacing * Mathf.Max(0, childs.Count - 1);
	}

	/// <summary>
	/// Each child is placed against _Rect on its own, not next to its siblings. A value outside the
	/// listed cases leaves that coordinate unchanged.
	/// </summary>
	public static void Align(UINode _Parent, Rect _Rect, VerticalAlignment _VerticalAlignment, HorizontalAlignment _HorizontalAlignment)
	{
		List<UINode> childs = _Parent.GetChilds();
		int i = 0;
		int count = childs.Count;
		while (i < count)
		{
			UINode uINode = childs[i];
			Rect rectInLCS = uINode.RectInLCS;
			switch (_VerticalAlignment)
			{
				case VerticalAlignment.Up:
					rectInLCS.y = _Rect.y;
					break;
				case VerticalAlignment.Center:
					rectInLCS.y = _Rect.y + (_Rect.height - rectInLCS.height) / 2f;
					break;
				case VerticalAlignment.Down:
					rectInLCS.y = _Rect.y + _Rect.height - rectInLCS.height;
					break;
			}
			switch (_HorizontalAlignment)
			{
				case HorizontalAlignment.Left:
					rectInLCS.x = _Rect.x;
					break;
				case HorizontalAlignment.Center:
					rectInLCS.x = _Rect.x + (_Rect.width - rectInLCS.width) / 2f;
					break;
				case HorizontalAlignment.Right:
					rectInLCS.x = _Rect.x + _Rect.width - rectInLCS.width;
					break;
			}
			// Passing the new rect to Create is how the child's position is applied.
			uINode.Create(rectInLCS);
			i++;
		}
	}

	public static void StackVertical(UINode _Parent, Rect _Rect, VerticalAlignment _VerticalAlignment, HorizontalAlignment _HorizontalAlignment, float _Spacing = 0)
	{
		// The block's total height sets the start. Centring three 20-high children with spacing 5
		// in a rect at y=0 of height 100 starts at 15, and the children land at 15, 40 and 65.
		float totalHeight = UINotificationUtility.GetTotalHeight(_Parent, _Spacing);
		float num;
		switch (_VerticalAlignment)
		{
			case VerticalAlignment.Up:
				num = _Rect.y;
				break;
			case VerticalAlignment.Center:
				num = _Rect.y + (_Rect.height - totalHeight) / 2f;
				break;
			case VerticalAlignment.Down:
				num = _Rect.y + _Rect.height - totalHeight;
				break;
			// Any other alignment starts at the top.
			default:
				num = _Rect.y;
				break;
		}
		List<UINode> childs = _Parent.GetChilds();
		using (List<UINode>.Enumerator enumerator = childs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UINode current = enumerator.Current;
				Rect rectInLCS = current.RectInLCS;
				switch (_HorizontalAlignment)
				{
					case HorizontalAlignment.Left:
						rectInLCS.x = _Rect.x;
						break;
					case HorizontalAlignment.Center:
						rectInLCS.x = _Rect.x + (_Rect.width - rectInLCS.width) / 2f;
						break;
					case HorizontalAlignment.Right:
						rectInLCS.x = _Rect.x + _Rect.width - rectInLCS.width;
						break;
				}
				rectInLCS.y = num;
				current.Create(rectInLCS);
				// Moves down by the child's height plus the spacing, so the gaps match the total
				// used above.
				num += rectInLCS.height + _Spacing;
			}
		}
	}

	public static void StackHorizontal(UINode _Parent, Rect _Rect, VerticalAlignment _VerticalAlignment, HorizontalAlignment _HorizontalAlignment, float _Spacing = 0)
	{
		// The same as the vertical stack on the other axis. Centring two 40-wide children with
		// spacing 10 in a rect at x=0 of width 200 places them at 55 and 105.
		float totalWidth = UINotificationUtility.GetTotalWidth(_Parent, _Spacing);
		float num;
		switch (_HorizontalAlignment)
		{
			case HorizontalAlignment.Left:
				num = _Rect.x;
				break;
			case HorizontalAlignment.Center:
				num = _Rect.x + (_Rect.width - totalWidth) / 2f;
				break;
			case HorizontalAlignment.Right:
				num = _Rect.x + _Rect.width - totalWidth;
				break;
			default:
				num = _Rect.x;
				break;
		}
		List<UINode> childs = _Parent.GetChilds();
		using (List<UINode>.Enumerator enumerator = childs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UINode current = enumerator.Current;
				Rect rectInLCS = current.RectInLCS;
				// Each child is aligned vertically on its own, while x advances along the row.
				switch (_VerticalAlignment)
				{
					case VerticalAlignment.Up:
						rectInLCS.y = _Rect.y;
						break;
					case VerticalAlignment.Center:
						rectInLCS.y = _Rect.y + (_Rect.height - rectInLCS.height) / 2f;
						break;
					case VerticalAlignment.Down:
						rectInLCS.y = _Rect.y + _Rect.height - rectInLCS.height;
						break;
				}
				rectInLCS.x = num;
				current.Create(rectInLCS);
				// Moves right by the child's width plus the spacing, matching GetTotalWidth.
				num += rectInLCS.width + _Spacing;
			}
		}
	}
}
