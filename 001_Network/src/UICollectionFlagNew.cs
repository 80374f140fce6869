/*
 * Builds a collection banner out of child nodes: a right flag with a build progress bar, a top
 * reward flag, centred title and description texts, a left flag and a moving card stack. Styles
 * for each part are chosen from the collection's type. Each state-dependent node is registered
 * with SettingToState into m_GroupByState, and UpdateState then shows only the nodes listed for
 * the current CollectionState. Update keeps the progress bar and its glow in step with the
 * collection every frame while the bar is visible. Setting StarAnimation to true runs a coroutine
 * that sparkles stars over the front card, and UpdateState always switches it off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICollectionFlagNew : UINode {

	/// <summary>
	/// Used as the exclusive upper bound of Random.Range(int, int), so each star burst animates
	/// between 2 and 9 stars.
	/// </summary>
	private const int STAR_RATE = 10;

	private UIProgressBar m_TimeProgressBar;
	private UIImage m_ProgressGlow;
	private UIMoveAnimationNode m_MovingNode;
	private UINode m_StarsRoot;

	/// <summary>
	/// Replaced by every UpdateState call; Update reads its progress each frame.
	/// </summary>
	private Collection m_Collection;
	/// <summary>
	/// Looked up once from the collection's TypeID; supplies Type, Value, BuildTime and Reward for
	/// the layout and the progress fraction.
	/// </summary>
	private CollectionInfo m_CollectionInfo;
	/// <summary>
	/// Maps each state to the nodes visible only in that state. One node may sit in several lists,
	/// such as the suite icons in three states. A node in no list is never touched by UpdateState.
	/// </summary>
	private Dictionary<CollectionState, List<UINode>> m_GroupByState = new Dictionary<CollectionState, List<UINode>>();

	/// <summary>
	/// Backing field of StarAnimation. Writing this field directly skips the setter, so no
	/// coroutine is started or stopped.
	/// </summary>
	[AnimationProperty("StarAnimation")]
	[SerializeField]
	private bool m_StarAnimation;

	/// <summary>
	/// Creates the component under _Group with _ID through UITools.CreateObject, then runs the
	/// private Create, which builds the whole layout and applies the collection's current state.
	/// </summary>
	public static UICollectionFlagNew Create(UINode _Group, string _ID, Rect _Rect, Collection _Collection){
		UICollectionFlagNew flag = UITools.CreateObject<UICollectionFlagNew>(_Group, _ID);
		flag.Create(_Rect, _Collection);
		return flag;
	}

	private void Create(Rect _Rect, Collection _Collection){

		// Runs first so this node's rect exists; every child below is laid out from fixed pixel
		// offsets relative to it.
		Create(_Rect);
		m_Collection = _Collection;
		m_CollectionInfo = CollectionManager.instance.GetCollectionInfo(m_Collection.TypeID);

		UIStyle flagMainStyle = GetRightFlagMainStyle(m_CollectionInfo.Type);
		UIStyle flagLeftStyle = GetLeftFlagStyle(m_CollectionInfo.Type);
		UIStyle flagBackStyle = UIRender.GetStyle("collection_flag_back");
		UIStyle flagTopStyle = GetRightFlagTopStyle(m_CollectionInfo.Type);
		UIStyle cardIconStyle = UIRender.GetStyle("collection_flag_suites_icons");
		UIStyle flagNameStyle = UIRender.GetStyle("collection_flag_name_text");

		// Only the height comes from the sprite. Position (122, 100) and width 358 are fixed, and
		// the other flags are placed against these numbers.
		Rect flagRect = new Rect(122, 100, 358, flagMainStyle.SpriteSize.height);

		// The image is created as a zero-size rect at the right end of the flag. Its local rect is
		// then set from -108 to 32 along x, with width 140, around that point before the node's
		// transform is rotated 60 degrees about Z.
		UIImage backImage = UIImage.Create(this, "anim_right_flag_back", new Rect(flagRect.xMax - 13, flagRect.y + 10, 0, 0), flagBackStyle);
		backImage.RectInLCS = new Rect(-108, backImage.RectInLCS.y, 140, flagBackStyle.SpriteSize.height);
		backImage.transform.rotation = Quaternion.Euler(0, 0, 60);

		// Left 50 and right 64 inset. RectOffset.Remove narrows a rect by both sides, so a
		// 358-wide flag leaves 244 for the icons, name and progress bar.
		RectOffset flagMargin = new RectOffset(50, 64, 0, 0);

		UINode flagMain = UINode.Create(this, "anim_right_flag_main", flagRect);
		UIImage.Create(flagMain, "anim_right_flag_main_bg", flagMain.RectInLCS, flagMainStyle);

		// The icon row spans the inset width and is centred vertically: y + (flag height − icon
		// height) / 2.
		UIImage flagSuiteIcon = UIImage.Create(flagMain, "anim_right_flag_main_suites_icons", flagMargin.Remove(new Rect(flagMain.RectInLCS.x, 
		                                                                                                                 flagMain.RectInLCS.y + (flagMain.RectInLCS.height - cardIconStyle.SpriteSize.height) / 2, 
		                                                                                                                 flagMain.RectInLCS.width, 
		                                                                                                                 cardIconStyle.SpriteSize.height)), cardIconStyle);
		// The icons stay in Building as well, while the name text below is dropped there, so in
		// that state the progress bar replaces the name.
		SettingToState(flagSuiteIcon
		               , CollectionState.Collecting
		               , CollectionState.Collected
		               , CollectionState.Building);

		UIStyle progressStyle = UIRender.GetStyle("collection_building_progress");
		// Indented a further 46 on each side before the margin. For a 358-wide flag this gives 358
		// − 92 − 50 − 64 = 152 pixels of bar, centred vertically like the icons.
		UINode progressRoot = UINode.Create(flagMain, "anim_right_flag_main_progress", flagMargin.Remove(new Rect(flagMain.RectInLCS.x + 46,
		                                                                                                          flagMain.RectInLCS.y + (flagMain.RectInLCS.height - progressStyle.SpriteSize.height) / 2, 
		                                                                                                          flagMain.RectInLCS.width - 92, 
		                                                                                                          progressStyle.SpriteSize.height)));
		SettingToState(progressRoot, CollectionState.Building);

		// Starts at the collection's current progress divided by BuildTime. Update refreshes it
		// each frame while the bar is active.
		m_TimeProgressBar = UIProgressBar.Create(progressRoot
		                                         , "anim_right_flag_main_progress"
		                                         , progressRoot.RectInLCS
		                                         , m_Collection.GetProgress() / m_CollectionInfo.BuildTime
		                                         , progressStyle
		                                         , UIRender.GetStyle("collection_building_progress_bg")
		                                         , progressStyle.SpriteSize.height);
		UIImage.Create(progressRoot, "anim_right_flag_main_progress_frame", progressRoot.RectInLCS, UIRender.GetStyle("collection_building_progress_frame"));

		UIStyle progressGlowStyle = UIRender.GetStyle("collection_building_progress_glow");
		// The glow starts as a zero-size point at the bar's current fill end and vertical centre.
		m_ProgressGlow = UIImage.Create(progressRoot
		                                , "anim_progress_glow"
		                                , new Rect(m_TimeProgressBar.RectInLCS.x + m_TimeProgressBar.Progress * m_TimeProgressBar.RectInLCS.width
		                                           ,  m_TimeProgressBar.RectInLCS.y + m_TimeProgressBar.RectInLCS.height / 2
		                                           , 0
		                                           , 0)
		                                , progressGlowStyle);

		// Re-centres the glow sprite on that point by offsetting its local rect by half the sprite
		// size. Update then slides it horizontally through Offset.
		m_ProgressGlow.RectInLCS = new Rect(-progressGlowStyle.SpriteSize.width / 2, -progressGlowStyle.SpriteSize.height / 2, progressGlowStyle.SpriteSize.width, progressGlowStyle.SpriteSize.height);

		UIText flagMainText = UIText.Create(flagMain, 
		                                    "anim_right_flag_main_name", 
		                                    flagMargin.Remove(flagMain.RectInLCS), 
		                                    GetCollectionValueName(m_CollectionInfo.Value), 
		                                    flagNameStyle);
		SettingToState(flagMainText
		               , CollectionState.Collecting
		               , CollectionState.Collected);

		// The top flag is fixed at (380, 2) and is 210 wide. The two texts below share its rect:
		// the label loses the bottom 46 pixels and the amount loses the top 26, so their areas
		// overlap.
		Rect flagTopRect = new Rect(380, 2, 210, flagTopStyle.SpriteSize.height);
		UINode flagTop = UINode.Create(this, "anim_right_flag_top", flagTopRect);
		UIImage.Create(flagTop, "anim_right_flag_top_bg", flagTop.RectInLCS, flagTopStyle);
		UINode flagReward = UINode.Create(flagTop, "anim_right_flag_top_text", flagTop.RectInLCS);
		UIText.Create(flagReward, "reward", new RectOffset(0, 0, 0, 46).Remove(flagReward.RectInLCS), Language.Get("COLLECTION_REWARD").ToUpperInvariant(), GetRewardTextStyle(m_CollectionInfo.Type));
		UIText.Create(flagReward, "reward_amount", new RectOffset(0, 0, 26, 0).Remove(flagReward.RectInLCS), Utility.ToDisplayCurrencyString(m_CollectionInfo.Reward, true, false, false, true), GetRewardAmountStyle(m_CollectionInfo.Type));

		// Centres a 208-wide column over the inset part of the main flag in this node's
		// coordinates, using the full node height. If flagMain.Rect equals flagRect, the inset x
		// is 172 and the width 244, so x = 172 + (244 − 208) / 2 = 190.
		Rect textRect = new Rect(flagMargin.Remove(flagMain.Rect).x + (flagMargin.Remove(flagMain.Rect).width - 208) / 2, 0, 208, RectInLCS.height);
		
		UINode contentRoot = UINode.Create(this, "anim_text_desc_root", textRect);
		
		UIStyle crownStyle = GetCrownStyle(m_CollectionInfo.Type);
		// The crown title band starts 10 above the column and is 110 high. The crown is centred in
		// it and the type name sits 82 down, 28 high.
		UINode nodeWreath = UINode.Create(contentRoot, "anim_crown_title", new Rect(contentRoot.RectInLCS.x, contentRoot.RectInLCS.y - 10, contentRoot.RectInLCS.width, 110));
		UIImage.Create(nodeWreath, "crown", new Rect(nodeWreath.RectInLCS.x + (nodeWreath.RectInLCS.width - crownStyle.SpriteSize.width) / 2, nodeWreath.RectInLCS.y - 2, crownStyle.SpriteSize.width, crownStyle.SpriteSize.height), crownStyle);
		UIText.Create(nodeWreath, "title", new Rect(nodeWreath.RectInLCS.x, nodeWreath.RectInLCS.y + 82, nodeWreath.RectInLCS.width, 28), m_CollectionInfo.Type.GetTypeName(true).ToUpperInvariant(), UIRender.GetStyle("collection_flag_title"));
		
		// The description area starts 160 down and is 158 shorter than the column. The four texts
		// below share this rect, and each is tied to a different state so only one shows at a
		// time.
		UINode nodeDescr = UINode.Create(contentRoot, "anim_descr", new Rect(contentRoot.RectInLCS.x, contentRoot.RectInLCS.y + 160, contentRoot.RectInLCS.width, contentRoot.RectInLCS.height - 158));
		
		UINode collection_descr_text = UINode.Create(nodeDescr, "anim_collection_descr_text", nodeDescr.RectInLCS);
		UIText.Create(collection_descr_text, "title", new RectOffset(0, 0, 0, 36).Remove(collection_descr_text.RectInLCS), Language.Get("COLLECTION_WIN_TO_COLLECT_LABEL").ToUpperInvariant(), UIRender.GetStyle("collection_decription_title"));
		UIText.Create(collection_descr_text, "text", new RectOffset(0, 0, 36, 0).Remove(collection_descr_text.RectInLCS), GetCollectionSuiteGroupsTitle(m_CollectionInfo.Type), UIRender.GetStyle("collection_decription_text"));
		// default(CollectionState) is the enum's zero value, so the "win to collect" text shows
		// only in that state.
		SettingToState(collection_descr_text, default(CollectionState));
		
		UIText CollectedText = UIText.Create(nodeDescr, "anim_collected_text_green", nodeDescr.RectInLCS, Language.Get("COLLECTION_CARDS_COLLECTED_LABEL").ToUpperInvariant(), UIRender.GetStyle("collection_collected_text_green"));
		SettingToState(CollectedText, CollectionState.Collected);
		
		UIText CollectingText = UIText.Create(nodeDescr, "anim_collecting_text", nodeDescr.RectInLCS, Language.Get("COLLECTION_BUILDING_LABEL").ToUpperInvariant(), UIRender.GetStyle("collection_collecting_label"));
		SettingToState(CollectingText, CollectionState.Building);
		
		UIText CompletedText = UIText.Create(nodeDescr, "anim_completed_text", nodeDescr.RectInLCS, Language.Get("COLLECTION_BUILT_LABEL").ToUpperInvariant(), UIRender.GetStyle("collection_completed_text"));
		SettingToState(CompletedText, CollectionState.Built);

		// The left flag spans x from −290 to 100.
		Rect flagLeftRect = new Rect(-290, 100, 390, flagLeftStyle.SpriteSize.height);
		// The node is placed at the flag's right end with zero size.
		UINode flagLeft = UINode.Create(this, "anim_left_flag", new Rect(flagLeftRect.xMax, flagLeftRect.y, 0, 0));
		// Its local rect is then stretched leftwards by the full 390 width, so the node's origin
		// is the flag's right end. The whole flag shows only in Built.
		flagLeft.RectInLCS = new Rect(-flagLeftRect.width, flagLeft.RectInLCS.y, flagLeftRect.width, flagLeftRect.height);
		UIImage.Create(flagLeft, "anim_left_flag_image", flagLeft.RectInLCS, flagLeftStyle);
		// Unlike the right flag, the icons and name share one inset rect (44 left, 84 right), so
		// the name is drawn over the icon row.
		UINode left_flag_suites_title_root = UINode.Create(flagLeft, "anim_left_flag_suites_title_root", new RectOffset(44, 84, 0, 0).Remove(flagLeft.RectInLCS));
		UIImage.Create(left_flag_suites_title_root, "anim_left_flag_suites_icons", new Rect(left_flag_suites_title_root.RectInLCS.x, 
		                                                                                    left_flag_suites_title_root.RectInLCS.y + (left_flag_suites_title_root.RectInLCS.height - cardIconStyle.SpriteSize.height) / 2,
		                                                                                    left_flag_suites_title_root.RectInLCS.width, 
		                                                                                    cardIconStyle.SpriteSize.height), 
		                                                                                    cardIconStyle);
		UIText.Create(left_flag_suites_title_root, "anim_left_flag_name", left_flag_suites_title_root.RectInLCS, GetCollectionValueName(m_CollectionInfo.Value), flagNameStyle);
		SettingToState(flagLeft, CollectionState.Built);

		UIStyle cardStyle = ExtensionCollectionType.GetCardStyle(m_CollectionInfo.Type);
		// Sized to the type's card sprite at (0, 18). SetTarget moves this node, and the moving
		// attribute is also enabled on both cards below.
		m_MovingNode = UIMoveAnimationNode.Create(this, "anim_cards_root", new Rect(0, 18, cardStyle.SpriteSize.width, cardStyle.SpriteSize.height));
		m_MovingNode.EnableAttribute(UIAttributeMoving.ID, true);

		// The glows share the card rect and show only in Building.
		UINode background_glow_root = UINode.Create(m_MovingNode, "anim_glows_root", m_MovingNode.RectInLCS);
		SettingToState(background_glow_root, CollectionState.Building);

		// Each glow is created as a zero-size point at the card centre and then given the card's
		// rect. glow_3 reuses the glow_2 style.
		UIImage.Create(background_glow_root, "anim_glow_1", new Rect(background_glow_root.RectInLCS.center.x, background_glow_root.RectInLCS.center.y, 0, 0), UIRender.GetStyle("collection_bg_glow_1")).RectInLCS = m_MovingNode.RectInLCS;
		UIImage.Create(background_glow_root, "anim_glow_2", new Rect(background_glow_root.RectInLCS.center.x, background_glow_root.RectInLCS.center.y, 0, 0), UIRender.GetStyle("collection_bg_glow_2")).RectInLCS = m_MovingNode.RectInLCS;
		UIImage.Create(background_glow_root, "anim_glow_3", new Rect(background_glow_root.RectInLCS.center.x, background_glow_root.RectInLCS.center.y, 0, 0), UIRender.GetStyle("collection_bg_glow_2")).RectInLCS = m_MovingNode.RectInLCS;

		// Same zero-size-then-resize pattern as the glows; the wreath shows only in Built.
		UIImage wreath = UIImage.Create(m_MovingNode, "anim_wreath", new Rect(m_MovingNode.RectInLCS.center.x, m_MovingNode.RectInLCS.center.y, 0, 0), m_CollectionInfo.Type.GetWreathStyle());
		wreath.RectInLCS = m_MovingNode.RectInLCS;
		SettingToState(wreath, CollectionState.Built);

		// The back card is shifted 5 right and 1 up from centre and rotated 10 degrees, so it
		// sticks out behind the front card.
		UIImage cardBackground = UIImage.Create(m_MovingNode, "anim_background_card", new Rect(m_MovingNode.RectInLCS.center.x + 5, m_MovingNode.RectInLCS.center.y - 1, 0, 0), cardStyle);
		cardBackground.RectInLCS = m_MovingNode.RectInLCS;
		cardBackground.transform.rotation = Quaternion.Euler(0, 0, 10);
		cardBackground.EnableAttribute(UIAttributeMoving.ID, true);

		UILabel cardForeground = UILabel.Create(m_MovingNode, "anim_foreground_card", new Rect(m_MovingNode.RectInLCS.center.x, m_MovingNode.RectInLCS.center.y, 0, 0), m_CollectionInfo.Value.GetShortName(), cardStyle);
		cardForeground.RectInLCS = m_MovingNode.RectInLCS;
		cardForeground.EnableAttribute(UIAttributeMoving.ID, true);

		// Stars are spawned inside the front card, inset 44 left, 50 right, 28 top and 36 bottom,
		// so they scale and move with it.
		m_StarsRoot = UINode.Create(cardForeground, "stars_root", new RectOffset(44, 50, 28, 36).Remove(cardForeground.RectInLCS));

		// Must come after every SettingToState call. A node registered later would keep its
		// default visibility until the next UpdateState.
		UpdateState(m_Collection);
	}

	/// <summary>
	/// Assigning the current value does nothing. Turning it off calls StopAllCoroutines, which
	/// stops every coroutine on this component. Turning it on starts StarsAnimation anew, and that
	/// rebuilds the stars.
	/// </summary>
	public bool StarAnimation{
		get{ return m_StarAnimation; }
		set{ 
			if(this.m_StarAnimation == value){
				return;
			}
			
			if(m_StarAnimation){
				StopAllCoroutines();
			}
			
			m_StarAnimation = value; 
			
			if(m_StarAnimation){
				StartCoroutine(StarsAnimation());
			}
		}
	}

	/// <summary>
	/// Runs until stopped. It clears the stars root first, so restarting never piles up old stars.
	/// It then creates 20 stars and, every 2 × showTime seconds, animates a random consecutive run
	/// of them.
	/// </summary>
	private IEnumerator StarsAnimation(){

		if(ExtensionUINode.IsNULL(m_StarsRoot)){
			yield break;
		}
		
		float showTime = 1f;
		m_StarsRoot.RemoveAllNodes();
		
		UIStyle style = UIRender.GetStyle("collection_star");
		List<UIWinStar> stars = new List<UIWinStar>();
		
		for(int i = 0; i < 20; i++){
			// The integer Random.Range returns 50 to 99, so each star is scaled to 0.50–0.99 of
			// the sprite size.
			float size = UnityEngine.Random.Range(50, 100) / 100f;
			UIWinStar star = UIWinStar.Create(m_StarsRoot, 
			                                  "star", 
			                                  m_StarsRoot.RectInLCS, 
			                                  new UISize(style.SpriteSize.width * size, style.SpriteSize.height * size), 
			                                  0.1f, 
			                                  style, 
			                                  showTime);
			stars.Add(star);
			
		}
		
		while(true){
			// starsRate is 2 to 9.
			int starsRate = UnityEngine.Random.Range(2, STAR_RATE);
			// The start is drawn from 0 to 19 − starsRate, which keeps the whole run inside the
			// 20-star list. For example, with 9 stars the start is 0 to 10 and the last index is
			// at most 18.
			int startIndex = UnityEngine.Random.Range(0, 20 - starsRate);
			for(int j = startIndex; j < startIndex + starsRate; j++){
				// Staggers each star by 0 to 0.99 of showTime within the burst.
				float delay = showTime * UnityEngine.Random.Range(0, 100) / 100f;
				stars[j].StartAnimation(delay);
			}
			
			yield return new WaitForSeconds(2 * showTime);
		}

	}

	/// <summary>
	/// Hides the nodes of every other state first, then shows the current state's nodes. That order
	/// matters: in Building the suite icons are hidden through the Collecting list and then shown
	/// again through the Building list. If the current state has no list, every registered node
	/// ends up hidden.
	/// </summary>
	public void UpdateState(Collection _Collection){
		m_Collection = _Collection;
		
		foreach(var pair in m_GroupByState){
			if(pair.Value == null){
				continue;
			}
			if(pair.Key == _Collection.State){
				continue;
			}
			for(int i = 0; i < pair.Value.Count; i++){
				if(ExtensionUINode.IsNotNULL(pair.Value[i])){
					pair.Value[i].gameObject.SetActive(false);
				}
			}
		}
		
		if(m_GroupByState.ContainsKey(_Collection.State)
		   && m_GroupByState[_Collection.State] != null){
			List<UINode> pairs = m_GroupByState[_Collection.State];
			for(int i = 0; i < pairs.Count; i++){
				if(ExtensionUINode.IsNotNULL(pairs[i])){
					pairs[i].gameObject.SetActive(true);
				}
			}
		}

		// A state change always ends the star animation; a caller must set StarAnimation again
		// afterwards if stars are wanted.
		StarAnimation = false;

	}

	/// <summary>
	/// Passes the target to the card stack's move node and is ignored if that node is missing.
	/// </summary>
	public void SetTarget(Vector2 _Position){
		if(ExtensionUINode.IsNotNULL(m_MovingNode)){
			m_MovingNode.Target = _Position;
		}
	}

	/// <summary>
	/// Runs only while the bar is active in the hierarchy. Because its root is registered only
	/// under Building, this limits the work to that state. For example, progress 30 of BuildTime
	/// 120 gives 0.25.
	/// </summary>
	private void Update(){

		if(ExtensionUINode.IsNotNULL(m_TimeProgressBar) && m_TimeProgressBar.gameObject.activeInHierarchy){
			m_TimeProgressBar.Progress = (float)(m_Collection.GetProgress()) / m_CollectionInfo.BuildTime;
			if(ExtensionUINode.IsNotNULL(m_ProgressGlow)){
				// Moves the glow to the bar's filled width and keeps its vertical offset.
				m_ProgressGlow.Offset = new Vector2(m_TimeProgressBar.ProgressWidth, m_ProgressGlow.Offset.y);
			}
		}

	}

	/// <summary>
	/// Appends the node to each listed state's list and creates a list on first use. Duplicates are
	/// not filtered. Passing no states leaves the node unregistered.
	/// </summary>
	private void SettingToState(UINode _Group, params CollectionState[] _States){
		for(int i = 0; i < _States.Length; i++){
			if(!m_GroupByState.ContainsKey(_States[i])){
				m_GroupByState.Add(_States[i], new List<UINode>());
			}
			m_GroupByState[_States[i]].Add(_Group);
		}
	}

	/// <summary>
	/// This getter and the next five map Bronze, Silver and Gold to their styles and return
	/// UIStyle.none for any other type.
	/// </summary>
	private UIStyle GetRewardTextStyle(CollectionType _Type){
		switch(_Type){
		case CollectionType.Bronze:
			return UIRender.GetStyle("collection_reward_text_bronze");
		case CollectionType.Silver:
			return UIRender.GetStyle("collection_reward_text_silver");
		case CollectionType.Gold:
			return UIRender.GetStyle("collection_reward_text_gold");
		}
		return UIStyle.none;
	}

	private UIStyle GetRewardAmountStyle(CollectionType _Type){
		switch(_Type){
		case CollectionType.Bronze:
			return UIRender.GetStyle("collection_reward_text_amount_bronze");
		case CollectionType.Silver:
			return UIRender.GetStyle("collection_reward_text_amount_silver");
		case CollectionType.Gold:
			return UIRender.GetStyle("collection_reward_text_amount_gold");
		}
		return UIStyle.none;
	}

	private UIStyle GetLeftFlagStyle(CollectionType _Type){
		switch(_Type){
		case CollectionType.Bronze:
			return UIRender.GetStyle("collection_flag_left_bg_bronze");
		case CollectionType.Silver:
			return UIRender.GetStyle("collection_flag_left_bg_silver");
		case CollectionType.Gold:
			return UIRender.GetStyle("collection_flag_left_bg_gold");
		}
		return UIStyle.none;
	}
	
	private UIStyle GetRightFlagMainStyle(CollectionType _Type){
		switch(_Type){
		case CollectionType.Bronze:
			return UIRender.GetStyle("collection_flag_right_bronze");
		case CollectionType.Silver:
			return UIRender.GetStyle("collection_flag_right_silver");
		case CollectionType.Gold:
			return UIRender.GetStyle("collection_flag_right_gold");
		}
		return UIStyle.none;
	}
	
	private UIStyle GetRightFlagTopStyle(CollectionType _Type){
		switch(_Type){
		case CollectionType.Bronze:
			return UIRender.GetStyle("collection_flag_right_top_bronze");
		case CollectionType.Silver:
			return UIRender.GetStyle("collection_flag_right_top_silver");
		case CollectionType.Gold:
			return UIRender.GetStyle("collection_flag_right_top_gold");
		}
		return UIStyle.none;
	}

	private UIStyle GetCrownStyle(CollectionType _Type){
		switch(_Type){
		case CollectionType.Bronze:
			return UIRender.GetStyle("collection_crown_bronze");
		case CollectionType.Silver:
			return UIRender.GetStyle("collection_crown_silver");
		case CollectionType.Gold:
			return UIRender.GetStyle("collection_crown_gold");
		}
		return UIStyle.none;
	}

	/// <summary>
	/// Returns the localized name of the card value in upper case. A value not listed, or a missing
	/// translation, yields whatever Language.Get or string.Empty gives, upper-cased.
	/// </summary>
	private string GetCollectionValueName(CardValue _Value){
		string text = string.Empty;
		switch(_Value){
		case CardValue.Two:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_TWO");
			break;
		case CardValue.Three:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_THREE");
			break;
		case CardValue.Four:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_FOUR");
			break;
		case CardValue.Five:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_FIVE");
			break;
		case CardValue.Six:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_SIX");
			break;
		case CardValue.Seven:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_SEVEN");
			break;
		case CardValue.Eight:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_EIGHT");
			break;
		case CardValue.Nine:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_NINE");
			break;
		case CardValue.Ten:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_TEN");
			break;
		case CardValue.Jack:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_JACK");
			break;
		case CardValue.Queen:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_QUEEN");
			break;
		case CardValue.King:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_KING");
			break;
		case CardValue.Ace:
			text = Language.Get("COLLECTION_CARD_VALUE_NAME_ACE");
			break;
		}
		return text.ToUpperInvariant();

	}

	/// <summary>
	/// Same pattern per collection type: the localized suite-group title in upper case, or an empty
	/// string for other types.
	/// </summary>
	private string GetCollectionSuiteGroupsTitle(CollectionType _Type){
		string text = string.Empty;
		switch(_Type){
		case CollectionType.Bronze:
			text = Language.Get("COLLECTION_CARD_SUITES_GROUP_BRONZE");
			break;
		case CollectionType.Silver:
			text = Language.Get("COLLECTION_CARD_SUITES_GROUP_SILVER");
			break;
		case CollectionType.Gold:
			text = Language.Get("COLLECTION_CARD_SUITES_GROUP_GOLD");
			break;
		}
		return text.ToUpperInvariant();
	}

}
