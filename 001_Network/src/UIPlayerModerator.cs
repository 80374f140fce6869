/*
 * Shows a moderator-only profile section with the player's converted ID and a popup that copies
 * it. UpdateSection rebuilds the group's contents from scratch on every call: it draws the ID row
 * only while the toggle is open, then sizes the group to the rows drawn and updates the parent
 * layout. When the section is collapsed, the group height is zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerModerator : UIPlayerSection {
	public UIPlayerModerator() {
	}
	
	public static UIPlayerModerator Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player) {
		var result = UITools.CreateObject<UIPlayerModerator>(_Group, _ID);
		result.Create(_Rect, _Player);
		return result;
	}
	
	protected override string SectionName {
		get {
			return "Moderator's info";
		}
	}

	protected override void UpdateSection(bool _Instant, bool _SendPackage = true) {
		if (Group.IsNULL()) {
			return;
		}
		
		Group.RemoveAllNodes();
		float y = 0.0f;
		if (Toggle.Toggled) {
			UIStyle styleKey = UIRender.GetStyle("profile_param_key");
			UIStyle styleValue = UIRender.GetStyle("profile_param_value");
			float controlH = Mathf.Max(styleKey.FontSize, styleValue.FontSize);
			
			const float kMargin = 10.0f;
			
			// The width minus both margins is split 1:2. For example, a width of 320 leaves 300,
			// so leftW is 100, rightW is 200 and rightX is 110.
			float leftW = (Group.RectInLCS.width - kMargin * 2) / 3f;
			float rightW = (Group.RectInLCS.width - kMargin * 2) * 2f / 3f;
			float rightX = Group.RectInLCS.width - rightW - kMargin;
			
			string formatID = Utility.GetConvertedUserID(Player.ID.ToString());
			
			UIText.Create(Group, "id_label",    new Rect(kMargin, y, leftW,  controlH), "ID:", styleKey, false);
			UIText.Create(Group, "id_value",    new Rect(rightX,  y, Group.RectInLCS.width - rightW,  controlH), formatID, styleValue, false);

			// An invisible button spans the whole row. Its deferred action opens a balloon at the
			// button's top centre with a single copy entry.
			UIButton button = UIButton.Create(Group, "id_copy",    new Rect(kMargin, y, Group.RectInLCS.width,  controlH), string.Empty, UIStyle.none);

			button.Deferred = delegate() {
				List<PopupButton> l = new List<PopupButton>();
				l.Add(new PopupButton() {
					Caption = Language.Get("POPUP_MENU_COPY"),
					Action = delegate() {
						HWUtils.CopyToClipboard(formatID);
					}
				});
				
				UIPopupBaloon.Instantiate(new Vector2(button.RectInWCS.center.x, button.RectInWCS.y), l);
			};
			
			y += controlH;
		}
		
		// Places the group just below the toggle, with a height equal to the rows drawn: controlH
		// when open, 0 when collapsed.
		Group.Rect = new Rect(0.0f, kToggleMaxHeight, RectInLCS.width, y);
		ApplyBoundChildRectToSelf();
		MoveParentIterator(_Instant);
	}
}
