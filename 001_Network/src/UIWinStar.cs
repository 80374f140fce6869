/*
 * A short-lived star placed at a random point on or near a rectangle's border. After
 * StartAnimation it fades in, fades out and grows, then deactivates itself.
 */
using UnityEngine;

public class UIWinStar : UINode
{
	private float m_StartTime;
	private float m_MinScale;
	private float m_MaxScale;
	
	private float m_ShowTime;
	
	private UIImage m_Child;
    private bool m_EnableScaleAttribute;

    static public UIWinStar Create(UINode _Group, string _ID, Rect _Rect, UISize _Starsize, float _WidthFactor = 0.025f, UIStyle _Style = null, float _ShowTime = 0.5f, float _Roundness = 0f)
    {
        UIWinStar lNode = UITools.CreateObject<UIWinStar>(_Group, _ID);

        bool lFlag = Random.value > 0.5f;
        bool lFlagX = Random.value > 0.5f;
		
		// lFlag chooses a top or bottom edge (random x) over a left or right edge (random y), and
		// lFlagX chooses which of the two.
		float x = lFlag ? Random.Range(_Rect.xMin, _Rect.xMax) : lFlagX ? _Rect.xMin : _Rect.xMax;
        float y = lFlag ? lFlagX ? _Rect.yMin : _Rect.yMax : Random.Range(_Rect.yMin, _Rect.yMax);

        // Points near a corner are pulled onto an arc of radius _Roundness around the inner rect's
        // corner. E.g. with radius 10, a point offset (10, 10) from that corner has D ≈ 14.14 and
        // moves 4.14 inward, ending 10 away.
        if(_Roundness > 0)
        {
            Rect RoundRect = new RectOffs(_Roundness, _Roundness, _Roundness, _Roundness).Remove(_Rect);

            float dx = Mathf.Clamp(x, RoundRect.xMin, RoundRect.xMax) - x;
            float dy = Mathf.Clamp(y, RoundRect.yMin, RoundRect.yMax) - y;
            float D = Mathf.Sqrt(dx*dx + dy*dy);

            if(D > _Roundness)
            {
                float d = D - _Roundness;
                x += dx / D * d;
                y += dy / D * d;
            }
        }
			
		float rx = _Rect.width * _WidthFactor;
		float ry = _Rect.height * _WidthFactor;
		// Jitters by up to ±_WidthFactor of the rect size, then shifts by half the star size so
		// the star is centred on the point.
		x += Random.Range(-rx, rx) - _Starsize.width / 2;
		y += Random.Range(-ry, ry) - _Starsize.height / 2;
		
		lNode.Create(new Rect(x, y, _Starsize.width, _Starsize.height),	_Style ?? UIRender.GetStyle("game_opponent_start"), _ShowTime);	
        return lNode;
    }
	
	private void Update()
	{
		UpdateAnimations();
		// Deactivates once m_ShowTime has passed since the start; during a delay m_StartTime is in
		// the future, so the star stays active.
		if(Time.time - m_StartTime > m_ShowTime)
		{
			gameObject.SetActive(false);
		}
	}
	
	public void StartAnimation(float _Delay)
	{
		gameObject.SetActive(true);
		// A delay pushes the start time forward; until then UpdateAnimations keeps alpha clamped
		// at 0.
		m_StartTime = Time.time + _Delay;
		m_MinScale = 0.4f;
		m_MaxScale = Random.Range(0f, 0.6f);
		UpdateAnimations();
	}

    private void Create(Rect _Rect, UIStyle _Style, float _ShowTime)
    {
        base.Create(_Rect);
        m_ShowTime = _ShowTime;

        m_Child = UIImage.Create(this, "star", RectInLCS, _Style);
        m_Child.SetAlpha(0);
        m_Child.DisablePixelPerfect();
    }
	
	private void UpdateAnimations()
	{
		// Alpha ramps from 0 to 1 over the first half of m_ShowTime and from 1 to 0 over the
		// second half. E.g. with a show time of 0.5, alpha is 0.5 at start + 0.125.
		float show2hide = m_StartTime + 0.5f * m_ShowTime;
		float alpha = 1f - (show2hide - Time.time) / (0.5f * m_ShowTime);
		if(Time.time > show2hide)
		{
			alpha = 1f - (Time.time - show2hide) / (0.5f * m_ShowTime);
		}
		m_Child.Color = new Color(1f, 1f, 1f, Mathf.Clamp01(alpha));
		// Scale grows linearly from 0.4 to 0.4 + m_MaxScale over m_ShowTime.
		float scale = m_MinScale + m_MaxScale * (Time.time - m_StartTime) / m_ShowTime;
		m_Child.transform.localScale = new Vector3(scale, scale, 1f);
		// Scaling moves the child's centre, so its offset is corrected to keep it centred on the
		// node.
		m_Child.Offset += RectInLCS.center - UIUtils.LCStoPCS(m_Child.transform, m_Child.RectInLCS.center);
	}
}
