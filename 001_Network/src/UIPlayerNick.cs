/*
 * Provides an editable nickname field for a player profile, built on the shared text-field base. A
 * confirmed edit is validated and applied to Player.Nick and the label at once, then sent with
 * SetNick. On success the field takes the nick the server returns; the two failure callbacks
 * restore the previous nick. The lowercased guest name is shown dimmed when the field is editable,
 * and it is cleared when editing starts so the user begins with an empty box.
 */
using UnityEngine;
using System;
using System.Linq;
using Network.Packets;

[UIPool.PoolType]
public class UIPlayerNick : UIPlayerTextField {

	private UIStyle m_Style;
	private int? m_MaxLength;
	private string m_GuestNick;

	public UIPlayerNick() {
	}
	
	public static UIPlayerNick Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, bool _CanEdit = true, int? _MaxLength = null) {
		var result = UITools.CreateObject<UIPlayerNick>(_Group, _ID);
		result.Create(_Rect, _Profile, _Style, _CanEdit, _MaxLength);
		
		return result;
	}

	protected override string Text {
		get {
			return Player != null ? Player.Nick : string.Empty;
		}
	}

	protected override string Placeholder {
		get {
			return Language.Get("ENTER_NAME");
		}
	}
	
	protected override int MaxLength {
		get {
			// A null _MaxLength means the caller sets no limit, so only AppConfig.NICK_MAX_LENGTH
			// applies; otherwise the smaller of the two wins.
			return Mathf.Min(m_MaxLength ?? Int32.MaxValue, AppConfig.NICK_MAX_LENGTH);
		}
	}
	
	protected override UIStyle TextStyle {
		get {
			return m_Style;
		}
	}

	private void Create(Rect _Rect, PlayerInfo _Player, UIStyle _Style, bool _CanEdit, int? _MaxLength) {
		m_Style = _Style;
		m_MaxLength = _MaxLength;

		// Lowercased once, so the comparisons against Player.Nick.ToLower() ignore case.
		m_GuestNick = Utility.GetGuestUserName().ToLower();
		
		Create(_Rect, _Player, _CanEdit);
		UpdateColor();
	}

	protected override UINode CreateBackground() {
		return CanEdit ? base.CreateBackground() : null;
	}

	protected override void TextChanged(string _Text) {
		// An empty input is shown at half alpha.
		LabelAlpha = string.IsNullOrEmpty(_Text) ? 0.5f : 1.0f;
		base.TextChanged(_Text);
	}

	protected override void EditingStarted() {
		StatisticManager.LogUIButtonClick("edit_nick");
		// The guest name is cleared so the user starts typing into a blank field.
		if (Player.Nick.ToLower() == m_GuestNick) {
			LabelText = string.Empty;
		}
		base.EditingStarted();
	}

	protected override void EditingReverted(string _Text) {
		LabelText = Player.Nick;
		UpdateColor();
		base.EditingReverted(Player.Nick);
	}

	protected override void EditingConfirmed(string _Text) {
		// An unchanged or invalid nick just restores the stored one, and no request is sent.
		if (_Text == Text || !Utility.CheckNick(_Text)) {
			LabelText = Player.Nick;
			UpdateColor();
			base.EditingConfirmed(_Text);
		} else {
			string backup = Player.Nick;
			// The nick is applied right away with trailing spaces trimmed, while the request
			// carries _Text as typed. The old value is kept in backup for the failure paths.
			Player.Nick = LabelText = _Text.TrimEnd();
			base.EditingConfirmed(_Text);
			
			GameClient.instance.Send(new SetNick(_Text, 
				delegate(string _Nick) {
					// The reply may arrive after the field is destroyed, so the guard drops it.
					if (this.IsNULL()) {
						return;
					}
	
					if (Player != null) {
						// The nick returned by the server replaces the locally trimmed one.
						Player.Nick = LabelText = _Nick;
					}
					UpdateColor();
					base.EditingConfirmed(_Nick);
				},
				delegate(string _Message) {
					if (this.IsNULL()) {
						return;
					}
					
					if (Player != null) {
						// The previous nick is restored and an error dialog is shown.
						LabelText = Player.Nick = backup;
					}
	
					UpdateColor();
		
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("LOGIN_ERROR_BAD_NICK"));
					StatisticManager.LogErrorMessage("LOGIN_ERROR_BAD_NICK");
					base.EditingConfirmed(_Text);
				},
				delegate() {
					if (this.IsNULL()) {
						return;
					}
					
					if (Player != null) {
						LabelText = Player.Nick = backup;
					}
					
					UpdateColor();
					base.EditingConfirmed(_Text);
				}
			));
		}
	}
	
	private void UpdateColor() {
		// Guest-name dimming applies only to editable fields.
		if (Player != null && CanEdit) {
			LabelAlpha = Player.Nick.ToLower() == m_GuestNick ? 0.5f : 1.0f;
		}
	}
}
