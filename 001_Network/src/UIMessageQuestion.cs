/*
 * Builds a speech-bubble message with question text on the left and "no" and "yes" buttons aligned
 * to the right. All layout rects are derived from the node's local rect through the margin and
 * size properties, so Create must set the rect before any of them is read. Each button calls the
 * action passed in for it.
 */
using System;

using UnityEngine;

/// <summary>
/// Виджет построенного на тексте вопроса с возможностью ответить и ок.
///
///		______
///	   |..||./|
///	   |__||__/
///	
/// В качестве текста может выступать InputField.
/// </summary>
public class UIMessageQuestion : UINode {
	public UIMessageQuestion() {
	}
	
	public static UIMessageQuestion Create(UINode _Group, string _ID, Rect _Rect, string _Text, Action _YesButtonAction, Action _NoButtonAction) {
		UIMessageQuestion messageQuestion = UITools.CreateObject<UIMessageQuestion>(_Group, _ID);
		messageQuestion.Create(_Rect, _Text, _YesButtonAction, _NoButtonAction);
		
		return messageQuestion;
	}
	

	#region Рассчет макета
	//ПРИМЕЧАНИЕ Все вычисления будут производиться относительно _Rect
	
	//Расстояния
	int TopMargin				{ get { return AppConfig.IS_HD ? 18 : 18; } }
	/// <summary>
	/// The HD and standard branches give the same margins, 18 on top and 22 at the bottom.
	/// </summary>
	int BottomMargin	 		{ get { return AppConfig.IS_HD ? 22 : 22; } }
	int RightMargin		 		{ get { return 42; } }
	int HorizontalMargin 		{ get { return 5; } }


	//Размеры
	int ButtonWidth				{ get { return AppConfig.IS_HD ? 145 : 110; } }
	/// <summary>
	/// Height left for content after the vertical margins. A rect 80 units tall gives 80 - 40 = 40.
	/// </summary>
	int TextHeight				{ get { return Mathf.FloorToInt(RectInLCS.height) - (TopMargin + BottomMargin); } }


	//Координаты
	Rect YesButtonRect {
		// Yes sits 42 units from the right edge and is 1 unit taller than the text height. At
		// standard resolution its x is xMax - 152.
		get { return new Rect(RectInLCS.xMax - ButtonWidth - RightMargin, RectInLCS.y + TopMargin, ButtonWidth, TextHeight + 1); }
	}
	Rect NoButtonRect {
		// No sits one button width plus a 5-unit gap to the left of Yes, at xMax - 267 in standard
		// resolution.
		get { return new Rect(RectInLCS.xMax - (ButtonWidth * 2) - RightMargin - HorizontalMargin, RectInLCS.y + TopMargin, ButtonWidth, TextHeight + 1); }
	}
	Rect LabelRect {
		// The label is shifted vertically by the bubble's top padding minus its bottom padding.
		get { return new Rect(RectInLCS.xMin, RectInLCS.yMin - BubbleStyle.Padding.bottom + BubbleStyle.Padding.top, NoButtonRect.xMin, RectInLCS.height); }
	}
	#endregion


	#region Подготовка интерфейса
	
	/// <summary>
	/// The style name gets an "_hd" suffix in HD, and the style is looked up again on every access.
	/// </summary>
	UIStyle BubbleStyle {
		get {
			//String бабла определяется в зависимости от разрешения
			string bubbleStyleName = "messages_newmsg_bubble";
			if (AppConfig.IS_HD) {
				bubbleStyleName += "_hd";
			}
			
			return UIRender.GetStyle(bubbleStyleName);
		}
	}
	

	//Создание интерфейса
	public void Create(Rect _Rect, string _Text, Action _YesButtonAction, Action _NoButtonAction) {
		//Фрейм
		Create(_Rect);

		// The background is created first, then the text and the buttons, matching the stacking
		// order of the children.
		UIImage.Create(this, "background", RectInLCS, BubbleStyle);
		UIText.Create(this, "text", LabelRect, _Text,
		              UIRender.GetStyle("message_question_text"));
		UIButton.Create(this, "yes_button", YesButtonRect, Language.Get("DIALOG_QUIT_YES").ToUpperInvariant(),
						UIRender.GetStyle("messages_question_button"), _YesButtonAction);
		UIButton.Create(this, "no_button", NoButtonRect, Language.Get("DIALOG_QUIT_NO").ToUpperInvariant(),
						UIRender.GetStyle("messages_question_button"), _NoButtonAction);
	}
	#endregion
}
