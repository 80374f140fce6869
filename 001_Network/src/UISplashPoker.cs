/*
 * Builds the standard poker loading splash: a background scaled to cover the screen, left and
 * right logo backgrounds that meet at the horizontal centre, a progress widget, a logo and a suits
 * image. Progress is drawn by a UISplashProgress, which DoUpdate fills from m_Progress. DoDestroy
 * drops that reference before the base teardown, so any later update skips it.
 */
using System;
using UnityEngine;

public class UISplashPoker : UISplash
{
    protected override string SkinPath{ get { return "SplashPoker"; } }

    private UISplashProgress m_ProgressBar;

    protected override void CreateView()
    {
        UIStyle bgStyle = Skin.GetStyle("pokerist_splash_background");
        UIStyle logoStyle = Skin.GetStyle("pokerist_splash_logo");
        UIStyle logoSuitsStyle = Skin.GetStyle("pokerist_splash_logo_suits");
        UIStyle logoLeftBgStyle = Skin.GetStyle("pokerist_splash_logo_bg_left");
        UIStyle logoRightBgStyle = Skin.GetStyle("pokerist_splash_logo_bg_right");
        UIStyle progressStyle = Skin.GetStyle("pokerist_splash_progress");

        // The same cover scaling as the Halloween splash: fit to height, and if that leaves the
        // image narrower than the screen, stretch to the width and let the height overflow.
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

        //splash logo bg
       
        UIImage imgLogoBGLeft = UIImage.Create(this, "logo_bg_left", new Rect(RectInLCS.width * 0.5f - logoLeftBgStyle.SpriteSize.width, (RectInLCS.height - logoLeftBgStyle.SpriteSize.height) * 0.5f, logoLeftBgStyle.SpriteSize.width, logoLeftBgStyle.SpriteSize.height), logoLeftBgStyle);
        // The right half starts exactly at the horizontal centre, where the left half, placed one
        // sprite width to the left, ends.
        UIImage imgLogoBGRight = UIImage.Create(this, "logo_bg_right", new Rect(RectInLCS.width * 0.5f , (RectInLCS.height - logoRightBgStyle.SpriteSize.height) * 0.5f, logoRightBgStyle.SpriteSize.width, logoRightBgStyle.SpriteSize.height), logoRightBgStyle);

        //progress bar
        m_ProgressBar = UISplashProgress.Create(this, "splash_poker_progress", new Rect((RectInLCS.width - progressStyle.SpriteSize.width * 2.0f) * 0.5f, (RectInLCS.height - progressStyle.SpriteSize.height) * 0.5f, progressStyle.SpriteSize.width * 2.0f, progressStyle.SpriteSize.height), UIStyleStateType.Normal, false, progressStyle);
        // Starts empty; DoUpdate copies the real progress in.
        m_ProgressBar.Progress = 0.0f;

        // The logo's y is the centred value minus 0 for IS_TANGO, plus 35 for IS_ODNOKLASSNIKI,
        // and minus 60 otherwise.
        UIImage imgLogo = UIImage.Create(this, "logo", new Rect((RectInLCS.width - logoStyle.SpriteSize.width) * 0.5f, (RectInLCS.height - logoStyle.SpriteSize.height) * 0.5f - (AppConfig.IS_TANGO ? 0.0f : (AppConfig.IS_ODNOKLASSNIKI ? -35.0f : 60.0f)), logoStyle.SpriteSize.width, logoStyle.SpriteSize.height), logoStyle);
        UIImage imgLogoSuits = UIImage.Create(this, "logo_suits", new Rect((RectInLCS.width - logoSuitsStyle.SpriteSize.width) * 0.5f, (RectInLCS.height - logoSuitsStyle.SpriteSize.height) * 0.5f + 260.0f, logoSuitsStyle.SpriteSize.width, logoSuitsStyle.SpriteSize.height), logoSuitsStyle);

        base.CreateView();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        // The null check covers updates that run after DoDestroy has cleared the bar.
        if (m_ProgressBar.IsNotNULL())
            m_ProgressBar.Progress = m_Progress;
    }

    protected override void DoDestroy()
    {
        // Cleared before the base teardown so the widget is no longer referenced from here.
        m_ProgressBar = null;
        base.DoDestroy();
    }
}
