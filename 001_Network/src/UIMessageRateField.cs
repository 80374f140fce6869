/*
 * Builds a rating bubble with a background, a question label, a send button, and a row of five
 * star buttons to the left of that button. Each star slot stacks an empty-star button and a
 * full-star button in the same rect, and tapping either one lights every star up to it. The send
 * button passes the chosen rating to the callback: zero until a star is tapped, then 1 to 5.
 */
using UnityEngine;
using System;

public class UIMessageRateField: UINode
{
    UIButton[] m_StarButtonsEmpty;
    UIButton[] m_StarButtonsFull;
    int m_SelectedStar;

    public static UIMessageRateField Create(UINode _Group, string _ID, Rect _Rect, string _Text, Action<int> _SendButtonAction)
    {
        UIMessageRateField tresult = UITools.CreateObject<UIMessageRateField>(_Group, _ID);
        tresult.Create(_Rect, _Text, _SendButtonAction);
        return tresult;
    }

    int TopMargin
    {
        get
        {
            return AppConfig.IS_HD ? 24 : 24;
        }
    }

    int BottomMargin
    {
        get
        {
            return AppConfig.IS_HD ? 28 : 28;
        }
    }

    int RightMargin
    {
        get
        {
            return 42;
        }
    }

    int HorizontalMargin
    {
        get
        {
            return 19;
        }
    }

    int ButtonWidth
    {
        get
        {
            return AppConfig.IS_HD ? 150 : 130;
        }
    }

    int ButtonHeight
    {
        get
        {
            // Stars are squares with this side, so they scale with the bubble height. For example,
            // non-HD at a height of 100 gives 100 - (24 + 28) = 48.
            return Mathf.FloorToInt(RectInLCS.height) - (TopMargin + BottomMargin);
        }
    }

    Rect SendButtonRect
    {
        get
        {
            return new Rect(RectInLCS.xMax - ButtonWidth - RightMargin, RectInLCS.y + TopMargin, ButtonWidth, ButtonHeight);
        }
    }

    Rect LabelRect
    {
        get
        {
            // The width is taken from the first star's x, so with a zero xMin the text ends
            // exactly where the stars begin.
            return new Rect(RectInLCS.xMin, RectInLCS.yMin, StarButtonRect(0).xMin, RectInLCS.height);
        }
    }

    UIStyle BubbleStyle
    {
        get
        {
            string tstyleName = "messages_newmsg_bubble";
            if (AppConfig.IS_HD)
                tstyleName += "_hd";
            return UIRender.GetStyle(tstyleName);
        }
    }

    // constructor------------------------------------
    public void Create(Rect _Rect, string _Text, Action<int> _SendButtonAction)
    {
        base.Create(_Rect);

        // bubble background
        UIImage.Create(this, "background", RectInLCS, BubbleStyle);

        // question text
        UIText.Create(this, "text", LabelRect, _Text, UIRender.GetStyle("message_question_text"));

        // send button
        UIButton.Create(this, "send_button", SendButtonRect, Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"), UIRender.GetStyle("messages_question_button"), 
                        ()=>
                        {
                            _SendButtonAction(m_SelectedStar);
                        }
                    );

        // stars
        m_StarButtonsEmpty = new UIButton[5];
        m_StarButtonsFull = new UIButton[5];
        for (int i = 0; i < m_StarButtonsEmpty.Length; i++)
        {
            // A per-iteration copy is needed because a for loop's variable is shared by every
            // closure, and each star would otherwise select index 5 after the loop ends.
            int tselectedIndex = i;
            m_StarButtonsEmpty[i] = UIButton.Create(this, i.ToString(), StarButtonRect(i), string.Empty, UIRender.GetStyle("messages_rate_star_empty"), ()=>{ SelectButton(tselectedIndex); });
            m_StarButtonsFull[i] = UIButton.Create(this, ("star_button_" + (i + 1).ToString()), StarButtonRect(i), string.Empty, UIRender.GetStyle("messages_rate_star_full"), () => { SelectButton(tselectedIndex); });
            // Only the empty stars start out visible; SelectButton later swaps which button of
            // each pair is active.
            m_StarButtonsFull[i].gameObject.SetActive(false);
        }
    }

    private Rect StarButtonRect(int _starNumber)
    {
        // Star 4 sits HorizontalMargin to the left of the send button, and each lower star sits
        // one side length further left. Non-HD with side 48 puts star 4 at xMax - 239 and star 0
        // at xMax - 431.
        return new Rect(RectInLCS.xMax - ButtonWidth - RightMargin - HorizontalMargin - (5 - _starNumber) * ButtonHeight, RectInLCS.y + TopMargin, ButtonHeight, ButtonHeight);
    }

    // actions----------------------------------------
    private void SelectButton(int _buttonIndex)
    {
        // The rating is stored one-based, so the callback gets 1 to 5. Tapping index 2 stores 3,
        // turns stars 0 to 2 full and leaves stars 3 and 4 empty.
        m_SelectedStar = _buttonIndex + 1;
        for (int i = 0; i < m_StarButtonsEmpty.Length; i++)
        {
            bool tisselected = i <= _buttonIndex;
            m_StarButtonsFull[i].gameObject.SetActive(tisselected);
            m_StarButtonsEmpty[i].gameObject.SetActive(!tisselected);
        }
    }
}
