/*
 * Shows an image that may not be ready yet, with an optional background and loader shown until the
 * real image reports that it is valid. Create builds the real image, background and loader as
 * children covering the node's rect. UpdateState switches their visibility and runs again whenever
 * the real image raises OnSpriteStateChanged. While the node is enabled, AtlasManager's OnPrepare
 * event updates whether the real image is on screen, but only after a move or a size change.
 * Subclasses swap the node types by overriding CreateImage and CreateLoader.
 */
using UnityEngine;

public class UIWebImage : UINode
{
	private UIStyle m_Style;
    private UIScaleMode m_ScaleMode;
    private UIReflectType m_ReflectType;

    private IImage m_RealImage;
    private IImage m_BackImage;
    private UINode m_Loader;
    /// <summary>
    /// Validity seen by the last UpdateState; UpdateImageView compares against it to skip updates
    /// that change nothing.
    /// </summary>
    private bool m_PrevImageValid = false;

    /// <summary>
    /// Starts true so that the first OnPrepare computes on-screen visibility.
    /// </summary>
    private bool m_HasChanged = true;

    static public UIWebImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Prefetch, bool _Background = true, bool _Loader = true, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit, UIReflectType _ReflectType = UIReflectType.None)
    {
        UIWebImage lNode = UITools.CreateObject<UIWebImage>(_Group, _ID);
        lNode.Create(_Rect, _Prefetch, _Background ? UIRender.GetStyle("background_web") : UIStyle.none, _Loader, _ScaleMode, _ReflectType);
        return lNode;
    }
	
	static public UIWebImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Prefetch, UIStyle _Background, bool _Loader = true, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit, UIReflectType _ReflectType = UIReflectType.None)
	{
		UIWebImage lNode = UITools.CreateObject<UIWebImage>(_Group, _ID);
		lNode.Create(_Rect, _Prefetch, _Background, _Loader, _ScaleMode, _ReflectType);
		return lNode;
	}
	
    public UIStyle ImageRequest { set { ChangeImageRequest(value); } }

    public UIReflectType ReflectType { get { return m_ReflectType; } }

    protected void Create(Rect _Rect, UIStyle _Style, UIStyle _Background, bool _Loader, UIScaleMode _ScaleMode, UIReflectType _ReflectType)
    {
        base.Create(_Rect);

        // A size change forces the on-screen check to run again on the next OnPrepare.
        OnChangeSize += () => { m_HasChanged = true; };

		m_Style = _Style;
        m_ScaleMode = _ScaleMode;
        m_ReflectType = _ReflectType;
           
		if(m_Style != null && m_Style != UIStyle.none)
		{
			// The scale mode is written into the passed style object itself, not into a copy.
			m_Style.StateNormal.ScaleMode = _ScaleMode;
		}
		InitRealImage(m_Style);
		
		if(_Background != null && _Background != UIStyle.none)
			m_BackImage = CreateImage(this, "back_img", RectInLCS, _Background, true);

		if(_Loader)
			m_Loader = CreateLoader(this, "loader", RectInLCS);

		// InitRealImage already ran UpdateState before the background and loader existed; this
		// call sets their initial visibility.
		UpdateState();
    }
	
	public void ChangeReflectType(UIReflectType _NewReflectType)
    {
        if(m_ReflectType != _NewReflectType)
        {
            m_ReflectType = _NewReflectType;
            // InitRealImage then writes the new reflect type into this copy.
            m_Style = new UIStyle(m_Style); // dont change static style
            InitRealImage(m_Style);
        }
    }

    public void ChangeBackgroundColor(Color _Color)
    {
        if(BackImage.IsNotNULL())
            BackImage.Color = _Color;
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        m_HasChanged = true;
        // Subscribed only while enabled, paired with the unsubscribe in DoDisable, so disabled
        // images get no OnPrepare updates.
        AtlasManager.instance.OnPrepare += UpdateSpriteStateState;
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        m_HasChanged = true;
        AtlasManager.instance.OnPrepare -= UpdateSpriteStateState;
    }
	
	protected override void DoDestroy ()
	{
		if(RealImage.IsNotNULL())
		m_RealImage.OnSpriteStateChanged -= UpdateImageView;
		base.DoDestroy ();
	}

    private void UpdateSpriteStateState()
    {
        // Runs only after the transform moved or a change was flagged, and clears both flags
        // afterwards.
        if(this.transform.hasChanged || m_HasChanged)
        {
            if(RealImage.IsNotNULL())
            {
                // Builds bounds from the real image's local rect, transforms them by its transform
                // and asks UICamera whether they are visible.
                m_RealImage.SpriteOnScreen = UICamera.IsVisible(Utility.TransformBounds(new Bounds(RealImage.RectInLCS.center, new Vector2(RealImage.RectInLCS.width, RealImage.RectInLCS.height)), RealImage.transform));
                m_HasChanged = false;
                this.transform.hasChanged = false;
            }
        }
    }

    private UINode RealImage { get { return m_RealImage as UINode; } }

    private UINode BackImage { get { return m_BackImage as UINode; } }

    private void InitRealImage(UIStyle _Style)
    {
        if(_Style != null && _Style != UIStyle.none)
        {
            _Style.StateNormal.ReflectType = m_ReflectType;
        }

        // The first call creates the real image and subscribes to it; later calls only swap the
        // style on the existing node, so the handler is attached once.
        if(RealImage.IsNULL())
        {
            m_RealImage = CreateImage(this, "real_image", RectInLCS, _Style, false);
            m_RealImage.OnSpriteStateChanged += UpdateImageView;
        }
        else
        {
            m_RealImage.ImageStyle = _Style;
        }

        UpdateState();
    }
    
    protected virtual IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
    {
        return UIImage.Create(_Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen);
    }

    protected virtual UINode CreateLoader(UINode _Group, string _ID, Rect _Rect)
    {
        return UILoader.Create(_Group, _ID, _Rect, string.Empty);
    }

    protected virtual void ChangeImageRequest(UIStyle _Style)
    {
        m_Style = _Style;
        if(m_Style != null && m_Style != UIStyle.none)
        {
            m_Style.StateNormal.ScaleMode = m_ScaleMode;
        }
        InitRealImage(m_Style);
    }

    protected virtual void UpdateImageView()
    {
        if(this.IsNULL()) return;

        if(RealImage.IsNULL()) return;

        // Reacts only when validity actually flips, and stops this node's running coroutines
        // before updating.
        if (m_PrevImageValid != m_RealImage.ImageIsValid)
        {
            StopAllCoroutines();
            UpdateState();
        }
    }

    private void UpdateState()
    {
        if (RealImage.IsNULL()) return;

        m_PrevImageValid = m_RealImage.ImageIsValid;
        // A valid image is forced to opaque white.
        if (m_PrevImageValid)
        {
            RealImage.Color = new Color32(255, 255, 255, 255);
        }

        // The background shows while the image is invalid or there is no style; the loader shows
        // only while the image is invalid. E.g. a set style with a valid image hides both.
        bool lShouldBeActive = !m_PrevImageValid || m_Style == null || m_Style == UIStyle.none;
        if(BackImage.IsNotNULL() && BackImage.gameObject.activeSelf != lShouldBeActive)
            BackImage.gameObject.SetActive(lShouldBeActive);

        if(m_Loader.IsNotNULL() && m_Loader.gameObject.activeSelf != !m_PrevImageValid)
            m_Loader.gameObject.SetActive(!m_PrevImageValid);
    }

    /// <summary>
    /// Keeps every child the same size as the node.
    /// </summary>
    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);

        if(RealImage.IsNotNULL())
            RealImage.Rect = RectInLCS;

        if(BackImage.IsNotNULL())
            BackImage.Rect = RectInLCS;

        if(m_Loader.IsNotNULL())
            m_Loader.Rect = RectInLCS;
    }
}
