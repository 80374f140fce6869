/*
 * Builds a "more games" dialog with a title, a clipped, draggable strip of game banners, an
 * optional description, and a width chosen to fit the screen. Create fills a resizable node
 * through nested callbacks that lay the banners out left to right, then measures the strip and
 * passes its width to CalculateContentRect for the final size. Each banner from CreateGameBanner
 * stacks a dark backing, the banner art, an icon, a title, an optional "new" flag, click targets
 * (except for the running app's own entry) and a frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMoreGames : UINode
{
    /// <summary>
    /// Kept in a field so the nested layout callback can enumerate it; it is walked once per
    /// Create.
    /// </summary>
    private IEnumerable<GameInfo> m_Games;
    private UIDraggable m_ItemsView;

    public static UIMoreGames Create(UINode _Group, string _ID, Rect _Rect, IEnumerable<GameInfo> _Games)
    {
        UIMoreGames group = UITools.CreateObject<UIMoreGames>(_Group, _ID);
        group.Create(_Rect, _Games);

        return group;
    }

    private Rect BannerRect
    {
        // Fixed banner size of 232 by 376; all banner spacing and the dialog height are derived
        // from it.
        get { return new Rect(0f, 0f, 232f, 376f); }
    }

    private void Create(Rect _Rect, IEnumerable<GameInfo> _Games)
    {
        Create(_Rect);

        m_Games = _Games;
        // Captured by the layout callback and advanced once per banner.
        float xOffset = 0;

        UIResizableNode resizableNode = UIResizableNode.Create(this, "resizable_node", RectInLCS,
        (_Group) =>
        {
            UIText.Create(
                _Group,
                "title",
                new Rect(
                    RectInLCS.x + 50,
                    RectInLCS.y,
                    RectInLCS.width - 100,
                    36),
                Language.Get("MORE_GAMES_DIALOG_TITLE").ToUpperInvariant(),
                UIRender.GetStyle("more_games_dialog_title"));

            // The negative left and right values widen the area by 4 on each side, and the 50s
            // shrink it from the top and bottom: a 600x500 rect becomes x-4, y+50, 608x400.
            Rect frame = new RectOffset(-4, -4, 50, 50).Remove(RectInLCS);

            UIUtils.CreateInnerFrame(
                _Group,
                frame,
                (_Area) =>
                {
                    m_ItemsView = UIDraggable.Create(
                        _Group,
                        "group_item",
                        _Area,
                        new Vector2(1f, 0f),
                        false);
                    m_ItemsView.EnableAttribute(UIAttributeClipping.ID, true);

                    foreach(GameInfo gameInfo in m_Games)
                    {
                        // Each node is 44 wider and 18 taller than the banner, which is drawn at
                        // (22,18) inside it.
                        UINode banner = UINode.Create(
                            m_ItemsView.Movable,
                            "banner_node",
                            new Rect(
                                xOffset,
                                0f,
                                BannerRect.width + 44,
                                BannerRect.height + 18));
                        CreateGameBanner(
                            banner,
                            new Rect(
                                22f,
                                18f,
                                BannerRect.width,
                                BannerRect.height),
                            gameInfo);

                        // Steps by 276-22+4 = 258, so banners start at 0, 258, 516 and so on; this
                        // matches the element width passed to CalculateContentRect.
                        xOffset += banner.RectInLCS.width - 22 + 4;
                    }

                    m_ItemsView.Movable.ApplyBoundChildRectToSelf();

                    m_ItemsView.RestrictWithinBounds(true);
                },
                false);

            if (RemoteConfig.ShowMoreGamesDescription)
                UIText.Create(
                    _Group,
                    "bottom_desc",
                    new Rect(
                        RectInLCS.x + 15,
                        RectInLCS.height - 45,
                        RectInLCS.width - 54,
                        48),
                    Language.Get("MORE_GAMES_DIALOG_DESCRIPTION"),
                    UIRender.GetStyle("more_games_dialog_description"));
        });

        // m_ItemsView is assigned inside the nested callbacks, so this relies on them having run
        // before UIResizableNode.Create returns.
        RectInLCS = CalculateContentRect(m_ItemsView.Movable.RectInLCS.width, BannerRect.width + 22 + 4);
        resizableNode.RectInLCS = RectInLCS;
    }

    /// <summary>
    /// Height is always 64+32+376+32+18 = 522. Width is the content width when it fits within the
    /// viewport minus 80. When it does not fit, the width is capped so that the last visible banner
    /// is either cut off fully or shows exactly 0.75 of itself.
    /// </summary>
    private Rect CalculateContentRect(float _Width, float _ElementWidth)
    {
        float maxAllowedWidth = UICamera.viewPort.width - 80f;
        float frameHeight = 64 + 32 + BannerRect.height + 32 + 18;
        if (_Width <= (maxAllowedWidth + 0.001f))
        {
            return new Rect(RectInLCS.x, RectInLCS.y, _Width, frameHeight);
        }

        int elementsInLine = Mathf.Min(Mathf.RoundToInt(_Width / _ElementWidth), 3);
        float minAllowedWidth = elementsInLine * _ElementWidth;

        // Content holding no more banners than the rounded count (at most 3) keeps its full width,
        // even past the maximum.
        if (_Width <= (minAllowedWidth + 0.001f))
        {
            return new Rect(RectInLCS.x, RectInLCS.y, _Width, frameHeight);
        }

        float overlapEdge = (float) Mathf.FloorToInt(maxAllowedWidth / _ElementWidth);
        float overlapValue = (maxAllowedWidth / _ElementWidth) - overlapEdge;
        float maxOverlapValue = 0.75f;

        // Example with max 920: 920/258 = 3.57, fraction 0.57 < 0.75, so the width stays 920. With
        // max 1020 the fraction is 0.95, so the width becomes 1020 - 258*0.20 = 967.5, which is
        // exactly 3.75 banners.
        if (overlapValue < maxOverlapValue || overlapValue > 0.99f)
            return new Rect(RectInLCS.x, RectInLCS.y, maxAllowedWidth, frameHeight);

        return new Rect(RectInLCS.x, RectInLCS.y, maxAllowedWidth - _ElementWidth * (overlapValue - maxOverlapValue), frameHeight);
    }

    private UINode CreateGameBanner(UINode _Group, Rect _Rect, GameInfo _GameInfo)
    {
        // Either prefetched style may be null; each is checked before use.
        UIStyle gameIconStyle = AtlasManager.instance.PrefetchGameIcon(_GameInfo.IconID);
        UIStyle gameBannerStyle = AtlasManager.instance.PrefetchGameBanner(_GameInfo.IconID);
        UIStyle gameTitleStyle = UIRender.GetStyle("more_games_game_title");
        UIStyle frameStyle = UIRender.GetStyle(AppConfig.IS_HD ? "dialog_frame_hd" : "dialog_frame");

        ////////////////////////////////////////////////////////////////////////
        // Init banner

        UINode banner = UINode.Create(_Group, "banner_" + _GameInfo.ID, _Rect);
        UIImage bgSolid = UIImage.Create(banner, "bg_solid", banner.RectInLCS, UIRender.GetStyle("white_pattern"));
        // A half-transparent near-black backing sits under the banner art.
        bgSolid.Color = new Color(16 / 255f, 16 / 255f, 16 / 255f, 0.5f);

        if (gameBannerStyle != null)
        {
            Rect bannerWithPaddingFrame = banner.RectInLCS;

            // A style with a SpriteRequest is drawn through UIWebImage; otherwise it is drawn as a
            // plain UIImage.
            if (gameBannerStyle.StateNormal.SpriteRequest != null)
            {
                UIWebImage.Create(banner, "banner_image",
                    bannerWithPaddingFrame, gameBannerStyle, false,
                    false, UIScaleMode.ScaleToFit, UIReflectType.None);
            }
            else
            {
                UIImage.Create(banner, "banner_image", bannerWithPaddingFrame, gameBannerStyle);
            }
        }

        Rect thumbRect = new Rect(14, 12, 68, 68);
        if (gameIconStyle != null)
        {
            if (gameIconStyle.StateNormal.SpriteRequest != null)
            {
                UIWebImage.Create(banner, "game_icon",
                    thumbRect, gameIconStyle, false,
                    false, UIScaleMode.ScaleToFit, UIReflectType.None);
            }
            else
            {
                UIImage.Create(banner, "game_icon", thumbRect, gameIconStyle);
            }
        }

        // The title sits to the right of the icon, at x = 14+68+5 = 87.
        UIText.Create(
            banner,
            "title",
            new Rect(
                thumbRect.xMax + 5,
                thumbRect.y,
                140,
                42),
            _GameInfo.Title.ToUpperInvariant(),
            gameTitleStyle);

        if (_GameInfo.New)
        {
            UIStyle newFlagStyle = UIRender.GetStyle("more_games_new_flag");
            // The flag sits below the icon at y = 12+68+16 = 96 and is shifted 5 left of the
            // banner's x.
            UILabel.Create(
                banner,
                "new_flag",
                new Rect(
                    banner.RectInLCS.x - 5,
                    thumbRect.yMax + 16,
                    102,
                    newFlagStyle.SpriteSize.height),
                Language.Get("MORE_GAMES_NEW_GAME_LABEL"),
                newFlagStyle);
        }

        // The running app's own banner gets no click targets.
        if (AppConfig.APP_ID != _GameInfo.ID)
        {
            Action onClick = delegate
            {
                ExternalApp.Open(_GameInfo.ID, ExternalApp.Location.MORE_GAMES);
            };
            // An invisible button covers the whole banner and shares onClick with the play button
            // below, so both open the same game.
            UIButton.Create(banner, "button", banner.RectInLCS, string.Empty, UIStyle.none, onClick, UIButtonHoverModificator.AppearingEffect);
            // Centred horizontally at (232-176)/2 = 28, with its top at 376-64-11 = 301.
            UIButton.Create(banner, "play_label", new Rect((_Rect.width - 176) / 2,
                _Rect.height - 64 - 11, 176, 64),
                Language.Get("MOREGAMES_BANNER_PLAY_BUTTON").ToUpperInvariant(),
                UIRender.GetStyle("more_games_play_button"),
                onClick,
                UIButtonHoverModificator.BelowTextAppearingEffect);
        }

        // The frame rect is grown by the style's normal-state padding so it surrounds the banner.
        Rect frame = frameStyle.AddPaddingToRect(banner.RectInLCS, UIStyleStateType.Normal);
        UIFrame.Create(banner, "frame",
            frame, frameStyle);

        return banner;
    }
}
