/*
 * The HD poker layout for the bet slider. The slider runs from y 56 to the bottom of the control,
 * and the 142-wide value balloons follow the thumb. The max label sits below the all-in strip and
 * the min label near the bottom. All styles are HD sprites.
 */
using UnityEngine;

public class UIRaiseBetHD : UIRaiseBet
{
	private const float LABEL_MARGIN = 5f;

	private const float LABEL_HEIGHT = 20f;

	private const float MIN_RAISE_MARGIN_X = 43f;

	private UIStyle m_SliderStyle;

	/// <summary>
	/// Begins at y 56 in local space, leaving room above for the max label and the all-in strip.
	/// </summary>
	protected override Rect SliderRect => Rect.MinMaxRect(RectInLCS.xMin, 56f, RectInLCS.xMax, RectInLCS.yMax);

	/// <summary>
	/// Follows the thumb: the slider top plus half a thumb and the top padding, plus the padded
	/// track height times PercentValue, plus the thumb's content offset, minus 88. The result
	/// places the 75-tall balloon above the thumb.
	/// </summary>
	protected override Rect TransferPressedRect => new Rect(RectInLCS.center.x - 71f, SliderRect.y + ThumbHeight / 2f + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 88f, 142f, 75f);

	/// <summary>
	/// Same anchor as the pressed balloon, but only 60 tall.
	/// </summary>
	protected override Rect TransferUnpressedRect => new Rect(RectInLCS.center.x - 71f, SliderRect.y + ThumbHeight / 2f + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 88f, 142f, 60f);

	protected override Rect MinValueRect => new Rect(RectInLCS.x + 43f, RectInLCS.yMax - 25f, RectInLCS.width - 86f, 20f);

	protected override Rect MaxValueRect => new Rect(RectInLCS.x + 5f, RectInLCS.y + 5f + UIRaiseBet.AllinButtonExtension, RectInLCS.width - 10f, 20f);

	protected override Rect ValueRectLeft
	{
		get
		{
			Rect rectInLCS = TransferPressed.RectInLCS;
			// The left image takes half the balloon plus 16. For a 142-wide balloon, that is 87
			// left, leaving 55 for the right image.
			return new Rect(rectInLCS.x, rectInLCS.y, rectInLCS.width / 2f + 16f, rectInLCS.height);
		}
	}

	protected override Rect ValueRectRight
	{
		get
		{
			Rect rectInLCS = TransferPressed.RectInLCS;
			Rect valueRectLeft = ValueRectLeft;
			float x = valueRectLeft.width + rectInLCS.x;
			valueRectLeft = ValueRectLeft;
			return new Rect(x, rectInLCS.y, rectInLCS.width - valueRectLeft.width, rectInLCS.height);
		}
	}

	protected override UIStyle RaiseBackgroundStyle => UIRender.GetStyle("raise_background_hd");

	protected override UIStyle MinMaxValueStyle => UIRender.GetStyle("dialog_transfer_minmax_value_hd");

	/// <summary>
	/// A cached copy of the empty-mark style with its normal image removed, so the slider draws no
	/// track of its own. The base class draws the empty track separately.
	/// </summary>
	protected override UIStyle SliderStyle
	{
		get
		{
			if (m_SliderStyle == null)
			{
				m_SliderStyle = new UIStyle(UIRender.GetStyle("raise_mark_empty_hd"));
				m_SliderStyle.StateNormal.ImageName = null;
			}
			return m_SliderStyle;
		}
	}

	protected override UIStyle SliderThumbStyle => UIRender.GetStyle("raise_thumb_hd");

	protected override UIStyle ValueLeftStyle => UIRender.GetStyle("dialog_transfer_value_left_hd");

	protected override UIStyle ValueRightStyle => UIRender.GetStyle("dialog_transfer_value_right_hd");

	protected override UIStyle BalloonStyle => UIRender.GetStyle("raise_balloon_hd");

	protected override UIStyle UnpressedBackgroundStyle => UIRender.GetStyle("raise_button_background_hd");

	protected override UIStyle UnpressedLabelStyle => UIRender.GetStyle("raise_button_hd");

	protected override UIStyle AllinBalloonStyle => UIRender.GetStyle("raise_balloon_allin_text_hd");

	protected override UIStyle SliderFullStyle => UIRender.GetStyle("raise_mark_filled_hd");

	protected override UIStyle SliderEmptyStyle => UIRender.GetStyle("raise_mark_empty_hd");
}
