using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A select button with a hover effect (the appearing effect unless another is given), as the
/// lobby filter panels use.
/// </summary>
public class UISelectButtonHover : UISelectButton
{
	#region Create

	public static new UISelectButtonHover Create(UINode _Group, string _ID, Rect _Rect, string _Title, List<string> _Values, int _State, UIStyle _Style, Action<int> _OnStateChanged, UIButtonHoverModificator _Hover = null)
	{
		UISelectButtonHover button = UITools.CreateObject<UISelectButtonHover>(_Group, _ID);
		button.Create(_Rect, _Title, _Values, _State, _Style, _OnStateChanged, _Hover ?? UIButtonHoverModificator.AppearingEffect);
		return button;
	}

	#endregion
}
