/*
 * Builds a Halloween loading splash from the skin's styles: a background scaled to cover the
 * screen, bats, two title images drawn with a multiply shader, a logo, a label and a progress bar.
 * The bar is a full-width image inside a clipping node. The node's width is set from the inherited
 * m_Progress after creation and on every update, so the visible part grows as loading advances.
 */
using UnityEngine;

public class UISplashHalloween : UISplash
{
    protected override string SkinPath{ get { return "SplashHalloween"; } }

    /// <summary>
    /// Image whose material uses the "UI/Multiply" shader and receives the sprite's atlas texture
    /// as _MainTex, both when the material is built and whenever the sprite changes.
    /// </summary>
    private class UIHalloweenTitle : UIImage
    {
        public static UIHalloweenTitle Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
        {
            UIHalloweenTitle title = UITools.CreateObject<UIHalloweenTitle>(_Group, _ID);

            title.Create(_Rect, UIStyleStateType.Normal, false, _Style);

            return title;
        }

        protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
        {
            base.OnSpriteUpdate(_Sprite);

            // A sprite change after the material exists rebinds the texture; before that, the
            // material factory in LoadMaterial binds it.
            if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
                SetupMainTex(m_MaterialDescr.Material);
        }

        protected override UIMaterial LoadMaterial()
        {
            return new UISpecialMaterial((_Material) =>
            {
                Material mat = new Material(LoadShader(_Material, _Material.ForceBlendMode));
                SetupMainTex(mat);
                return mat;

            }, LoadShader, GetAttributes(), true);
        }    

        /// <summary>
        /// Both arguments are ignored; the same shader is always looked up by name.
        /// </summary>
        private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
        {
            return Shader.Find("UI/Multiply");
        }

        private void SetupMainTex(Material _Material)
        {
            // An invalid or missing sprite leaves the material's texture as it was.
            if (Sprite != null && Sprite.Valid)
                _Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
        }
    }

    private float m_ProgressWidth;
    private UINode m_ProgressClippingNode;

    protected override void CreateView()
    {
        UIStyle bgStyle = Skin.GetStyle("halloween_splash_background");
        UIStyle logoStyle = Skin.GetStyle("halloween_splash_logo");
        UIStyle progressStyle = Skin.GetStyle("halloween_splash_progress");
        UIStyle progressBGStyle = Skin.GetStyle("halloween_splash_progress_background");
        UIStyle progressTextStyle = Skin.GetStyle("halloween_splash_label");
        UIStyle titleStyle = Skin.GetStyle("halloween_splash_title");
        UIStyle batStyle = Skin.GetStyle("halloween_splash_bats");

        // The background covers the screen. Example with a 1280x720 area and a 1024x768 sprite:
        // the scale is 720/768 = 0.9375, giving width 960, which is below 1280. The scale then
        // becomes 1280/960 ≈ 1.333, giving width 1280 and height 960. The y offset is (720-960)/2
        // = -120, so the image is cropped at the top and bottom.
        float scale = RectInLCS.height / bgStyle.SpriteSize.height;
        float width = bgStyle.SpriteSize.width * scale;
        float height = RectInLCS.height;

        if (width < RectInLCS.width)
        {
            scale = RectInLCS.width / width;
            width = RectInLCS.width;
            height *= scale;
        }

        UIImage imgBackground = UIImage.Create(this, "background", new Rect((RectInLCS.width - width) * 0.5f, (RectInLCS.height - height) * 0.5f, width, height), bgStyle);

        // The bats are centred, then shifted by -91 on x and -110 on y.
        UIImage imgBats = UIImage.Create(this, "bats", new Rect((RectInLCS.width - batStyle.SpriteSize.width) * 0.5f - 91.0f, (RectInLCS.height - batStyle.SpriteSize.height) * 0.5f - 110.0f, batStyle.SpriteSize.width, batStyle.SpriteSize.height), batStyle);

        Rect titleRect = new Rect((RectInLCS.width - titleStyle.SpriteSize.width) * 0.5f, (RectInLCS.height - titleStyle.SpriteSize.height) * 0.5f - 50.0f, titleStyle.SpriteSize.width, titleStyle.SpriteSize.height);
        UIHalloweenTitle title = UIHalloweenTitle.Create(this, "title", titleRect, titleStyle);
        // A second title with the same ID, rect and style is created over the first.
        UIHalloweenTitle title2 = UIHalloweenTitle.Create(this, "title", titleRect, titleStyle);

        UIImage imgLogo = UIImage.Create(this, "logo", new Rect((RectInLCS.width - logoStyle.SpriteSize.width) * 0.5f, (RectInLCS.height - logoStyle.SpriteSize.height) * 0.5f + 160, logoStyle.SpriteSize.width, logoStyle.SpriteSize.height), logoStyle);

        // The bar width is a fixed 550 units on any screen, centred horizontally.
        m_ProgressWidth = 550.0f;

        // The bar is 3 units tall and sits 270 below the vertical centre; the label above it is 30
        // high and ends 16 above the bar.
        Rect progressRect = new Rect((RectInLCS.width - m_ProgressWidth) * 0.5f, RectInLCS.center.y + 270.0f, m_ProgressWidth, 3.0f);

        UIText labelProgress = UIText.Create(this, "label", new Rect(progressRect.x, progressRect.y - 16.0f - 30.0f, progressRect.width, 30.0f), "HAPPY HALLOWEEN!", progressTextStyle);

        UIImage imgProgressBackground = UIImage.Create(this, "splash_progress_background", progressRect, progressBGStyle);
        // The clipping node shares the bar's rect, while the image inside keeps its full width, so
        // narrowing the node reveals only part of it.
        m_ProgressClippingNode = UINode.Create(this, "progress_clip", progressRect);
        m_ProgressClippingNode.EnableAttribute(UIAttributeClipping.ID, true);
        UIImage imgProgress = UIImage.Create(m_ProgressClippingNode, "splash_progress", new Rect(0, 0, progressRect.width, progressRect.height), progressStyle);

        // Runs after all children exist; SetProgressWidth then sizes the bar for the current
        // progress.
        base.CreateView();

        SetProgressWidth();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        SetProgressWidth();
    }

    /// <summary>
    /// Example: m_Progress 0.5 gives 275; at 0 the width stays at the 10-unit minimum, so a sliver
    /// is always visible.
    /// </summary>
    void SetProgressWidth()
    {
        if (m_ProgressClippingNode.IsNotNULL())
        {
            Rect clipRect = m_ProgressClippingNode.Rect;
            clipRect.width = Mathf.Max(10.0f, m_ProgressWidth * m_Progress);
            m_ProgressClippingNode.Rect = clipRect;
        }
    }
}
