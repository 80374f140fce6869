/*
 * Shows a player's profile in two kinds of widget. UIPlayerProfileInfo builds stacked
 * icon-and-text rows from a PlayerInfo, then polls that player every frame and rewrites only the
 * rows whose cached value has changed. UIPlayerProfileLiteBase and its three subclasses show an
 * avatar square with property labels beside it. Their flag-based static Create turns a
 * PropertyFlag mask into a flag-to-style dictionary through CreateWithProps. That method then
 * calls a subclass factory delegate, which builds the object and runs the instance Create. The
 * instance Create lays out an avatar anchor, calls the virtual CrtUIPlayerAvatar and builds the
 * labels; Update rebuilds every label when any shown value differs from its cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProfileInfo : UINode
{
    /// <summary>
    /// Minimum gap in seconds between clipboard notifications; a copy made sooner still reaches the
    /// clipboard but shows no notification.
    /// </summary>
    private const float ID_NOTIFICATION_INTERVAL = 5;

    /// <summary>
    /// Player being displayed; Update does nothing while it is null, and Create sets it.
    /// </summary>
    private PlayerInfo    m_Player;

    /// <summary>
    /// Each text node is paired with the value last written into it, and Update compares the
    /// player's current value against that cache; a node stays null when its row was not created.
    /// </summary>
    private UIText        m_AmountNode;
    private double        m_Amount;

    /// <summary>
    /// Created only for account players.
    /// </summary>
    private UIText        m_GoldNode;
    private double        m_Gold;

    /// <summary>
    /// Created only for non-account players; state, last login and table ID together decide the
    /// status text, so all three are cached.
    /// </summary>
    private UIText        m_StateNode;
    private PlayerInfo.State      m_State;
    private DateTime      m_LastLogin;

    /// <summary>
    /// Created unless the player is an account and the ID button is shown.
    /// </summary>
    private UIText        m_LocationNode;
    private String        m_Location;
    /// <summary>
    /// Starts at UInt64.MaxValue until a status row seeds it from the player.
    /// </summary>
    private UInt64        m_TableID = UInt64.MaxValue;

    /// <summary>
    /// Time.time of the last shown notification; starting at -1 means the first copy shows a
    /// notification only once Time.time exceeds 4 seconds.
    /// </summary>
    private float         m_IDCopyTime = -1;

    /// <summary>
    /// Creates the component under _Group through UITools.CreateObject and then lays out its rows;
    /// callers use this rather than the private instance Create.
    /// </summary>
    public static UIPlayerProfileInfo Create(UINode _Group, String _ID, Rect _Rect, 
        PlayerInfo _Player, bool _ShowID, float _IconSize, float _TextHeight, float _TextOffset)
    {
        UIPlayerProfileInfo profile = UITools.CreateObject<UIPlayerProfileInfo>(_Group, _ID);
        profile.Create(_Rect, _Player, _ShowID, _IconSize, _TextHeight, _TextOffset);
        return profile;
    }

    /// <summary>
    /// Per-frame polling; each branch assigns the new value to its cache inside the text call, so a
    /// row is rewritten once per change rather than every frame.
    /// </summary>
    private void Update()
    {
        if (m_Player == null)
            return;

        if (m_LocationNode.IsNotNULL() && m_Player.Location != m_Location)
        {
            m_LocationNode.Text = GetLocationText(m_Location = m_Player.Location);
        }

        if (m_AmountNode.IsNotNULL() && m_Player.Amount != m_Amount)
        {
            m_AmountNode.Text = GetAmountText(m_Amount = m_Player.Amount);
        }

        if (m_GoldNode.IsNotNULL() && m_Player.Gold != m_Gold)
        {
            m_GoldNode.Text = GetGoldText(m_Gold = m_Player.Gold);
        }

        if (m_StateNode.IsNotNULL())
        {
            // The table ID is compared as well because the in-game text shows that table's buy-in;
            // it is cached before the text is rebuilt.
            if (m_Player.GetState() != m_State ||
                m_Player.LastLogin != m_LastLogin ||
                m_Player.InGameTableID != m_TableID)
            {
                m_TableID = m_Player.InGameTableID;
                m_StateNode.Text = GetStateText(m_State = m_Player.GetState(), m_Player.InGameTable, m_LastLogin = m_Player.LastLogin);
            }
        }
    }

    /// <summary>
    /// Rows are stacked downward by _TextHeight + _TextOffset. With 20 and 4, an account gets
    /// Amount at 0 and Coins at 24, a non-account gets Amount at 0, Location at 24 and Status at
    /// 48.
    /// </summary>
    private void Create(Rect _Rect, PlayerInfo _Player, bool _ShowID, float _IconSize, float _TextHeight, float _TextOffset)
    {
        // Base layout must run first, because RectInLCS supplies every row's width.
        Create(_Rect);
        m_Player = _Player;

        float offset = 0;
        m_AmountNode = CreateInfoNode("Amount", new Rect(0, offset, RectInLCS.width, _TextHeight), UIRender.GetStyle("profile_chips_icon"), 
            _IconSize, GetAmountText(m_Amount = m_Player.Amount));

        offset += _TextHeight + _TextOffset;

        if (m_Player.IsAccount)
        {
            m_GoldNode = CreateInfoNode("Coins", new Rect(0, offset, RectInLCS.width, _TextHeight), 
                UIRender.GetStyle("profile_coins_icon"),
                _IconSize, GetGoldText(m_Gold = m_Player.Gold));

            offset += _TextHeight + _TextOffset;
        }

        // The ID button reaches back one slot, so with 20 and 4 it spans y 24 to 68, covering the
        // coins row and the following slot.
        if (m_Player.IsAccount && _ShowID)
        {
            UIButton.Create(this, "button", new Rect(0, offset - _TextHeight - _TextOffset, RectInLCS.width, 2 * _TextHeight + _TextOffset), Utility.GetConvertedUserID(m_Player.ID.ToString()),
                UIRender.GetStyle("profile_id_edit_icon"),
                () =>
                    {
                        // The lambda reads m_Player.ID when clicked, not when the button is built.
                        CopyIDToClipBoard(m_Player.ID);
                    },
                UIButtonHoverModificator.DarkenColor);
        }
        else
        {
            // Location takes the slot the ID button would otherwise use.
            m_LocationNode = CreateInfoNode("Location", new Rect(0, offset, RectInLCS.width, _TextHeight),
                UIRender.GetStyle("profile_location_icon"),
                _IconSize, GetLocationText(m_Location = m_Player.Location));
        }

        offset += _TextHeight + _TextOffset;

        // Seeding the state, login and table caches here keeps Update from rewriting the status
        // row until one of them changes.
        if (!m_Player.IsAccount)
        {
            m_TableID = m_Player.InGameTableID;
            m_StateNode = CreateInfoNode("Status", new Rect(0, offset, RectInLCS.width, _TextHeight),
                UIRender.GetStyle("profile_state"),
                _IconSize, GetStateText(m_State = m_Player.GetState(), m_Player.InGameTable, m_LastLogin = m_Player.LastLogin),
                UIRender.GetStyle("profile_state"));
        }
    }
    
    /// <summary>
    /// The icon is a square of _IconSize centred vertically in the row, so a 20-high row with a 16
    /// icon puts it at y + 2. Text begins at x + row height + 5, reserving a square of row height
    /// for the icon. The text node is returned so Update can change it, and the text style defaults
    /// to "menu_friend_profile_info".
    /// </summary>
    private UIText CreateInfoNode(string _ID, Rect _Rect, UIStyle _Icon, float _IconSize, string _Value, UIStyle _TextStyle = null)
    {
        UIImage.Create(this, _ID + ".icon", new Rect(_Rect.x, _Rect.y + (_Rect.height - _IconSize) / 2, _IconSize, _IconSize), _Icon, false);
        return UIText.Create(
            this, _ID + ".text", 
            new Rect(_Rect.x + _Rect.height + 5, _Rect.y, _Rect.width - _Rect.height, _Rect.height), 
            _Value, _TextStyle ?? UIRender.GetStyle("menu_friend_profile_info"));
    } 

    /// <summary>
    /// Copies the converted ID on every call; only the notification is throttled by
    /// ID_NOTIFICATION_INTERVAL.
    /// </summary>
    private void CopyIDToClipBoard(UInt64 _PlayerID)
    {
        String id = Utility.GetConvertedUserID(_PlayerID.ToString());
        HWUtils.CopyToClipboard(id);

        bool showNotification = (Time.time - m_IDCopyTime) > ID_NOTIFICATION_INTERVAL;
        if (showNotification)
        {
            NotificationManager.instance.CreateModalNotificaiton(UINotificationUtility.ContentStyle,
                    (_Notification) =>  
                    {
                        UINotificationUtility.CreateTitle(
                            _Notification, 
                            Language.Format("CLIPBOARD_NOTIFICATION", id).ToUpperInvariant());
                        UINotificationUtility.AlignContent(_Notification);
                    });

            // The timer is reset only when a notification is shown, so repeated clicks inside the
            // window do not extend it.
            m_IDCopyTime = Time.time;
        }
    }

    /// <summary>
    /// A null or empty location falls back to the localized unknown text; both paths return upper
    /// case.
    /// </summary>
    private string GetLocationText(string _Location)
    {
        String result = (_Location ?? String.Empty).ToUpperInvariant();
        if (String.IsNullOrEmpty(result))
        {
            result = Language.Get("PROFILE_LOCATION_UNKNOWN").ToUpperInvariant();
        }

        return result;
    }

    private string GetAmountText(double _Amount)
    {
        return Utility.ToDisplayCurrencyString(_Amount, false, false, true, true);
    }

    /// <summary>
    /// InGame text shows the table buy-in, using a separate key for pro tables; Lobby and Offline
    /// use their own texts, and any other state gives empty text. The result is wrapped in a font
    /// tag with one colour for InGame and another for every other state.
    /// </summary>
    private String GetStateText(PlayerInfo.State _State, TableInfo _Table, DateTime _LastLogin)
    {
        String text = String.Empty;
        switch (_State)
        {
        case PlayerInfo.State.InGame:
            // The InGame branch reads _Table, so callers must pass a non-null table for that
            // state.
            if (!_Table.IsPro)
            {
                text = Utility.StringFormat(Language.Get("PROFILE_INGAME_BUYIN"), _Table.Buyin);
            }
            else
            {
                text = Utility.StringFormat(Language.Get("POKER_PRO_TABLE_BUYIN"), _Table.Buyin);
            }

            break;

        case PlayerInfo.State.Lobby:
            text = Language.Get("PROFILE_PLAYER_STATUS_LOBBY");
            break;

        case PlayerInfo.State.Offline:
            text = PlayerInfo.LastLoginToString(_LastLogin); break;
        }
        return string.Format("<font color=#{0}>{1}</font>", _State == PlayerInfo.State.InGame ? "6CA449FF" : "FFFFFFA2",
            text.ToUpperInvariant());
    }

    private string GetGoldText(double _Coins)
    {
        return Language.Format("PROFILE_COINS_OF_PLAYER", Utility.ToDisplayCurrencyString(_Coins, false, false, true, false)).ToUpperInvariant();
    }
}

/// <summary>
/// Lite variant with the default avatar that forwards the last-message-date getter to the labels.
/// </summary>
public class UIPlayerProfileLite : UIPlayerProfileLiteBase
{
    public static new UIPlayerProfileLite Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, 
        PlayerInfo.PropertyFlag _PropFlags, float _Padding = 0, Func<DateTime> _LastMessageDate = null)
    {
        // CreateWithProps returns the base type, so the result is cast back; the lambda routes to
        // this class's dictionary-based Create.
        return CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags, 
            (UINode _Group_, String _ID_, Rect _Rect_, PlayerInfo _Profile_, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props_, bool _Online_, float _Padding_, Func<DateTime> _LastMessageDate_) => 
                Create(_Group_, _ID_, _Rect_, _Profile_, _Props_, _Online_, _Padding_, _LastMessageDate_), _Padding, _LastMessageDate)
            as UIPlayerProfileLite;
    }

    public static UIPlayerProfileLite Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, 
        bool _Online = false, float _Padding = 0, Func<DateTime> _LastMessageDate = null)
    {
        UIPlayerProfileLite profile = UITools.CreateObject<UIPlayerProfileLite>(_Group, _ID);
        profile.Create(_Rect, _Profile, _Props, _Online, _Padding, _LastMessageDate);
        return profile;
    }
}

/// <summary>
/// Variant that uses UIPlayerAvatar2 and passes no last-message getter, so a LastMessageDate label
/// stays empty.
/// </summary>
public class UIPlayerProfileLite2 : UIPlayerProfileLiteBase
{
    public static new UIPlayerProfileLite2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, 
        PlayerInfo.PropertyFlag _PropFlags, float _Padding = 0)
    {
        return CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags,
            (UINode _Group_, String _ID_, Rect _Rect_, PlayerInfo _Profile_, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props_, bool _Online_, float _Padding_, Func<DateTime> _LastMessageDate_) =>
                Create(_Group_, _ID_, _Rect_, _Profile_, _Props_, _Online_, _Padding_, _LastMessageDate_), _Padding, null)
            as UIPlayerProfileLite2;
    }

    /// <summary>
    /// Private here, so outside code reaches this class only through the flag-based Create.
    /// </summary>
    private static UIPlayerProfileLite2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, 
        Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online = false, float _Padding = 0,
        Func<DateTime> _GetLastMessageDate = null)
    {
        UIPlayerProfileLite2 profile = UITools.CreateObject<UIPlayerProfileLite2>(_Group, _ID);
        profile.Create(_Rect, _Profile, _Props, _Online, _Padding, _GetLastMessageDate);
        return profile;
    }

    /// <summary>
    /// The anchor sits at (h/2, h/2) of the widget, so a rect offset by -h/2 fills the widget's
    /// left h-by-h square.
    /// </summary>
    protected override void CrtUIPlayerAvatar(Rect _Rect, PlayerInfo _Profile, bool _Online)
    {
        UIPlayerAvatar2.Create(m_AvatarNode, "avatar",
           new Rect(-_Rect.height / 2, -_Rect.height / 2, _Rect.height, _Rect.height),
           _Profile, _Online);
    }
}

/// <summary>
/// Shared base for the lite profile widgets. Subclasses pick the avatar by overriding
/// CrtUIPlayerAvatar and supply a factory to CreateWithProps.
/// </summary>
public class UIPlayerProfileLiteBase : UINode
{
#region static
    public const string DEFAULT_NAME_STYLE = "lite_profile_name";
    public const string DEFAULT_MONEY_STYLE = "lite_profile_money";
    public const string DEFAULT_COIN_STYLE = "lite_profile_coins";
    public const string DEFAULT_LEVEL_STYLE = "lite_profile_level";
    public const string DEFAULT_STATUS_STYLE = "lite_profile_status";
    public const string DEFAULT_ID_STYLE = "lite_profile_id";
    public const string DEFAULT_LOCATION_STYLE = "lite_profile_location";
    public const string DEFAULT_LAST_THREAD_MESSAGE_STYLE = "lite_profile_last_message";

    /// <summary>
    /// Each flag set in _PropFlags adds one entry whose style is the HD variant when
    /// AppConfig.IS_HD is true, or otherwise the DEFAULT_ constant. Flags not listed add nothing.
    /// </summary>
    protected static UIPlayerProfileLiteBase CreateWithProps(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile,
        PlayerInfo.PropertyFlag _PropFlags, CrtDelegate _Crt, float _Padding = 0, Func<DateTime> _GetLastMessageDate = null)
    {
        Dictionary<PlayerInfo.PropertyFlag, UIStyle> props =
            new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();

        if ((_PropFlags & PlayerInfo.PropertyFlag.Nick) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.Nick, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_name_hd") : UIRender.GetStyle(DEFAULT_NAME_STYLE));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Amount) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.Amount, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_money_hd") : UIRender.GetStyle(DEFAULT_MONEY_STYLE));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Coins) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.Coins, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_coins_hd") : UIRender.GetStyle(DEFAULT_COIN_STYLE));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Level) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.Level, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_level_hd") : UIRender.GetStyle(DEFAULT_LEVEL_STYLE));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Id) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.Id, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_id_hd") : UIRender.GetStyle(DEFAULT_ID_STYLE));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Location) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.Location, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_location_hd") : UIRender.GetStyle(DEFAULT_LOCATION_STYLE));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.Status) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.Status, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_status_hd") : UIRender.GetStyle(DEFAULT_STATUS_STYLE));
        }
        if ((_PropFlags & PlayerInfo.PropertyFlag.LastMessageDate) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.LastMessageDate, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_last_message_hd") : UIRender.GetStyle(DEFAULT_LAST_THREAD_MESSAGE_STYLE));
        }
        // Online is not a label; it only becomes the avatar's online bool.
        bool online = (_PropFlags & PlayerInfo.PropertyFlag.Online) != 0;
        return _Crt(_Group, _ID, _Rect, _Profile, props, online, _Padding, _GetLastMessageDate);
    }

    /// <summary>
    /// Factory signature that lets CreateWithProps build the right subclass without knowing it.
    /// </summary>
    protected delegate UIPlayerProfileLiteBase CrtDelegate(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile,
       Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online, float _Padding, Func<DateTime> _GetLastMessageDate);

#endregion

    private PlayerInfo m_Player;
    /// <summary>
    /// Style per property to show; its keys decide which labels exist.
    /// </summary>
    private Dictionary<PlayerInfo.PropertyFlag, UIStyle> m_Props;
    /// <summary>
    /// Union of m_Props keys, filled in CreatePlayerProperty; Update checks only properties whose
    /// flag is set here.
    /// </summary>
    private PlayerInfo.PropertyFlag m_PropsFlag;

    /// <summary>
    /// Values last rendered, compared against the player in Update.
    /// </summary>
    private string m_Nick;
    private double m_Amount;
    private double m_Gold;
    private int m_Level;
    private PlayerInfo.State m_State;
    private ulong m_Id;
    private string m_Location;

    private float m_Padding;
    private DateTime m_LastLogin;
    private DateTime m_LastMessageDate;
    /// <summary>
    /// Container holding every label; removed and recreated on each rebuild.
    /// </summary>
    private UINode m_Property;
    /// <summary>
    /// Zero-sized anchor at the centre of the avatar square; subclasses create their avatar inside
    /// it.
    /// </summary>
    protected UINode m_AvatarNode;

    protected Func<DateTime> m_GetLastMessageDate;

    public PlayerInfo Player
    {
        get { return m_Player; }
    }

    /// <summary>
    /// Reads m_Player without a null check, so it relies on Create having assigned it. The else-if
    /// chain stops at the first changed property, and any single change rebuilds all labels, which
    /// refreshes every cache.
    /// </summary>
    private void Update()
    {
        bool reCrt = false;

        if ((m_PropsFlag & PlayerInfo.PropertyFlag.Nick) != 0 && m_Nick != m_Player.Nick)
        {
            reCrt = true;
        }
        else
                if ((m_PropsFlag & PlayerInfo.PropertyFlag.Amount) != 0 && m_Amount != m_Player.Amount)
                {
                    reCrt = true;
                }
                else
                    if ((m_PropsFlag & PlayerInfo.PropertyFlag.Coins) != 0 && m_Gold != m_Player.Gold)
                    {
                        reCrt = true;
                    }
                    else
                        if ((m_PropsFlag & PlayerInfo.PropertyFlag.Level) != 0 && m_Level != m_Player.Level)
                        {
                            reCrt = true;
                        }
                        else
                            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Id) != 0 && m_Id != m_Player.ID)
                            {
                                reCrt = true;
                            }
                            else
                            if ((m_PropsFlag & PlayerInfo.PropertyFlag.Location) != 0 && m_Location != m_Player.Location)
                            {
                                reCrt = true;
                            }
                            else
                                if ((m_PropsFlag & PlayerInfo.PropertyFlag.Status) != 0 && (m_LastLogin != m_Player.LastLogin || m_State != m_Player.GetState()))
                                {
                                    reCrt = true;
                                }
                                else
                                if ((m_PropsFlag & PlayerInfo.PropertyFlag.LastMessageDate) != 0 && m_GetLastMessageDate != null && m_LastMessageDate != m_GetLastMessageDate())
                                    reCrt = true;

        if (reCrt)
        {
            if (m_Property.IsNotNULL())
                m_Property.Remove();
            CreatePlayerProperty();
        }
    }

    /// <summary>
    /// Order matters: the base Create sets RectInLCS, the anchor must exist before
    /// CrtUIPlayerAvatar uses it, and CreatePlayerProperty needs m_Props and m_Padding.
    /// </summary>
    public void Create(Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online, float _Padding, 
        Func<DateTime> _GetLastMessageDate)
    {
        Create(_Rect);
        m_Player = _Profile;
        m_Props = _Props;
        m_Padding = _Padding;
        m_GetLastMessageDate = _GetLastMessageDate;

        m_AvatarNode = UINode.Create(this, "avatar_node",
            new Rect(_Rect.height / 2, _Rect.height / 2, 0, 0), false);

        CrtUIPlayerAvatar(_Rect, _Profile, _Online);

        CreatePlayerProperty();
    }

    /// <summary>
    /// Default avatar placement; see the subclass overrides for other avatar types.
    /// </summary>
    protected virtual void CrtUIPlayerAvatar(Rect _Rect, PlayerInfo _Profile, bool _Online)
    {
        UIPlayerAvatar.Create(m_AvatarNode, "avatar", 
            new Rect(-_Rect.height / 2, -_Rect.height / 2, _Rect.height, _Rect.height),
            _Profile, _Online);
    }

    public void ShowOpenAnimation(float _Time)
    {
        StartCoroutine(OpenAnimationCoroutine(_Time));
    }

    /// <summary>
    /// Labels are hidden while iTween scales the avatar anchor from an x-scale of 0.01 back to its
    /// current scale. They are shown again after _Time seconds.
    /// </summary>
    IEnumerator OpenAnimationCoroutine(float _Time)
    {
        m_Property.gameObject.SetActive(false);

        var gameObject =  m_AvatarNode.gameObject;
        Hashtable hash = new Hashtable();
        hash.Add("easetype", "easeOutQuad");
        hash.Add("scale", new Vector3(0.01f, 1, 1));
        hash.Add("time", _Time);
        iTween.ScaleFrom(gameObject, hash);

        yield return new WaitForSeconds(_Time);

        m_Property.gameObject.SetActive(true);
    }

    public void ShowCloseAnimation(float _Time)
    {
        StartCoroutine(CloseAnimationCoroutine(_Time));
    }

    /// <summary>
    /// Scales the avatar anchor's x toward 0 over _Time, then sets the labels active again after
    /// the wait.
    /// </summary>
    IEnumerator CloseAnimationCoroutine(float _Time)
    {
        m_Property.gameObject.SetActive(false);

        var gameObject = m_AvatarNode.gameObject;
        Hashtable hash = new Hashtable();
        hash.Add("easetype", "easeOutQuad");
        hash.Add("scale", new Vector3(0, 1, 1));
        hash.Add("time", _Time);
        iTween.ScaleTo(gameObject, hash);

        yield return new WaitForSeconds(_Time);

        m_Property.gameObject.SetActive(true);
    }

    /// <summary>
    /// Measures the text's height at the given width, places the label at _Offset indented by
    /// m_Padding, and advances _Offset by that height so the next label stacks below.
    /// </summary>
    private void CreatePropertyLabel(UINode _Node, string _ID, ref float _Offset, float _Width, string _Text, UIStyle _Style)
    {
        Vector2 size = _Style.CalcScreenSize(_Style.CalcSize(_Text, _Width));

        UIText.Create(_Node, _ID, new Rect(m_Padding, _Offset, _Width - m_Padding, size.y), _Text, _Style);
        _Offset += size.y;
    }

    /// <summary>
    /// Labels fill the area right of the avatar square, so a 300x60 widget gives them width 240
    /// starting at x 60.
    /// </summary>
    private void CreatePlayerProperty()
    {
        float width = RectInLCS.width - RectInLCS.height,
            offset = 0;

        if (m_Property.IsNotNULL())
            m_Property.Remove();

        // Keys are ORed in on every rebuild; since m_Props does not change, the union stays the
        // same.
        foreach (var _Prop in m_Props)
        {
            m_PropsFlag |= _Prop.Key;
        }

        m_Property = UINode.Create(this, "data", new Rect(0, 0, 0, 0), false);
        foreach (var _Prop in m_Props)
        {
            switch (_Prop.Key)
            {
            case PlayerInfo.PropertyFlag.Nick:
                // Each case stores the value it renders in its cache, keeping Update's comparisons
                // in step with what is shown.
                CreatePropertyLabel(m_Property, "name", ref offset, width, m_Nick = m_Player.Nick, _Prop.Value);
                break;
            case PlayerInfo.PropertyFlag.Amount:
                CreatePropertyLabel(m_Property, "amount", ref offset, width, Utility.ToDisplayCurrencyString(m_Amount = m_Player.Amount, true, false, false, true), _Prop.Value);
                break;
            case PlayerInfo.PropertyFlag.Coins:
                CreatePropertyLabel(m_Property, "coins", ref offset, width, Utility.StringFormat(Language.Get("PROFILE_COINS_OF_PLAYER"), Utility.CashToCompactString(m_Gold = m_Player.Gold)), _Prop.Value);
                break;
            case PlayerInfo.PropertyFlag.Level:
                CreatePropertyLabel(m_Property, "level", ref offset, width, Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"), (m_Level = m_Player.Level).ToString("N", Utility.CurrencyFormatInfo)), _Prop.Value);
                break;
            case PlayerInfo.PropertyFlag.LastMessageDate:
                var time = string.Empty;
                // A getter returning default(DateTime) means no message, and the label is then
                // empty; otherwise it shows the time elapsed since that date in words.
                if (m_GetLastMessageDate != null)
                {
                    m_LastMessageDate = m_GetLastMessageDate();
                    if (m_GetLastMessageDate() != default(DateTime))
                        time = Utility.TimeSpanToWords(DateTime.Now - m_LastMessageDate);
                }
                CreatePropertyLabel(m_Property, "last_message_date", ref offset, width, time, _Prop.Value);
                break;
            case PlayerInfo.PropertyFlag.Status:
                m_State = m_Player.GetState();
                m_LastLogin = m_Player.LastLogin;
                // The status style is built anew from the configured one so its font colour can
                // follow the state.
                UIStyle style = new UIStyle(_Prop.Value);
                // Support players get the OFFICIAL_SUPPORT text in the Lobby colour; otherwise
                // offline players show their last login and other states show the state name.
                style.FontColor = PlayerInfo.StateToColor(m_Player.UseSupportStatus ? PlayerInfo.State.Lobby : m_State);
                CreatePropertyLabel(m_Property, "state", ref offset, width, m_Player.UseSupportStatus ? Language.Get("OFFICIAL_SUPPORT") : m_State == PlayerInfo.State.Offline ? PlayerInfo.LastLoginToString(m_LastLogin) : PlayerInfo.StateToString(m_State), style);
                break;
            case PlayerInfo.PropertyFlag.Id:
                m_Id = m_Player.ID;
                // Shows the raw numeric ID, not the converted form used by UIPlayerProfileInfo.
                CreatePropertyLabel(m_Property, "id", ref offset, width, "ID:" + m_Player.ID, _Prop.Value);
                break;
            case PlayerInfo.PropertyFlag.Location:
                m_Location = m_Player.Location;
                CreatePropertyLabel(m_Property, "location", ref offset, width, Language.Get("PROFILE_LOCATION") + " " + m_Player.Location, _Prop.Value);
                break;
            default:
                // Any key not handled above, such as a manually added flag, is only logged and
                // takes no space.
                Print.LogWarning("Unknown PlayerInfo.PropertyFlag value: " + _Prop.Key);
                break;
            }
        }

        // The container's height is the summed label height and it is centred vertically. Two
        // 20-high labels in a 60-high widget give height 40 at y 10.
        m_Property.Rect = new Rect(RectInLCS.height, (RectInLCS.height - offset) * 0.5f,
            width, offset);
    }
}

/// <summary>
/// Variant that uses UIPlayerAvatarMasked for the avatar and passes no last-message getter.
/// </summary>
public class UIPlayerProfileLiteMasked : UIPlayerProfileLiteBase
{
    public static new UIPlayerProfileLiteMasked Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile,
        PlayerInfo.PropertyFlag _PropFlags, float _Padding = 0)
    {
        return CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags,
            (UINode _Group_, String _ID_, Rect _Rect_, PlayerInfo _Profile_, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props_, bool _Online_, float _Padding_, Func<DateTime> _LastMessageDate_) =>
                Create(_Group_, _ID_, _Rect_, _Profile_, _Props_, _Online_, _Padding_, _LastMessageDate_), _Padding, null)
            as UIPlayerProfileLiteMasked;
    }

    public static UIPlayerProfileLiteMasked Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, 
        bool _Online = false, float _Padding = 0, Func<DateTime> _GetLastMessageDate = null)
    {
        UIPlayerProfileLiteMasked profile = UITools.CreateObject<UIPlayerProfileLiteMasked>(_Group, _ID);
        profile.Create(_Rect, _Profile, _Props, _Online, _Padding, _GetLastMessageDate);
        return profile;
    }

    protected override void CrtUIPlayerAvatar(Rect _Rect, PlayerInfo _Profile, bool _Online)
    {
        // Passes a fixed false as the masked avatar's extra argument.
        UIPlayerAvatarMasked.Create(m_AvatarNode, "avatar",
            new Rect(-_Rect.height / 2, -_Rect.height / 2, _Rect.height, _Rect.height),
            _Profile, _Online, false);
    }
}
