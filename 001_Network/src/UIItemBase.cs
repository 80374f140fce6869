using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base layout for a shop item: title, icon and a description shown either as plain text or as a
/// key/value table.
/// </summary>
public abstract class UIItemBase : UINode
{
    public const float TITLE_HEIGHT = 45f;
    protected KeyValuePair<string, string>[] m_GiftDesc;
    protected ShopItem m_Item;
    private string m_Descr;

    protected virtual bool TextToUpper
    {
        get
        {
            return false;
        }
    }

    protected bool HasDescription
    {
        get
        {
            return !string.IsNullOrEmpty(this.m_Descr);
        }
    }

    protected virtual UIStyle DialogTitleStyle
    {
        get
        {
            return UIRender.GetStyle("dialog_title");
        }
    }

    protected virtual UIStyle DescriptionTitleStyle
    {
        get
        {
            return UIRender.GetStyle("show_buy_window_gift_label_title");
        }
    }

    protected virtual UIStyle DescriptionLabelStyle
    {
        get
        {
            return UIRender.GetStyle("show_buy_window_gift_label_value");
        }
    }

    protected virtual UIStyle DescriptionTextStyle
    {
        get
        {
            return UIRender.GetStyle("show_buy_window_gift_label");
        }
    }

    protected virtual float DefaultDescriptionTitleWidth
    {
        get
        {
            return 0.0f;
        }
    }

    protected UIItemBase()
    {
    }

    public void Create(Rect _Rect, ShopItem _Item, float _MinWidth = 0.0f, float _MinHeight = 0.0f)
    {
        base.Create(_Rect);
        this.m_Item = _Item;
        // Upper-casing is applied before parsing, so table keys and values share the case.
        this.m_Descr = this.TextToUpper ? _Item.Descr.ToUpperInvariant() : _Item.Descr;
        this.ParseToTableIfNeeded(this.m_Descr);
        // A description widens the panel to 600 (360 otherwise); both size floors can be raised by
        // the caller.
        this.RectInLCS = new Rect(0.0f, 0.0f, Mathf.Max(this.HasDescription ? 600f : 360f, _MinWidth), Mathf.Max(312f, _MinHeight));
        UIText uiText = UIText.Create(this, "title", new Rect(0.0f, 0.0f, this.RectInLCS.width, 45f), this.TextToUpper ? this.m_Item.Name.ToUpperInvariant() : this.m_Item.Name, this.DialogTitleStyle, false, new int?());
    }

    private void ParseToTableIfNeeded(string _Desc)
    {
        char ch1 = '|';
        char ch2 = ':';
        // Descriptions without '|' stay plain text; m_GiftDesc null selects CreateItemDescr.
        if (!_Desc.Contains(string.Empty + (object)ch1))
        {
            this.m_GiftDesc = (KeyValuePair<string, string>[])null;
        }
        else
        {
            string[] strArray = _Desc.Split(ch1);
            List<KeyValuePair<string, string>> keyValuePairList = new List<KeyValuePair<string, string>>(strArray.Length);
            foreach (string str2 in strArray)
            {
                int num = str2.IndexOf(ch2);
                // The key keeps its ':' ("Bonus: 5" gives "Bonus:" and " 5"). A colon at index 0,
                // or none, puts the whole segment in the key with an empty value.
                if (num > 0)
                {
                    string key = str2.Substring(0, num + 1).Trim();
                    string str3 = str2.Substring(num + 1, str2.Length - num - 1).Trim();
                    // The leading space separates the value from the key column.
                    keyValuePairList.Add(new KeyValuePair<string, string>(key, " " + str3));
                }
                else
                {
                    keyValuePairList.Add(new KeyValuePair<string, string>(str2, string.Empty));
                }
            }
            this.m_GiftDesc = keyValuePairList.ToArray();
        }
    }

    protected virtual UINode CreateImage(Rect _Rect)
    {
        UIWebImage uiWebImage1 = UIWebImage.Create(this, "image", _Rect, AtlasManager.instance.PrefetchStoreItemIcon(this.m_Item.Icon), false, true, UIScaleMode.ScaleToFit, UIReflectType.None);
        return (UINode)uiWebImage1;
    }

    protected void CreateDescription(Rect _Rect, bool _Recenter)
    {
        if (!this.HasDescription)
        {
            return;
        }
        if (this.m_GiftDesc == null)
        {
            this.CreateItemDescr(_Rect);
        }
        else
        {
            this.CreateItemTable(_Rect, _Recenter);
        }
    }

    private void CreateItemDescr(Rect _Rect)
    {
        UIStyle descriptionTextStyle = this.DescriptionTextStyle;
        float num = descriptionTextStyle.CalcHeight(this.m_Descr, _Rect.width, true);
        Rect _Rect1 = new Rect(_Rect.x, _Rect.y + (_Rect.height - num) * 0.5f, _Rect.width, num);
        UIText uiText = UIText.Create(this, "descr", _Rect1, this.m_Descr, descriptionTextStyle, false, new int?());
    }

    private void CreateItemTable(Rect _Rect, bool _Recenter)
    {
        UIStyle descriptionTitleStyle = this.DescriptionTitleStyle;
        UIStyle descriptionLabelStyle = this.DescriptionLabelStyle;
        float num1 = 0.0f;
        float num2 = 0.0f;
        foreach (KeyValuePair<string, string> keyValuePair in this.m_GiftDesc)
        {
            Vector2 vector2_1 = descriptionTitleStyle.CalcSize(keyValuePair.Key, 0.0f, true);
            Vector2 vector2_2 = descriptionLabelStyle.CalcSize(keyValuePair.Value, 0.0f, true);
            num1 = Mathf.Max(num1, vector2_1.x);
            num2 = Mathf.Max(num2, vector2_2.x);
        }
        // Leaves a 20-unit margin inside the area.
        float num3 = _Rect.width - 20f;
        float a = num1 + num2;
        if ((double)a > (double)num3)
        {
            // Columns that are too wide shrink in proportion. Widths 300+200 into 480 give 288 and
            // 192.
            float num4 = num1 / a;
            num1 = num3 * num4;
            num2 = num3 * (1f - num4);
            a = num3;
        }
        else
        {
            float descriptionTitleWidth = this.DefaultDescriptionTitleWidth;
            if ((double)num1 < (double)descriptionTitleWidth)
            {
                // Widens the key column toward the default width only as far as the space left
                // beside the value column.
                num1 = Mathf.Min(num3 - num2, descriptionTitleWidth);
            }
            a = num1 + num2;
        }
        // Row height is the largest measured height over all cells plus the larger vertical
        // padding, so every row has the same height.
        float num5 = 0.0f;
        foreach (KeyValuePair<string, string> keyValuePair in this.m_GiftDesc)
        {
            float val1_1 = descriptionTitleStyle.CalcHeight(keyValuePair.Key, num1, true);
            float val1_2 = descriptionLabelStyle.CalcHeight(keyValuePair.Value, num2, true);
            num5 = Mathf.Max(new float[3] { val1_1, val1_2, num5 });
        }
        float num6 = num5 + Mathf.Max(descriptionTitleStyle.Padding.vertical, descriptionLabelStyle.Padding.vertical);
        float _X = _Recenter ? _Rect.x + (_Rect.width - a) * 0.5f : _Rect.x;
        // Centers all rows vertically; more rows than fit start above the area.
        float num7 = _Rect.y + (_Rect.height - num6 * (float)this.m_GiftDesc.Length) * 0.5f;
        int num8 = 0;
        foreach (KeyValuePair<string, string> keyValuePair in this.m_GiftDesc)
        {
            UIText uiText1 = UIText.Create(this, string.Format(".title_{0}", (object)num8), new Rect(_X, num7, num1, num6), keyValuePair.Key, descriptionTitleStyle, false, new int?());
            UIText uiText2 = UIText.Create(this, string.Format(".label_{0}", (object)num8), new Rect(_X + num1, num7, num2, num6), keyValuePair.Value, descriptionLabelStyle, false, new int?());
            num7 += num6;
            ++num8;
        }
    }
}
