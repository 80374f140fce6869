/*
 * Loads UI images by sprite name or by web request, tracks the callbacks waiting for each one, and
 * packs loaded textures into 2048-pixel runtime atlases. Register records a callback under a key
 * and creates the sprite entry. It then either answers at once or starts a load through
 * BakeSprite. A finished load lands in OnTexLoadComplete, which sets the sprite's scale and pixel
 * size and queues the texture for UpdateQueue to pack. After a successful pack, the waiting
 * callbacks receive the sprite. After images are cleared, loads still in flight are ignored by
 * request ID and every known sprite is loaded again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class AbstractAtlasManager : UIRuntimeAtlas, IUIRepackagingAtlas
{
    /// <summary>
    /// Minimum seconds between two non-forced defragmentations; forced calls ignore it.
    /// </summary>
    private const float FORCE_DEFRAGMENTATION_DELAY = 60f;
    /// <summary>
    /// Time of the last defragmentation that actually ran, in Time.realtimeSinceStartup seconds.
    /// </summary>
    private float m_LastDefragmentationTime = 0f;
    /// <summary>
    /// Next ID handed to a texture load; BakeSprite takes and increments it for each load it
    /// starts.
    /// </summary>
    private long m_ResourceLoadRequestID = 0;
    /// <summary>
    /// Loads with an ID below this are stale; OnImageClear raises it to the current counter so
    /// results from earlier loads are dropped.
    /// </summary>
    private long m_ResourceLoadStartID = 0;
    /// <summary>
    /// Per sprite key: where to load the image from, the name and suffix to load it by, and the
    /// callbacks waiting for it.
    /// </summary>
    private Dictionary<string, RegisterRequest> m_Registry = new Dictionary<string, RegisterRequest>();
    private Dictionary<Action<UIAtlasRect>, List<SpriteRequest>> m_CallbacksMap = new Dictionary<Action<UIAtlasRect>, List<SpriteRequest>>();
    /// <summary>
    /// Textures loaded but not yet packed, keyed by sprite name; a later load for the same name
    /// overwrites the earlier entry, and BakeSprite starts no load for a name already here.
    /// </summary>
    private Dictionary<string, BakeTexture> m_TryBakeQueue = new Dictionary<string, BakeTexture>();
    /// <summary>
    /// Listeners raised every frame from LateUpdate, before the base atlas update.
    /// </summary>
    private CustomEventList m_OnPrepare = new CustomEventList();

    /// <summary>
    /// URL templates: {0} receives AppConfig.AUTOMATION_DOMAIN_NAME and {1} the image ID or name.
    /// </summary>
    private static string AVATAR_SOURCE = "https://resource.{0}/poker/data/avatars/{1}.png";
    private static string ACHIEVEMENT_SOURCE = "https://resource.{0}/poker/data/achievements/{1}.png";
    private static string STORE_GROUP_SOURCE = "https://resource.{0}/poker/data/gifts/{1}.png";
    private static string STORE_ITEM_SOURCE = "https://resource.{0}/poker/data/gifts/{1}.png";
    private static string DAILY_BONUS_SOURCE = "https://resource.{0}/poker/data/dailybonus/{1}.png";
    private static string QUESTS_SOURCE = "https://resource.{0}/poker/data/quests/{1}.png";
    private static string NOTIFICATION_SOURCE = "https://resource.{0}/poker/data/unity_remote_data/{1}.png";
    private static string GAME_ICONS_SOURCE = "https://resource.{0}/poker/data/gameicons/{1}.png";
    private static string GAME_BANNERS_SOURCE = "https://resource.{0}/poker/data/gamebanners/{1}.jpg";
    private static string CUPS_SOURCE = "https://resource.{0}/poker/data/cups/{1}.png";
    private static string PEDESTALS_SOURCE = "https://resource.{0}/poker/data/pedestals/{1}.png";
    private static string WEEKLY_TN_SOURCE = "https://resource.{0}/poker/data/tournaments_reward/{1}.png";
    /// <summary>
    /// File-name suffixes that ImageRequest2Url inserts or strips just before the extension to pick
    /// a resolution.
    /// </summary>
    private static string HD_SUFFIX = "_hd";
    private static string QD_SUFFIX = "_qd";

    public event Action OnPrepare
    {
        add { m_OnPrepare.Event += value; }
        remove { m_OnPrepare.Event -= value; }
    }

    /// <summary>
    /// Forces a defragmentation, dropping all atlases and loaded images, then forgets every key's
    /// source and waiting callbacks.
    /// </summary>
    public void ClearRegistry()
    {
        Defragmentation();
        m_Registry.Clear();
    }

    /// <summary>
    /// Returns the sprite entry for the key, creating an empty one if needed, without registering a
    /// callback or starting a load; an empty key yields null.
    /// </summary>
    public UIAtlasRect GetLoadedSprite(string _SpriteName, ImageRequest _Request, UISuffix _ForceSuffix = UISuffix.None)
    {
        return GetSprite(MakeKey(_SpriteName, _ForceSuffix, _Request), UIScaleMode.ScaleToFit);
    }

    /// <summary>
    /// The callback fires at once when the sprite is already valid, or when this is not a size
    /// request and the sprite is not on screen; such a sprite loads later through its
    /// priority-change handler. Otherwise a load starts, and with _SizeRequest the callback gets
    /// the measured sprite as soon as the texture arrives, before packing.
    /// </summary>
    public void Register(string _SpriteName, UIScaleMode _ScaleMode, ImageRequest _Request, Action<UIAtlasRect> _UpdateCallback, bool _SizeRequest = false, UISuffix _ForceSuffix = UISuffix.None)
    {
        string key = MakeKey(_SpriteName, _ForceSuffix, _Request);
        // An empty key, from no request and an empty name plus suffix, registers nothing.
        if (string.IsNullOrEmpty(key))
            return;
        if (!m_Registry.ContainsKey(key))
            m_Registry.Add(key, new RegisterRequest { ImageRequest = _Request, SpriteName = _SpriteName, Suffix = _ForceSuffix });
        SpriteRequest request = new SpriteRequest(_UpdateCallback);
        m_Registry[key].SpriteRequestList.Add(request);
        // One callback maps to one list only; registering the same callback under another key
        // replaces that mapping, and Unregister cleans every list that holds the callback.
        m_CallbacksMap[_UpdateCallback] = m_Registry[key].SpriteRequestList;
        // GetSprite also installs the handler that starts a load once an invalid sprite goes on
        // screen.
        UIAtlasRect sprite = GetSprite(key, _ScaleMode);
        if (sprite.Valid || (!_SizeRequest && sprite.GetPriority() != UIAtlasRect.Priority.OnScreen))
            request.Fulfill(sprite);
        else
            BakeSprite(sprite, _SizeRequest ? request : null);
    }

    /// <summary>
    /// Removes every request holding this callback, first from the list it maps to and then from
    /// all registry lists. A callback never passed to Register is ignored.
    /// </summary>
    public void Unregister(Action<UIAtlasRect> _UpdateCallback)
    {
        if (m_CallbacksMap.ContainsKey(_UpdateCallback))
        {
            if (m_CallbacksMap[_UpdateCallback] != null)
                m_CallbacksMap[_UpdateCallback].RemoveAll(_SpriteRequest => _SpriteRequest.CompareCallbacks(_UpdateCallback));
            m_CallbacksMap.Remove(_UpdateCallback);
            foreach (var registerRequest in m_Registry.Values)
                registerRequest.SpriteRequestList.RemoveAll(_SpriteRequest => _SpriteRequest.CompareCallbacks(_UpdateCallback));
        }
    }

    /// <summary>
    /// Combines _DefaultSuffix with the build and account flags into the set passed to texture
    /// loads and stored on loaded sprites.
    /// </summary>
    public UISuffixSet GetCurrentSuffixes(UISuffix _DefaultSuffix = UISuffix.None)
    {
        UISuffix suffix = _DefaultSuffix;
        if (AppConfig.IS_HD)
            suffix |= UISuffix.HD;
        // Retina (the QD suffix) is always added; HD is added only on HD builds, and VIP only
        // when the account enables the VIP skin.
        suffix |= UISuffix.Retina;
        if (Account.instance.EnableVipSkin)
            suffix |= UISuffix.VIP;

        return new UISuffixSet(suffix);
    }

    /// <summary>
    /// Adjusts the file name in the request URL to the requested web scale, then appends a
    /// data_hash parameter when a hash is given. Example: for a path ending in 12.png, DOUBLE gives
    /// 12_qd.png and NORMAL gives 12_hd.png; HALF turns 12_hd.png back into 12.png.
    /// </summary>
    public string ImageRequest2Url(ImageRequest _Request)
    {
        string url = _Request.Url;
        switch (_Request.WebImageScale)
        {
            case WebImageScale.DOUBLE:
                AddSuffix(ref url, QD_SUFFIX);
                break;
            case WebImageScale.NORMAL:
                RemoveSuffix(ref url, QD_SUFFIX);
                AddSuffix(ref url, HD_SUFFIX);
                break;
            case WebImageScale.HALF:
                RemoveSuffix(ref url, QD_SUFFIX);
                RemoveSuffix(ref url, HD_SUFFIX);
                break;
            // NONE keeps the URL exactly as given; the ad banner and generic image requests use
            // it.
            case WebImageScale.NONE:
                break;
        }
        // The hash becomes a query parameter, so a changed hash yields a different URL.
        if (!string.IsNullOrEmpty(_Request.DataHash))
            url = UrlTools.HttpUtility.AddParam(url, "data_hash", _Request.DataHash);

        return url;
    }

    /// <summary>
    /// Fixed atlas page size in pixels.
    /// </summary>
    protected override int AtlasSize { get { return 2048; } }
    protected override bool GrowUpBehaviour { get { return true; } }
    protected override bool NewAtlasBehaviour { get { return true; } }

    /// <summary>
    /// Drains the bake queue into pack orders before the base update. A scale of about 1 sends
    /// int.MaxValue as the width limit, otherwise the scaled width; for example, scale 0.5 on a
    /// 300-pixel texture gives 150. The loop repeats while entries remain, so anything queued
    /// during PackQueue is packed in the same call.
    /// </summary>
    protected override void UpdateQueue()
    {
        while (m_TryBakeQueue.Count > 0)
        {
            List<TexturePackOrder> orders = m_TryBakeQueue.Select(p => new TexturePackOrder(p.Key, p.Value.Texture, GetSprite(p.Key), Mathf.Approximately(p.Value.Scale, 1f) ? int.MaxValue : Mathf.RoundToInt(p.Value.Scale * p.Value.Texture.Width))).ToList();
            // Cleared before packing, so entries added while PackQueue runs survive and form the
            // next pass.
            m_TryBakeQueue.Clear();
            PackQueue(orders);
        }
        base.UpdateQueue();
    }

    /// <summary>
    /// Unity calls this on both pause and resume; each call forces a defragmentation.
    /// </summary>
    private void OnApplicationPause(bool _Pause)
    {
        Defragmentation();
    }

    protected override void LateUpdate()
    {
        m_OnPrepare.InvokeEvent();
        base.LateUpdate();
    }

    /// <summary>
    /// With _Force, the default, atlases and images are always dropped; otherwise only when at
    /// least FORCE_DEFRAGMENTATION_DELAY seconds have passed since the last run. The warning is
    /// logged on every call, including calls that do nothing.
    /// </summary>
    protected override void Defragmentation(bool _Force = true)
    {
        Print.LogWarning(name + " defragmentation");
        if (_Force || Time.realtimeSinceStartup - m_LastDefragmentationTime >= FORCE_DEFRAGMENTATION_DELAY)
        {
            m_LastDefragmentationTime = Time.realtimeSinceStartup;
            RemoveAllAtlases();
            ClearImagesFromMemory();
        }
    }

    /// <summary>
    /// A web request is keyed by its ImageKey alone; a named sprite by its name plus the forced
    /// suffix written with an @ separator, so one name with different suffixes gives distinct keys.
    /// </summary>
    private string MakeKey(string _SpriteName, UISuffix _ForceSuffix, ImageRequest _Request)
    {
        return _Request == null ? _SpriteName + _ForceSuffix.ToFilenameSuffix("@") : _Request.ImageKey;
    }

    /// <summary>
    /// Resets the sprite's metrics, then computes a shrink factor: the UI scale value, halved for a
    /// retina result, capped at 1 and left at 1 for textures one pixel wide or high. Example: a
    /// retina 200x100 texture with a scale value of 1 gives a factor of 0.5, Scale 1 and a pixel
    /// size of 100x50. A missing texture marks the sprite invalid.
    /// </summary>
    private void OnTexLoadComplete(long _RequestID, UIAtlasRect _Sprite, UISuffix _Suffix, SpriteRequest _SizeRequest, ResourceManager.LoadTexResult _Result)
    {
        if (_RequestID < m_ResourceLoadStartID)
            return;     // Out of date request
        _Sprite.SuffixSet = GetCurrentSuffixes(_Suffix);
        _Sprite.Loaded = true;
        _Sprite.Scale = 1f;
        _Sprite.PixelSize = new UISize(0f, 0f);
        if (_Result != null && _Result.Texture != null)
        {
            float transform = 1f;
            if (_Result.Texture.Width > 1 && _Result.Texture.Height > 1)    // One-pixel texture always valid
                transform = Mathf.Min(UICamera.scaleFactor.ToValue() / (_Result.SuffixFallback.HasRetina ? 2f : 1f), 1f);
            _Sprite.Scale = (_Result.SuffixFallback.HasRetina ? 2f : 1f) * transform;
            _Sprite.PixelSize = new UISize(transform * _Result.Texture.Width, transform * _Result.Texture.Height);
            _Sprite.Format = _Result.Texture.Format;
            // Size requests only receive the metrics; other loads queue the texture for packing
            // with its shrink factor.
            if (_SizeRequest == null)
                m_TryBakeQueue[_Sprite.Name] = new BakeTexture(_Result.Texture, transform);
        }
        else
            _Sprite.Valid = false;

        // Size requests are answered here even when the load failed and the sprite is invalid.
        if (_SizeRequest != null)
            _SizeRequest.Fulfill(_Sprite);
    }

    /// <summary>
    /// If the sprite's texture is already waiting to be packed, no load starts and a size request
    /// gets the sprite as it stands. Registry data picks the source: a web request's URL, or the
    /// sprite name with its forced suffix. A sprite with no registry entry loads by its own name
    /// with no suffix.
    /// </summary>
    private void BakeSprite(UIAtlasRect _Sprite, SpriteRequest _SizeRequest)
    {
        if (m_TryBakeQueue.ContainsKey(_Sprite.Name))
        {
            if (_SizeRequest != null)
                _SizeRequest.Fulfill(_Sprite);
            return;
        }
        // The callback captures this ID so OnTexLoadComplete can drop results of loads started
        // before the last image clear.
        long requestID = m_ResourceLoadRequestID++;
        ImageRequest request = null;
        string name = _Sprite.Name;
        UISuffix suffix = UISuffix.None;
        RegisterRequest registerRequest;
        if (m_Registry.TryGetValue(_Sprite.Name, out registerRequest))
        {
            request = registerRequest.ImageRequest;
            name = registerRequest.SpriteName;
            suffix = registerRequest.Suffix;
        }
        // Named sprites always pass true for the proxy flag; web requests pass their own
        // IgnoreProxy.
        ResourceManager.instance.LoadTex(request == null ? name : ImageRequest2Url(request), request == null ? true : request.IgnoreProxy, GetCurrentSuffixes(suffix), (ResourceManager.LoadTexResult _Result) => 
            OnTexLoadComplete(requestID, _Sprite, suffix, _SizeRequest, _Result)
        );
    }

    /// <summary>
    /// Inserts _Suffix before the first occurrence of the extension, unless suffix plus extension
    /// already appears past index 0. Nothing changes when the extension is not found past index 0.
    /// </summary>
    private void AddSuffix(ref string _Path, string _Suffix)
    {
        string extension = GetExtension(_Path);
        var isSuffixAdded = _Path.IndexOf(_Suffix + extension) > 0;
        if (isSuffixAdded)
            return;
        int insertIndex = _Path.IndexOf(extension);
        if (insertIndex > 0)
            _Path = _Path.Insert(insertIndex, _Suffix);
    }

    /// <summary>
    /// Removes the suffix only where it directly precedes the extension, at the first such match
    /// past index 0.
    /// </summary>
    private void RemoveSuffix(ref string _Path, string _Suffix)
    {
        string extension = GetExtension(_Path);
        int removeIndex = _Path.IndexOf(_Suffix + extension);
        if (removeIndex > 0)
            _Path = _Path.Remove(removeIndex, _Suffix.Length);
    }

    /// <summary>
    /// Returns the extension of the URL's path with its dot. It returns .png when the path has
    /// none, or when the string is not an absolute URI, which Uri rejects with a logged exception.
    /// </summary>
    private string GetExtension(string _Url)
    {
        try
        {
            var uri = new Uri(_Url);
            string extension = System.IO.Path.GetExtension(uri.AbsolutePath);

            if (string.IsNullOrEmpty(extension))
                return ".png";

            return extension;
        }
        catch (Exception e)
        {
            Print.LogError("Get extension exception: " + e.Message + ", url: " + _Url);
            return ".png";
        }
    }

    /// <summary>
    /// Returns a copy of the waiting requests, so callbacks that register or unregister do not
    /// change the list being walked. A key with no entry gets an empty one named after the key.
    /// </summary>
    private List<SpriteRequest> GetRequestsForSprite(string _SpriteKey)
    {
        if (!m_Registry.ContainsKey(_SpriteKey))
            m_Registry[_SpriteKey] = new RegisterRequest { SpriteName = _SpriteKey };
        return new List<SpriteRequest>(m_Registry[_SpriteKey].SpriteRequestList);
    }

    /// <summary>
    /// The scale mode applies only when the entry is created. Each new entry starts a load whenever
    /// its priority changes to on screen while it is invalid.
    /// </summary>
    private UIAtlasRect GetSprite(string _Name, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit)
    {
        if (string.IsNullOrEmpty(_Name))
            return null;
        UIAtlasRect item;
        if (!m_Sprites.TryGetValue(_Name, out item))
        {
            item = new UIAtlasRect(_Name, _ScaleMode);
            item.OnPriorityChanged += (UIAtlasRect _Sprite) =>
            {
                if (_Sprite.GetPriority() == UIAtlasRect.Priority.OnScreen && !_Sprite.Valid)
                    BakeSprite(_Sprite, null);
            };
            m_Sprites.Add(_Name, item);
        }
        return item;
    }

    /// <summary>
    /// A failed pack clears all images from memory; a successful one hands the packed sprite to
    /// every waiting callback.
    /// </summary>
    protected override void OnImageLoaded(TexturePackOrder _Item, bool _Failed)
    {
        if (_Failed)
            ClearImagesFromMemory();
        else
            FulfillSprite(_Item.Img);
    }

    /// <summary>
    /// Listeners first receive the current sprite objects, then pending bakes are discarded. Next
    /// the start ID is raised so loads already in flight are ignored, and finally every known
    /// sprite is loaded again, whatever its priority.
    /// </summary>
    protected override void OnImageClear()
    {
        List<UIAtlasRect> sprites = new List<UIAtlasRect>(m_Sprites.Values);
        foreach (var item in sprites)
            FulfillSprite(item);
        m_TryBakeQueue.Clear();
        m_ResourceLoadStartID = m_ResourceLoadRequestID;
        foreach (var item in sprites)
            BakeSprite(item, null);
    }

    private void FulfillSprite(UIAtlasRect _Sprite)
    {
        foreach (var request in GetRequestsForSprite(_Sprite.Name))
        {
            // Fulfill skips any request that was last given this same sprite object.
            if (request != null)
                request.Fulfill(_Sprite);
        }
    }

    /// <summary>
    /// Yields sprites by rising priority, from Delete up to but not including OnScreen, so the
    /// lowest-priority sprites are offered for freeing first.
    /// </summary>
    protected override IEnumerable<UIAtlasRect> FreeableSprites()
    {
        for (UIAtlasRect.Priority p = UIAtlasRect.Priority.Delete; p < UIAtlasRect.Priority.OnScreen; ++p)
        {
            foreach (var item in m_Sprites.Where(s => s.Value.GetPriority() == p))
                yield return item.Value;
        }
    }

    protected override RectanglePacker CrtRectanglePacker(int _Width, int _Height)
    {
        return new ArevaloRectanglePacker(_Width, _Height);
    }

    /// <summary>
    /// Builds a packer of the new size seeded from an existing one; a packer of any other type logs
    /// an error and yields null.
    /// </summary>
    public RectanglePacker CrtRectanglePacker(int _Width, int _Height, RectanglePacker _SourcePacker)
    {
        ArevaloRectanglePacker arevRectPacker = _SourcePacker as ArevaloRectanglePacker;
        if (arevRectPacker != null)
            return new ArevaloRectanglePacker(_Width, _Height, arevRectPacker);

        Print.LogError("Expected ArevaloRectanglePacker!");
        return null;
    }

    /// <summary>
    /// Maps the UI scale factor to a web image scale: 2x to DOUBLE, 1x to NORMAL, anything else to
    /// HALF.
    /// </summary>
    private WebImageScale GetTargetWebImageScale()
    {
        switch (UICamera.scaleFactor)
        {
            case UIScaleFactor.is2X:
                return WebImageScale.DOUBLE;
            case UIScaleFactor.is1X:
                return WebImageScale.NORMAL;
            default:
                return WebImageScale.HALF;
        }
    }

    /// <summary>
    /// Wraps a request in a style whose normal state shows it scaled to fit, with a one-pixel
    /// border and centered.
    /// </summary>
    private UIStyle Request2Style(ImageRequest _Request)
    {
        return new UIStyle(UIStyle.none)
        {
            StateNormal = { SpriteRequest = _Request, ScaleMode = UIScaleMode.ScaleToFit },
            Border = new RectOffset(1, 1, 1, 1),
            Alignment = TextAnchor.MiddleCenter
        };
    }

    public UIStyle PrefetchAdBanner(string _Url)
    {
        return Request2Style(new ImageRequest(_Url, WebImageScale.NONE, ignoreProxy: false));
    }

    public UIStyle PrefetchAvatar(ulong _ID, string _DataHash)
    {
        // Without a data hash no avatar is fetched, and an empty style is returned.
        if (!string.IsNullOrEmpty(_DataHash))
            return Request2Style(new ImageRequest(string.Format(AVATAR_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale(), _DataHash));
        return UIStyle.none;
    }

    public UIStyle PrefetchGameIcon(ulong _ID)
    {
        return Request2Style(new ImageRequest(string.Format(GAME_ICONS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchGameBanner(ulong _ID)
    {
        return Request2Style(new ImageRequest(string.Format(GAME_BANNERS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchAchievementIcon(string _Name)
    {
        return Request2Style(new ImageRequest(string.Format(ACHIEVEMENT_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Name), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchGenericImage(string _Url, int _MaxWidth = int.MaxValue, bool _IgnoreProxy = false)
    {
        return Request2Style(new ImageRequest(_Url, WebImageScale.NONE, null, maxWidth:_MaxWidth, ignoreProxy:_IgnoreProxy));
    }

    public UIStyle PrefetchStoreGroupIcon(string _ID)
    {
        return Request2Style(new ImageRequest(string.Format(STORE_GROUP_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale(), null));
    }

    public UIStyle PrefetchStoreItemIcon(string _ID)
    {
        return Request2Style(new ImageRequest(string.Format(STORE_ITEM_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchDailyBonusIcon(string _ID)
    {
        return Request2Style(new ImageRequest(string.Format(DAILY_BONUS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale()));
    }

    public UIStyle PrefetchQuestIcon(int _TypeId)
    {
        // Type ID 0 yields an empty style.
        if (_TypeId != 0)
            return Request2Style(new ImageRequest(string.Format(QUESTS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _TypeId.ToString()), GetTargetWebImageScale()));
        return UIStyle.none;
    }

    public UIStyle PrefetchNotificationIcon(string _Icon, bool _Small = false)
    {
        WebImageScale scale = GetTargetWebImageScale();
        // Small icons drop one scale step: DOUBLE becomes NORMAL and everything else becomes HALF.
        if (_Small)
        {
            switch (scale)
            {
                case WebImageScale.DOUBLE:
                    scale = WebImageScale.NORMAL;
                    break;
                case WebImageScale.NORMAL:
                    scale = WebImageScale.HALF;
                    break;
                default:
                    scale = WebImageScale.HALF;
                    break;
            }
        }
        return Request2Style(new ImageRequest(string.Format(NOTIFICATION_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Icon), scale));
    }

    public UIStyle PrefetchCupIcon(CupInfo _Cup)
    {
        // A null cup yields an empty style; the pedestal method below does the same for a null
        // pedestal.
        if (_Cup != null)
            return Request2Style(new ImageRequest(string.Format(CUPS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Cup.Icon.ToString()), GetTargetWebImageScale()));
        return UIStyle.none;
    }

    public UIStyle PrefetchPedestalIcon(CupPedestal _Pedestal)
    {
        if (_Pedestal != null)
            return Request2Style(new ImageRequest(string.Format(PEDESTALS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Pedestal.Icon.ToString()), GetTargetWebImageScale(), null));
        return UIStyle.none;
    }

    public UIStyle PrefetchWeeklyTnRewardIcon(int _ID)
    {
        return Request2Style(new ImageRequest(string.Format(WEEKLY_TN_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID.ToString()), GetTargetWebImageScale()));
    }

    #region classes
    /// <summary>
    /// One waiting callback; it receives a sprite only when that sprite differs by reference from
    /// the last one it got, and NewBorn stays true until the first delivery.
    /// </summary>
    class SpriteRequest
    {
        public bool NewBorn { get; private set; }
        private Action<UIAtlasRect> m_Callback;
        private UIAtlasRect m_PrevFullfiledSprite;

        public SpriteRequest(Action<UIAtlasRect> _Callback)
        {
            this.m_Callback = _Callback;
            this.NewBorn = true;
        }

        public void Fulfill(UIAtlasRect _Sprite)
        {
            if (ReferenceEquals(m_PrevFullfiledSprite, _Sprite))
                return;
            m_PrevFullfiledSprite = _Sprite;
            NewBorn = false;
            if (m_Callback != null)
                m_Callback(_Sprite);
        }

        public bool CompareCallbacks(Action<UIAtlasRect> _Callback)
        {
            return _Callback == m_Callback;
        }
    }

    /// <summary>
    /// Per-key record of the image source, the sprite name and forced suffix to load it by, and the
    /// callbacks waiting for it.
    /// </summary>
    class RegisterRequest
    {
        public ImageRequest ImageRequest { get; set; }
        public string SpriteName { get; set; }
        public UISuffix Suffix { get; set; }
        public List<SpriteRequest> SpriteRequestList = new List<SpriteRequest>();
    }

    /// <summary>
    /// A loaded texture plus the factor to shrink it by when it is packed.
    /// </summary>
    public class BakeTexture
    {
        public ResourceManager.TexturePtr Texture { get; private set; }
        public float Scale { get; set; }

        public BakeTexture(ResourceManager.TexturePtr _Texture, float _Scale)
        {
            Texture = _Texture;
            Scale = _Scale;
        }
    }
    #endregion
}
