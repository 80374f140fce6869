/*
 * Builds a fixed-layout dialog with a caption, a value line, body text, an OK button, an optional
 * action button and a help button. All three buttons close through the same _Close callback. The
 * action button runs _Action first, and the help button closes before opening the store's terms
 * page. The short Create overload passes no action and keeps OK visible.
 */
using UnityEngine;

using System;

public class UIGeneralTransaction : UINode
{
    static public UIGeneralTransaction Create(UINode _Group, Rect _Rect, string _Caption, string _Text, string _Value, Action _Close)
    {
        UIGeneralTransaction node = UITools.CreateObject<UIGeneralTransaction>(_Group, "UIGeneralTransaction");
        // Passing no action sends the layout into the single centered button branch.
        node.Create(_Rect, _Caption, _Text, _Value, string.Empty, null, _Close, false);
        return node;
    }

    static public UIGeneralTransaction Create(UINode _Group, Rect _Rect, string _Caption, string _Text, string _Value, string _ActionButtonText, Action _Action, Action _Close, bool _HideOkButton = false)
    {
        UIGeneralTransaction node = UITools.CreateObject<UIGeneralTransaction>(_Group, "UIGeneralTransaction");
        node.Create(_Rect, _Caption, _Text, _Value, _ActionButtonText, _Action, _Close, _HideOkButton);
        return node;
    }

    void Create(Rect _Rect, string _Caption, string _Text, string _Value, string _ActionButtonText, Action _Action, Action _Close, bool _HideOkButton)
    {
        base.Create(_Rect);

        Rect rectCaption = new Rect(128, 10, 340, 52);
        Rect rectValue = new Rect(23, 75, 550, 95);
        Rect rectText = new Rect(8, 180, 580, 80);

        Rect okRect = new Rect(0, 0, 0, 0);
        Rect actionRect = new Rect(0, 0, 0, 0);

        UILabel.Create(this, "caption", rectCaption, _Caption, UIRender.GetStyle("general_transaction_caption"));
        UILabel.Create(this, "value", rectValue, _Value, UIRender.GetStyle("general_transaction_value"));

        //Figure out needed buttons
        if (_Action == null || _HideOkButton)
        {
            //If there is only one button, it is centered
            Rect rect = new Rect(160, 270, 257, 67);
            // Both rects share the centered slot because at most one button uses it. With an
            // action and a hidden OK, the action button is centered. With no action and a hidden
            // OK, only the help button appears.
            okRect = rect;
            actionRect = rect;
        }
        else
        {
            //If there is action, Ok button is on the left
            Rect rect1 = new Rect(23, 270, 257, 67);
            Rect rect2 = new Rect(313, 270, 257, 67);

            okRect = rect1;
            actionRect = rect2;
        }

        UIText.Create(this, "text", rectText, _Text, UIRender.GetStyle("general_transaction_text"));

        if (_Action != null)
        {
            // The label is built inside the button's own group with the caption style and covers
            // the whole button area.
            UIButton.Create(this, "actionButton", actionRect, true, true, false, string.Empty, (_Group) =>
            {
                Rect rc = _Group.RectInLCS;
                UIText.Create(_Group, "action", rc, _ActionButtonText, UIRender.GetStyle("general_transaction_caption"));
            }, UIRender.GetStyle("general_transaction_button"), () =>
            {
                if (_Action != null)
                    _Action();

                if (_Close != null)
                    _Close();
            }, UIButtonHoverModificator.AppearingEffect);
        }

        if (_HideOkButton == false)
        {
            UIButton.Create(this, "okButton", okRect, true, true, false, string.Empty, (_Group) =>
            {
                Rect rc = _Group.RectInLCS;
                UIText.Create(_Group, "ok", rc, Language.Get("GENERAL_OK"), UIRender.GetStyle("general_transaction_caption"));
            }, UIRender.GetStyle("general_transaction_button"), () =>
            {
                if (_Close != null)
                    _Close();
            }, UIButtonHoverModificator.AppearingEffect);
        }

        // A 38-unit square placed 4 units in from the dialog's bottom-left corner.
        UIButton.Create(this, "button_help", new Rect(RectInLCS.x + 4, RectInLCS.yMax - 4 - 38, 38, 38), string.Empty, UIRender.GetStyle("dialog_lottery_help"), () =>
        {
            if (_Close != null)
                _Close();

            MenuStore.Instantiate(UIStore.PageType.Terms, null, null, false);
        }, UIButtonHoverModificator.AppearingEffect);
    }
}
