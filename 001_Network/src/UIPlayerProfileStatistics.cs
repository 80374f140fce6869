/*
 * Builds a profile panel with a row of up to four game icons and a column of player statistics,
 * then keeps both in step with a PlayerInfo. The static Create makes the node through UITools and
 * calls the private Create, which stores the player and table, lays the icons along the top offset
 * and stacks the stat rows at the bottom of the node's rect. The values shown (games, best win,
 * location) are cached while the panel is built; Update compares each cache with the player and
 * rebuilds a text only when they differ, while icon alpha is recomputed for every icon on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPlayerProfileStatistics : UINode
{
   const float PLAYING_GAME_ALPHA    = 1.0f;
   const float NON_PLAYING_GAME_ALPHA = 0.5f;

   /// <summary>
   /// Caps the icon row: the check happens before the increment, so icons 0 to 3 are built and the
   /// fifth game breaks the loop.
   /// </summary>
   const int   MAX_COUNT_GAMES = 4;   
   const float STATS_UPDATE_REPEAT = 5f;

   private PlayerInfo m_Player;
   private Table m_Table;

   private UIButton m_LocationNode;
   private string m_Location;

   private UIText m_GamesNode;
   private int m_Games;

   private UIText m_BestWinNode;
   private long m_BestWin;

   /// <summary>
   /// Keyed by game ID, so Update can re-apply alpha per game; a repeated ID would replace the
   /// earlier entry.
   /// </summary>
   private Dictionary<GameID, UINode> m_GameIcons = new Dictionary<GameID, UINode>();

   public UIPlayerProfileStatistics()
   {
   }

   public static UIPlayerProfileStatistics Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, bool _ShowLocation, float _IconSize, float _HeaderWidth, float _TextHeight, float _TextOffset, float _UpperElementOffset)
   {
      var node = UITools.CreateObject<UIPlayerProfileStatistics>(_Group, _ID);
      node.Create(_Rect, _Player, _Table, _ShowLocation, _IconSize, _HeaderWidth, _TextHeight, _TextOffset, _UpperElementOffset);

      return node;
   }

   /// <summary>
   /// Polls the player on each call; the assignments inside the Get*Text calls refresh the caches,
   /// so a changed value is redrawn once and not again until it changes.
   /// </summary>
   private void Update()
   {
      // A panel created without a player stays frozen rather than reading a null PlayerInfo.
      if(m_Player == null)
      {
         return;
      }

      if(ExtensionUINode.IsNotNULL(m_LocationNode) == true && m_Player.Location != m_Location)
      {
         m_LocationNode.Text = GetLocationText(m_Location = m_Player.Location);
      }

      if(ExtensionUINode.IsNotNULL(m_GamesNode) == true && m_Games != m_Player.GamesPlayedInApp)
      {
         m_GamesNode.Text = GetGamesText(m_Games = m_Player.GamesPlayedInApp);
      }

      if(ExtensionUINode.IsNotNULL(m_BestWinNode) == true)
      {
         long bestWinNow = m_Player.BestWinInApp;

         if(m_BestWin != bestWinNow)
         {
            m_BestWinNode.Text = GetBestWinText(m_BestWin = m_Player.BestWinInApp);
         }
      }

      // Alpha is not cached, so a game added to LaunchedApps shows at full opacity on the next
      // call.
      foreach(var pair in m_GameIcons)
      {
         pair.Value.Alpha = GetAlphaForGame(pair.Key);
      }
   }

   private void Create(Rect _Rect, PlayerInfo _Player, Table _Table, bool _ShowLocation, float _IconSize, float _HeaderWidth, float _TextHeight, float _TextOffset, float _UpperElementOffset)
   {
      Create(_Rect);

      m_Player = _Player;
      m_Table = _Table;

      CreateGameIcons(_IconSize, _UpperElementOffset);
      CreateGameStats(_ShowLocation, _HeaderWidth, _TextHeight, _TextOffset);
   }

   /// <summary>
   /// Full opacity when the player has launched the game, or for the running app when the player is
   /// an account; otherwise half. A non-account player who never launched the running app sees it
   /// at 0.5.
   /// </summary>
   private float GetAlphaForGame(GameID _GameID)
   {
      bool isAccountAndCanSeeAPP = m_Player.IsAccount == true && _GameID == AppConfig.APP_ID;
      bool isLaunched = m_Player.LaunchedApps.Contains(_GameID);

      if (isAccountAndCanSeeAPP == true || isLaunched == true)
      {
         return PLAYING_GAME_ALPHA;
      }

      return NON_PLAYING_GAME_ALPHA;
   }

   private void CreateGameIcons(float _IconSize, float _OffsetY)
   {   
      var games = Account.instance.GetGames(GameInfo.EnabledAsApp, GameInfo.ByPriorityAndCurAppsOrder(true));

      // With fewer than two enabled games no icons are made, m_GameIcons stays empty and Update's
      // loop has nothing to do.
      if (games.Count() < 2)
      {
         return;
      }

      // Icons step right by size plus 10, so a size of 60 places them at x 0, 70, 140 and 210.
      Rect rect = new Rect(0, _OffsetY, _IconSize, _IconSize);

      int count = 0;

      foreach(GameInfo info in games)
      {
         if(count++ >= MAX_COUNT_GAMES)
         {
            break;
         }

         // The click logs a "goto_" event with the lower-case game ID, then opens the external
         // app, with a location that depends on whether the panel belongs to a table.
         Action action = () => 
         {
            StatisticManager.LogUIProfileEvent(m_Player, m_Table, "goto_" + info.ID.ToString().ToLower());
            ExternalApp.Open(info.ID, ExtensionUINode.IsNotNULL(m_Table) ? ExternalApp.Location.TABLE_PROFILE_OUR_GAMES : ExternalApp.Location.PROFILE_OUR_GAMES);
         };

         UINode iconNode = UIWebButton.Create(    this, "game_icon", rect,
             AtlasManager.instance.PrefetchGameIcon(info.IconID)
            ,  UIRender.GetStyle("gameid_button_hover")
            ,  true, info.ID != AppConfig.APP_ID? action : null
            ,  UIButtonHoverModificator.DarkenColor
         );

         iconNode.Alpha = GetAlphaForGame(info.ID);
         
         m_GameIcons[info.ID] = iconNode;

         // Marks the game the player is online in, or the running app for an account; the overlay
         // ignores events so it doesn't take the icon's clicks.
         bool highlightIcon = info.ID == m_Player.OnlineAppID || (m_Player.IsAccount == true && info.ID == AppConfig.APP_ID);

         if(highlightIcon == true)
         {
            UIImage.Create(this, "highlight", rect, UIRender.GetStyle("profile_active_app_icon"), false).IgnoreEvents = true;
         }

         rect.x += _IconSize + 10;
      }
   }

   private void CreateGameStats(bool _ShowLocation, float _HeaderWidth, float _TextHeight, float _TextOffset)
   {
      // Rows advance by the text height only, so the offset just lifts the block. With 3 rows,
      // height 20 and offset 5, statsHeight is 70; rows start at yMax-70, -50 and -30, and the
      // block ends 10 above yMax.
      int rowsCount = (m_Player.IsAccount == true && _ShowLocation) ? 4 : 3;
      float statsHeight = (rowsCount * _TextHeight) + (rowsCount - 1) * _TextOffset;

      Rect rect = new Rect(RectInLCS.x, RectInLCS.yMax - statsHeight, RectInLCS.width, _TextHeight);

      m_GamesNode  = CreateStatValue(rect, _HeaderWidth, Language.Get("GAMES_PLAYED"), GetGamesText(m_Games = m_Player.GamesPlayedInApp));
      rect.y += rect.height;

      m_BestWinNode = CreateStatValue(rect, _HeaderWidth, Language.Get("BEST_AMOUNT"), GetBestWinText(m_BestWin = m_Player.BestWinInApp));
      rect.y += rect.height;

      // The registration date isn't cached, so Update never redraws it.
      CreateStatValue(rect, _HeaderWidth, Language.Get("STARTED_PLAY"), GetRegistrationText(m_Player.Registration));
      rect.y += rect.height;

      if(m_Player.IsAccount == true && _ShowLocation == true)
      {
         UIText.Create(this, "games_header", new Rect(rect.x, rect.y, _HeaderWidth, rect.height), Language.Get("PROFILE_LOCATION").ToUpperInvariant(), UIRender.GetStyle("profile_statistics"));
         // The button is two rows tall and starts one row plus a pixel higher, so it covers the
         // row above as well as the location row. Its click only asks GameManager to update; a new
         // value reaches the text through Update's comparison with m_Player.Location.
         m_LocationNode = UIButton.Create(this, "button", new Rect(rect.x + _HeaderWidth, rect.y - rect.height - 1, rect.width - _HeaderWidth, rect.height * 2), GetLocationText(m_Location = m_Player.Location), UIRender.GetStyle("profile_location_edit_icon"), delegate() 
         {
            StatisticManager.LogUIButtonClick("update_location");

            GameManager.instance.UpdateLocation();
         }, UIButtonHoverModificator.DarkenColor);
      }
   }

   /// <summary>
   /// Header on the left in _HeaderWidth, value filling the rest of the row; only the value node is
   /// returned so callers can change it later.
   /// </summary>
   private UIText CreateStatValue(Rect _Rect, float _HeaderWidth, string _Header, string _Value)
   {
      UIText.Create(this, "games_header", new Rect(_Rect.x, _Rect.y, _HeaderWidth, _Rect.height), _Header.ToUpperInvariant(), UIRender.GetStyle("profile_statistics"));
      return UIText.Create(this, "games_value", new Rect(_Rect.x + _HeaderWidth, _Rect.y, _Rect.width - _HeaderWidth, _Rect.height), _Value, UIRender.GetStyle("profile_statistics"));
   }

   private string GetGamesText(int _Games)
   {
      return _Games.ToString();
   }

   private string GetBestWinText(long _BestWin)
   {
      return Utility.ToDisplayCurrencyString(_BestWin, true, false, true, true);
   }

   private string GetRegistrationText(DateTime _RegDate) 
   {
      return _RegDate.ToString(CultureManager.ShortDatePattern);
   }
   
   private string GetLocationText(string _Location)
   {
      // A null or empty location falls back to the localized unknown text.
      string location = _Location != null ? _Location.ToUpperInvariant() : null;

      if(string.IsNullOrEmpty(location))
      {
         location = Language.Get("PROFILE_LOCATION_UNKNOWN").ToUpperInvariant();
      }

      return location;
   }
}
