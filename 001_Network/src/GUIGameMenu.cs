/*
 * Holds the shared logic of the in-game menu: whether the player may stand up from the table or
 * quit it, and the actions for both. Update polls both checks every frame and calls the matching
 * callback only when a result flips, so derived menus can refresh their buttons when that happens.
 */
using UnityEngine;
using Network;
using Network.Packets;

[AddComponentMenu("GUI/Scripts/GameMenu")]
public class GUIGameMenu : UINode
{
    protected Roulette m_Roulette                       = null;
    protected System.Action m_OnCanStandUpStateChanged  = null;
    protected System.Action m_OnCanQuitStateChanged     = null;
    
    private bool m_PrevCanStandUp   = false;
    private bool m_PrevCanQuit      = false;

    void Update()
    {
        // The cached flags start false, so the first frame on which a check is true also fires its
        // callback.
        if (m_PrevCanStandUp != CanStandUp())
        {
            m_PrevCanStandUp = !m_PrevCanStandUp;
            if (m_OnCanStandUpStateChanged != null)
                m_OnCanStandUpStateChanged();
        }
        
        if (m_PrevCanQuit != CanQuit())
        {
            m_PrevCanQuit = !m_PrevCanQuit;
            if (m_OnCanQuitStateChanged != null)
                m_OnCanQuitStateChanged();
        }
    }
    
    protected void Quit()
    {
        if (!CanQuit())
            return;
        
        if (!m_Roulette.TutorialMode)
            m_Roulette.QuitToMenu(true, ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.Session != null && !m_Roulette.Session.Spectate,
                                  "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT", null, true);
    }
    
    protected void StandUp()
    {
        if (!CanStandUp())
            return;
        
        UIProcessing.Instantiate();
        // SwitchToSpectate hides the processing indicator shown above. The first two callbacks,
        // including the one that receives an error, pass true; the third passes false.
        GameClient.instance.Send(new Standup(m_Roulette.Session.Table.ID, 
                                             () => SwitchToSpectate(true), 
                                             _Error  => SwitchToSpectate(true), 
                                             () => SwitchToSpectate(false)));
    }
    
    private void SwitchToSpectate(bool _Success)
    {
        UIProcessing.DestroyInstance();
        
        if (_Success)
            m_Roulette.SwitchToSpectate();
    }
    
    protected bool CanStandUp()
    {
        // Standing up needs a seated player: no tutorial, a session that exists, not spectating,
        // and not a single session.
        return ExtensionUINode.IsNotNULL(m_Roulette) && 
               !m_Roulette.TutorialMode && 
               m_Roulette.Session != null && 
               !m_Roulette.Session.Spectate && 
               !m_Roulette.Session.IsSingle;
    }
    
    protected bool CanQuit()
    {
        return ExtensionUINode.IsNotNULL(m_Roulette) && !m_Roulette.TutorialMode;
    }
}
