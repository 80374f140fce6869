/*
 * Shows a blocking "unable to connect" screen made of two parts: an input-catching node registered
 * over the whole viewport at infinite priority, and a modal dialog with a single retry button. The
 * node handles Escape by calling the escape callback. The retry button removes both the node and
 * the dialog before calling the retry callback. The two parts share nothing but the captured
 * controller and dialog variables, so each must be removed explicitly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogDisconnected : UINode {
	
	public static void Instantiate(Action _retry, Action _escape)
	{
		var controller = UITools.CreateObject<UIDialogDisconnected>(null, "UNABLE_TO_CONNECT");
		UIRender.RegisterGroup(controller, UICamera.viewPort, UIPriority.Infinity);
		controller.Create(UICamera.viewPort, _escape);
		
		// Declared before assignment so the frame and button delegates can capture the variable.
		UIDialogModal dialog = null;
		dialog = UIDialogModal.Instantiate("dialog", new UISize(700.0f, 100.0f), delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(dialog, "window", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
			{
				var content = UITextPage.Create(
					_Frame,
					"text_page",
					_FrameRect,
					UIContentStyle.Modal,
					Language.Get("UNABLE_TO_CONNECT_TITLE"),
					Language.Get("CONNECTION_ATTEMPT_FAILED"),
					new[]
					{
						new UIContentButton
						{
							Text = Language.Get("DIALOG_RETRY_BUTTON"),
							Delegate = delegate
							{
                                // Both the node and the dialog are removed before _retry runs, so
                                // nothing _retry shows is torn down with them.
                                controller.Remove(-1.0f);
                                dialog.Remove();
								_retry();
							}
						}
					});

				return content.Rect;
			}, null);
		}, false, null, UIPriority.Infinity, UIDialog.BehaviourType.Nothing);
	}

	public override UIEventType SupportEvents
	{
		get
		{
			// Input is added to the base flags so OnProcessEvent receives key events.
			return base.SupportEvents | UIEventType.Input;
		}
	}

	private void Create(Rect _rect, Action _escape){
		base.Create(_rect);
		m_Escape = _escape;
	}

	public override void OnProcessEvent(UIEvent _Event) {
		if (_Event.Type == UIEventType.Input)
		{
			// Escape is consumed even when no escape callback was given; every event, consumed or
			// not, still reaches base.OnProcessEvent.
			if (_Event.KeyCode == KeyCode.Escape)
			{
				if (m_Escape != null) {
					m_Escape();
				}
				UseEvent(_Event);
			}
		}
		
		base.OnProcessEvent(_Event);
	}

	private Action m_Escape;
}
