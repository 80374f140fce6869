// Class represents an notification
using System;
using UnityEngine;

public abstract class UINotification : UINode
{
    /// <summary>
    /// These flags are set only by ApplyStyle and read by the Create*Container methods, so
    /// ApplyStyle must run first or no container is made.
    /// </summary>
    public bool HasIcon { get; private set; }
    public bool HasContent { get; private set; }
    public bool HasControl { get; private set; }
	
	public abstract UIStyle TitleStyle { get; }
    public abstract UIStyle TextStyle { get; }    
    public abstract UIStyle ButtonAcceptStyle { get; }    
    public abstract UIStyle ButtonDeclineStyle { get; }
    public abstract UIStyle ButtonDisabledStyle { get; }
	
    /// <summary>
    /// Stays null unless CreateIconContainer runs while HasIcon is true; the content and control
    /// containers follow the same rule with their own flags.
    /// </summary>
    public UINode IconContainer { get; private set; }
    public UINode ContentContainer { get; private set; }
    public UINode ControlContainer { get; private set; }
    
    public abstract UnityEngine.Rect IconRect { get; }
    public abstract UnityEngine.Rect ContentRect { get; }
    public abstract UnityEngine.Rect ControlRect { get; }
    
    // methods
    
    public virtual void Notify()
    {}
    
    /// <summary>
    /// Close is empty by default, like Notify above, so a subclass must override it for closing to
    /// do anything.
    /// </summary>
    public virtual void Close()
    {}    
    
    protected abstract UnityEngine.Rect IconContainerRect { get; }
    protected abstract UnityEngine.Rect ContentContainerRect { get; }
    protected abstract UnityEngine.Rect ControlContainerRect { get; }

    protected void CreateIconContainer()
    {
        if(HasIcon)
        {
            IconContainer = Create(this,"icon_container",IconContainerRect,false);
        }
    }
    protected void CreateContentContainer()
    {
        if(HasContent)
        {
            ContentContainer = Create(this,"content_container",ContentContainerRect,false);
        }
    }
    protected void CreateControlContainer()
    {
        if(HasControl)
        {
            ControlContainer = Create(this,"control_container",ControlContainerRect,false);
        }
    }
    
    protected void ApplyStyle(NotificationStyle _Style)
    {
        // A flag is true only when every bit of that style value is set. For example, Icon |
        // Control makes HasIcon and HasControl true and HasContent false.
        HasIcon    = (_Style & NotificationStyle.Icon) == NotificationStyle.Icon;
        HasContent = (_Style & NotificationStyle.Content) == NotificationStyle.Content;
        HasControl = (_Style & NotificationStyle.Control) == NotificationStyle.Control;
    }
    
    /// <summary>
    /// Modifiers run in array order on this notification, so a later one sees changes made by an
    /// earlier one; null entries are skipped.
    /// </summary>
    protected void ApplyModificators(Action<UINotification>[] _Modificators)
    {
        // aplly any extends modificators
        foreach(var mod in _Modificators)
        {
            if(mod != null)
            {
                mod(this);
            }
        }    
    }
}
