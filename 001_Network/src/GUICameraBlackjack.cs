/*
 * Table camera that switches views by sending named states to the table animator, and moves its
 * child AudioListener along local z to match the view. Init must run before any other call.
 * ShowPlace and ShowBet build the state name from a prefix and the place index; for example, place
 * 2 with _ShowHand gives "TablePlace2". Enum.Parse throws if no state has that name.
 */
using System;
using UnityEngine;

public class GUICameraBlackjack : GUICamera
{
    private Blackjack m_Blackjack;
    
    /// <summary>
    /// Local z positions for the listener in the table, bet and spectate views.
    /// </summary>
    [SerializeField]
    private float m_TablePosition;
    
    [SerializeField]
    private float m_BetPosition;
    
    [SerializeField]
    private float m_SpectatePosition;
    
    private AudioListener m_Listener;

    /// <summary>
    /// True while a hand or bet close-up is shown.
    /// </summary>
    public bool CameraZoomed { get; private set; }

    public void Init(Blackjack _table)
    {
        m_Blackjack = _table;
        m_Listener = GetComponentInChildren<AudioListener>();
    }


    public void ShowPlace(int _Place, bool _ShowHand = false)
    {
        SetListenerTo(_ShowHand ? m_BetPosition : m_TablePosition);
        CameraZoomed = _ShowHand;
        
        if (_ShowHand)
        {
            m_Blackjack.TableAnimator.GotoState((TableSetupAnimator.TableState)Enum.Parse(typeof(TableSetupAnimator.TableState), "TablePlace"+_Place));
        }
        else
        {
            m_Blackjack.TableAnimator.GotoState((TableSetupAnimator.TableState)Enum.Parse(typeof(TableSetupAnimator.TableState), "Place"+_Place));
        }
    }
    
    /// <summary>
    /// Unlike ShowPlace, this leaves the listener where it is.
    /// </summary>
    public void ShowBet(int _Place, bool _Start)
    {
        CameraZoomed = _Start;
        if (_Start)
        {
            m_Blackjack.TableAnimator.GotoState((TableSetupAnimator.TableState)Enum.Parse(typeof(TableSetupAnimator.TableState), "BetPlace"+_Place));
        }
        else
        {
            m_Blackjack.TableAnimator.GotoState((TableSetupAnimator.TableState)Enum.Parse(typeof(TableSetupAnimator.TableState), "Place" + _Place));
        }
    }

    public void Spectate()
    {
        SetListenerTo(m_SpectatePosition);
        
        m_Blackjack.TableAnimator.GotoState(TableSetupAnimator.TableState.Spectate);
    }

    private void SetListenerTo(float _Z)
    {
        // Only z changes; the listener keeps its local x and y.
        var lpos = m_Listener.transform.localPosition;
        lpos.z = _Z;
        m_Listener.transform.localPosition = lpos;
    }
}
