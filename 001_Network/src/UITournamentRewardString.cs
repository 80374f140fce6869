/*
 * Shows several reward texts on one line, joined by bullets. With exactly two texts and centering
 * on, it lays them out in three columns so the bullet sits at the node's horizontal center
 * whatever the text lengths.
 */
using System.Text;
using UnityEngine;

public class UITournamentRewardString : UINode
{
	private const string SEPARATOR = "•";

	private const string SEPARATOR_LONG = "  •  ";

	private const float SEPARATOR_WIDTH = 30f;

	public static UITournamentRewardString Create(UINode _Group, string _ID, Rect _Rect, string[] _Strings, UIStyle _Style, bool _CenterBySeparator = true)
	{
		UITournamentRewardString uITournamentRewardString = UITools.CreateObject<UITournamentRewardString>(_Group, _ID);
		uITournamentRewardString.Create(_Rect, _Strings, _Style, _CenterBySeparator);
		return uITournamentRewardString;
	}

	private void Create(Rect _Rect, string[] _Strings, UIStyle _Style, bool _CenterBySeparator)
	{
		Create(_Rect);
		// Null or empty strings, or a null style, leave just the empty node.
		if (_Strings == null || _Strings.Length <= 0 || _Style == null)
		{
			return;
		}
		if (_CenterBySeparator && _Strings.Length == 2)
		{
			// Each side column gets half the width left after the 30-unit bullet column. A
			// 330-wide node gives 150, so the columns are 0–150 right-aligned, 150–180 for the
			// bullet, and 180–330 left-aligned.
			float num = (RectInLCS.width - 30f) / 2f;
			UIStyle uIStyle = new UIStyle(_Style);
			uIStyle.Alignment = TextAnchor.MiddleRight;
			UIText.Create(this, "reward1", new Rect(0f, 0f, num, RectInLCS.height), _Strings[0], uIStyle);
			UIStyle uIStyle2 = new UIStyle(_Style);
			uIStyle2.Alignment = TextAnchor.MiddleCenter;
			UIText.Create(this, "separator", new Rect(num, 0f, 30f, RectInLCS.height), "•", uIStyle2);
			UIStyle uIStyle3 = new UIStyle(_Style);
			uIStyle3.Alignment = TextAnchor.MiddleLeft;
			UIText.Create(this, "reward2", new Rect(num + 30f, 0f, num, RectInLCS.height), _Strings[1], uIStyle3);
		}
		else
		{
			// Otherwise all texts go into one label, so A, B, C becomes "A  •  B  •  C", and a
			// single text is shown alone.
			StringBuilder stringBuilder = new StringBuilder(_Strings[0]);
			for (int i = 1; i < _Strings.Length; i++)
			{
				stringBuilder.Append("  •  ");
				stringBuilder.Append(_Strings[i]);
			}
			UIText.Create(this, "reward", RectInLCS, stringBuilder.ToString(), _Style);
		}
	}
}
