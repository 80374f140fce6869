/*
 * Gives the raise-bet control its fixed layout and its look by overriding the base control's
 * geometry and style properties. The base UIRaiseBet reads these properties. Most rectangles are
 * fixed offsets in the control's local space, shifted down by AllinButtonExtension. The balloon
 * rectangles follow the thumb along the track through PercentValue. Each style is fetched by name
 * from UIRender on every read, except the slider track style, which is copied once and cached.
 */
using UnityEngine;


public class UIRaiseBetSD : UIRaiseBet
{
    /// <summary>
    /// Lazily built copy of the empty-mark style, filled on the first read of SliderStyle.
    /// </summary>
    UIStyle m_SliderStyle;

    protected override Rect SliderRect
    {
        get
        {
            // The track spans the control's full width and runs to its bottom edge. Its top starts
            // 32 units down, plus whatever AllinButtonExtension adds above it.
            return Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMin + 32f + AllinButtonExtension, RectInLCS.xMax, RectInLCS.yMax);
        }
    }

    protected override Rect TransferPressedRect
    {
        get
        {
            // The box is 232 by 96 and centred on the control's x. Its y follows the thumb: the
            // track top, plus half the thumb, plus the top padding, plus the usable track length
            // times PercentValue. PercentValue 0 puts the thumb at the top of its span and 1 at
            // the bottom. The final -120 places the box's top 120 above that point, so its bottom
            // sits 24 above it.
            return new Rect(RectInLCS.center.x - 116f, SliderRect.y + ThumbHeight / 2f + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 120f, 232f, 96f);
        }
    }

    protected override Rect TransferUnpressedRect
    {
        get
        {
            // Uses the same formula as the pressed rectangle, so the balloon does not move when
            // the press state changes.
            return new Rect(RectInLCS.center.x - 116f, SliderRect.y + ThumbHeight / 2f + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 120f, 232f, 96f);
        }
    }

    protected override Rect MinValueRect
    {
        get
        {
            // These are absolute local coordinates, moved down by AllinButtonExtension just as the
            // slider is.
            return new Rect(73.5f, 475f + AllinButtonExtension, 85f, 43f);
        }
    }

    protected override Rect MaxValueRect
    {
        get
        {
            return new Rect(65f, 10f + AllinButtonExtension, 102f, 43f);
        }
    }

    protected override Rect ValueRectLeft
    {
        get
        {
            // The left part gets half the pressed balloon's width plus 16. For a 232-wide balloon
            // that is 132.
            return new Rect(TransferPressed.RectInLCS.x, TransferPressed.RectInLCS.y, (TransferPressed.RectInLCS.width/2f + 16f), TransferPressed.RectInLCS.height);
        }
    }

    protected override Rect ValueRectRight
    {
        get
        {
            // The right part starts where the left one ends and takes the remaining width, 100 for
            // a 232-wide balloon, so the two together cover the balloon exactly.
            return new Rect(TransferPressed.RectInLCS.x + ValueRectLeft.width, TransferPressed.RectInLCS.y, (TransferPressed.RectInLCS.width - ValueRectLeft.width), TransferPressed.RectInLCS.height);
        }
    }

    protected override UIStyle RaiseBackgroundStyle
    {
        get
        {
            return UIRender.GetStyle("raise_background");
        }
    }

    protected override UIStyle MinMaxValueStyle
    {
        get
        {
            return UIRender.GetStyle("dialog_transfer_minmax_value");
        }
    }

    protected override UIStyle SliderStyle
    {
        get
        {
            if(m_SliderStyle == null)
            {
                // The copy keeps the shared "raise_mark_empty" style intact, so nulling the image
                // below touches only this control's track.
                m_SliderStyle = new UIStyle(UIRender.GetStyle("raise_mark_empty"));
                m_SliderStyle.StateNormal.ImageName = null;
            }

            return m_SliderStyle;
        }
    }

    protected override UIStyle SliderThumbStyle
    {
        get
        {
            return UIRender.GetStyle("raise_thumb");
        }
    }

    protected override UIStyle ValueLeftStyle
    {
        get
        {
            return UIRender.GetStyle("dialog_transfer_value_left");
        }
    }

    protected override UIStyle ValueRightStyle
    {
        get
        {
            return UIRender.GetStyle("dialog_transfer_value_right");
        }
    }

    protected override UIStyle BalloonStyle
    {
        get
        {
            return UIRender.GetStyle("raise_balloon");
        }
    }

    protected override UIStyle UnpressedBackgroundStyle
    {
        get
        {
            return UIRender.GetStyle("raise_button_background");
        }
    }

    protected override UIStyle UnpressedLabelStyle
    {
        get
        {
            return UIRender.GetStyle("raise_button");
        }
    }

    protected override UIStyle AllinBalloonStyle
    {
        get
        {
            return UIRender.GetStyle("raise_balloon_allin_text");
        }
    }

    protected override UIStyle SliderFullStyle
    {
        get
        {
            return UIRender.GetStyle("raise_mark_filled");
        }
    }

    protected override UIStyle SliderEmptyStyle
    {
        get
        {
            return UIRender.GetStyle("raise_mark_empty");
        }
    }
}
