/*
 * Builds the SD game menu as a popup with a frame and four equal rows: stand up, invite, settings
 * and leave, split by thin separator images. Only one menu exists at a time, and a new Instantiate
 * removes the old one. Every frame, the stand-up, invite and leave buttons take their style state
 * and Condition from the session and the base class checks. A touch-up outside the menu closes it
 * at the end of the frame. The stand-up, invite and settings rows also remove the menu after they
 * act.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GUI/Scripts/GameMenuSD")]
public class GUIGameMenuSD : GUIGameMenu
{
    private static GUIGameMenuSD instance = null;
    
    public static GUIGameMenuSD Instantiate(Rect _Rect, Roulette _Roulette)
    {
        // Uses Unity's bool check on the component; an existing menu is removed before the static
        // reference is replaced.
        if (instance)
            instance.Remove(-1.0f);
        instance = UITools.CreateObject<GUIGameMenuSD>(_Roulette.UIRootForMenu, "game_menu");
        instance.Create(_Rect, _Roulette);
        
        return instance;
    }
    
    /// <summary>
    /// Touch-up is added to the supported events, so OnProcessEvent can close the menu on release.
    /// </summary>
    public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.TouchUp; } }
    
    private UIButton m_StandupButton = null;
    private UIButton m_InviteButton  = null;
    private UIButton m_QuitButton    = null;
    
    void Update()
    {
        UpdateButtonsStates();
    }
    
    public override void OnProcessEvent(UIEvent _Event)
    {
        if (_Event.Type == UIEventType.TouchUp)
        {
            // Removal waits for the end of the frame through the coroutine, instead of happening
            // while this event is still being handled.
            if (!RectInWCS.Contains(_Event.Position))
                StartCoroutine(RemoveOnNextFrame());
        }
        
        base.OnProcessEvent(_Event);
    }
    
    private void Create(Rect _Rect, Roulette _Roulette)
    {
        // The base Create(Rect) runs first, so RectInLCS is valid for the layout below; the
        // roulette is set before UpdateButtonsStates reads it.
        Create(_Rect);
        m_Roulette = _Roulette;
        
        OptimizeStrategy = UIOptimizeStrategy.Parallel;
        
        UIUtils.CreateDialogFrame(this, "frame", RectInLCS);
        
        // Each row takes a quarter of the height: at 200 units the rows are 50 high, and the
        // 4-unit separators sit at y 48, 98 and 148, centered on the row boundaries.
        float buttonHeight = RectInLCS.height / 4;
        
        UINode contentGroup = UINode.Create(this, "content", RectInLCS);
        contentGroup.OptimizeStrategy   = UIOptimizeStrategy.Parallel;
        contentGroup.HasMeshes          = true;
        
        m_StandupButton = UIButton.Create(contentGroup, "button_standup", 
                                                new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, buttonHeight), 
                                                Language.Get("GAME_MENU_STANDUP", false, null), 
                                                UIRender.GetStyle("game_menu_button_active"),
                                                new System.Action(() => StandUpAndRemove()), 
                                                UIButtonHoverModificator.AppearingEffect);
         
        UIImage.Create(contentGroup, "separator_1", new Rect(RectInLCS.x, RectInLCS.y + buttonHeight - 2, RectInLCS.width, 4), 
                                                         UIRender.GetStyle("game_menu_separator"));
                                                        
        m_InviteButton = UIButton.Create(contentGroup, "button_invite", 
                                                new Rect(RectInLCS.x, RectInLCS.y + buttonHeight, RectInLCS.width, buttonHeight),
                                                Language.Get("GAME_MENU_INVITE", false, null),
                                                UIRender.GetStyle("game_menu_button_active"),
                                                new System.Action(() => { UIDialogTableInvite.Instantiate(m_Roulette); Remove(-1); }), 
                                                UIButtonHoverModificator.AppearingEffect);                                                    
                                                        
        UIImage.Create(contentGroup, "separator_2", new Rect(RectInLCS.x, RectInLCS.y + buttonHeight * 2 - 2, RectInLCS.width, 4), 
                                                        UIRender.GetStyle("game_menu_separator"));
                                                        
        UIButton settingsButton = UIButton.Create(contentGroup, ".button_settings", 
                                                new Rect(RectInLCS.x, RectInLCS.y + buttonHeight * 2, RectInLCS.width, buttonHeight),
                                                Language.Get("GAME_MENU_SETTINGS", false, null),
                                                UIRender.GetStyle("game_menu_button_active"),
                                                new System.Action(() => { MenuSettings.Instantiate(false); Remove(-1); }), 
                                                UIButtonHoverModificator.AppearingEffect);
        // Settings has no check: it is made active once here, and UpdateButtonsStates never
        // changes it.
        settingsButton.State = UIStyleStateType.Active;
        
        UIImage.Create(contentGroup, "separator_3", new Rect(RectInLCS.x, RectInLCS.y + buttonHeight * 3 - 2, RectInLCS.width, 4), 
                                                        UIRender.GetStyle("game_menu_separator"));
        
        m_QuitButton    = UIButton.Create(contentGroup, "button_leave",  
                                                new Rect(RectInLCS.x, RectInLCS.y + buttonHeight * 3, RectInLCS.width, buttonHeight),
                                                Language.Get("GAME_MENU_LEAVE", false, null),
                                                UIRender.GetStyle("game_menu_button_active"),
                                                new System.Action(() => Quit()), 
                                                UIButtonHoverModificator.AppearingEffect);
        m_QuitButton.State = UIStyleStateType.Active;
        
        UpdateButtonsStates();
    }
    
    private void UpdateButtonsStates()
    {
        if (ExtensionUINode.IsNotNULL(m_InviteButton))
        {
            // Invite is allowed only when the session is not single; Session is read without a
            // null check, so it must exist whenever this runs.
            bool condition = m_Roulette.Session.IsSingle;
            m_InviteButton.State = !condition ? UIStyleStateType.Active : UIStyleStateType.Disabled;
            m_InviteButton.Condition = !condition;
        }
        
        if (ExtensionUINode.IsNotNULL(m_StandupButton))
        {
            bool condition = CanStandUp();
            // The style state and Condition are both set from the same check result.
            m_StandupButton.State = condition ? UIStyleStateType.Active : UIStyleStateType.Disabled;
            m_StandupButton.Condition = condition;
        }
        
        if (ExtensionUINode.IsNotNULL(m_QuitButton))
        {
            bool condition = CanQuit();
            m_QuitButton.State = condition ? UIStyleStateType.Active : UIStyleStateType.Disabled;
            m_QuitButton.Condition = condition;
        }
    }
    
    private void SwitchToSpectate(bool _Success)
    {
        UIProcessing.DestroyInstance();
        if (_Success) {
            m_Roulette.Session.Spectate = true;
            if (m_Roulette.TableAnimation != null)
                m_Roulette.TableAnimation.Init();
        }
    }
    
    private IEnumerator RemoveOnNextFrame()
    {
        yield return new WaitForEndOfFrame();
        Remove(-1.0f);
    }
    
    /// <summary>
    /// StandUp may return without sending when standing up is not allowed, but the menu is removed
    /// either way, without waiting for the server's reply.
    /// </summary>
    private void StandUpAndRemove()
    {
        StandUp();
        Remove(-1.0f);
    }
}
