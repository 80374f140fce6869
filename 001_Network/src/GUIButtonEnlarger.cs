/*
 * Scales its own object to 1.2 while a touch is over this button's collider, and back to 1
 * otherwise. Touch events come from the blackjack screen once Init subscribes to them. Every
 * handler does nothing when no table is set or the table is in tutorial mode.
 */
using UnityEngine;

public class GUIButtonEnlarger : MonoBehaviour
{
    private Blackjack m_Bj;
    private const float ENLARGE_FACTOR = 1.2f;

    private bool Enabled
    {
        get
        {
            return m_Bj.IsNotNULL() && !m_Bj.TutorialMode;
        }
    }

    public void OnTouchMove(UIEvent _Event)
    {
        if (!Enabled)
            return;
        
        if (Pressed(_Event.Position))
        {
            Enlarge();
        }
        else
        {
            Dislarge();
        }
    }

    public void OnTouchDown(UIEvent _Event)
    {
        if (!Enabled)
            return;
        
        if (Pressed(_Event.Position))
        {
            Enlarge();
        }
        else
        {
           Dislarge(); 
        }
       
    }

    public void OnTouchUp(UIEvent _Event)
    {
        if(!Enabled)
            return;
        
        // Releasing a touch always restores the normal size, wherever it ends.
        Dislarge();
    }
    
    public void Init(Blackjack _Blackjack)
    {
        m_Bj = _Blackjack;
        _Blackjack.Screen.OnTouchUp += OnTouchUp;
        _Blackjack.Screen.OnTouchDown += OnTouchDown;
        _Blackjack.Screen.OnTouchMove += OnTouchMove;
    }
    
    public void Enlarge()
    {
        transform.localScale = ENLARGE_FACTOR * Vector3.one;
    }
    
    public void Dislarge()
    {
        transform.localScale = Vector3.one;
    }
    
    /// <summary>
    /// Converts the touch point from UI world space to screen space, then raycasts through the
    /// table GUI camera on the Button layer. The result is true only if the hit collider's enlarger
    /// is this instance, so overlapping buttons each check themselves.
    /// </summary>
    private bool Pressed(Vector2 _ScreenPos)
    {
        Vector2 newPos = UICamera.Camera.WorldToScreenPoint(_ScreenPos);
        CollisionManager.HitInfo hit = CollisionManager.Raycast(m_Bj.GUICamera.Camera.ScreenPointToRay(newPos), Layers.GetFlags(Layers.Button));   
        if (hit != null)
        {
            var bb = hit.Collision.GetComponent<GUIButtonEnlarger>();
            if (bb != null && bb == this)
            {
                return true;
            }
        }
        return false;
    }
}
