using System;
using UnityEngine;

/// <summary>
/// Helpers of the menu pages: make a page and attach it to a slot, test for tables, leave the game.
/// </summary>
public static class MenuUtils
{
	/// <summary>The slot the standard pages open in.</summary>
	public const MultiviewSlot STANDART_PAGES_VIEW = MultiviewSlot.TopLeft;

	/// <summary>The name of a view of that type in that slot.</summary>
	public static string CreateViewName(MultiviewSlot _Slot, Type _Type)
	{
		return (_Type == null ? "View" : _Type.Name) + "_" + _Slot;
	}

	/// <summary>Makes the page and attaches it to the slot (shown when _Switch).</summary>
	public static T CreateAndAttachView<T>(MultiviewSlot _Slot, bool _Switch = true) where T : MultiviewNode
	{
		T view = UITools.CreateObject<T>(null, CreateViewName(_Slot, typeof(T)));
		if (view.RectInLCS.width == 0f && view.RectInLCS.height == 0f) view.Create(UICamera.viewPort);
		AttachView(_Slot, view, _Switch);
		return view;
	}

	/// <summary>Attaches the view to the slot (shown when _Switch).</summary>
	public static void AttachView(MultiviewSlot _Slot, MultiviewNode _View, bool _Switch = true)
	{
		MultiviewManager.instance.AttachViewToSlot(_Slot, _View);
		if (_Switch) MultiviewManager.instance.SwitchToView(_Slot);
	}

	/// <summary>Removes every view and attaches a new page of that type to the slot, shown.</summary>
	public static T DetachAllAndAttachNew<T>(MultiviewSlot _Slot) where T : MultiviewNode
	{
		foreach (MultiviewNode view in MultiviewManager.instance.Views)
		{
			MultiviewSlot? slot = MultiviewManager.instance.GetSlotByView(view);
			if (slot.HasValue) MultiviewManager.instance.DetachViewFromSlot(slot.Value);
			view.Remove();
		}
		return CreateAndAttachView<T>(_Slot, true);
	}

	/// <summary>The view is a table (of any game).</summary>
	public static bool IsTable(MultiviewNode _View)
	{
		if (_View.IsNULL()) return false;
		for (Type t = _View.GetType(); t != null; t = t.BaseType)
		{
			if (t.Name == "Table") return true;
		}
		return false;
	}

	/// <summary>Asks to leave the application (the back key on the main page).</summary>
	public static void TryExitFromApp()
	{
		UIDialogModal.Instantiate("exit_app", new UISize(740f, 100f), delegate(Rect _Rect)
		{
			UINode node = UINode.Create(null, "exit_app_content", _Rect);
			_Rect = node.RectInLCS;
			UIText.Create(node, "text", _Rect, "Quit?", UIRender.GetStyle("dialog_message"));
			UIButton.Create(node, "button_yes", new Rect(_Rect.x, _Rect.yMax - 50f, _Rect.width * 0.5f, 50f), "Yes", UIContentButton.ButtonType.Positive.ToStyle(), Application.Quit);
			UIButton.Create(node, "button_no", new Rect(_Rect.center.x, _Rect.yMax - 50f, _Rect.width * 0.5f, 50f), "No", UIContentButton.ButtonType.Neutral.ToStyle(), delegate
			{
				UIDialogModal dialog = UIDialogModal.Find("exit_app");
				if (dialog.IsNotNULL()) dialog.Remove(false);
			});
			return node;
		});
	}

	/// <summary>Leaves the game for the login screen (the sign in / sign out buttons): the account is logged out first.</summary>
	public static void TryExitFromGame()
	{
		MenuLogin.Instantiate(true, false);
	}
}
