/*
 * Base for menu pages in the multiview UI, and the owner of one shared popup panel for menu bar
 * items. Subclasses call OnCreateMenu, which builds the background, the foreground node and the
 * menu bar in that order, and they place their content under m_BeforeAdNode. Escape returns to the
 * main menu or, on a page with no title, tries to exit the app. TryInstantiatePanel replaces any
 * open panel: in HD the panel hangs below a menu bar button, otherwise it opens over a Table view.
 * A null result tells the caller to show a page instead.
 */
using System.Collections.Generic;

/// <summary>
/// Base class for menu page
/// </summary>
public abstract class MenuBase : MultiviewNode
{
    public UIMultiviewButton MultiviewButton { get; private set; }
    public UIButton SettingsButton { get; private set; }

    public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.Input; } }

    protected UIMenuBar m_MenuBar;
    protected UINode m_BeforeAdNode;

    /// <summary>
    /// Runs each frame and hands off to OnUpdateMenu, which subclasses override; the base version
    /// does nothing.
    /// </summary>
    private void Update()
    {
        OnUpdateMenu();
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        Create(UICamera.viewPort);
        // Unloads assets that are no longer referenced, both here and when the page is destroyed.
        UnityEngine.Resources.UnloadUnusedAssets();
        //set like button never done
        PlayerPrefsController.SetInt("LIKE_BUTTON_DONE_KEY_" + Account.instance.ID, 0);

    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        UnityEngine.Resources.UnloadUnusedAssets();
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        base.OnProcessEvent(_Event);

        if (_Event.Type == UIEventType.Input && _Event.KeyCode == UnityEngine.KeyCode.Escape)
        {
            // The base Title is empty, so a page that keeps it treats Escape as leaving the app,
            // while titled pages go back to the main menu. Either way the event is then marked as
            // used.
            if (string.IsNullOrEmpty(Title))
            {
                MenuUtils.TryExitFromApp();
            }
            else
            {
                MenuMain.Instantiate();
            }
            UseEvent(_Event);
        }
    }

    protected override void OnEnableView()
    {
        base.OnEnableView();
        // The game object's active state follows the view, so Update and OnUpdateMenu only run
        // while the view is enabled.
        gameObject.SetActive(true);
        Print.Log("Activate " + Name);
    }

    protected override void OnDisableView()
    {
        base.OnDisableView();
        gameObject.SetActive(false);
        Print.Log("Deactivate " + Name);
    }

    protected void CreateBackground()
    {
        if (AppConfig.IS_HD)
        {
            UIUtils.CreateBackground(this, UIUtils.EBackroundType.Lobby);
        }
        else
        {
            UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);
        }
    }

    protected void CreateForeground()
    {
        // Spans the page's local rect. Subclasses parent their content here, as MenuFriends does.
        m_BeforeAdNode = UINode.Create(this, "before_ad_node", RectInLCS);
    }

    protected void CreateMenuBar()
    {
        // HD pages share the UIMenuBarHD singleton. When it is missing, the buttons and the bar
        // are set to null so later null checks skip them.
        if (AppConfig.IS_HD)
        {
            if (UIMenuBarHD.instance.IsNotNULL())
            {
                MultiviewButton = UIMenuBarHD.instance.MultiviewButton;
                SettingsButton = UIMenuBarHD.instance.SettingsButton;
                m_MenuBar = UIMenuBarHD.instance;
            }
            else
            {
                MultiviewButton = null;
                SettingsButton = null;
                m_MenuBar = null;
            }
        }
        else
        {
            // In SD a page builds its own bar, except a Signals page while multiview is on; in
            // that case the three members are left unchanged.
            if (!Account.instance.EnableMultiview || MenuKind != UIMenuBar.MenuKind.Signals)
            {
                m_MenuBar = UIMenuBarSD.Create(this, MenuKind, Title);
                MultiviewButton = m_MenuBar.MultiviewButton;
                SettingsButton = m_MenuBar.SettingsButton;
            }
        }

        // The game selector opens once per account, only when there is more than one game and a
        // bar exists; the watched flag is set afterwards.
        if (AppConfig.GAMES_ID.Count > 1
            && Account.instance.CasinoGameSelectWatched == false
            && m_MenuBar.IsNotNULL())
        {
            m_MenuBar.ShowGameSelectorDialog();
            Account.instance.CasinoGameSelectWatched = true;
        }
    }

    protected virtual void OnCreateMenu()
    {
        // Pages that skip this have no m_BeforeAdNode and no menu bar members set.
        CreateBackground();
        CreateForeground();
        CreateMenuBar();
    }

    protected virtual void OnUpdateMenu()
    {
    }

    public virtual string Title { get { return string.Empty; } }

    private UnityEngine.Color SelectColorForTopBar(System.Type _MenuPageType, bool _Condition)
    {
        // Returns gray (100, 107, 121) when the condition holds on any page type other than
        // MenuMainSD, and white otherwise.
        return (_Condition && (_MenuPageType != typeof(MenuMainSD))) ? Utility.CreateColor(100, 107, 121) : UnityEngine.Color.white;
    }

    public virtual UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Other; } }

    /// <summary>
    /// A single panel shared by all menu pages; opening another one through TryInstantiatePanel
    /// removes this one first.
    /// </summary>
    private static UIDialogModal m_DialogPanel;

    protected static void RemovePanel()
    {
        if (m_DialogPanel.IsNotNULL())
        {
            m_DialogPanel.Remove(false);
        }
        m_DialogPanel = null;
    }

    /// <summary>
    /// Method of UINode creating
    /// </summary>
    /// <param name="_Rect">Rect of dialog</param>
    /// <param name="_IsDialog">True if will be created into popup dialog</param>
    /// <returns>Created node, method have to return one instance of node.</returns>
    public delegate UINode CreateContent(UnityEngine.Rect _Rect, bool _IsDialog);

    /// <summary>
    /// Method for creating dialog popup like in menu bar in HD
    /// </summary>
    /// <param name="_CreateContent">Method for crating content of dialog, example: _Rect => ProfileView.Create(null, "profile_settings", _Rect, true)</param>
    /// <param name="_MenuKind">Menu item name will be used for style and position of dialog</param>
    /// <param name="_CreateFrame">True to create redwood bg, false for using content as background</param>
    /// <param name="_DialogSize">Dialog size, default size MenuDialogModal.DEFAULT_SIZE</param>
    protected static UIDialogModal TryInstantiatePanel(
        CreateContent _CreateContent,
        UIMenuBar.MenuKind _MenuKind,
        bool _CreateFrame = true,
        UISize? _DialogSize = null)
    {
        // The previous panel is cleared even when no new one gets made, so the SD branch without a
        // Table returns null.
        RemovePanel();

        if (AppConfig.IS_HD)
        {
            UIMenuBarHD menuBarHD = UIMenuBarHD.instance;
            if (menuBarHD.IsNULL())
            {
                // Thrown when the HD bar or its button is missing; MenuFriends catches this
                // exception.
                throw new System.NullReferenceException(
                    string.Format("UIMenuBarHD.menuBar[{0}] shouldn't be null!", _MenuKind));
            }

            UINode button = menuBarHD.Buttons[_MenuKind];
            if (button.IsNULL())
            {
                throw new System.NullReferenceException(
                    string.Format("UIMenuBarHD.menuBar[{0}] shouldn't be null!", _MenuKind));
            }

            // The dialog is laid out at 1000 by 600 and shown at 0.75 scale, so it takes 750 by
            // 450 on screen.
            float dialogHeight = 600f;
            float dialogWidth = 1000f;
            float scale = 0.75f;
            float menuBarWidth = UICamera.width - dialogWidth * scale;
            float targetX = button.RectInWCS.center.x;
            // Maps the button center onto the width left over beside the scaled dialog. Example:
            // with a width of 1920, menuBarWidth is 1170, so a center of 960 gives 960 * 1170 /
            // 1920 - 10 = 575 and the dialog spans 575 to 1325. A center of 1920 gives 1160, so
            // the dialog ends at 1910.
            float x = targetX * (menuBarWidth / UICamera.width) - 10;
            UIStyle arrowStyle = UIRender.GetStyle("dialog_arrow");
            UISize arrowSize = arrowStyle.SpriteSize;
            // Coordinates are divided by scale because the panel's transform is scaled by 0.75
            // afterwards. The y offset is the bar height plus the arrow height.
            UnityEngine.Rect dialogRect = new UnityEngine.Rect(x / scale, UIMenuBarHD.ViewHeight / scale + arrowSize.height,
                dialogWidth, dialogHeight);
            m_DialogPanel = UIDialogModal.Instantiate("MENU_BAR_DIALOG", dialogRect,
                delegate (UnityEngine.Rect _DialogRect)
                {
                    if (_CreateFrame)
                    {
                        UINode dialogNode = UINode.Create(null, "data", new UnityEngine.Rect(0, 0, 0, 0));
                        // The frame is 15 units taller than the dialog rect. The content is built
                        // inside the frame's rect and linked as its child.
                        UIWindowFrame.Create(dialogNode, "window_dialog",
                            new UnityEngine.Rect(_DialogRect.x, _DialogRect.y, _DialogRect.width, _DialogRect.height + 15.0f),
                            delegate (UINode _Frame, UnityEngine.Rect _FrameRect)
                            {
                                UINode gameContent = _CreateContent(_FrameRect, false);
                                _Frame.LinkChild(gameContent);
                                return gameContent.Rect;
                            }, null, new UnityEngine.RectOffset(0, 0, 9, 0), false);

                        // The arrow is centred on the button's x and fills the strip from one
                        // arrow height before _DialogRect.yMin up to yMin.
                        UIImage.Create(dialogNode, "dialog_arrow",
                            UnityEngine.Rect.MinMaxRect(targetX / scale - arrowSize.width / 2, _DialogRect.yMin - arrowSize.height,
                                targetX / scale + arrowSize.width / 2, _DialogRect.yMin), arrowStyle);
                        dialogNode.ApplyBoundChildRectToSelf();

                        return dialogNode;
                    }
                    else
                    {
                        // Without a frame the content itself is the dialog. In HD the content is
                        // always told it is not in a popup.
                        return _CreateContent(_DialogRect, false);
                    }
                },
                UIDialogModal.PropertyFlag.HideIfClickedOut,
                UIDialog.BehaviourType.Nothing,
                UIPriority.MenuPanel);

            m_DialogPanel.transform.localScale = new UnityEngine.Vector3(scale, scale, 1);

            m_DialogPanel.EnableAttribute(UIAttributeMoving.ID, true);
        }
        else
        {
            // SD shows a panel only over a Table view with multiview off and content given;
            // otherwise m_DialogPanel stays null.
            if (MultiviewManager.instance.CurrentView is Table && !Account.instance.EnableMultiview
                && _CreateContent != null)
            {
                m_DialogPanel = UIDialogModal.Instantiate("MENU_BAR_DIALOG",
                    MultiviewManager.instance.CurrentView as Table,
                    _DialogSize.HasValue ? _DialogSize.Value : UIDialogModal.DEFAULT_SIZE,
                    delegate (UnityEngine.Rect _Rect) { return _CreateContent(_Rect, true); },
                    true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.HideIfHidden);
            }
        }
        return m_DialogPanel;
    }
}
