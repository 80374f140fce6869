/*
 * Keeps a single scene-wide manager that builds notifications and shows queued modal ones one at a
 * time. Modal notifications are created with this node as their group and put in a first-in,
 * first-out queue. Each frame, Update promotes the next queued one once no notification is active.
 * Log notifications skip the queue entirely.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/NotificationManager")]
public class NotificationManager : UINode {
	
	//----------------------------------------------------------------------------------------------------------------------------------------
	//	statics
	//----------------------------------------------------------------------------------------------------------------------------------------
	public static NotificationManager instance;
	
	//----------------------------------------------------------------------------------------------------------------------------------------
	//	private parts
	//----------------------------------------------------------------------------------------------------------------------------------------
	private UINotification m_ActiveNotification;
	/// <summary>
	/// Modal notifications wait here in creation order until Update finds no active notification.
	/// </summary>
	private Queue<UINotification> m_PendingNotifications = new Queue<UINotification>();
	
	/// <summary>
	/// The static constructor runs once before the type is first used; DoAwake then stores the live
	/// component in instance.
	/// </summary>
	static NotificationManager(){ PluginUtility.CreateSinglton<NotificationManager>(); }
	protected override void DoAwake(){ instance = this; base.DoAwake(); }
	/// <summary>
	/// Instance is cleared after the base teardown, so later callers see null instead of a
	/// destroyed manager.
	/// </summary>
	protected override void DoDestroy(){ base.DoDestroy(); instance = null; }
	
	//----------------------------------------------------------------------------------------------------------------------------------------
	
	public	 void						Init		() { UIRender.RegisterGroup(this, new Rect(0, 0, UICamera.width, 200), UIPriority.Popup ); }
	/// <summary>
	/// The queue is cleared first so nothing pending can be promoted; the active notification is
	/// removed only if one exists.
	/// </summary>
	public	 void						Reset		() { m_PendingNotifications.Clear(); if( m_ActiveNotification.IsNotNULL() ) { m_ActiveNotification.Remove(); } }
	
	//----------------------------------------------------------------------------------------------------------------------------------------
	// LOG Notification
	//----------------------------------------------------------------------------------------------------------------------------------------
	public	 UINotification				CreateLogNotification	(UINode _Group, Rect _Rect, NotificationStyle _Style, DateTime _Date, params Action<UINotification> [] _Modificators)
	{
		// Log notifications go straight into the caller's group and are never queued, so Update
		// never manages them.
		return UINotificationLog.Create(_Group, _Rect, _Date, _Style, _Modificators);
	}
	
	//----------------------------------------------------------------------------------------------------------------------------------------
	// MODAL Notification
	//----------------------------------------------------------------------------------------------------------------------------------------
	public	 UINotification				CreateModalNotificaiton	(NotificationStyle _Style, params Action<UINotification> [] _Modificators)
	{
		// Defaults are a 150x104 minimum size, a 450x200 maximum size and a lifetime of 5.
		UINotificationModal notification = UINotificationModal.Create(this, new UISize(150,104), new UISize(450,200), _Style, 5f, _Modificators);
		m_PendingNotifications.Enqueue(notification);
		return notification;
	}
	
	public	 UINotification				CreateModalNotificaiton	(NotificationStyle _Style, UISize _MinSize, UISize _MaxSize, float _LifeTime, params Action<UINotification> [] _Modificators)
	{
		UINotificationModal notification = UINotificationModal.Create(this, _MinSize, _MaxSize, _Style, _LifeTime, _Modificators);
		m_PendingNotifications.Enqueue(notification);
		return notification;
	}
	
	//----------------------------------------------------------------------------------------------------------------------------------------
	
	private void Update()
	{
		// If three modals are created in one frame, the next Update shows only the first; the
		// other two wait until the active slot is null again.
		if(m_ActiveNotification.IsNULL() && m_PendingNotifications.Count > 0 )
		{
			m_ActiveNotification = m_PendingNotifications.Dequeue();
			m_ActiveNotification.Notify();
		}
	}
}
