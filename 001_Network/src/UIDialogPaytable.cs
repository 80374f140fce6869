/*
 * Shows a blackjack paytable in a modal window: a title, then an inner frame holding a
 * description, a separator and five blocks. Each block pairs a combination icon with a label above
 * its payout or result text. DrawBlock lays out one block, ending the icon at the rect's
 * horizontal centre and stacking both texts to its right. Block positions come from splitting the
 * inner area's height into three rows: the first row holds one block, and the next two rows each
 * hold a left and a right block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDialogPaytable
{
    
	public static void Instantiate(Table _Table)
    {
        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };

        dialog = UIDialogModal.Instantiate(
            "dialog_paytable",
            (UINodeObserver)(_Table.IsNotNULL() ? _Table : null),
            new UISize(900, 520),
            (Rect _DialogRect) => {
                UIProcessing.DestroyInstance();
                var dialogFrame = UIWindowFrame.Create(null,
                    "window_paytable",
                    _DialogRect,
                    (UINode _WindowFrame, Rect _FrameRect) =>
                    {

                        //title
                        UIText.Create(_WindowFrame,
                            "title",
                            new Rect(0, _FrameRect.y, _FrameRect.width, 45),
							Language.Get("BLACKJACK_PAYTABLE_TITLE"),
                            UIRender.GetStyle("blackjack_paytable_title")
                        );



						// The inner frame starts 55 below the frame top and leaves 55 at the
						// bottom, so it is 110 shorter than the frame.
						UIUtils.CreateInnerFrame(_WindowFrame,
							new Rect(_FrameRect.x, _FrameRect.y + 55, _FrameRect.width, _FrameRect.height - 55 - 55),
							(Rect _Area) => {

								//description
								UIText.Create(_WindowFrame,
									"title",
									new Rect(_Area.x, _Area.y, _Area.width, 70),
									Language.Get("BLACKJACK_PAYTABLE_DESCRIPTION").ToUpper(),
									UIRender.GetStyle("blackjack_paytable_text")
								);
								//line
								UIImage.Create(_WindowFrame,
									"separator",
									new Rect(_Area.x + 20, _Area.y + 75, _Area.width - 40, 4),
									UIRender.GetStyle("chat_block_separator"));

								float ariaYPaddingTop = 90;
								float gap = 100;
                                // Rows share what is left after 90 of top padding and 20 of bottom
                                // margin; an area 400 high gives (400 - 90 - 20) / 3 ≈ 96.7 per
                                // row.
                                float blockHeight = (_Area.height - ariaYPaddingTop - 20) / 3;

								float iconWidth = UIRender.GetStyle("paytable_combination_icon1").SpriteSize.width;
								string payoutValue1 =
									String.Format(Language.Get("BLACKJACK_PAYTABLE_RESULT_PAYOUT"), 3, 2);
								string payoutValue2 =
									String.Format(Language.Get("BLACKJACK_PAYTABLE_RESULT_PAYOUT"), 3, 2);
								UIStyle style = UIRender.GetStyle("blackjack_paytable_combination_text");
								// iconWidth becomes the first icon's sprite width plus the wider
								// of the two payout strings, and only the first block's x and
								// width use it.
								iconWidth += Mathf.Max(style.CalcWidth(payoutValue2), style.CalcWidth(payoutValue1));

								// With area x 0, width 600 and iconWidth 200: x = (600 - 200) *
								// 0.5 = 200 and width = 300 - 100 = 200, so the rect's centre,
								// where DrawBlock joins icon and text, is at 300.
								DrawBlock(_WindowFrame, 
                                          new Rect(
										  		 _Area.x + (_Area.width - iconWidth) * 0.5f, 
												_Area.y + ariaYPaddingTop, 
												_Area.width/2 - iconWidth * 0.5f,
												blockHeight),
								          UIRender.GetStyle("paytable_combination_icon1"), 
								          UIRender.GetStyle("blackjack_paytable_combination_text"), 
										Language.Get("BLACKJACK_PAYTABLE_COMBINATION_BLACKJACK"), 
								          payoutValue1
                                );
								// The left column of rows two and three starts at the area's left
								// edge and spans half its width.
								DrawBlock(_WindowFrame, new Rect(_Area.x, _Area.y + ariaYPaddingTop + blockHeight, _Area.width/2, blockHeight),
								          UIRender.GetStyle("paytable_combination_icon4"), 
								          UIRender.GetStyle("blackjack_paytable_combination_text"), 
										Language.Get("BLACKJACK_PAYTABLE_COMBINATION_MORE"),
                                	String.Format(Language.Get("BLACKJACK_PAYTABLE_RESULT_PAYOUT"), 1, 1));
								
								// The third row is pulled up 15 toward the second.
								float yGap = 15;
								DrawBlock(_WindowFrame, new Rect(_Area.x, _Area.y + ariaYPaddingTop + blockHeight * 2 - yGap, _Area.width/2, blockHeight),
								          UIRender.GetStyle("paytable_combination_icon5"), UIRender.GetStyle("blackjack_paytable_combination_text"), 
										Language.Get("BLACKJACK_PAYTABLE_COMBINATION_EQUAL"), 
										Language.Get("BLACKJACK_PAYTABLE_RESULT_DRAW"));
                                // The right column starts 100 left of the area's centre, so its
                                // half-width rect overlaps the left one by 100.
                                DrawBlock(_WindowFrame, new Rect(_Area.center.x - gap, _Area.y + ariaYPaddingTop + blockHeight, _Area.width/2, blockHeight),
								          UIRender.GetStyle("paytable_combination_icon6"), UIRender.GetStyle("blackjack_paytable_combination_text"), 
										Language.Get("BLACKJACK_PAYTABLE_COMBINATION_LESS"), 
										Language.Get("BLACKJACK_PAYTABLE_RESULT_LOST"));
								DrawBlock(_WindowFrame, new Rect(_Area.center.x - gap, _Area.y + ariaYPaddingTop + blockHeight * 2 - yGap, _Area.width/2, blockHeight),
								          UIRender.GetStyle("paytable_combination_icon7"), UIRender.GetStyle("blackjack_paytable_combination_text"), 
								          Language.Get("BLACKJACK_PAYTABLE_COMBINATION_BUSTED"), 
										Language.Get("BLACKJACK_PAYTABLE_RESULT_LOST"));
								
								
							},
							false
						);


                        return _FrameRect;
                    },
                    close
                );
                return dialogFrame;
            }
        );
    }
    
    /// <summary>
    /// Splits _Rect at its horizontal centre. The image ends at the centre and has zero width when
    /// _ImageStyle is null. Both texts take the right half: the upper one ends at the vertical
    /// centre and the lower one starts there.
    /// </summary>
    private static void DrawBlock(UINode _Group, 
                                  Rect _Rect, 
                                  UIStyle _ImageStyle, 
                                  UIStyle _TextStyle, 
                                  string _UpperText, 
                                  string _LowerText)
    {
		float width = 0;
		if (_ImageStyle != null)
			width = _ImageStyle.SpriteSize.width;
		UIImage.Create(_Group, 
		               "image", 
		               new Rect(_Rect.x + _Rect.width/2 - width, 
                                _Rect.y, 
                                width, 
                                _Rect.height),
		               _ImageStyle);

		// Both text rects use the height measured for the upper text at half the rect width, so
		// the lower text gets that same height whatever its length.
		float textHeight = _TextStyle.CalcScreenHeight(_UpperText, _Rect.width/2, true);
		UIText.Create(_Group,
		              "upper_text", 
		              new Rect(_Rect.center.x, 
                               _Rect.center.y - textHeight, 
                               _Rect.width/2, 
                               textHeight), 
		              _UpperText, 
		              _TextStyle);

		UIText.Create(_Group,
		              "lower_text", 
		              new Rect(_Rect.center.x, 
                               _Rect.center.y, 
                               _Rect.width/2, 
                               textHeight), 
		              _LowerText, 
		              _TextStyle);
    }
}
