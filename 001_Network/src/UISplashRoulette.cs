/*
 * Lays out the roulette splash screen from skin styles. It creates a background scaled to cover
 * the whole rect and centred, a header line and logo placed from the logo's size, and a progress
 * image inside a clipping node. CreateView builds these before calling the base view, and each
 * DoUpdate resizes the clipping node from m_Progress.
 */
using UnityEngine;

public class UISplashRoulette : UISplash
{
    private float m_ProgressWidth;
    private UINode m_ProgressClippingNode;
	
	public UISplashRoulette()
	{
	}
	
	protected override string SkinPath
	{
		get
		{
			return "RoulettistSplash";
		}
	}

    protected override void CreateView()
    {
		// background image
		UIStyle backgroundStyle = Skin.GetStyle("roulettist_splash_background");
		UIStyle lineStyle = Skin.GetStyle("roulettist_splash_line");
		UIStyle logoStyle = Skin.GetStyle("roulettist_splash_logo");
		UIStyle progressStyle = Skin.GetStyle("roulettist_splash_progress");
		
		// Fits the background to the height first, then widens it if it would not cover the width.
		// A 1024x512 sprite in a 2400x1080 rect first becomes 2160 wide. It is then scaled by
		// 2400/2160 to 2400x1200 and placed at y = -60.
		float backgroundScale = RectInLCS.height / backgroundStyle.SpriteSize.height;
		float backgroundWidth = backgroundStyle.SpriteSize.width * backgroundScale;
		float backgroundHeight = RectInLCS.height;
		
		if (backgroundWidth < RectInLCS.width)
		{
			backgroundScale = RectInLCS.width / backgroundWidth;
			backgroundWidth = RectInLCS.width;
			backgroundHeight *= backgroundScale;
		}
		
		UIImage.Create(this, "background", new Rect(
			(RectInLCS.width - backgroundWidth) * 0.5f, 
			(RectInLCS.height - backgroundHeight) * 0.5f, 
			backgroundWidth, backgroundHeight), backgroundStyle);
		
		// header line
		UIImage.Create(this, "line", new Rect(
			0f, 
			(RectInLCS.height - logoStyle.SpriteSize.height) * 0.5f - 76f + 395f, 
			RectInLCS.width, lineStyle.SpriteSize.height), lineStyle);
		
		// Logo
		UIImage.Create(this, "logo", new Rect(
			(RectInLCS.width - logoStyle.SpriteSize.width) * 0.5f,
            (RectInLCS.height - logoStyle.SpriteSize.height) * 0.5f - 76f, 
			logoStyle.SpriteSize.width, logoStyle.SpriteSize.height), logoStyle);
		
		// Full bar width. The clip node starts at this width and is narrowed by SetProgressWidth.
		m_ProgressWidth = 408f;
		Vector2 progressPosition = new Vector2(
			(RectInLCS.width - logoStyle.SpriteSize.width) * 0.5f + 237f,
			(RectInLCS.height - logoStyle.SpriteSize.height) * 0.5f + 457f);
		Rect progressRect = new Rect(
			progressPosition.x, 
			progressPosition.y, 
            m_ProgressWidth,
			progressStyle.SpriteSize.height);
		
		m_ProgressClippingNode = UINode.Create(this, "progress_clip", 
			progressRect);
		// Clipping hides the part of the full-width bar image outside the node, so resizing the
		// node reveals the bar without stretching it.
		m_ProgressClippingNode.EnableAttribute(UIAttributeClipping.ID, true);
		UIImage.Create(m_ProgressClippingNode, "splash_progress", 
			new Rect(0f, 0f, progressRect.width, progressRect.height), progressStyle);
		
		// base class
		base.CreateView();
		
		SetProgressWidth();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        SetProgressWidth();
    }

    private void SetProgressWidth()
    {
        // Does nothing until CreateView has made the node.
        if (m_ProgressClippingNode.IsNotNULL())
        {
            Rect progressRect = m_ProgressClippingNode.Rect;
            // The width is m_Progress times 408, with a floor of 10. For example, 0.5 gives 204
            // and 0 gives 10.
            progressRect.width = Mathf.Max(10.0f, m_ProgressWidth * m_Progress);
            m_ProgressClippingNode.Rect = progressRect;
        }
    }
}
