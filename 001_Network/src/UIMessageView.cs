/*
 * Draws one chat message as a tappable bubble sized to its text, with an optional five-star rating
 * beside it. UpdateMessage rebuilds the bubble on creation and on every Updated event of the
 * message; a tap opens an extracted link, and the button's deferred action opens a popup menu with
 * open, copy and delete entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIMessageView : UINode
{
	/// <summary>
	/// Null means no stars are drawn.
	/// </summary>
	public System.Nullable<int> m_Rating = null;
	UINode m_StarsContainer = null;
	UIStyle m_smallstarFullSkin;
	UIStyle m_smallstarEmptySkin;
	int m_starSize;
	Message m_Message;
	string m_URL;
	string m_ViewText;
	public static UIMessageView Create(UINode _Group, string _ID, Rect _Rect,  Message _Message, System.Nullable<int> _Rated = null )
	{
		UIMessageView _Node = UITools.CreateObject<UIMessageView>(_Group, _ID);
		_Node.Create( _Rect, _Message, _Rated );
		return _Node;
	}
	public Rect MessageRect { get; private set; }
	public System.Nullable<int> Rating { get { return m_Rating; }
		// Null assignments are ignored, so stars cannot be cleared through this setter; any value
		// redraws them.
		set {
			   				if (value.HasValue) {
						m_Rating = value;
						CreateRating ();
					}
		
	} }
	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Detaches from the message so it no longer calls UpdateMessage on this removed node.
		m_Message.Updated -= UpdateMessage;
	}
	void Create (Rect _Rect, Message _Message, System.Nullable<int> _Rated ){
		base.Create(_Rect);

		m_Message = _Message;
		m_smallstarFullSkin = UIRender.GetStyle ("messages_rate_star_small_full");
		m_smallstarEmptySkin = UIRender.GetStyle ("messages_rate_star_small_empty");

		// Star side length comes from the full-star style's horizontal padding.
		m_starSize = m_smallstarFullSkin.Padding.horizontal;
		m_Message.Updated += UpdateMessage;
		UpdateMessage();
		
	}
	/// <summary>
	/// Rebuilds from scratch each time: messages from another player are left-aligned with the
	/// incoming style, the player's own are right-aligned.
	/// </summary>
	void UpdateMessage() {
		RemoveAllNodes();
		
		bool _isIn = m_Message.PlayerID != Account.instance.ID;
		
		UIStyle _textStyle = new UIStyle (UIRender.GetStyle (_isIn ? "messages_in_back" : "messages_out_back"));
		RectOffset _padding = _textStyle.Padding;
		string[] _split = null;
		
		m_ViewText = m_Message.Text.Trim ();
		// For player IDs 1 and 2 with an internal link, the text is split on spaces into at most 3
		// parts; the second is the link and the last is shown. "a b c d" gives link "b" and text
		// "c d", "a b" shows "b", and a single word shows nothing.
		if (m_Message.PlayerID == 1 || m_Message.PlayerID == 2) {
			if (m_Message.IsInternalLink) {
				_split = m_ViewText.Split (new char[] { ' ' }, 3);
				if (_split.Length < 2) {
					m_ViewText = string.Empty;
				} else {
					m_URL = _split [1];
					m_ViewText = _split [Mathf.Max (_split.Length - 1, 1)];
					_textStyle = new UIStyle (UIRender.GetStyle ("messages_withlink_back"));
				}
			}
		}
		if (m_Message.Deleted) {
			m_ViewText = Language.Get ("CHAT_MESSAGE_DELETED");
		}
		// Width is capped so six star widths stay free beside the bubble for the rating.
		float _realTextWidth = Mathf.Min(_textStyle.CalcWidth (m_ViewText), RectInLCS.width
			 - _padding.horizontal - m_starSize*6);
		UIStyle _fitTextStyle = _textStyle.GetFitStyle (m_ViewText, _realTextWidth, float.PositiveInfinity);
		
		Vector2 _textSize = _fitTextStyle.CalcSize (m_ViewText, _realTextWidth, false);
		
		float _textWidth = _textSize.x + _padding.horizontal;
		// The bubble is at least 60 high, and the node's own height is resized to match.
		float _textHeight = Mathf.Max (60, _textSize.y + _padding.vertical);
		// Keeps the font size that fit the width but turns fitting off so the button does not
		// resize the text again.
		_textStyle.FitText = false;
		_textStyle.FontSize = _fitTextStyle.FontSize;
		
		RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, _textHeight);
		
		MessageRect = _isIn ? Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMin, RectInLCS.xMin + _textWidth, RectInLCS.yMax) 
			:  Rect.MinMaxRect(RectInLCS.xMax - _textWidth, RectInLCS.yMin, RectInLCS.xMax, RectInLCS.yMax);
		
		UIButton _textButton = UIButton.Create(this, "text", MessageRect, m_ViewText, _textStyle, 
			() => {
				if (!string.IsNullOrEmpty(m_URL)) {
					UrlProcessor.Open(m_URL, true);
				}
			}, UIButtonHoverModificator.AppearingEffect);
		
		// The deferred action opens the popup menu, while a plain tap opens the link if there is
		// one.
		_textButton.Deferred = this.OpenPopupMenu;
		CreateRating ();
	}
	
	void OpenPopupMenu()
	{
		// Deleted messages get no menu, and no balloon appears when no entry applies.
		if (m_Message.Deleted) {
			return;
		}
		
		var _buttons = GetPopupButton(m_URL);
		
		if (_buttons.Count > 0) {
			// Anchors the balloon at the bubble's top centre, converted to world coordinates with
			// the node's scale.
			UIPopupBaloon.Instantiate(new Vector2(RectInWCS.x + MessageRect.center.x * transform.lossyScale.x, RectInWCS.y + MessageRect.y * transform.lossyScale.y), _buttons);
		}
	}
	/// <summary>
	/// Replaces any previous stars; star i is filled when the rating exceeds i, so rating 3 fills
	/// the first three. The stars span from 6 to 1 star widths left of the right edge.
	/// </summary>
	void CreateRating(){
		if (m_StarsContainer.IsNotNULL ()) {
			m_StarsContainer.Remove ();
		}
		if (m_Rating != null) {
			m_StarsContainer = UINode.Create (this, "stars_container", RectInLCS, false);
			for (int _index=0; _index<5; _index++){
				UIImage.Create(m_StarsContainer, "star", new UnityEngine.Rect(RectInLCS.xMax - (6-_index)*m_starSize  , 
				                                                  RectInLCS.center.y - m_starSize / 2.0f,
				                                                  m_starSize, m_starSize), 
				               m_Rating.Value > _index ? m_smallstarFullSkin : m_smallstarEmptySkin );	
			}
		}
	}
	
	/// <summary>
	/// Entries in order: open link if one was found, copy when the clipboard is accessible, and
	/// delete only for the player's own messages, which sends a removal packet with the message id.
	/// </summary>
	List<PopupButton> GetPopupButton(string _URL)
	{
		var _result = new List<PopupButton>();

		if (!string.IsNullOrEmpty(_URL)) {
			_result.Add(new PopupButton { Caption = Language.Get("POPUP_MENU_OPEN_URL"),
						                  Action = delegate {
							UrlProcessor.Open(_URL, true);
						}
			});
		}

		if (HWUtils.IsClipboardAccessible) {
			_result.Add(new PopupButton { Caption = Language.Get("POPUP_MENU_COPY"),
						                  Action = delegate {
							HWUtils.CopyToClipboard(m_ViewText);
						}
			});
		}

		if (m_Message.PlayerID == Account.instance.ID) {
			_result.Add(new PopupButton { Caption = Language.Get("POPUP_MENU_DELETE"),
						                  Action = delegate {
							GameClient.instance.Send(new Network.Packets.RemoveMessage(m_Message.ID));
						}
			});	
		}


		return _result;
	}
	
}
