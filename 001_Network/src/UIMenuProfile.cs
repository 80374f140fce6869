/*
 * Builds the profile widget for the current account. It places a caption above its own rect, a
 * frame and a full-size button that calls the supplied delegate. When VIP is enabled, it adds a
 * VIP-skin toggle column on the right edge. When account info exists, it fills the remaining width
 * with a compact player profile showing nick, amount and coins. The toggle's width is computed
 * once and shared by both parts, so the avatar area shrinks exactly by the toggle's width.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Виджет сетевой информации о текущем пользователе.
/// </summary>
public class UIMenuProfile : UINode {
	public UIMenuProfile() {
	}
	
	/// <summary>
	/// Creates the node under the given group, then runs the instance Create, which lays out all
	/// children inside the given rect.
	/// </summary>
	public static UIMenuProfile Create(UINode _Group, string _ID, Rect _Rect, Action _ButtonDelegate) {
		UIMenuProfile profile = UITools.CreateObject<UIMenuProfile>(_Group, _ID);
		profile.Create(_Rect, _ButtonDelegate);
		
		return profile;
	}
	
	public void Create(Rect _Rect, Action _ButtonDelegate) {
		Create(_Rect);
		
		// The caption rect starts from the widget's local rect, moves 28 units up so it sits above
		// the frame, is 14 units wider and 25 units tall.
		Rect labelRect = RectInLCS;

		labelRect.y -= 28f;
		labelRect.width += 14f;
		labelRect.height = 25f;
		UIText.Create(this, "label", labelRect, Language.Get("MAIN_PROFILE").ToUpperInvariant(), AppConfig.IS_HD ? UIRender.GetStyle("frame_name_label_hd") : UIRender.GetStyle("frame_name_label"));
		UIImage.Create(this, "frame", RectInLCS, UIRender.GetStyle("frame"));
		// The profile button is widened by 2 units on the left and grown by 1 unit at top and
		// bottom, so it covers the frame edges.
		Rect profileButtonrect = new RectOffset(2, 0, 1, 1).Add(RectInLCS);
		UIButton.Create(this, "button", profileButtonrect, string.Empty, UIRender.GetStyle("menu_profile_button"), _ButtonDelegate, UIButtonHoverModificator.AppearingEffect);

		// The width is 0 when VIP is off, so the avatar node below then spans the full width.
		// Otherwise it is 46 in HD and 56 in standard resolution.
		float vipSkinToggleWidth = Account.instance.EnableVip ? (AppConfig.IS_HD ? 46 : 56) : 0;

		if (Account.instance.EnableVip) {
			Rect vipSkinToggleRect = new Rect(RectInLCS.width - vipSkinToggleWidth, 0f, vipSkinToggleWidth, RectInLCS.height);
			// Insets the right-hand column with resolution-specific margins. The toggle node is
			// smaller than the space reserved for it.
			vipSkinToggleRect = (AppConfig.IS_HD ? new RectOffset(2, 4, 4, 6) : new RectOffset(6, 6, 8, 10)).Remove(vipSkinToggleRect);

			UINode vipSkinToggleNode = UINode.Create(this, "toggle_vip_skin_node", vipSkinToggleRect, false);
			UIImage.Create(vipSkinToggleNode, "vip_skin_toggle_frame", vipSkinToggleNode.RectInLCS, UIStyleStateType.Normal, true,
				UIRender.GetStyle("vip_skin_toggle_frame"), true, false).IgnoreEvents = true;

			Rect vipSkinToggleBackgroundRect = AppConfig.IS_HD ? new Rect(5.0f, 28.0f, 30.0f, 30.0f) : new Rect(7.0f, 38.0f, 30.0f, 30.0f);
			UIImage skinBg = UIImage.Create(vipSkinToggleNode, "vip_skin_toggle_background", vipSkinToggleBackgroundRect, UIRender.GetStyle("vip_skin_toggle_background_main"), false);
			skinBg.IgnoreEvents = true;

			UIStyle vipSkinToggleStyle = new UIStyle(UIRender.GetStyle("vip_skin_toggle"));
			// The hover alpha is half the alpha of whichever state the button starts in. That is
			// the normal state when the VIP skin is on, and the active state when it is off.
			vipSkinToggleStyle.StateHover.ColorMask.a = Account.instance.EnableVipSkin ? vipSkinToggleStyle.StateNormal.ColorMask.a * 0.5f : vipSkinToggleStyle.StateActive.ColorMask.a * 0.5f;
			// Shifts the content vertically. In HD the background has yMax 58 and height 30, so
			// for a toggle height H the offset is 58 - (H + 30) / 2.
			vipSkinToggleStyle.ContentOffset += new Vector2(0, vipSkinToggleBackgroundRect.yMax - (vipSkinToggleRect.height + vipSkinToggleBackgroundRect.height) * 0.5f);

			UIText.Create(vipSkinToggleNode, "vip_skin_toggle_text", vipSkinToggleNode.RectInLCS, Language.Get("MAIN_FLOATING_VIP"), AppConfig.IS_HD ? UIRender.GetStyle("vip_skin_toggle_text_hd") : UIRender.GetStyle("vip_skin_toggle_text")).IgnoreEvents = true;
			// The button's starting state reflects the current VIP-skin flag, and pressing it
			// calls the game manager's switch.
			UIButton.Create(vipSkinToggleNode, "vip_skin_toggle", vipSkinToggleNode.RectInLCS, string.Empty, vipSkinToggleStyle,
				Account.instance.EnableVipSkin ? UIStyleStateType.Normal : UIStyleStateType.Active, GameManager.instance.SwitchVipSkin, UIButtonHoverModificator.DarkeningEffect);
		}

		// Without account info, no avatar node is created and the widget shows only the caption,
		// frame, button and optional toggle.
		if (Account.instance.Info != null) {
			UINode profileAvatarNode = UINode.Create(this, "main_profile_avatar_node", new Rect(0, 0, RectInLCS.width - vipSkinToggleWidth, RectInLCS.height), false);
			profileAvatarNode.IgnoreEvents = true;

			UIPlayerProfileLite.Create(profileAvatarNode, "data", profileAvatarNode.RectInLCS, Account.instance.Info, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount |PlayerInfo.PropertyFlag.Coins, 0);
		}
	}
}
