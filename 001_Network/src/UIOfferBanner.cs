/*
 * Builds an offer banner for a FreeItem that shows either a video-reward offer or an offerwall
 * offer, with labels, an image and a button laid out from the banner's local rectangle. Create
 * stores the item, the refresh callback and the video flag, fetches the item icon, then calls
 * CreateAndUpdate. CreateAndUpdate shows a background and a loader. For video offers it asks
 * OffersManager for offers, handing it CreateBanner for success and CreateUnavailable for failure;
 * other offers go straight to CreateBanner. CreateBanner picks a small layout or one of two wide
 * layouts by aspect ratio, and each build step first clears all child nodes.
 */
using System;
using Network.Packets;
using UnityEngine;

public class UIOfferBanner : UINode
{
    /// <summary>
    /// Width-to-height ratio at or above which the wide layouts are used: a 600×200 rect (ratio 3)
    /// counts as large, while 500×200 (ratio 2.5) does not.
    /// </summary>
    const float ASPECT = 3f;

    /// <summary>
    /// Number of banner instances currently enabled, shared by all instances. DoEnable increments
    /// it and DoDisable decrements it.
    /// </summary>
    static int m_Enabled = 0;

    /// <summary>
    /// True while at least one banner is enabled.
    /// </summary>
    public static bool IsOpened { get { return m_Enabled > 0; } }

    /// <summary>
    /// Creates the node under _Group and builds it at once. When _RefeshPage is null, the banner's
    /// own CreateAndUpdate is what gets passed to ShowVideoOffer later.
    /// </summary>
    public static UIOfferBanner Create(UINode _Group, string _Name, Rect _Rect, FreeItem _Item, bool _IsVideoOffer, Action _RefeshPage = null)
    {
        UIOfferBanner result = UITools.CreateObject<UIOfferBanner>(_Group, _Name);
        result.Create(_Rect, _Item, _IsVideoOffer, _RefeshPage);
        return result;
    }

    bool IsLarge { get { return (RectInLCS.width / RectInLCS.height) >= ASPECT; } }

    /// <summary>
    /// Reward row height: at banner height 180 the large layout gives 60 and the small layout gives
    /// 40.
    /// </summary>
    float RewardHeight { get { return RectInLCS.height / (IsLarge ? 3f : 4.5f); } }

    float TextHeight { get { return RectInLCS.height / 10f; } }

    /// <summary>
    /// Side length of each multiplier square, capped at 60. At height 180 it is 40; at height 450
    /// it would be 100 and is clamped to 60.
    /// </summary>
    float CoeffSize { get { return Mathf.Min(RectInLCS.height / 4.5f, 60f); } }

    /// <summary>
    /// The button takes a quarter of the width in wide layouts and half in the small one.
    /// </summary>
    float ButtonWidth { get { return RectInLCS.width / (IsLarge ? 4f : 2f); } }

    float ButtonHeight { get { return Mathf.Min(RectInLCS.height / 4f, 50f); } }

    float ImageWidth { get { return IsLarge ? RectInLCS.width / 5f : RectInLCS.width / 3f; } }

    /// <summary>
    /// Full height minus two text rows and a 20-unit margin: at height 200, TextHeight is 20, so
    /// the image height is 200 - 40 - 20 = 140.
    /// </summary>
    float ImageHeight { get { return RectInLCS.height - 2f * TextHeight - 20f; } }
    
    float LoaderSize { get { return RectInLCS.height / 4f; } }

    bool m_IsVideoOffer = false;
    bool m_IsAvialable = false;

    UINode m_Loader;

    UIStyle m_ChipsImage;
    
    FreeItem m_Item;

    Action m_RefreshPage;

    public void Create(Rect _Rect, FreeItem _Item, bool _IsVideoOffer, Action _RefeshPage)
    {
        Create(_Rect);

        m_Item = _Item;
        // Falls back to CreateAndUpdate, so without a caller-supplied refresh the banner reloads
        // its own offer.
        m_RefreshPage = _RefeshPage != null ? _RefeshPage : CreateAndUpdate;
        m_IsVideoOffer = _IsVideoOffer;
        
        // The icon style is fetched once here and reused by every layout that shows the image.
        m_ChipsImage = AtlasManager.instance.PrefetchGenericImage(m_Item.Icon, int.MaxValue, false);

        CreateAndUpdate();
    }

    protected override void DoEnable() 
    {
        base.DoEnable();

        m_Enabled++;
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        m_Enabled--;
    }

    void CreateAndUpdate()
    {
        // Returns early when this node tests as null via IsNULL. This matters because
        // OffersManager may call this node's builders later.
        if (this.IsNULL()) return;

        // Clears previous content so that a repeated refresh replaces the children instead of
        // stacking them.
        RemoveAllNodes();

        //background
        UIImage.Create(this, "background", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), UIRender.GetStyle("offer_banner_background"));

        // The loader covers the whole banner with the wait text until a builder clears it.
        m_Loader = UILoader.Create
        (
            this,
            "loader",
            new Rect(0f, 0f, RectInLCS.width, RectInLCS.height),
            Language.Get("PLEASE_WAIT"),
            UIRender.GetStyle("offer_banner_loader"),
            UIRender.GetStyle("offer_banner_total_text")
        );

        // OffersManager receives CreateBanner and CreateUnavailable as the success and failure
        // callbacks. The loader stays until one of them runs RemoveAllNodes.
        if (m_IsVideoOffer)
            OffersManager.RequestVideoOffers(m_Item, CreateBanner, CreateUnavailable);
        else
            CreateBanner();
    }

    void CreateBanner()
    {
        if (this.IsNULL()) return;

        // This clears the loader along with everything else before the real layout is drawn.
        RemoveAllNodes();

        //background
        UIImage.Create(this, "background", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), UIRender.GetStyle("offer_banner_background"));

        if (m_IsVideoOffer)
        {
            float space = CoeffSize / 7f;
            // Centres the multiplier row. With a maximum multiplier of 3 and CoeffSize 40, space ≈
            // 5.71 and the row is 3·40 + 2·5.71 ≈ 131.4 wide. On a 300-wide banner, prev_x ≈ 84.3.
            float prev_x = (RectInLCS.width - m_Item.VideoRewardMaxMultiplier * CoeffSize - (m_Item.VideoRewardMaxMultiplier - 1) * space) / 2f;
            for (int i = 0; i < m_Item.VideoRewardMaxMultiplier; i++)
            {
                // Marks the square matching the item's current multiplier, counted from 1.
                bool actual = m_Item.VideoRewardMultiplier == i + 1;

                // The style name is built from suffixes. With a current multiplier of 1, square 0
                // uses offer_banner_flag_actual_one; with a current multiplier of 2, square 1 uses
                // offer_banner_flag_actual and square 0 uses offer_banner_flag_one.
                UILabel.Create
                (
                    this,
                    "coeff",
                    new Rect(prev_x + (CoeffSize + space) * i, 0f, CoeffSize, CoeffSize),
                    $"x{i + 1}",
                    UIRender.GetStyle($"offer_banner_flag{(actual ? "_actual" : string.Empty)}{(i == 0 ? "_one" : string.Empty)}")
                );
            }
        }

        // Narrow banners always use the small layout. Wide ones split by offer kind.
        if (!IsLarge)
            CreateSmallBanner();
        else
        {
            if(m_IsVideoOffer)
                CreateLargeVideoBanner();
            else
                CreateLargeOfferBanner();
        }
    }

    void CreateSmallBanner()
    {
        // Starts below the multiplier row. Non-video offers have no squares, so y steps back one
        // text row to place the get label.
        float y = CoeffSize;
        // Localization key built from the upper-cased item type: a type printing as Gold gives
        // STORE_GOLD_PAGE.
        string storeSection = $"STORE_{m_Item.Type.ToString().ToUpper()}_PAGE";

        if (!m_IsVideoOffer)
        {
            y -= TextHeight;

            //get
            UILabel.Create
            (
                this,
                "get",
                new Rect(0f, y, RectInLCS.width, TextHeight),
                Language.Get("OFFER_GET_UP_TO"),
                UIRender.GetStyle("offer_banner_reward")
            );

            y += TextHeight;
        }

        //value
        string s = Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_IsVideoOffer ? m_Item.VideoRewardAmount : m_Item.OfferwalMaxReward, false, false, true, false));
        // Video offers show the per-video reward wrapped in OFFERWALL_GET_AMOUNT; offerwall offers
        // show the bare maximum reward.
        UILabel.Create
        (
            this,
            "value",
            new Rect(0f, y, RectInLCS.width, RewardHeight),
            m_IsVideoOffer ? Utility.StringFormat(Language.Get("OFFERWALL_GET_AMOUNT"), s) : s,
            UIRender.GetStyle("offer_banner_reward")
        );

        y += RewardHeight;

        // Non-video text gets two rows because it includes the store section name.
        UILabel.Create
        (
            this,
            "text",
            new Rect(0f, y, RectInLCS.width, m_IsVideoOffer ? TextHeight : TextHeight * 2f),
            m_IsVideoOffer ? Language.Get("OFFER_BANNER_TEXT_VIDEO") : Utility.StringFormat(Language.Get("OFFER_BANNER_TEXT"), Language.Get(storeSection)),
            UIRender.GetStyle("offer_banner_text")
        );

        // Only one row is added here. The unconditional step below covers either the second text
        // row or, for video offers, the total label.
        y += TextHeight;

        if(m_IsVideoOffer)
        {
            // The total is the current multiplier times the per-video amount: a multiplier of 3 on
            // 100 shows 300.
            UILabel.Create
            (
                this,
                "total",
                new Rect(0f, y, RectInLCS.width, TextHeight),
                Utility.StringFormat(Language.Get("STORE_TOTAL"), Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_Item.VideoRewardMultiplier * m_Item.VideoRewardAmount, false, false, true, false))),
                UIRender.GetStyle("offer_banner_total_text")
            );
        }

        y += TextHeight;
        // Adds a gap of a quarter reward height before the centred button.
        y += RewardHeight / 4f;

        //button
        UIButton.Create
        (
            this,
            "buy_button",
            new Rect((RectInLCS.width - ButtonWidth) / 2f, y, ButtonWidth, ButtonHeight),
            true,
            true,
            true,
            m_IsVideoOffer ? Language.Get("OFFER_WATCH_VIDEO") : Utility.StringFormat(Language.Get("OFFERWALL_GET"), Language.Get(storeSection).ToLower()),
            UIRender.GetStyle("offer_banner_watch_button"),
            ShowOffer
        );
    }

    void CreateLargeVideoBanner()
    {
        // Vertically centres the get/value pair. At height 180, RewardHeight is 60 and TextHeight
        // is 18, so y = (180 - 60) / 2 - 18 = 42.
        float y = (RectInLCS.height - RewardHeight) / 2f - TextHeight;

        // The text column occupies the middle third of the width. The get text is
        // OFFERWALL_GET_AMOUNT formatted with an empty amount, then trimmed.
        UILabel.Create
        (
            this,
            "Get",
            new Rect(RectInLCS.width / 3f, y, RectInLCS.width / 3f, TextHeight),
            Utility.StringFormat(Language.Get("OFFERWALL_GET_AMOUNT"), string.Empty).Trim(),
            UIRender.GetStyle("offer_banner_reward")
        );

        y += TextHeight;

        UILabel.Create
        (
            this,
            "Value",
            new Rect(RectInLCS.width / 3f, y, RectInLCS.width / 3f, RewardHeight),
            Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_Item.VideoRewardAmount, false, false, true, false)),
            UIRender.GetStyle("offer_banner_reward")
        );

        // Leaves a 20-unit gap between the reward and the explanatory text.
        y += RewardHeight + 20f;

        UILabel.Create
        (
            this,
            "text",
            new Rect(RectInLCS.width / 3f, y, RectInLCS.width / 3f, TextHeight),
            Language.Get("OFFER_BANNER_TEXT_VIDEO"),
            UIRender.GetStyle("offer_banner_text")
        );

        y += TextHeight;

        UILabel.Create
        (
            this,
            "total",
            new Rect(RectInLCS.width / 3f, y, RectInLCS.width / 3f, TextHeight),
            Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_Item.VideoRewardMultiplier * m_Item.VideoRewardAmount, false, false, true, false)),
            UIRender.GetStyle("offer_banner_total_text")
        );

        // The button is vertically centred and starts at the right third of the width.
        y = (RectInLCS.height - ButtonHeight) / 2f;

        float x = 2f * RectInLCS.width / 3f;

        UIButton.Create
        (
            this,
            "buy_button",
            new Rect(x, y, ButtonWidth, ButtonHeight),
            true,
            true,
            true,
            Language.Get("OFFER_WATCH_VIDEO"),
            UIRender.GetStyle("offer_banner_watch_button"),
            ShowOffer
        );

        // The image's right edge meets the left third line. ImageWidth is width / 5 here, so at
        // width 600 the image spans x 80 to 200.
        x = RectInLCS.width / 3f - ImageWidth;
        y = (RectInLCS.height - ImageHeight) / 2f;

        UIWebImage.Create
        (
            this,
            "image",
            new Rect(x, y, ImageWidth, ImageHeight),
            m_ChipsImage,
            false,
            true,
            UIScaleMode.ScaleToFit
        );
    }

    void CreateLargeOfferBanner()
    {
        // Centres the image horizontally. The labels sit left of it and the button sits right of
        // it.
        float x = (RectInLCS.width - ImageWidth) / 2f;
        string storeSection = $"STORE_{m_Item.Type.ToString().ToUpper()}_PAGE";

        UIWebImage.Create
        (
            this,
            "image",
            new Rect(x, (RectInLCS.height - ImageHeight) / 2f, ImageWidth, ImageHeight),
            m_ChipsImage,
            false,
            true,
            UIScaleMode.ScaleToFit
        );

        // Right alignment is set on a new UIStyle built from the named one, so the get and value
        // labels hug the image's left side.
        UIStyle reward_style = new UIStyle(UIRender.GetStyle("offer_banner_reward"));
        reward_style.Alignment = TextAnchor.MiddleRight;

        const float side_offset = 20f;

        // Centres the get/value pair vertically. Both labels are as wide as the space left of the
        // image minus side_offset.
        float y = (RectInLCS.height - TextHeight - RewardHeight) / 2f;

        //get
        UILabel.Create
        (
            this,
            "Get",
            new Rect(0f, y, (RectInLCS.width - ImageWidth) / 2f - side_offset, TextHeight),
            Language.Get("OFFER_GET_UP_TO").ToUpper(),
            reward_style
        );

        y += TextHeight;

        //value
        UILabel.Create
        (
            this,
            "value",
            new Rect(0f, y, (RectInLCS.width - ImageWidth) / 2f - side_offset, RewardHeight),
            Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_Item.OfferwalMaxReward, false, false, true, false)) + "!",
            reward_style
        );

        // Centres one text row in the band below the image. The image bottom is at (H +
        // ImageHeight) / 2, and the midpoint between that and H is (3H + ImageHeight) / 4.
        y = (3f * RectInLCS.height + ImageHeight) / 4f - TextHeight / 2f;

        string text = Utility.StringFormat(Language.Get("OFFER_BANNER_TEXT"), Language.Get(storeSection));
        // Line breaks are flattened so the text fits a single row.
        text = text.Replace("\r", string.Empty).Replace("\n", " ");

        UILabel.Create
        (
            this,
            "text_big",
            new Rect(0f, y, RectInLCS.width, TextHeight),
            text,
            UIRender.GetStyle("offer_banner_text")
        );

        // The button top sits at a third of the height, side_offset to the right of the image.
        y = RectInLCS.height / 3f;
        x = (RectInLCS.width + ImageWidth) / 2f + side_offset;

        //button
        UIButton.Create
        (
            this,
            "buy_button",
            new Rect(x, y, ButtonWidth, ButtonHeight),
            true,
            true,
            true,
            Utility.StringFormat(Language.Get("OFFERWALL_GET"), Language.Get(storeSection).ToLower()),
            UIRender.GetStyle("offer_banner_watch_button"),
            ShowOffer
        );
    }

    void CreateUnavailable() 
    {
        // Same null guard, since OffersManager may call this as the failure callback after the
        // node is gone.
        if (this.IsNULL()) return;

        RemoveAllNodes();

        //background
        UIImage.Create(this, "background", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), UIRender.GetStyle("offer_banner_background"));

        const int right_offset = 10;

        // A left-aligned, wrapping style is built from the named text style for the two-line
        // message.
        UIStyle unavailable_style = new UIStyle(UIRender.GetStyle("offer_banner_text"));
        unavailable_style.Alignment = TextAnchor.MiddleLeft;
        unavailable_style.WrapStyle = UIStyle.WrapStyles.Wrap;
        
        // The first line depends on offer kind; the second always asks the player to come back
        // later.
        var unavailable_mes = $"{(m_IsVideoOffer ? Language.Get("OFFER_VIDEOS_UNAVAILABLE") : Language.Get("NO_OFFERS_AVAILABLE_TEXT"))}\n{Language.Get("OFFER_COMEBACK_LATER")}";
        // Text width is the measured width capped by the room left after margins and the image. At
        // width 400 with ImageWidth 133.3 (small layout), the cap is 400 - 20 - 133.3 = 246.7.
        var text_width = Mathf.Min(RectInLCS.width - right_offset * 2 - ImageWidth, unavailable_style.CalcWidth(unavailable_mes));
        var texts_width = text_width + ImageWidth;

        // Centres image plus text between the margins: with texts_width 300 on a 400-wide banner,
        // x = 10 + (380 - 300) / 2 = 50.
        var x = right_offset + (RectInLCS.width - right_offset * 2 - texts_width) * 0.5f;

        UIWebImage.Create
        (
            this,
            "image",
            new Rect(x, (RectInLCS.height - ImageHeight) / 2f, ImageWidth, ImageHeight),
            m_ChipsImage,
            false,
            true,
            UIScaleMode.ScaleToFit
        );

        UILabel.Create
        (
            this,
            "text",
            new Rect(x + ImageWidth, 0f, text_width, RectInLCS.height),
            unavailable_mes,
            unavailable_style
        );
    }

    /// <summary>
    /// Removes the loader node if there is one, then clears the reference.
    /// </summary>
    void RemoveLoader()
    {
        if(m_Loader.IsNotNULL())
        {
            m_Loader.Remove();
            m_Loader = null;
        }
    }

    /// <summary>
    /// Button handler. Video offers pass m_RefreshPage to ShowVideoOffer; offerwall offers open the
    /// offerwall for the item without a callback.
    /// </summary>
    void ShowOffer()
    {
        if (m_IsVideoOffer)
            OffersManager.ShowVideoOffer(m_Item, m_RefreshPage);
        else
            OffersManager.ShowOfferwall(m_Item);
    }

}
