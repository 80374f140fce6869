/*
 * Base for shop-item panels. Create stores the item and picks its description, upper-cased when a
 * subclass overrides TextToUpper. It then sizes the node and adds a title. A description
 * containing '|' is split into key/value rows kept in m_GiftDesc; otherwise it stays plain text.
 * Subclasses later call CreateImage and CreateDescription with their own areas. CreateDescription
 * draws either a centered text block or a two-column table whose column widths and row height are
 * measured with the virtual description styles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIItemBase : UINode
{
    public const float TITLE_HEIGHT = 45f;
    /// <summary>
    /// Null means the description is drawn as plain text. Otherwise it holds one key/value pair per
    /// row.
    /// </summary>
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
            // Meaningful only after Create has set m_Descr.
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

    /// <summary>
    /// Zero means the key column is never widened beyond its measured text.
    /// </summary>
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
        // The item's Descr must be non-null. ToUpperInvariant or Contains would throw on null.
        this.m_Descr = this.TextToUpper ? _Item.Descr.ToUpperInvariant() : _Item.Descr;
        this.ParseToTableIfNeeded(this.m_Descr);
        // The size ignores the passed rect's size. With a description and no minimum it becomes
        // 600 by 312; without one, 360 by 312. Larger minimums win.
        this.RectInLCS = new Rect(0.0f, 0.0f, Mathf.Max(this.HasDescription ? 600f : 360f, _MinWidth), Mathf.Max(312f, _MinHeight));
        UIText uiText = UIText.Create(this, "title", new Rect(0.0f, 0.0f, this.RectInLCS.width, TITLE_HEIGHT), this.TextToUpper ? this.m_Item.Name.ToUpperInvariant() : this.m_Item.Name, this.DialogTitleStyle, false, new int?());
    }

    private void ParseToTableIfNeeded(string _Desc)
    {
        char rowSeparator = '|';
        char keySeparator = ':';
        // Concatenating with string.Empty turns the char into a one-character string for Contains.
        if (!_Desc.Contains(string.Empty + rowSeparator))
        {
            this.m_GiftDesc = null;
        }
        else
        {
            string[] segments = _Desc.Split(rowSeparator);
            List<KeyValuePair<string, string>> keyValuePairList = new List<KeyValuePair<string, string>>(segments.Length);
            foreach (string segment in segments)
            {
                int colonIndex = segment.IndexOf(keySeparator);
                // A colon at index 0, or no colon, makes the whole segment the key with an empty
                // value.
                if (colonIndex > 0)
                {
                    // The key keeps its colon. For example, "Speed: 10" gives key "Speed:" and
                    // value " 10", since the trimmed value gets one leading space.
                    string key = segment.Substring(0, colonIndex + 1).Trim();
                    string value = segment.Substring(colonIndex + 1, segment.Length - colonIndex - 1).Trim();
                    keyValuePairList.Add(new KeyValuePair<string, string>(key, " " + value));
                }
                else
                {
                    // Empty segments, such as from "a||b" or a trailing '|', become rows with
                    // empty text.
                    keyValuePairList.Add(new KeyValuePair<string, string>(segment, string.Empty));
                }
            }
            this.m_GiftDesc = keyValuePairList.ToArray();
        }
    }

    protected virtual UINode CreateImage(Rect _Rect)
    {
        return UIWebImage.Create(this, "image", _Rect, AtlasManager.instance.PrefetchStoreItemIcon(this.m_Item.Icon), false, true, UIScaleMode.ScaleToFit, UIReflectType.None);
    }

    /// <summary>
    /// _Recenter centers the table horizontally in _Rect; the plain-text path ignores it.
    /// </summary>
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
        float textHeight = descriptionTextStyle.CalcHeight(this.m_Descr, _Rect.width, true);
        // Centers the measured text vertically in _Rect.
        Rect textRect = new Rect(_Rect.x, _Rect.y + (_Rect.height - textHeight) * 0.5f, _Rect.width, textHeight);
        UIText uiText = UIText.Create(this, "descr", textRect, this.m_Descr, descriptionTextStyle, false, new int?());
    }

    private void CreateItemTable(Rect _Rect, bool _Recenter)
    {
        UIStyle descriptionTitleStyle = this.DescriptionTitleStyle;
        UIStyle descriptionLabelStyle = this.DescriptionLabelStyle;
        float keyWidth = 0.0f;
        float valueWidth = 0.0f;
        foreach (KeyValuePair<string, string> keyValuePair in this.m_GiftDesc)
        {
            // Width 0 measures each cell's unwrapped width, so the loops find the widest key and
            // widest value.
            Vector2 keySize = descriptionTitleStyle.CalcSize(keyValuePair.Key, 0.0f, true);
            Vector2 valueSize = descriptionLabelStyle.CalcSize(keyValuePair.Value, 0.0f, true);
            keyWidth = Mathf.Max(keyWidth, keySize.x);
            valueWidth = Mathf.Max(valueWidth, valueSize.x);
        }
        // 20 pixels of the area are kept free of the table.
        float availableWidth = _Rect.width - 20f;
        float tableWidth = keyWidth + valueWidth;
        if (tableWidth > availableWidth)
        {
            // Scales both columns by their share. With key 200, value 400 and 480 available, the
            // share is 1/3, giving 160 and 320.
            float keyShare = keyWidth / tableWidth;
            keyWidth = availableWidth * keyShare;
            valueWidth = availableWidth * (1f - keyShare);
            tableWidth = availableWidth;
        }
        else
        {
            float descriptionTitleWidth = this.DefaultDescriptionTitleWidth;
            if (keyWidth < descriptionTitleWidth)
            {
                // Widens the key column to the default title width, but never so far that key plus
                // value exceed the available width.
                keyWidth = Mathf.Min(availableWidth - valueWidth, descriptionTitleWidth);
            }
            tableWidth = keyWidth + valueWidth;
        }
        // Row height is the largest measured height over all cells plus the larger vertical
        // padding, so every row has the same height.
        float maxCellHeight = 0.0f;
        foreach (KeyValuePair<string, string> keyValuePair in this.m_GiftDesc)
        {
            float keyHeight = descriptionTitleStyle.CalcHeight(keyValuePair.Key, keyWidth, true);
            float valueHeight = descriptionLabelStyle.CalcHeight(keyValuePair.Value, valueWidth, true);
            maxCellHeight = Mathf.Max(new float[3] { keyHeight, valueHeight, maxCellHeight });
        }
        float rowHeight = maxCellHeight + Mathf.Max(descriptionTitleStyle.Padding.vertical, descriptionLabelStyle.Padding.vertical);
        float tableX = _Recenter ? _Rect.x + (_Rect.width - tableWidth) * 0.5f : _Rect.x;
        // Centers all rows vertically. For example, 4 rows of 30 in a 165-high area start 22.5
        // below its top.
        float rowY = _Rect.y + (_Rect.height - rowHeight * this.m_GiftDesc.Length) * 0.5f;
        int rowIndex = 0;
        foreach (KeyValuePair<string, string> keyValuePair in this.m_GiftDesc)
        {
            // Cells are named by row index, for example ".title_0" and ".label_0".
            UIText keyText = UIText.Create(this, string.Format(".title_{0}", rowIndex), new Rect(tableX, rowY, keyWidth, rowHeight), keyValuePair.Key, descriptionTitleStyle, false, new int?());
            UIText valueText = UIText.Create(this, string.Format(".label_{0}", rowIndex), new Rect(tableX + keyWidth, rowY, valueWidth, rowHeight), keyValuePair.Value, descriptionLabelStyle, false, new int?());
            rowY += rowHeight;
            ++rowIndex;
        }
    }
}
