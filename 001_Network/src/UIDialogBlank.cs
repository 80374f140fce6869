/*
 * Full-screen overlay kept as one shared instance. On awake it registers itself as a render group
 * over the whole viewport, survives scene loads, clears hot and focus control, and adds a black
 * background. It consumes input, two-finger, scroll and touch-up events, and a touch-up removes
 * it. When destroyed it unregisters, clears the hot control and invokes the callback stored by
 * Instantiate.
 */
using System;
using UnityEngine;

/// <summary>
/// Blank view component.
/// </summary>
[AddComponentMenu("UI/Windows/BlankDialog")]
public class UIDialogBlank : UINode
{
    #region Public properties

    #region Instantiation

    /// <summary>
    /// The single instance of this dialog.
    /// </summary>
    private static UIDialogBlank m_Instance = null;

    #endregion
    #region Override properties

    /// <summary>
    /// The extra event types are what OnProcessEvent consumes, so they must be listed here to reach
    /// it.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get
        {
            return base.SupportEvents | UIEventType.Input |
                                        UIEventType.TwoFingerTap |
                                        UIEventType.TwoFingerSwipe |
                                        UIEventType.Scroll |
                                        UIEventType.TouchUp;
        }
    }

    #endregion
    #endregion

    #region Internal properties

    private Action m_Callback;

    #endregion
    #region Override methods

    protected override void DoAwake ()
    {
        base.DoAwake ();

        UIRender.RegisterGroup ( this, UICamera.viewPort, UIPriority.Processing );

        DontDestroyOnLoad ( this );

        ResetHotControlAndFocusControl ();

        UIBlackScreen.Create ( this, "background", UICamera.viewPort );
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        UIRender.UnregisterGroup(this);
        // Clearing the hot control stops any control from keeping input capture after the overlay
        // is gone.
        UIRender.HotControl = 0;

        if ( m_Callback != null )
        {
            m_Callback.Invoke ();
        }
    }

    public override void OnProcessEvent ( UIEvent _Event )
    {
        base.OnProcessEvent ( _Event );

        // Hiding dialog
        if ( _Event.Type == UIEventType.TouchUp )
        {
            // A touch-up removes the overlay. The check below still marks the event as used.
            Remove ( -1 );
        }

        // Using event
        if ( _Event.Type == UIEventType.Input ||
             _Event.Type == UIEventType.TwoFingerTap ||
             _Event.Type == UIEventType.TwoFingerSwipe ||
             _Event.Type == UIEventType.Scroll ||
             _Event.Type == UIEventType.TouchUp )
        {
            UseEvent ( _Event );
        }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Creates a new blank view.
    /// </summary>
    /// <param name="_Callback">Delegate invoked when the view is destroyed.</param>
    public static void Instantiate ( Action _Callback )
    {
        // A live instance is reused. Repeated calls only replace the callback, so an earlier
        // callback is dropped without being invoked.
        if ( ExtensionUINode.IsNULL ( m_Instance ) )
        {
            m_Instance = Utility.CreateObject<UIDialogBlank> ( null, "BlankDialog" );
        }

        m_Instance.m_Callback = _Callback;
    }

    /// <summary>
    /// Destroy the instance of this dialog.
    /// </summary>
    public static void DestroyInstance()
    {
        if ( ExtensionUINode.IsNotNULL ( m_Instance ) )
        {
            m_Instance.Remove ( -1 );
        }
    }

    #endregion
}
