/*
 * Reads pedestal display settings from XML: an ID, a picture, a text-border rectangle, text and
 * badge colours, and a shadow style. ParseAll collects a sequence of pedestal elements into a
 * dictionary keyed by ID. The Border property turns the four stored insets into a Unity
 * RectOffset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class CupPedestal 
{
	public int ID;
	public int Icon;

	//- TEXT PARAMS
	public Color FontColor;
	public Color ShadowColor;
	public UITextEffect TextEffect;
	public Vector2 ShadowOffset;

	//- BADGE TEXT PARAMS
	public Color BadgeColor;
	public Color BadgeFontColor;

	public int BorderLeft;
	public int BorderRight;
	public int BorderTop;
	public int BorderBottom;

	public CupPedestal()
	{}
	
	public CupPedestal(XElement _Pedestal)
	{
		if (_Pedestal == null)
		{
			throw new System.Exception("Error in XML-response format: PEDESTAL_TYPE not found");
		}
		
		ID = _Pedestal.GetIntAttr("ID", 0);
		Icon = _Pedestal.GetIntAttr("PIC_ID", 0);

		// These are the insets used when there is no BORDER child element. If BORDER is present,
		// any of its attributes that are missing keep these values.
		BorderLeft = 46;
		BorderRight = 18;
		BorderTop = 32;
		BorderBottom = 18;

		XElement border = _Pedestal.SelectSingleElement("BORDER");
		if (border != null)
		{
			BorderLeft = border.GetIntAttr("LEFT", BorderLeft);
			BorderRight = border.GetIntAttr("RIGHT", BorderRight);
			BorderTop = border.GetIntAttr("TOP", BorderTop);
			BorderBottom = border.GetIntAttr("BOTTOM", BorderBottom);
		}
		// Colour strings are converted by Utility.Str2Color, and each attribute has its own
		// default when absent.
		FontColor = Utility.Str2Color(_Pedestal.GetStrAttr("FONT_COLOR", "#FFFFFFFFF"));
		ShadowColor = Utility.Str2Color(_Pedestal.GetStrAttr("SHADOW_COLOR", "#00000077"));
		BadgeColor = Utility.Str2Color(_Pedestal.GetStrAttr("BADGE_COLOR", "#FFFFFFFFF"));
		BadgeFontColor = Utility.Str2Color(_Pedestal.GetStrAttr("BADGE_FONT_COLOR", "#FFFFFFFFF"));

		// Trimming and lowercasing let values such as " Up " match. Any value other than up or
		// down turns the shadow off and leaves ShadowOffset at zero.
		string shadowDir = _Pedestal.GetStrAttr("SHADOW_DIR", "none").Trim().ToLower();
		if (shadowDir == "up")
		{
			TextEffect = UITextEffect.Shadow;
			// Up moves the shadow one unit in negative y. Down uses positive y.
			ShadowOffset = new Vector2(0f, -1f);
		}
		else if (shadowDir == "down")
		{
			TextEffect = UITextEffect.Shadow;
			ShadowOffset = new Vector2(0f, 1f);
		}
		else
		{
			TextEffect = UITextEffect.None;
		}
	}

	public RectOffset Border
	{
		// A new RectOffset is built on every read, so changing the returned object does not change
		// the pedestal.
		get { return new RectOffset(BorderLeft, BorderRight, BorderTop, BorderBottom); }
	}

	//- STATIC
	public static Dictionary<int, CupPedestal> ParseAll(IEnumerable<XElement> _Pedestals)
	{
		Dictionary<int, CupPedestal> pedestals = new Dictionary<int, CupPedestal>();
		if (_Pedestals != null)
		{
			foreach (XElement pedestal in _Pedestals)
			{
				CupPedestal newPedestal = new CupPedestal(pedestal);
				// The first pedestal with a given ID is kept.
				if (!pedestals.ContainsKey(newPedestal.ID))
					pedestals[newPedestal.ID] = newPedestal;
			}
		}
		return pedestals;
	}
}
