/*
 * Shows a halo image that grows and fades over a fixed world rect, then removes itself once 0.5 s
 * have passed since Create.
 */
using UnityEngine;

public class UIHalo : UINode
{

    const float SHOW_TIME = 0.5f;
    float m_StartTime;
    UINode m_ScaleNode;
    UINode m_Img;

    Rect m_TargetRect;

    public static UIHalo Create(UINode _Group, Rect _Rect)
    {
        UIHalo obj_response = UITools.CreateObject<UIHalo>(_Group, "halolo");
        obj_response.Create(_Rect);
        return obj_response;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        m_ScaleNode = UINode.Create(this, "halo_node", RectInLCS);
        m_Img = UIImage.Create(m_ScaleNode, "halo", m_ScaleNode.RectInLCS, Style);
        m_Img.SetAlpha(0f);
        m_StartTime = Time.time;
        
        m_TargetRect = RectInWCS;
    }

    UIStyle Style {get { return UIRender.GetStyle("blackjack_control_halo");}}

    void Update()
    {
        // Scale runs from 0.87 toward 1.5 over SHOW_TIME while alpha falls from 0.7, reaching 0 at
        // 0.35 s; at 0.25 s the scale is 1.185 and the alpha is 0.2. The world rect is reapplied
        // each frame, holding the halo at the spot captured in Create.
        m_ScaleNode.gameObject.transform.localScale = ((Time.time - m_StartTime) / SHOW_TIME) * 0.63f * Vector3.one + 0.87f * Vector3.one;
        m_Img.SetAlpha(Mathf.Max(0f, 0.7f - (Time.time - m_StartTime) / SHOW_TIME));
        RectInWCS = m_TargetRect;
        
        if (Time.time - m_StartTime > SHOW_TIME)
            Remove();
    }
};
