/*
 * Builds a five-column strip for a player profile: level with a progress bar, top achievement, top
 * property, top collection and top cup, each with a title, an icon and a subtitle. Create divides
 * the node's width into five equal slots under a shared root, and each Create*Icon method first
 * copies the player's value into its cache field and then builds its elements from the derived
 * properties, which read that cache. Update compares every cache with the player; on a difference
 * it rewrites the cache first and then re-reads the same properties, so the properties must run
 * after the cache is set. The click actions come from the caller.
 */
using System;
using UnityEngine;

public class UIPlayerProfileTopIcons : UINode
{
   private PlayerInfo m_Player;

   /// <summary>
   /// Holds every slot element; the game flags are created on this node instead.
   /// </summary>
   private UINode m_Root;

   private float m_Progress;
   private int m_Level;

   private UIImage m_LevelIcon;
   private UIText m_LevelText;
   private UIProgressBar m_LevelProgress;

   /// <summary>
   /// Cache read by AchievementDescr and AchievementDescription; Update compares it with
   /// TopAchievementID.
   /// </summary>
   private ulong m_TopAchievement;
   private UIText m_AchievementText;
   private UIAchievementIcon m_AchievementIcon;

   /// <summary>
   /// Shop type ID string; a null value on both sides counts as equal in Update.
   /// </summary>
   private string m_TopProperty;
   private UIText m_PropertyText;
   private UIWebImage m_PropertyIcon;
   private UIImage m_PropertyFrame;

   private ulong m_TopCollection;
   private UIText m_CollectionText;
   private UIButton m_CollectionIcon;

   private int m_TopCup;
   private UIText m_CupText;
   private UIWebImage m_CupIcon;

   public UIPlayerProfileTopIcons()
   {
   }

   public static UIPlayerProfileTopIcons Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, Action _AchievementAction, Action _PropertyAction, Action _CollectionAction, Action _TournamentAction, float _IconSize, float _ProgressSize, float _TextHeight, float _TextOffset)
   {
      var node = UITools.CreateObject<UIPlayerProfileTopIcons>(_Group, _ID);
      node.Create(_Rect, _Player, _Table, _AchievementAction, _PropertyAction, _CollectionAction, _TournamentAction, _IconSize, _ProgressSize, _TextHeight, _TextOffset);

      return node;
   }

   private UIStyle TextStyle
   {
      get{ return UIRender.GetStyle("profile_icon_text"); }
   }

   private string LevelDescription
   {
      get{ return Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"), m_Level).ToUpperInvariant(); }
   }      

   /// <summary>
   /// Shows the group name of the top achievement, falling back to localized EMPTY when either the
   /// descriptor or its group is missing.
   /// </summary>
   private string AchievementDescription
   {
      get 
      { 
         AchievementDescr descr = AchievementManager.instance.GetAchievementDescr(m_TopAchievement);
         
         if(descr != null)
         {
            AchievementGroup group = AchievementManager.instance.GetAchievementGroup(descr.GroupID);
            
            if (group != null)
            {
               return group.Name.ToUpperInvariant();
            }
         }

         return Language.Get("EMPTY").ToUpperInvariant();
      }
   }

   private string PropertyDescription
   {
      get
      {
         ShopItem info = ShopManager.instance.GetItemByTypeID(m_TopProperty);

         string title = info != null? info.Name : Language.Get("EMPTY");

         return title.ToUpperInvariant();
      }
   }

   private string CollectionDescription
   {
      get
      {
         CollectionInfo collection  = CollectionManager.instance.GetCollectionInfo(m_TopCollection);

         string title = collection != null? collection.Type.GetTypeName(false) : Language.Get("EMPTY");

         return title.ToUpperInvariant();
      }
   }

   /// <summary>
   /// Short name shown on the collection button itself; empty when there is no collection, while
   /// CollectionDescription falls back to EMPTY.
   /// </summary>
   private string CollectionText
   {
      get
      {
         CollectionInfo collection  = CollectionManager.instance.GetCollectionInfo(m_TopCollection);

         return collection != null? collection.Value.GetShortName().ToUpperInvariant() : string.Empty;
      }
   }

   private string CupDescription
   {
      get
      {
         CupInfo info = CupManager.instance.GetCupInfo(m_TopCup);

         string title = info != null? info.Title : Language.Get("EMPTY");

         return title.ToUpperInvariant();
      }
   }

   /// <summary>
   /// One crown per ten levels: level 25 gives crown 3, any level of 50 or more gives crown 6, and
   /// anything below 10, negatives included, gives crown 1.
   /// </summary>
   private UIStyle LevelStyle
   {
      get
      {
         if(m_Level < 10)
         {
            return UIRender.GetStyle("profile_crown_1");
         }

         if(m_Level < 20)
         {
            return UIRender.GetStyle("profile_crown_2");
         }

         if(m_Level < 30)
         {
            return UIRender.GetStyle("profile_crown_3");
         }

         if(m_Level < 40)
         {
            return UIRender.GetStyle("profile_crown_4");
         }

         if(m_Level < 50)
         {
            return UIRender.GetStyle("profile_crown_5");
         }

         return UIRender.GetStyle("profile_crown_6");
      } 
   }

   private UIStyle ProgressStyle
   {
      get { return UIRender.GetStyle("profile_progress"); }
   }

   private UIStyle ProgressBackgroundStyle
   {
      get { return UIRender.GetStyle("profile_progress_bg"); }
   }

   /// <summary>
   /// May be null when there is no top achievement; it is handed to the icon as it is.
   /// </summary>
   private AchievementDescr AchievementDescr
   {
      get { return AchievementManager.instance.GetAchievementDescr(m_TopAchievement); }
   }

   private UIStyle BackgroundStyle                     
   {                                                   
      get { return UIRender.GetStyle("profile_empty_achievements"); }
   } 

   /// <summary>
   /// Returns UIStyle.none when the shop has no such item; that value is also used to hide the
   /// property frame.
   /// </summary>
   private UIStyle PropertyStyle
   {
      get
      {
         ShopItem item = ShopManager.instance.GetItemByTypeID(m_TopProperty);
         return item != null? AtlasManager.instance.PrefetchStoreItemIcon(item.Icon) : UIStyle.none;
      }
   }

   /// <summary>
   /// Uses the platinum frame only for a platinum item, and the plain frame otherwise, including
   /// when there is no item.
   /// </summary>
   private UIStyle PropertyFrameStyle
   {
      get
      {
         ShopItem item = ShopManager.instance.GetItemByTypeID(m_TopProperty);

         return item != null && item.IsPlatinum == true ? UIRender.GetStyle("property_image_frame_platinum") : UIRender.GetStyle("property_image_frame");
      }
   }

   private UIStyle CollectionStyle
   {
      get
      {
         CollectionInfo collection = CollectionManager.instance.GetCollectionInfo(m_TopCollection);

         return collection != null? collection.Type.GetIconStyle() : UIRender.GetStyle("profile_empty_collection");
      }
   }

   private UIStyle CupStyle
   {
      get
      {
         return AtlasManager.instance.PrefetchCupIcon(CupManager.instance.GetCupInfo(m_TopCup));
      }
   }
   
   /// <summary>
   /// Each block updates its cache before reading the properties, since those read the cache rather
   /// than the player.
   /// </summary>
   private void Update()
   {
      if(m_Player == null)
      {
         return;
      }

      if(m_Level != m_Player.Level)
      {
         m_Level = m_Player.Level;

         if(ExtensionUINode.IsNotNULL(m_LevelIcon))
         {
            m_LevelIcon.ImageStyle = LevelStyle;
         }

         if(ExtensionUINode.IsNotNULL(m_LevelText))
         {
            m_LevelText.Text = LevelDescription;
         }
      }

      // Mathf.Approximately keeps tiny float noise from resetting the bar on every call.
      if(!Mathf.Approximately(m_Progress, m_Player.Progress))
      {
         m_Progress = m_Player.Progress;

         if(ExtensionUINode.IsNotNULL(m_LevelProgress))
         {
            m_LevelProgress.Progress = m_Player.Progress;
         }
      }

      if(m_Player.TopAchievementID != m_TopAchievement)
      {
         m_TopAchievement = m_Player.TopAchievementID;

         if(ExtensionUINode.IsNotNULL(m_AchievementIcon))
         {
            m_AchievementIcon.Achievement = AchievementDescr;
         }

         if(ExtensionUINode.IsNotNULL(m_AchievementText))
         {
            m_AchievementText.Text = AchievementDescription;
         }
      }

      if(m_TopProperty != m_Player.TopPropertyTypeID)
      {
         m_TopProperty = m_Player.TopPropertyTypeID;

         if(ExtensionUINode.IsNotNULL(m_PropertyIcon))
         {
            m_PropertyIcon.ImageRequest = PropertyStyle;
         }

         if(ExtensionUINode.IsNotNULL(m_PropertyText))
         {
            m_PropertyText.Text = PropertyDescription;
         }

         if(ExtensionUINode.IsNotNULL(m_PropertyFrame))
         {
            m_PropertyFrame.ImageStyle = PropertyFrameStyle;
            // Hides the frame when no item exists, matching the check made at creation.
            m_PropertyFrame.gameObject.SetActive(PropertyStyle != UIStyle.none);
         }
      }

      if(m_TopCollection != m_Player.TopCollectionTypeID)
      {
         m_TopCollection = m_Player.TopCollectionTypeID;

         if(ExtensionUINode.IsNotNULL(m_CollectionIcon))
         {
            m_CollectionIcon.Style = CollectionStyle;
            // The collection button carries both the style and the short name, so both are swapped
            // together.
            m_CollectionIcon.Text = CollectionText;
         }

         if(ExtensionUINode.IsNotNULL(m_CollectionText))
         {
            m_CollectionText.Text = CollectionDescription;
         }
      }

      if(m_TopCup != m_Player.TopCup)
      {
         m_TopCup = m_Player.TopCup;

         if(ExtensionUINode.IsNotNULL(m_CupIcon))
         {
            m_CupIcon.ImageRequest = CupStyle;
         }

         if(ExtensionUINode.IsNotNULL(m_CupText))
         {
            m_CupText.Text = CupDescription;
         }
      }
   }

   private void Create(Rect _Rect, PlayerInfo _Player, Table _Table, Action _AchievementAction, Action _PropertyAction, Action _CollectionAction, Action _TournamentAction, float _IconSize, float _ProgressSize, float _TextHeight, float _TextOffset)
   {
      Create(_Rect);

      // Draws a background at a quarter opacity inside the node's inner frame before the slots are
      // built.
      UIUtils.CreateInnerFrame(this, RectInLCS, delegate(Rect _Area) 
      {
         UIImage.Create(this, "background", _Area, UIRender.GetStyle("blank_image"), false).Alpha = 0.25f;
      }, false);

      m_Player = _Player;

      m_Root = UINode.Create(this, "root", RectInLCS);
      m_Root.OptimizeStrategy = UIOptimizeStrategy.Parallel;

      // Five equal columns: a width of 500 puts the slots at x 0, 100, 200, 300 and 400, each 100
      // wide and the full height.
      float width = RectInLCS.width / 5f;

      CreateLevelIcon      (new Rect(width * 0, 0, width, RectInLCS.height), _IconSize, _ProgressSize, _TextHeight, _TextOffset);
      CreateAchievementIcon(new Rect(width * 1, 0, width, RectInLCS.height), _IconSize, _TextHeight, _TextOffset, _AchievementAction);
      CreatePropertyIcon   (new Rect(width * 2, 0, width, RectInLCS.height), _IconSize, _TextHeight, _TextOffset, _PropertyAction);
      // The collection and cup icons are 13% larger; an icon size of 60 becomes 67.8.
      CreateCollectionIcon (new Rect(width * 3, 0, width, RectInLCS.height), _IconSize * 1.13f, _TextHeight, _TextOffset, _CollectionAction);
      CreateCupIcon        (new Rect(width * 4, 0, width, RectInLCS.height), _IconSize * 1.13f, _TextHeight, _TextOffset, _TournamentAction);
   }

   /// <summary>
   /// Title at the top by the offset, subtitle at the bottom by the offset, icon centred. For a
   /// slot at y 0 and height 150 with text 20 and offset 5, the title sits at y 5, the subtitle at
   /// y 125 and a 60 icon at y 45.
   /// </summary>
   private Rect GetTitleRect(Rect _Rect, float _TextHeight, float _TextOffset)
   {
      return new Rect(_Rect.x, _Rect.y + _TextOffset, _Rect.width, _TextHeight);
   }

   private Rect GetTextRect(Rect _Rect, float _TextHeight, float _TextOffset)
   {
      return new Rect(_Rect.x, _Rect.yMax - _TextOffset - _TextHeight, _Rect.width, _TextHeight);
   }

   private Rect GetIconRect(Rect _Rect, float _IconSize)
   {
      return new Rect(_Rect.x + (_Rect.width - _IconSize) / 2, _Rect.y + (_Rect.height - _IconSize) / 2, _IconSize, _IconSize);
   }

   /// <summary>
   /// Only the bottom line is returned, since the top title never changes.
   /// </summary>
   private UIText CreateTextInfo(UINode _Group, Rect _Rect, string _Title, string _Text, float _TextHeight, float _TextOffset)
   {
      UIText.Create(_Group, "title", GetTitleRect(_Rect, _TextHeight, _TextOffset), _Title, TextStyle);
      
      UIText titleText = UIText.Create(_Group, "subtitle", GetTextRect(_Rect, _TextHeight, _TextOffset), _Text, TextStyle);

      return titleText;
   }

   private void CreateLevelIcon(Rect _Rect, float _IconSize, float _ProgressSize, float _TextHeight, float _TextOffset)
   {
      // Seeded before LevelDescription and LevelStyle are read, which depend on these caches.
      m_Level    = m_Player.Level;
      m_Progress = m_Player.Progress;

      m_LevelText = CreateTextInfo(m_Root, _Rect, Language.Get("EXPERIENCE").ToUpperInvariant(), LevelDescription, _TextHeight, _TextOffset);                                                                                                                        
      m_LevelIcon = UIImage.Create(m_Root, "image", GetIconRect(_Rect, _IconSize), LevelStyle);
      // A 10-high bar centred horizontally with its bottom at three quarters of the slot; a slot
      // of height 150 at y 0 puts it at y 102.5.
      m_LevelProgress = UIProgressBar.Create(m_Root, "progress", new Rect(_Rect.x + (_Rect.width - _ProgressSize) / 2f, _Rect.y + _Rect.height * 0.75f - 10, _ProgressSize, 10), m_Progress, ProgressStyle, ProgressBackgroundStyle);
   }

   private void CreateAchievementIcon(Rect _Rect, float _IconSize, float _TextHeight, float _TextOffset, Action _Action)
   {
      m_TopAchievement = m_Player.TopAchievementID;

      m_AchievementText = CreateTextInfo(m_Root, _Rect, Language.Get("PROFILE_ACHIEVEMENTS").ToUpperInvariant(), AchievementDescription, _TextHeight, _TextOffset);
      m_AchievementIcon = UIAchievementIcon.Create(m_Root, "image", GetIconRect(_Rect, _IconSize), AchievementDescr, BackgroundStyle, _Action);
   }
   
   private void CreatePropertyIcon(Rect _Rect, float _IconSize, float _TextHeight, float _TextOffset, Action _Action)
   {
      m_TopProperty = m_Player.TopPropertyTypeID;

      m_PropertyText = CreateTextInfo(m_Root, _Rect, Language.Get("PROFILE_PROPERTY").ToUpperInvariant(), PropertyDescription, _TextHeight, _TextOffset);
      
      Rect iconRect = GetIconRect(_Rect, _IconSize);

      UIStyle iconStyle = PropertyStyle;

      m_PropertyIcon = UIWebImage.Create(m_Root, "icon", iconRect, iconStyle, BackgroundStyle);

      UIStyle frameStyle  = PropertyFrameStyle;

      // The frame is the icon rect grown by the style's padding; it is always created and then
      // hidden when there is no item.
      m_PropertyFrame = UIImage.Create(m_Root, "frame", frameStyle.AddPaddingToRect(iconRect), UIStyleStateType.Normal, true, frameStyle);

      m_PropertyFrame.gameObject.SetActive(iconStyle != UIStyle.none);

      // The invisible button over the icon is added only when the caller supplied an action.
      if(_Action != null)
      {
         UIButton.Create(m_Root, "button", iconRect, string.Empty, UIRender.GetStyle("invisible_rect_button"), delegate() 
         {
            if(_Action != null)
            {
               _Action();
            }
         }, UIButtonHoverModificator.AppearingEffect);
      }
   }
   private void CreateCollectionIcon(Rect _Rect, float _IconSize, float _TextHeight, float _TextOffset, Action _Action)
   {
      m_TopCollection = m_Player.TopCollectionTypeID;

      m_CollectionText = CreateTextInfo(m_Root, _Rect, Language.Get("COLLECTION").ToUpperInvariant(), CollectionDescription, _TextHeight, _TextOffset);

      m_CollectionIcon = UIButton.Create(m_Root, "icon", GetIconRect(_Rect, _IconSize), CollectionText, CollectionStyle, _Action, UIButtonHoverModificator.DarkenColor);

      // Adds the poker flag unless poker is the only configured game; the cup slot uses the same
      // test.
      if(AppConfig.GAMES_ID.Count > 1 || AppConfig.GAMES_ID.Contains(GameID.POKER) == false)
      {
         CreateGameFlag(_Rect, GameID.POKER, _IconSize, _TextHeight, _TextOffset);
      }            
   }

   private void CreateCupIcon(Rect _Rect, float _IconSize, float _TextHeight, float _TextOffset, Action _Action)
   {
      m_TopCup = m_Player.TopCup;

      m_CupText = CreateTextInfo(m_Root, _Rect, Language.Get("PROFILE_CUPS").ToUpperInvariant(), CupDescription, _TextHeight, _TextOffset);

      m_CupIcon = UIWebButton.Create(m_Root, "icon", GetIconRect(_Rect, _IconSize), CupStyle, UIRender.GetStyle("profile_empty_cups"), true, _Action, UIButtonHoverModificator.DarkenColor);

      if(AppConfig.GAMES_ID.Count > 1 || AppConfig.GAMES_ID.Contains(GameID.POKER) == false)
      {
         CreateGameFlag(_Rect, GameID.POKER, _IconSize, _TextHeight, _TextOffset);
      }
   }

   /// <summary>
   /// Skipped when the account has no info for the game. The label is the icon size plus the
   /// style's horizontal border wide and as tall as its sprite, centred in the slot, with its
   /// bottom edge on the top of the subtitle line.
   /// </summary>
   private void CreateGameFlag(Rect _Rect, GameID _GameID, float _IconSize, float _TextHeight, float _TextOffset)
   {
      GameInfo gameInfo = Account.instance.GetInfoByGameID(_GameID);
      
      if (gameInfo != null)
      {
         UIStyle gameIdTitleStyle = UIRender.GetStyle("profile_icon_game_flag");

         UISize titleSize = gameIdTitleStyle.SpriteSize;
         titleSize.width = _IconSize + gameIdTitleStyle.Border.horizontal;
         
         Rect textRect = GetTextRect(_Rect, _TextHeight, _TextOffset);

         UILabel.Create(this, "flag", new Rect(_Rect.x + (_Rect.width - titleSize.width) / 2, textRect.yMin - titleSize.height, titleSize.width, titleSize.height), gameInfo.Title.ToUpperInvariant(), gameIdTitleStyle).IgnoreEvents = true;
      }
   }
}
