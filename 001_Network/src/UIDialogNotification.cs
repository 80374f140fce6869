/*
 * Builds notification modals from a content factory. The two convenience overloads wrap a content
 * type parameter, or banner, title, text and button arguments, into a factory and hand it to the
 * core overload. The core overload places a window frame under a pivot node and lets the factory
 * fill the frame, passing it a shared close action. It then recentres the pivot on the frame's
 * final size and starts a fade-and-scale show animation. The close action runs the caller's
 * callback first and then removes the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogNotification
{ 
    public static string ID
    {
        get { return "UIDialogNotification"; }
    }
	
    /// <summary>
    /// The content comes from UIDialogNotificationContent.Create for TContent. _Return is passed on
    /// as the core overload's _Close callback.
    /// </summary>
    public static UIDialogModal Instantiate<TContent>(
        UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden,
        System.Action _ShowAction = null,
        System.Action _Return = null,
        System.Func<bool> _CanAutoHideResolver = null,
		
        UINodeObserver _Holder = null,
        UISize? _DefaultSize = null
    ) where TContent:UIDialogNotificationContent
    {
        
        Func<UINode, string, Rect, System.Action, UIDialogNotificationContent> createContent = 
            (UINode _Group, string _ID, Rect _Rect, Action _Close)
            => UIDialogNotificationContent.Create<TContent>(
                _Group,
                _ID,
                _Rect, 
                _Close);
        return Instantiate(createContent, _BehaviourType, _ShowAction, _Return, _CanAutoHideResolver, _Holder, _DefaultSize);
    }

    

    /// <summary>
    /// Wraps the banner colour, texts, inner frame builder and button factory into a
    /// default-content factory; _Return again becomes the core _Close.
    /// </summary>
    public static UIDialogModal Instantiate(
        UIDialogNotificationContent.BannerColor _BannerColor,
        string _Title,
        string _Subtitle = null,
        Func<UINode, Rect, Action, Rect> _CreateInnerFrame = null,
        Func<UINode, Rect, Rect> _CreateTexts = null,
        Func<Action, UIContentButton[]> _Buttons = null,
        UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden,
        System.Action _ShowAction = null,
        System.Action _Return = null,
        System.Func<bool> _CanAutoHideResolver = null,
		
        UINodeObserver _Holder = null,
        UISize? _DefaultSize = null
    )
    {
        
        Func<UINode, string, Rect, System.Action, UIDialogNotificationContent> createContent = 
            (UINode _Group, string _ID, Rect _Rect, Action _Close)
            => UIDialogNotificationDefault.Create(
                _Group,
                _ID,
                _Rect,
                _Close,
                _BannerColor,
                _Title,
                _Subtitle,
                _CreateInnerFrame,
                _CreateTexts,
                _Buttons);
        return Instantiate(createContent, _BehaviourType, _ShowAction, _Return, _CanAutoHideResolver, _Holder, _DefaultSize);
    }
	
    
    public static UIDialogModal Instantiate(
        Func<UINode, string, Rect, System.Action, UIDialogNotificationContent> _CreateContent,
        UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden,
        System.Action _ShowAction = null,
        System.Action _Close = null,
        System.Func<bool> _CanAutoHideResolver = null,
		
        UINodeObserver _Holder = null,
        UISize? _DefaultSize = null
    )
    {
        UIDialogModal dialog = null;

		Action close = () => {
			if (_Close != null)
				_Close();

			if (dialog.IsNotNULL())
				dialog.Remove();
			// Drops the captured reference once removal is done; _Close has no guard and runs on
			// every call.
			dialog = null;
		};

        dialog = UIDialogModal.Instantiate(
            UIDialogNotification.ID,
			_Holder,
            _DefaultSize!=null ? (UISize)_DefaultSize : new UISize(756, 530),
            (Rect _DialogRect) => {
                // This first rect is a placeholder that is replaced once the frame size is known.
                // The colour attribute is enabled here because AnimateShow reads it and tints
                // through it.
                UINode dialogPivot = UINode.Create(null, "dialog_pivot", new Rect(0.5f * _DialogRect.width, 0 ,_DialogRect.width, _DialogRect.height));
                dialogPivot.EnableAttribute(UIAttributeColor.ID);

                UIWindowFrame frame = UIWindowFrame.Create(
                    dialogPivot,
                    "Window_NotificationDialog",
                    dialogPivot.RectInLCS,
                    (UINode _Frame, Rect _FrameRect) => {
						if (_CreateContent != null) {
							// The content receives the shared close so it can dismiss the dialog.
							// Its rect, not the offered one, is returned to the frame; without a
							// factory the offered rect is returned unchanged.
							UIDialogNotificationContent content = _CreateContent(_Frame, "content", _FrameRect, close);
							return content.Rect;
						}

						return _FrameRect;
					},
                    close
                );

                // Centres the pivot on its origin. A 700 by 500 frame gives a rect from (-350,
                // -250) with that size, so scaling the transform in AnimateShow grows out of the
                // middle.
                dialogPivot.RectInLCS = new Rect(frame.RectInLCS.size * -0.5f, frame.RectInLCS.size);

                dialogPivot.StartCoroutine(AnimateShow(dialogPivot));

                return dialogPivot;
            },
            true,
            close,
            UIPriority.Dialog,
            _ShowAction,
            _BehaviourType,
            _CanAutoHideResolver
		);

		return dialog;
    }


    #region Helper
    /// <summary>
    /// Sets the node to a faint white tint, waits 0.1 s, then fades it to opaque over 0.3 s. The
    /// fade is started but not awaited, so it runs alongside the scale from 0.1 to 1.05 and the
    /// elastic settle to 1.0.
    /// </summary>
    static IEnumerator AnimateShow(UINode _Node)
    {
        Color startColor = new Color(1, 1, 1, 0.1f);
        UIAttributeColor attributeColor = _Node.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
        attributeColor.Value = startColor;
        yield return new WaitForSeconds(0.1f);

        _Node.StartCoroutine(Coroutines.AttributeColorLerp(
            attributeColor,
            startColor,
            new Color(1, 1, 1, 1f),
            0.3f));
        
        // 0.3 * 0.8 / 2.25 is about 0.107 s, so the overshoot is quick next to the 0.3 s settle.
        yield return _Node.StartCoroutine(Coroutines.ScaleLerp(_Node.transform, new Vector2(0.1f, 0.1f), new Vector2(1.05f, 1.05f), 0.3f*0.8f/2.25f));
		// If the node reports IsNULL after the first scale, the settle step is skipped.
		if (_Node.IsNULL())
			yield break;
        yield return _Node.StartCoroutine(Coroutines.ScaleEaseOutElastic(_Node.transform, new Vector2(1.05f, 1.05f), new Vector2(1f, 1f), 0.3f));
    }
    #endregion
}
