/*
 * Builds a language picker with a title, a grid of language cells with toggle images, and Default
 * and Select buttons. Clicking a cell or Default only changes m_Selected and the toggle states
 * through SelectLanguage. The choice is applied in SwitchLanguage, which refuses while tables are
 * being played; otherwise it switches the language, restarts the app and calls the close callback.
 * The grid goes into a draggable clipped area when it is taller than its frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILanguageList : UINode
{
    #region variables
    public static string ID
    {
        get
        {
            return "UILanguageList";
        }
    }

    private string m_Selected;
    private Action m_Close;
    #endregion variables

    #region internal Variables
    /// <summary>
    /// Toggle images keyed by language name, filled while building the grid and used to move the
    /// Active state.
    /// </summary>
    private Dictionary<string, UIImage> m_Checkboxes = new Dictionary<string, UIImage>();
    #endregion internal Variables

    public UILanguageList() { }

    #region metods
    public static UILanguageList Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        UILanguageList temp = UITools.CreateObject<UILanguageList>(_Group, _ID);
        temp.Create(_Rect, _Close);
        return temp;
    }
    #endregion metods

    #region Private methods
    private void Create(Rect _Rect, Action _Close)
    {
        Create(_Rect);
        // Starts from the current language so that its cell is drawn active.
        m_Selected = Language.Current;
        m_Close = _Close;

        string title = Language.Get("SETTINGS_GENERAL_LANGUAGE");
        UIStyle titleStyle = UIRender.GetStyle("dialog_title");
        float titleHeight = titleStyle.CalcHeight(title, RectInLCS.width - titleStyle.Padding.horizontal, false) + titleStyle.Padding.vertical;
        UIText.Create(this, "title", new Rect(0, 0, RectInLCS.width, titleHeight), title, titleStyle);
        // Inner frame below the title, inset 10 on each side; its height leaves 132 units (72 + 40
        // + 20) for the bottom area.
        UIUtils.CreateInnerFrame(this, new Rect(10f, titleHeight, RectInLCS.width - 20f, RectInLCS.height - 72f - 40f - 20f), CreateLanguagesList);

        float buttonWidth = 244f;
        float buttonHeight = 72f;
        // Centres a pair of 244-wide slots. Each button is 30 narrower (214), 15 in from its slot,
        // 8 below buttonsY and 51 high.
        float centerOffset = (RectInLCS.width - buttonWidth * 2) * 0.5f;
        float buttonsY = RectInLCS.yMax - 72f;

        UIButton.Create(this, "button_default", new Rect(centerOffset + 15, buttonsY + 13 - 5, buttonWidth - 30, buttonHeight + 10 - 31), true, false, false,
                    Language.Get("LANGUAGE_BY_DEFAULT"), UIContentButton.ButtonType.Neutral.ToStyle(), SelectDefault, UIButtonHoverModificator.AppearingEffect);
        UIButton.Create(this, "button_ok", new Rect(centerOffset + 15 + buttonWidth, buttonsY + 13 - 5, buttonWidth - 30, buttonHeight + 10 - 31), true, false, false,
            Language.Get("LANGUAGE_SELECT"), UIContentButton.ButtonType.Positive.ToStyle(), SwitchLanguage, UIButtonHoverModificator.AppearingEffect);
    }

    private void CreateLanguagesList(Rect _Rect)
    {
        UINode group = UINode.Create(null, "group", new Rect(0, 0, _Rect.width - 60, 0));
        // Cells are 195 by 70 inside a width that keeps 30 units of margin on each side. Example:
        // a 660-wide area leaves 600, giving 3 cells per row and a start offset of 7.5.
        int itemsInRow = Mathf.FloorToInt((_Rect.width - 60) / 195);
        float startOffset = (_Rect.width - 60 - itemsInRow * 195) / 2;
        // fullRow is the column index, and starting at -1 puts the first language in column 0 of
        // row 0. When the column is already the last, the next language wraps to column 0 of a new
        // row, and a separator is drawn centred on y = row * 70. If itemsInRow is 0, every
        // language wraps, so the first lands in row 1.
        int fullRow = -1;
        int row = 0;
        var languages = LanguageCodes.GetAll(Application.platform);
        Array.Sort<LanguageCodes.Code>(languages, CompareLanguages);
        foreach (LanguageCodes.Code _Language in languages)
        {
            // Languages the platform lists but Language.All lacks are skipped and take no cell.
            if (!Language.All.Contains(_Language.Name))
            {
                continue;
            }

            if (fullRow < itemsInRow - 1)
            {
                fullRow += 1;
            }
            else
            {
                fullRow = 0;
                row += 1;
                //Создаем разделительную линию
                UIStyle lineStyle = UIRender.GetStyle("horizontal_line");
                UISize lineSize = lineStyle.GetSpriteSize(UIStyleStateType.Normal);
                UIImage.Create(group, "line", new Rect(0, row * 70 - lineSize.height * 0.5f, _Rect.width - 60, lineSize.height), lineStyle);
            }

            // Copied into a per-iteration local so that each button's lambda selects its own
            // language.
            string LanguageCode = _Language.Name;
            m_Checkboxes[_Language.Name] = UIImage.Create(group, "toggle", new Rect(startOffset + fullRow * 195, row * 70, 40, 70),
                m_Selected == LanguageCode ? UIStyleStateType.Active : UIStyleStateType.Normal, UIRender.GetStyle("settings_language_toggle"));
            UIText.Create(group, "name", new Rect(startOffset + fullRow * 195 + 40, row * 70, 145, 70), Language.GetLocalizedName(_Language.Name),
                UIRender.GetStyle("settings_language_name"));
            UIButton.Create(group, "button", new Rect(startOffset + fullRow * 195, row * 70, 195, 70), String.Empty, UIStyle.none,
                    () => SelectLanguage(LanguageCode), null);
        }
        // Group height covers every used row: (row + 1) * 70.
        group.RectInLCS = new Rect(0f, 0f, _Rect.width - 60, (row + 1) * 70);
        // When taller than the frame, the group is wrapped in a draggable clipped area that moves
        // it; otherwise it is linked directly with the same 30-unit margin.
        if (group.RectInLCS.height > _Rect.height)
        {
            UIDraggable draggableArea = UIDraggable.Create(this, "draggable", new Rect(_Rect.x + 30f, _Rect.y, _Rect.width - 60, _Rect.height), new Vector2(0f, 1f), false);
            draggableArea.LinkChild(group);
            draggableArea.EnableAttribute(UIAttributeClipping.ID);
            draggableArea.Movable = group;
        }
        else
        {
            LinkChild(group);
            group.Offset = new Vector2(_Rect.x + 30f, _Rect.y);
        }
    }

    private void SelectDefault()
    {
        // Only marks Language.Default; if that language has no cell, no toggle is shown active
        // while it stays selected.
        SelectLanguage(Language.Default);
    }

    private void SelectLanguage(string _Language)
    {
        m_Selected = _Language;
        foreach (KeyValuePair<string, UIImage> item in m_Checkboxes)
        {
            item.Value.State = (_Language == item.Key ? UIStyleStateType.Active : UIStyleStateType.Normal);
        }
    }

    private void SwitchLanguage()
    {
        // Switching is blocked while any table is being played; instead an error dialog is shown
        // and the message key is logged.
        if (!TableManager.instance.HasPlayingTables(false))
        {
            Language.SwitchLanguage(m_Selected, false);
            GameManager.instance.RestartApp();
            if (m_Close != null)
            {
                m_Close();
            }
        }
        else
        {
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR_LEAVE_TABLE_TITLE"), Language.Get("ERROR_LEAVE_TABLE_BODY"), true);
            StatisticManager.LogErrorMessage("ERROR_LEAVE_TABLE_BODY");
        }
    }

    private int CompareLanguages(LanguageCodes.Code _Item0, LanguageCodes.Code _Item1)
    {
        // Uses String.CompareTo on the names, so the grid order follows the current culture's
        // string comparison.
        return _Item0.Name.CompareTo(_Item1.Name);
    }



    #endregion Private methods
}
