/*
 * An abstract floating label that follows a point on the table: it can fade in when created, can
 * do a short bounce, and fades out before removing itself. Subclasses supply the text, the world
 * point to follow and whether to bounce on start. Create sizes and builds the label, positions it,
 * and optionally starts FadeIn. Each frame Update calls DoUpdate, which projects the target into
 * UI space and applies any bounce. Disappear waits for a running fade-in to finish before fading
 * out, and a NaN target triggers Disappear.
 */
using UnityEngine;
using System.Collections;

public abstract class GUIBlackjackInfoBaloon : UINode
{
    /// <summary>
    /// Durations in seconds, compared against differences of Time.time.
    /// </summary>
    private const float FADE_IN_TIME = 0.3f;
    private const float FADE_OUT_TIME = 0.2f;

    private float m_StartTime;
    private UILabel m_Label;
    private Vector2 m_Size;
    protected Blackjack m_Bj;
    private bool m_Jump;
    private bool m_FadingOut;
    
    /// <summary>
    /// Position from the last frame before fade-out began; it stays frozen while fading so the
    /// label no longer follows its target.
    /// </summary>
    private Vector3 m_LastRealPos;
    private bool m_FadingIn;
    
    protected abstract bool JumpOnStart { get; } 

    protected abstract Vector3 GetTargetPos();
    protected abstract string GetValue();

    private UIStyle Style
    {
        get
        {
            return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_stackvalue_flag_hd") : UIRender.GetStyle("blackjack_stackvalue_flag");
        }
    }

    protected virtual float MinShowValue
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// -1 means the current bounce has not started yet; Jump stamps it on the first frame it is
    /// allowed to move.
    /// </summary>
    private float m_StartBlinkTime = -1;
    /// <summary>
    /// Re-arms the bounce. Jump only moves once half of FADE_IN_TIME has passed since m_StartTime,
    /// so after a finished fade-in the bounce starts at once.
    /// </summary>
    public void Blink()
    {
        m_Jump = true;
        m_StartBlinkTime = -1;
    }
    
    
    public void Disappear() 
    {
        // Guard so repeated calls, such as one every frame from a NaN target, start only one
        // fade-out.
        if (m_FadingOut)
            return;
       
        m_FadingOut = true;
        if (m_FadingIn)
        {
            
            StartCoroutine(WaitForFadeOut());
        }
        else
        {
            StartCoroutine(FadeOut());
        }
       
    }
    
    private IEnumerator WaitForFadeOut()
    {
        while (m_FadingIn)
            yield return null;
        StartCoroutine(FadeOut());
        yield return null;
    } 
    
    private IEnumerator FadeIn()
    {
        m_FadingIn = true;
        m_StartTime = Time.time;
        m_Jump = JumpOnStart;

        float phase = 0.0f;
        // Stops early if the node or label is destroyed. Example: 0.15 s after start, phase is 0.5
        // and alpha is 0.5.
        while (this.IsNotNULL() && m_Label.IsNotNULL() && phase <= 1.0f)
        {
            phase = (Time.time - m_StartTime) / FADE_IN_TIME;

            m_Label.SetAlpha(Mathf.Clamp01(phase));
            yield return null;
        }
        m_FadingIn = false;
        yield return null;
    }
    
    


    private IEnumerator FadeOut()
    {
        // Example: with MinShowValue 1 and fade-out requested 0.4 s after m_StartTime, it waits
        // 0.6 s first; the base value 0 never waits.
        float dshow = Time.time - m_StartTime;
        if (dshow < MinShowValue)
        {
            yield return new WaitForSeconds(MinShowValue - dshow);
        }
        
        // Restarts the clock for the fade-out phase; Jump also reads m_StartTime.
        m_StartTime = Time.time;
        float phase = 0.0f;
        while (this.IsNotNULL() && m_Label.IsNotNULL() && phase <= 1.0f)
        
        {
            phase = (Time.time - m_StartTime) / FADE_OUT_TIME;

            m_Label.SetAlpha(1.0f - Mathf.Clamp01(phase));
            
            yield return null;
        }
        if(this.IsNotNULL()) 
            Remove();
        yield return null;
    }

    void Update()
    {
        DoUpdate();
    }
    

   
    
    /// <summary>
    /// Override point for per-frame work; overrides that skip the base call stop repositioning.
    /// </summary>
    protected virtual void DoUpdate()
    {
        UpdateLabelPos();
    }
    
    

    private void UpdateLabelPos()
    {
        Vector3 targetPos = GetTargetPos();
        if (targetPos.IsNaN())
        {
            Disappear();
            return;
        }
        
        // Table-camera world to screen, then UI-camera screen to world, converts the table point
        // into UI space.
        Vector3 screensPos = m_Bj.GUICamera.Camera.WorldToScreenPoint(targetPos);
        Vector3 globalPos = UICamera.Camera.ScreenToWorldPoint(screensPos);
        
        if(!m_FadingOut)
            m_LastRealPos = new Vector2(globalPos.x - m_Size.x, globalPos.y - m_Size.y);
        // Offset is reset every frame, so Jump's added offset is relative to this base and does
        // not accumulate.
        m_Label.Offset = m_LastRealPos;
       
        Jump();
    }

    private void Jump()
    {
        if (!m_Jump)
            return;
        
        float phase = Mathf.Clamp01((Time.time - m_StartTime) / FADE_IN_TIME);
        if (phase > 0.5f)
        {
            if(m_StartBlinkTime < 0)
                m_StartBlinkTime = Time.time;
            
            float jumpTime = 0.2f; 
            // Over 0.2 s y rises 0 to 1 and back to 0. Example: 0.05 s in, localPhase 0.25, y 0.5,
            // dy -10.
            float localPhase = Mathf.Clamp01((Time.time - m_StartBlinkTime) / jumpTime);
            bool increase = localPhase <= 0.5f;
            float y = 1.0f;
            if (increase)
            {
                y = localPhase / 0.5f;
            }
            else
            {
                y = 1.0f - (localPhase - 0.5f)/0.5f;
            }
            
            float dy = -20.0f * y;
            
            if (m_Label.IsNotNULL())
            {
                m_Label.Offset += new Vector2(0, dy);
            }
            
            // The bounce ends once localPhase clamps to 1.
            if (Mathf.Approximately(1.0f, localPhase))
            {
                m_Jump = false;
                m_StartBlinkTime = -1;
            }
        }
    }

    /// <summary>
    /// GetValue must already work here, because it gives both the label size and its text.
    /// </summary>
    protected void Create(Rect _Rect, Blackjack _Blackjack, bool _Left, bool _Animate)
    {
        base.Create(_Rect);

        IgnoreEvents = true;
        m_Bj = _Blackjack;
        
        m_Size = Style.CalcScreenSize(GetValue());
        Rect labelRect = new Rect(0, 0, m_Size.x, m_Size.y);

        if (_Left)
        {
            // A new style is built from the shared one and mirrored, leaving the shared style
            // unchanged.
            UIStyle newStyle = new UIStyle(Style);
            newStyle.StateNormal.ReflectType = UIReflectType.Horizontal;
            m_Label = UILabel.Create(this, "baloon", labelRect, GetValue(), newStyle, false);
        }
        else
        {
            // The right-side label hangs under a node shifted by the label width.
            UINode offsetNode = UINode.Create(this, "offset", new Rect(labelRect.width, 0, 0, 0), false);
            m_Label = UILabel.Create(offsetNode, "baloon", labelRect, GetValue(), Style, false);
        }
        
        // Positions the label at once so its first frame is not at the origin.
        UpdateLabelPos();
        
        if (_Animate)
            StartCoroutine(FadeIn());
    }
}
