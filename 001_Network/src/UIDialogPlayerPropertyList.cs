/*
 * Opens a modal listing a player's property in a window frame, with a dialog ID per player
 * formatted from the player's ID. The close action removes the dialog before calling the caller's
 * callback. The same close is also handed to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDialogPlayerPropertyList
{
	static string ID {
		get {
			return "UIDialogPlayerPropertyList_{0}";
		}
	}

	public static void Instantiate (PlayerInfo _Player, System.Action _Close = null, Action<ShopItem> _Bought = null)
	{
        UIDialogModal dialog = null;
        Action close = () => {
            if (dialog.IsNotNULL())
                dialog.Remove();
            if (_Close != null)
                _Close();
        };

		dialog = UIDialogModal.Instantiate(
			String.Format(ID, _Player.ID),
			new UISize(Mathf.Min(UICamera.viewPort.width - 40, 1090), 597f),
			(Rect _DialogRect) => {
				
				return UIWindowFrame.Create(
					null,
					"window",
					_DialogRect,
					(UINode _Frame, Rect _FrameRect) => {
						UIPlayerPropertyList.Create(
							_Frame,
							"property",
							new RectOffset(0,0,0,40).Remove(_FrameRect),
							_Player,
							false,
							close,
							_Bought);
						return _FrameRect;
					},
					close
					);
			}
		);
		
		
	}
}
