/*
 * Lays out ten emoji buttons in an arc around a pivot, with a chips button and a hover preview.
 * Each emoji press sends its symbol through the chat callback. Hovering a button hides it and
 * shows an enlarged copy in its place until the hover ends. The chips button calls the chips
 * callback and is disabled when none is given. IsFastEmojiSymbol checks whether a chat text is one
 * of these symbols.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



public class UIFastButtonsPanel : UINode
{
  private System.Action<string> m_ChatAction = null;
  private System.Action m_ChipsAction = null;
  private UILabel m_HoveredView = null;
  private List<UIHoverLabel> m_EmojiLabels = new List<UIHoverLabel>();
  private UIHoverLabel m_HoveredLabel = null;

  /// <summary>
  /// Paired by index with m_Positions; the first five form one side of the arc, the last five the
  /// other.
  /// </summary>
  private static readonly List<string> m_EmojiSymbols = new List<string>()
  {
    "👎",
    "🐌",
    "😞",
    "😱",
    "😡",

    "👍",
    "❤",
    "😀",
    "😎",
    "😉"
  };

  /// <summary>
  /// Offsets are subtracted from the pivot, so positive x places a button left of it. The second
  /// five mirror the first.
  /// </summary>
  private static readonly List<Vector2> m_Positions = new List<Vector2>()
  {
    new Vector2(360.0f, 84.0f),
    new Vector2(340.0f, 176.0f),
    new Vector2(290.0f, 260.0f),
    new Vector2(222.0f, 336.0f),
    new Vector2(132.0f, 386.0f),
      
    new Vector2(-360.0f, 84.0f),
    new Vector2(-340.0f, 176.0f),
    new Vector2(-290.0f, 260.0f),
    new Vector2(-222.0f, 336.0f),
    new Vector2(-132.0f, 386.0f),
  };

  public static UIFastButtonsPanel Create(UINode _Group, string _ID, Vector2 _Pivot, System.Action<string> _ChatAction, System.Action _ChipsAction)
  {
    UIFastButtonsPanel ret = UITools.CreateObject<UIFastButtonsPanel>(_Group, _ID);
    ret.Create(_Pivot, _ChatAction, _ChipsAction);
    return ret;
  }

  public static bool IsFastEmojiSymbol(string _Text)
  {
    // Any text longer than two UTF-16 chars is rejected before the list scan. A null _Text throws
    // here.
    if (_Text.Length > 2)
    {
      return false;
    }

    for (int index = 0; index < m_EmojiSymbols.Count; index++)
    {
      if (m_EmojiSymbols[index].Equals(_Text))
      {
        return true;
      }
    }
    return false;
  }

  private void Create(Vector2 _Pivot, System.Action<string> _ChatAction, System.Action _ChipsAction)
  {
    m_ChatAction = _ChatAction;
    m_ChipsAction = _ChipsAction;

    UIStyle emoji_background_style = UIRender.GetStyle("emoji_background");
    UISize size = emoji_background_style.SpriteSize;

    Create(new Rect(_Pivot.x, _Pivot.y, 0.0f, 0.0f));
    // The panel's rect sits above and centered on the pivot, sized to the background sprite.
    RectInLCS = new Rect(-size.width / 2.0f, -size.height, size.width, size.height);

    UIImage.Create(this, "bg", RectInLCS, emoji_background_style);

    Vector2 pos = new Vector2(0.0f, 0.0f);
    UIStyle emoji_label_style = UIRender.GetStyle("emoji_label");
    UISize emoji_size = new UISize(106.0f, 120.0f);
    // Stops at the shorter list, so an unpaired symbol or position gets no button.
    for (int index = 0; index < m_Positions.Count && index < m_EmojiSymbols.Count; index++)
    {
      // A fresh local per pass, so each button's delegate captures its own symbol.
      string symbol = m_EmojiSymbols[index];

      // Declared and set to null first so the hover delegate can refer to the label being created.
      UIHoverLabel label = null;
      // Each button is centered on its offset: for index 0 the rect starts at x = -360 - 53 = -413
      // and y = -84 - 60 = -144.
      label = UIHoverLabel.Create(this, "emoji_button", new Rect(pos.x - m_Positions[index].x - emoji_size.width / 2.0f, pos.y - m_Positions[index].y - emoji_size.height / 2.0f, emoji_size.width, emoji_size.height),
        symbol, emoji_label_style, delegate
        {
          OnSymbolChosen(symbol);
        }, 
        delegate (bool _Hover)
        {
          OnSymbolHover(label, _Hover);
        });
      m_EmojiLabels.Add(label);
    }

    UIStyle buy_chips_style = UIRender.GetStyle("fast_panel_addchips_button");
    UIHoverLabel buy_chips = UIHoverLabel.Create(this, "add_chips_button",
      new Rect(-buy_chips_style.SpriteSize.width / 2.0f, -RectInLCS.height + 36.0f, buy_chips_style.SpriteSize.width, buy_chips_style.SpriteSize.height), string.Empty, buy_chips_style, delegate
      {
        if (m_ChipsAction != null)
          m_ChipsAction();
      }, null);
    // With no chips action the button both ignores events and draws in its disabled state.
    buy_chips.IgnoreEvents = (m_ChipsAction == null);
    buy_chips.State = m_ChipsAction == null ? UIStyleStateType.Disabled : UIStyleStateType.Normal;

    UIStyle emoji_selected_background = UIRender.GetStyle("emoji_selected_background");
    UISize selected_backgorund_size = emoji_selected_background.SpriteSize;
    m_HoveredView = UILabel.Create(this, "selected", new Rect(0.0f, 0.0f, selected_backgorund_size.width, selected_backgorund_size.height), string.Empty, emoji_selected_background);
    m_HoveredView.gameObject.SetActive(false);
    // The preview ignores events so it does not take input meant for the buttons it covers.
    m_HoveredView.IgnoreEvents = true;
  }
  
  private void OnSymbolChosen(string _Symbol)
  {
    if (m_ChatAction != null)
    {
      m_ChatAction(_Symbol);
    }
  }

  private void OnSymbolHover(UIHoverLabel _Label, bool _Hover)
  {
    if (_Hover)
    {
      // A repeat hover on the current label changes nothing; a new label takes over from the old
      // one, whose alpha is restored.
      if (_Label.IsNotEqual(m_HoveredLabel))
      {
        if (m_HoveredLabel.IsNotNULL())
        {
          m_HoveredLabel.Alpha = 1.0f;
        }

        _Label.Alpha = 0.0f;
        m_HoveredLabel = _Label;

        // Centers the preview on the label horizontally. Its bottom edge sits 12 below the label's
        // bottom: x = label.x - (previewWidth - labelWidth) / 2.
        m_HoveredView.Rect = new Rect(m_HoveredLabel.Rect.x - (m_HoveredView.RectInLCS.width - m_HoveredLabel.RectInLCS.width) / 2.0f,
          m_HoveredLabel.Rect.y + m_HoveredLabel.RectInLCS.height - m_HoveredView.RectInLCS.height + 12.0f,
          m_HoveredView.RectInLCS.width, m_HoveredView.RectInLCS.height);
        m_HoveredView.Text = m_HoveredLabel.Text;
        m_HoveredView.gameObject.SetActive(true);
      }
    }
    else
    {
      // Only the current label clears the preview, so a late hover-out from an earlier label
      // cannot hide a newer preview.
      if (_Label.IsEqual(m_HoveredLabel) == true)
      {
        m_HoveredLabel = null;
        _Label.Alpha = 1.0f;

        m_HoveredView.Text = string.Empty;
        m_HoveredView.gameObject.SetActive(false);
      }
    }
  }
}
