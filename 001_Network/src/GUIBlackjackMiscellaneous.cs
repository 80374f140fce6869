/*
 * Owns the blackjack table's overlay nodes and floating labels: per-seat, per-hand stack value
 * balloons, insurance value balloons, the insurance and next-round balloons, and the bet-zone
 * glow. Instantiate creates the object and builds its child nodes, and the hand-info roots are
 * exposed to other code. ShowStackValue rebuilds a seat's labels only when CurrStackValueIsValid
 * finds that the shown ones no longer match the player's hands, fading the old ones out first.
 * Stack labels are keyed by seat index, then hand number. Insurance labels are keyed by seat index
 * and drop their entry when removed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GUIBlackjackMiscellaneous : UINode
{
    private Blackjack m_Bj;
    
    private UINode m_stackValuesNode;
    
    private UINode m_HandInfoNode;
    private UINode m_HandInfoNodeTop;
    
    /// <summary>
    /// Outer key is the player's PlaceIndex; inner key is the hand Number.
    /// </summary>
    private Dictionary<int, Dictionary<int, GUIStackValue>> m_StackValues = new Dictionary<int, Dictionary<int, GUIStackValue>>();
    
    private GUIInsuranceLabel m_InsuranceLabel;
    /// <summary>
    /// At most one insurance label per seat; its OnRemove handler clears the entry.
    /// </summary>
    private Dictionary<int, GUIStackValue> m_InsuranceValues = new Dictionary<int, GUIStackValue>();

    /// <summary>
    /// Only the most recently shown glow is tracked, and HideGlow acts on it alone.
    /// </summary>
    private GameObject m_Glow;
    
    private GUINextRoundLabel m_NextRoundLabel;

    public static GUIBlackjackMiscellaneous Instantiate(Blackjack _Blackjack)
    {
        GUIBlackjackMiscellaneous result = UITools.CreateObject<GUIBlackjackMiscellaneous>(_Blackjack, "misc");
        result.Create(_Blackjack);
        return result;
    }

    public UINode HandInfoRoot
    {
        get
        {
            return m_HandInfoNode;
        }
    }

    public UINode HandInfoRootTop
    {
        get
        {
            return m_HandInfoNodeTop;
        }
    }
    
    public void RemoveNextRoundLabel()
    {
        // Fades the label but keeps the field; ShowWaitForNextRoundBaloon removes any existing
        // label instantly before creating a new one.
        if (m_NextRoundLabel.IsNotNULL())
        {
            m_NextRoundLabel.Disappear();
        }
    }
    
    public void ShowWaitForNextRoundBaloon()
    {
        if (m_NextRoundLabel.IsNotNULL())
        {
            m_NextRoundLabel.Remove();
        }
        
        m_NextRoundLabel = GUINextRoundLabel.Instantiate(this, "next_round", m_Bj);
    }
    
    public void ShowGlow(int _Place)
    {
        // The glow object is the first child of the seat's bets zone.
        m_Glow = m_Bj.TableSetup.PlayerPlaces[_Place].BetsZone.GetChild(0).gameObject;
        m_Glow.SetActive(true);
        m_Glow.GetComponent<Animation>().Play("Glow_Place_Bet_off",PlayMode.StopAll);
    }
    
    public void HideGlow()
    {
        if (m_Glow != null)
        {
            m_Glow.SetActive(false);
        }
    }

    
    public void RemoveStackValue(PlayerBlackjack _Player, bool _Instant)
    {
        if (_Player == null)
            return;
        
        // The entry is dropped at once either way, so a later ShowStackValue builds fresh labels
        // while the old ones may still be fading.
        if (m_StackValues.ContainsKey(_Player.PlaceIndex))
        {
            foreach (GUIStackValue stack in m_StackValues[_Player.PlaceIndex].Values)
            {
                if (stack.IsNotNULL())
                {
                    if (!_Instant)
                    {
                        stack.Disappear();
                    }
                    else
                    {
                        stack.Remove();
                    }
                }
            }
            
            m_StackValues.Remove(_Player.PlaceIndex);
        }
    }

    public void ShowMakeBetBaloon(bool _Show)
    {

    }

    public void ShowStackValue(PlayerBlackjack _Player, bool _Temporary = false)
    {
        if (_Player == null)
            return;
        
        if (CurrStackValueIsValid(_Player))
            return;

        // Reached only when the shown labels are stale; they fade out and new ones are built from
        // the current hands.
        RemoveStackValue(_Player, false);
        
        foreach (var hand in _Player.BjInfo.Hands)
        {
            // The seat entry is created even if no hand gets a label, leaving an empty dictionary
            // that counts as valid when the total bet is zero.
            if (!m_StackValues.ContainsKey(_Player.PlaceIndex))
                m_StackValues.Add(_Player.PlaceIndex, new Dictionary<int, GUIStackValue>());

            var topChip = m_Bj.DealerAnimator.GetTopChip(_Player, hand.Number);
            // Hands whose top chip is missing or stored get no label; the count then differs from
            // the hand count, so the next call rebuilds again.
            if (topChip == null || topChip.InStore)
                continue;

            var stackValue = GUIStackValue.Instantiate(m_stackValuesNode, "stack_" + _Player.PlaceIndex + "_" + hand.Number, m_stackValuesNode.RectInLCS, hand.Amount, _Player, hand.Number, m_Bj, true, _Temporary);
            
            m_StackValues[_Player.PlaceIndex][hand.Number] = stackValue;
        }
    }
    
    public void ShowInsuranceValue(PlayerBlackjack _Player)
    {
        if (_Player == null)
            return;
        
        // Skips only if a label exists and is still alive.
        if (m_InsuranceValues.ContainsKey(_Player.PlaceIndex) && m_InsuranceValues[_Player.PlaceIndex].IsNotNULL())
            return;


        if (_Player.BjInfo.Hands == null || _Player.BjInfo.Hands.Length == 0)
            return;

        // Only the first hand's insurance is shown.
        BlackjackHandInfo hand = _Player.BjInfo.Hands[0];
        if (hand.Insurance <= 0)
            return;

        var topChip = m_Bj.DealerAnimator.GetTopChipInsurance(_Player, hand.Number);
        if (topChip == null || topChip.InStore)
            return;
        var stackValue = GUIStackValue.Instantiate(m_stackValuesNode, "stack_insurance_" + _Player.PlaceIndex, m_stackValuesNode.RectInLCS, hand.Insurance, _Player, hand.Number, m_Bj, true, true, true);
        
        m_InsuranceValues[_Player.PlaceIndex] = stackValue;
        
        // Clearing the entry on removal lets a later ShowInsuranceValue create a new label.
        stackValue.OnRemove += (UINode obj) =>
        {
            if (_Player != null)
            {
                m_InsuranceValues.Remove(_Player.PlaceIndex);
            }
        };
    }
    
    public void ShowInsurranceBalloon()
    {
        if (m_InsuranceLabel.IsNULL())
        {
            m_InsuranceLabel = GUIInsuranceLabel.Instantiate(this,"insurance_label", m_Bj);
        }
    }
    
    public void RemoveInsuranceBalloon()
    {
        if (m_InsuranceLabel.IsNotNULL())
        {
            m_InsuranceLabel.Disappear();
        }
    }
    
    /// <summary>
    /// True when the shown labels match the player's hands, so no rebuild is needed. Example: hands
    /// of 10 and 25 with labels showing 10 and 25.005 are valid; a label showing 24.98 differs by
    /// 0.02 and is not.
    /// </summary>
    private bool CurrStackValueIsValid(PlayerBlackjack _Player)
    {
        // Returning false makes the caller remove the labels and rebuild from the hands.
        if (_Player == null || !_Player.InGame())
            return false;

        
         // A zero total bet with nothing shown is valid, since there is nothing to display.
         if (_Player.GetTotalBetForAllHands() == 0)
        {
            if (!m_StackValues.ContainsKey(_Player.PlaceIndex) || m_StackValues[_Player.PlaceIndex] == null || m_StackValues[_Player.PlaceIndex].Count == 0)
                return true;
        }
        
        if (!m_StackValues.ContainsKey(_Player.PlaceIndex))
            return false;
        
        Dictionary<int, GUIStackValue> stackValues = m_StackValues[_Player.PlaceIndex];
        
        // A label count unequal to the hand count is stale.
        if (_Player.BjInfo.Hands.Length != stackValues.Count)
            return false;

        
        foreach (var hand in _Player.BjInfo.Hands)
        {
            bool valid = false;
            foreach (var stack in stackValues)
            {
                // Any destroyed label makes the whole set stale.
                if (stack.Value.IsNULL())
                    return false;
                
                if (stack.Key == hand.Number)
                {
                    if (Math.Abs(hand.Amount - stack.Value.CurrValue) > 0.01)
                    {
                        return false;
                    }
                    
                    valid = true;
                }
            }
            if (!valid)
            {
            
                return false;
            }
        }
        
        return true;
    }

    private void Create(Blackjack _Blackjack)
    {
        base.Create(_Blackjack.RectInLCS);

        m_Bj = _Blackjack;
        m_HandInfoNode = UINode.Create(this, "hand_info", RectInLCS, false);
        // Only the lower hand-info root gets the parallel optimize strategy; both roots share the
        // name "hand_info".
        m_HandInfoNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_HandInfoNodeTop = UINode.Create(this, "hand_info", RectInLCS, false);

        m_stackValuesNode = UINode.Create(this, "stack_values", RectInLCS, false);
    }
}
