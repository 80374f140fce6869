/*
 * Shows the daily quests either as a modal dialog or, if no dialog is returned, as a view in the
 * top-left multiview slot. Static fields hold the single dialog and the single view, so later
 * calls replace the dialog and reuse the view. Preload goes through the same path and passes its
 * flag to Create.
 */
using System;
using UnityEngine;

public class MenuQuests : MenuBase 
{
	private static UIDialogModal m_DialogInstance;
	private static MenuQuests m_MenuInstance;
	
	public static void Preload()
	{
		Instantiate(true);
	}
	
	public static void Instantiate(bool _Preload = false)
	{
		DestroyDialog();
        			
		// The closure reads the static field when it runs, so it removes whichever dialog is
		// current at that moment.
		System.Action close = () => {
			if(m_DialogInstance.IsNotNULL())
				m_DialogInstance.Remove();
		};
		
		CreateContent createPageView = (_DialogRect, _IsDialog) => {
			return UIDailyQuests.Create(null, "quests", _DialogRect, close);
		};

		try 
		{
			// A null result means the dialog could not be made, and the quests go to the multiview
			// instead.
			m_DialogInstance = TryInstantiatePanel(createPageView, UIMenuBar.MenuKind.Quests);
		
			// On the fly resize, push it to the other views
			if(m_DialogInstance.IsNULL())
			{
				// See if there is an instance already instantiated in the other views 
				if(m_MenuInstance.IsNULL())
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuQuests>(MultiviewSlot.TopLeft);
					m_MenuInstance.Create(_Preload);	
				}
				else
				{
					// The existing view is reattached without a second Create.
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance);
				}
			}
		}
		catch(NullReferenceException e) 
		{ 
			Print.LogException(e);
		}
	}
	
	public static bool HasDialog()
	{
		return m_DialogInstance.IsNotNULL();
	}
	
	public static void DestroyDialog()
	{
		// Close the dialog quest
		if(m_DialogInstance.IsNotNULL())
			m_DialogInstance.Remove();
	}
	
	public static void DestroyInstance()
	{
		if(m_MenuInstance.IsNotNULL())
			m_MenuInstance.Remove();
	}
	
	public override string Title { get { return Language.Get("DAILY_QUESTS_TITLE"); }}
	public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Quests; }}
	

	private void Create(bool _Preload)
	{
        base.OnCreateMenu();


		// The content fills m_BeforeAdNode, and closing it calls MenuMain.Instantiate.
		UIDailyQuests.Create(m_BeforeAdNode, "quests", new Rect(0f, 0f, m_BeforeAdNode.RectInLCS.width, m_BeforeAdNode.RectInLCS.height), MenuMain.Instantiate);
	}
}
