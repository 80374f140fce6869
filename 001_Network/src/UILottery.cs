/*
 * Runs a scratch-card lottery window. A server ticket descriptor becomes eight shuffled blocks,
 * drawn as hidden labels under a scratch layer, and the scratch events drive the TicketState
 * machine, which shows either a win window with a collect button or a loss before the next ticket
 * is loaded. Network packets consume and fetch tickets, while Account.instance.Info holds the
 * ticket count and balance that the widgets redraw every frame. NodeRotator fakes a flip by
 * scaling a pivot on X, and ticket content is swapped in its edge callback at the midpoint, where
 * the scale is near zero. Purchases go through PaymentManager once InitProducts has loaded the
 * store tier, and Update retries a pending buy and loads a ticket when the count rises above zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Built only through Instantiate, which calls Create. Most node and style fields below are unset
/// until Create has run.
/// </summary>
public class UILottery : UIFancyWindow {
	/// <summary>
	/// NONE and ORIGIN are waiting states, SCRATCHING_PRCOESS follows the first scratch, and LOSED
	/// or COLLECT_WIN follow the last one. NOTICKETS shows the lose layer with a buy prompt.
	/// </summary>
	public enum TicketState {
		NONE,
		ORIGIN,
		NOTICKETS,
		SCRATCHING_PRCOESS,
		LOSED,
		COLLECT_WIN
	}

	/// <summary>
	/// Every style in the window is looked up by name from this Skin, so each name used below must
	/// exist in it.
	/// </summary>
	public class UISettings {
		public UISkin Skin;
	}

	/// <summary>
	/// Converts one LotteryDesc into the eight display blocks and the win amount. A new TicketDesc
	/// is built for each ticket in SetNewTicketState.
	/// </summary>
	public class TicketDesc {
		public class BlockDesc {
			public enum BlockType {
				COEFFICIENT,
				MULTIPLIER
			}

			public BlockDesc(BlockType _Type, bool _Win, double _Value) {
				Type = _Type;
				Win = _Win;
				Value = _Value;
			}

			public BlockType Type { get; private set; }
			public bool Win { get; private set; }
			public double Value { get; private set; }

			/// <summary>
			/// A coefficient reads as "x 2" for Value 2. A multiplier goes through the currency
			/// formatter. Any other type gives an empty label.
			/// </summary>
			public string GetLabelValue() {
				switch (Type) {
					case BlockType.COEFFICIENT:
						return string.Format("x {0}", Value);
					case BlockType.MULTIPLIER:
						return Utility.ToDisplayCurrencyString(Value, true, false, false, true);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// If parsing throws, the error is logged and Blocks is set to null, so a broken ticket has
		/// no block list at all.
		/// </summary>
		public TicketDesc(LotteryDesc _Lottery) {
			Blocks = new List<BlockDesc>();
			try {
			ParseLottery(_Lottery);
			} catch(Exception _Exc) {
				Print.LogError(string.Format("Error parsing lottery: " + _Lottery + ", " + _Exc.Message));
				Blocks = null;
			}
		}

		private List<BlockDesc> Blocks { get; set; }
		/// <summary>
		/// Set by UseTicket whether the server call succeeds or fails. SetState(NOTICKETS) reads it
		/// to decide whether scratching stays enabled.
		/// </summary>
		public bool Used { get; set; }
		private double m_WinMultiplier;
		private double m_WinCoefficient;

		/// <summary>
		/// A null descriptor leaves Blocks empty and both win fields at zero.
		/// </summary>
		private void ParseLottery(LotteryDesc _Lottery) {
			if (_Lottery == null) {
				return;
			}
			LotteryDesc.Element win = null;
			var restMults = new List<LotteryDesc.Element>();
			// A multiplier that happened with a positive value becomes the win. If several
			// qualify, the last one overwrites the others, and those overwritten ones are not
			// added to restMults. Every other multiplier is kept as a losing filler value.
			foreach (var mult in _Lottery.Multipliers) {
				if (mult.Happened && mult.Value > 0d) {
					win = mult;
				} else {
					restMults.Add(mult);
				}
			}

			// Only the first coefficient that happened is used. It is null when none happened.
			var coefficient = _Lottery.Coefficients.FirstOrDefault(_Element => _Element.Happened);
			// A win shows as three identical winning multiplier blocks, so the player sees three
			// matching amounts.
			if (win != null) {
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.MULTIPLIER, true, win.Value));
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.MULTIPLIER, true, win.Value));
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.MULTIPLIER, true, win.Value));
			}
			// A coefficient of exactly 1 still counts toward the payout but gets no block of its
			// own. Only values above 1 add an "x N" block.
			if (coefficient != null && coefficient.Value > 1d) {
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.COEFFICIENT, true, coefficient.Value));
			}
			int idx = 0;
			// Losing multipliers are appended in order until the block count reaches eight,
			// matching the RowNum × ColNum grid. Example: win 500 and coefficient 2 give three 500
			// blocks, one x 2 block, and four fillers.
			while(Blocks.Count != 8) {
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.MULTIPLIER, false, restMults[idx++].Value));
			}
			// With no winning multiplier both fields are zero. A winning multiplier without a
			// happened coefficient also leaves the coefficient at zero, so Win() returns 0.
			if (win == null) {
				m_WinMultiplier = 0d;
				m_WinCoefficient = 0d;
			} else {
				if (win != null) {
					m_WinMultiplier = win.Value;
				}
				if (coefficient != null) {
					m_WinCoefficient = coefficient.Value;
				}
			}

			// Shuffling happens after the win fields are stored, so only the display order
			// changes, not the payout.
			Shuffle(Blocks, _Lottery.Seed);

		}

		private void Shuffle(List<BlockDesc> list, string _Seed) {
			// NOTE: This is the Fisher-Yates algorithm

			int seed = UnityEngine.Random.Range(0, 100);

			if (!string.IsNullOrEmpty(_Seed)) {
				// Takes the last eight characters or fewer. Example: a seed ending in "12345678"
				// gives the int 12345678, which fits in an int. When that tail parses, the same
				// descriptor always shuffles into the same order.
				int trunkLen = Mathf.Min(_Seed.Length, 8);
				var trunkOfSeed = _Seed.Substring(_Seed.Length - trunkLen, Mathf.Min(_Seed.Length, trunkLen));
				int customSeed;
				if (!string.IsNullOrEmpty(trunkOfSeed) && int.TryParse(trunkOfSeed, out customSeed)) {
					seed = customSeed;
					Print.Log("Lottery seed custom: " + seed);
				}
			}
			Print.Log("Lottery seed final: " + seed);

			// Reseeds Unity's shared random generator, so the draws in the loop below repeat for
			// the same seed.
			UnityEngine.Random.seed = seed;

			int n = list.Count;
			while(n > 1) {
				n--;
				// The int overload of Random.Range excludes its max, so n + 1 makes k range over
				// 0..n inclusive, which the swap needs.
				int k = UnityEngine.Random.Range(0, n + 1);
				var value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}

		/// <summary>
		/// Returns a new list holding the same BlockDesc objects, so changes to the list do not
		/// reorder Blocks.
		/// </summary>
		public List<BlockDesc> GetBlocksValues() {
			var result = new List<BlockDesc>();
			foreach (var block in Blocks) {
				result.Add(block);
			}
			return result;
		}

		/// <summary>
		/// Payout is coefficient times multiplier. Example: multiplier 500 and coefficient 3 pay
		/// 1500; either value at zero pays 0.
		/// </summary>
		public double Win() {
			return m_WinCoefficient * m_WinMultiplier;
		}

		/// <summary>
		/// A zero payout gives the loser text. Coefficient 1 uses the single-amount template, and
		/// any other coefficient fills in the multiplier, the coefficient and the product.
		/// </summary>
		public string GetResultDesc() {
			double win = Win();
			if (win == 0d) {
				return Language.Get("LOTTERY_TICKET_YOU_R_LOSER");
			}
			if (m_WinCoefficient == 1d) {
				return Utility.StringFormat(Language.Get("LOTTERY_TICKET_WIN_DESC_X1"), new object[] { Utility.ToDisplayCurrencyString(m_WinMultiplier, false) });
			} else {
				return Utility.StringFormat(Language.Get("LOTTERY_TICKET_WIN_DESC_XN"), new object[] { Utility.ToDisplayCurrencyString(m_WinMultiplier, false), m_WinCoefficient, Utility.ToDisplayCurrencyString(win, false) });
			}
		}
	}

	/// <summary>
	/// Fakes a card flip by scaling m_Pivot on X from 1 down to near 0 and back. The front node is
	/// shown for angles outside 90..270 and the back node inside that range. Coroutines run on the
	/// supplied MonoBehaviour.
	/// </summary>
	private class NodeRotator {
		private float m_Angle;
		private float m_Target;
		private UINode m_FrontNode;
		private UINode m_BackNode;
		private UINode m_Pivot;

		private MonoBehaviour m_MonoBehForCoroutine;

		private bool m_FronUseLayerVisibility;
		private bool m_BackUseLayerVisibility;

		/// <summary>
		/// When a visibility flag is true, that node is hidden with SetLayerVisibility instead of
		/// SetActive. The help window is the back node that uses it.
		/// </summary>
		public NodeRotator(UINode _FrontNode, UINode _BackNode, UINode _Pivot, MonoBehaviour _MonoBehForCoroutine, bool _FrontUseLayerVisibility = false, bool _BackUseLayerVIsibility = false) {
			m_FrontNode = _FrontNode;
			m_BackNode = _BackNode;
			m_Pivot = _Pivot;
			m_MonoBehForCoroutine = _MonoBehForCoroutine;
			m_FronUseLayerVisibility = _FrontUseLayerVisibility;
			m_BackUseLayerVisibility = _BackUseLayerVIsibility;

			// Starts at angle 0 showing the front. m_PrevBack is false, which matches angle 0, so
			// no edge callback fires before the first flip.
			Front = true;
			m_PrevBack = !Front;
		}

		public bool Front { get; private set; }

		private System.Action m_OnTheEdge;
		private System.Action m_OnStop;

		private bool m_PrevBack;

		/// <summary>
		/// Each call replaces both callbacks and toggles the target between 0 and 180.
		/// </summary>
		public void Switch(System.Action _OnTheEdge = null, System.Action _Stop = null) {
			m_OnTheEdge = _OnTheEdge;
			m_OnStop = _Stop;
			Front = !Front;
			// If a flip is still running, only the target changes and the running coroutine turns
			// toward it. A second coroutine is started only when the angle had already reached its
			// target.
			bool rotated = !Mathf.Approximately(m_Angle, m_Target);
			if(Mathf.Approximately(0f, m_Target)) {
				m_Target = 180f;
			} else {
				m_Target = 0f;
			}
			if(!rotated) {
				m_MonoBehForCoroutine.StartCoroutine(RevertWindowCoroutine());
			}
		}

		/// <summary>
		/// Turns at ROTATE_WINDOW_SPEED, 360 degrees per second, so a 180-degree flip takes about
		/// half a second. m_OnStop fires once at the end.
		/// </summary>
		private IEnumerator RevertWindowCoroutine() {
			while(!Mathf.Approximately(m_Angle, m_Target)) {
				float dAngle = ROTATE_WINDOW_SPEED * Time.deltaTime;
				// Angles only increase. Going from 180 back to 0 aims at 360 instead, and Repeat
				// below wraps 360 to 0. Example: angle 180, target 0 gives localTarget 360 and a
				// 180-degree forward turn.
				float localTarget = m_Target < m_Angle ? m_Target + ROTATE_WINDOW_SPEED: m_Target;
				float rest = Mathf.Abs(localTarget - m_Angle);
				// The step is capped at the remaining distance so the angle does not overshoot the
				// target.
				dAngle = Mathf.Min(rest, dAngle);

				m_Angle += dAngle;
				m_Angle = Mathf.Repeat(m_Angle, ROTATE_WINDOW_SPEED);

				UpdateView();
				yield return null;
			}

			// Waits one more frame, then snaps the angle exactly onto the target before redrawing
			// and calling m_OnStop.
			yield return null;
			m_Angle = m_Target;
			UpdateView();

			if (m_OnStop != null) {
				m_OnStop();
			}
		}

		/// <summary>
		/// Does nothing unless a pivot exists. All scaling, edge detection and node switching
		/// depend on it.
		/// </summary>
		private void UpdateView() {
			if (ExtensionUINode.IsNotNULL(m_Pivot)) {
				bool back = m_Angle > 90f && m_Angle < 270f;
				// Scale is 1 at 0 and 180 degrees and 0 at 90. Example: at 45 degrees, |(45 − 90)
				// / 90| = 0.5.
				float scale = Mathf.Abs((Mathf.Repeat(m_Angle, 180f) - 90f) / 90f);
				// Kept above zero so the pivot's scale is never exactly zero.
				scale = Mathf.Max(0.001f, scale);
				m_Pivot.transform.localScale = new Vector3(scale, 1f, 1f);

				// Fires m_OnTheEdge when the angle crosses 90 or 270, where the pivot is almost
				// invisible. This is where callers swap content unseen.
				if (back != m_PrevBack) {
					m_PrevBack = back;
					if (m_OnTheEdge != null) {
						m_OnTheEdge();
					}
				}

				SetActiva(m_FrontNode, !back, m_FronUseLayerVisibility);
				SetActiva(m_BackNode, back, m_BackUseLayerVisibility);
			}
		}

		/// <summary>
		/// Null nodes are skipped, which lets the scratch-zone rotator run with only a pivot.
		/// </summary>
		private void SetActiva(UINode _Node, bool _Active, bool _UseLayerVisibility) {
			if (ExtensionUINode.IsNULL(_Node)) {
				return;
			}
			if(!_UseLayerVisibility) {
				_Node.gameObject.SetActive(_Active);
			} else {
				_Node.SetLayerVisibility(_Active);
			}
		}
	}

	/// <summary>
	/// Base for per-frame widgets. UILottery.Update calls Update on every widget in m_Widgets.
	/// </summary>
	private abstract class Widget {
		protected UISettings m_Settings;
		public Widget(UISettings _Settings) {
			m_Settings = _Settings;
		}
		public virtual void Update() {
		}
	}

	/// <summary>
	/// Shows the ticket count. While a ticket is on screen being scratched or resolved, it shows
	/// one less.
	/// </summary>
	private class TicketsWidget : Widget {
		private UILabel m_Label;
		private UILottery m_Lottery;
		private bool m_Freeze;

		public TicketsWidget(UINode _Group, Rect _Rect, UILottery _Lottery, UISettings _Settings) : base(_Settings) {
			var node = UINode.Create(_Group, "tickets_num_widget", _Rect);
			m_Lottery = _Lottery;
			var bgStyle = m_Settings.Skin.GetStyle("lottery_tickets_bg");
			var bgRect = new Rect(0, bgStyle.Padding.top, _Rect.width, _Rect.height);
			var back = UIImage.Create(node, "tickets_bg", bgRect, bgStyle);

			var style = m_Settings.Skin.GetStyle("lottery_tickets_num");
			var rect = new Rect(0.5f * (back.Rect.width - 0.5151515f * _Rect.width),
				0.32142857f * _Rect.height,
				0.5151515f * _Rect.width,
				0.4047619f * _Rect.height);
			// The label is placed at fixed fractions of the widget rect. The title fills the space
			// above it.
			m_Label = UILabel.Create(node, "tickets_num", rect, Account.instance.Info.LotteryTicketsNum.ToString(), style);

			var titleStyle = m_Settings.Skin.GetStyle("lottery_tickets_title");
			var titleRect = new Rect(0f, 0f, back.Rect.width, m_Label.Rect.yMin);
			UIText.Create(node, "title", titleRect, Language.Get("LOTTERY_TICKET_TICKETS_NUM_TITLE"), titleStyle);
			UpdateTicketNum();
		}

		/// <summary>
		/// While frozen the label keeps its last text. This avoids jumps while network requests or
		/// animations change the count.
		/// </summary>
		public void Freeze(bool _Freeze) {
			m_Freeze = _Freeze;
		}

		public override void Update() {
			UpdateTicketNum();
		}

		private void UpdateTicketNum() {
			if (!m_Freeze) {
				m_Label.Text = GetTicketNum().ToString();
			}
		}

		/// <summary>
		/// Example: with 3 tickets in SCRATCHING_PRCOESS the label shows 2, because the ticket in
		/// play already counts as spent.
		/// </summary>
		private int GetTicketNum() {
			return ShowRealTicketNum() ? Account.instance.Info.LotteryTicketsNum : Account.instance.Info.LotteryTicketsNum - 1;
		}

		private bool ShowRealTicketNum() {
			switch (m_Lottery.CurrTicketState) {
				case TicketState.NONE:
				case TicketState.ORIGIN:
				case TicketState.NOTICKETS:
					return true;
				default:
					return false;
			}
		}
	}

	/// <summary>
	/// Counts the shown balance up toward Account.instance.Info.Amount and plays a collect sound
	/// whenever the target amount changes.
	/// </summary>
	private class BalanceWidget : Widget {
		private UILabel m_Label;
		private double m_PrevAmount;
		private SoundStore m_SoundStore;
		private double m_PrevTarget;

		public BalanceWidget(UINode _Group, Rect _Rect, UISettings _Settings, SoundStore _SoundStore) : base(_Settings) {
			var node = UINode.Create(_Group, "tickets_num_widget", _Rect);
			var bgStyle = m_Settings.Skin.GetStyle("lottery_balance_bg");
			var bgRect = new Rect(0f, 0f, 0.19148937f * _Group.Rect.width, 0.1503268f * _Group.Rect.height);
			UIImage.Create(node, "bg", bgRect, bgStyle);

			var titleStyle = m_Settings.Skin.GetStyle("lottery_balance_title");
			var titleRect = new Rect(0f, 0f, bgRect.width, 0.5f * bgRect.height);
			UIText.Create(node, "title_label", titleRect, Language.Get("LOTTERY_TICKET_BALANCE"), titleStyle);

			float labelHeight = 0.08169935f * _Group.Rect.height;
			var labelStyle = m_Settings.Skin.GetStyle("lottery_balance_label");
			Rect labelRect = new Rect(0, bgRect.height - labelHeight, bgRect.width, labelHeight);
			labelRect = bgStyle.RemovePaddingFromRect(labelRect, UIStyleStateType.Normal);
			m_Label = UILabel.Create(node, "balance_label", labelRect, Utility.ToDisplayCurrencyString(Account.instance.Info.Amount, true), labelStyle);

			m_PrevAmount = Account.instance.Info.Amount;
			m_PrevTarget = m_PrevAmount;
			m_SoundStore = _SoundStore;
		}

		public override void Update() {
			var amount = Account.instance.Info.Amount;
			double diff = amount - m_PrevAmount;
			// Increases of 5 or less, and any decrease, snap straight to the new amount. Larger
			// increases roll up over several frames.
			if (diff > 5d) {
				if(10f * Time.deltaTime < 1f) {
					// Moves ten times the whole-unit gap per second. Example: a gap of 100 at 0.02
					// s per frame adds 20. When 10 × deltaTime reaches 1, the whole gap is closed
					// at once.
					diff = ((long)diff * 10L) * (double)Time.deltaTime;
				}
				m_PrevAmount += diff;
			} else {
				m_PrevAmount = amount;
			}
			m_Label.Text = Utility.ToDisplayCurrencyString(m_PrevAmount, true);

			// Compares against the last target seen, so the sound plays once per balance change,
			// not once per frame.
			if (m_PrevTarget != amount) {
				m_PrevTarget = amount;
				if (m_SoundStore != null) {
					m_SoundStore.PlaySfx2D("lottery_collect", 1f, true);
				}
			}
		}
	}

	/// <summary>
	/// ROTATE_WINDOW_SPEED is in degrees per second. The buy-more flash runs 1.5 cycles per second,
	/// comes in bursts of BLINK_NUM, and pauses BLINK_DELAY seconds between bursts.
	/// </summary>
	private const float ROTATE_WINDOW_SPEED = 360f;
	private const float BUY_MORE_SPELL_SPEED = 1.5f;
	private const int BLINK_NUM = 2;
	private const float BLINK_DELAY = 3f;
	private const float SCREENSHOT_CLOSE_DELAY = 5f;
	private const float MIN_ALPHA_SCREENSHOT = 0.35f;

	private UINode m_PlayModeNode;
	private UINode m_WinModeNode;
	private UINode m_ScratchLayerRoot;
	private UINode m_ScratchBlocks;
	private UINode m_HelpWindowNode;
	private UINode m_CollectButtonNode;
	private UIButton m_CollectButton;
	private UINode m_BuyMoreButtonNode;
	private UIButton m_BuyMoreButton;
	private UINode m_ScratchPivot;
	private UINode m_ScratchOrigin;
	private UINode m_ScratchActiveLayer;
	private UINode m_LoseActiveLayer;
	private UIScratch m_Scratch;
	private List<UIText> m_HiddenLabels;
	private List<UINode> m_ScratchBlocksList;
	private UIText m_WinWindowValueLabel;
	private UIText m_TicketDescLabel;
	private UIText m_MaxWinLabel;
	private UINode m_BuyMoreSpellMask;
	private UILabel m_TitleLabel;
	private UINode m_WinNodePivot;
	private UINode m_DescAndMaxWinRootNode;
	private UINode m_FrontNodeForPArticles;
	/// <summary>
	/// Updated in order every frame from Update.
	/// </summary>
	private List<Widget> m_Widgets = new List<Widget>();
	private TicketDesc m_Ticket;
	/// <summary>
	/// Changed only through SetState, which also switches nodes, labels and scratch input for the
	/// new state.
	/// </summary>
	private TicketState m_State = TicketState.ORIGIN;
	private LotteryDesc m_Context;
	/// <summary>
	/// Blocks a second UseLotteryTicket request while one is pending.
	/// </summary>
	private bool m_UseInProgress;
	private Texture2D m_Screenshot;
	private PaymentManager.StoreTier m_TicketStoreItem;
	/// <summary>
	/// Set when buy-more is pressed before the store tier has loaded. Update starts the purchase
	/// once m_TicketStoreItem arrives.
	/// </summary>
	private bool m_BuyTicketRequest;
	private bool m_CloseIfBuyingFailed;
	/// <summary>
	/// Keeps the processing overlay up after a successful purchase until Update sees the ticket
	/// count rise.
	/// </summary>
	private bool m_RemoveProcessingAfterTicketsNumIncreased;
	private float m_BuyMoreButtonSpellPhase;
	private int m_BlinkCounter;
	private float m_NextBlinkTime;

	/// <summary>
	/// Scratch grids registered for the current ticket, one per label, rebuilt by ResetScratch.
	/// </summary>
	private List<UIScratch.ScratchGrid> m_Grids = new List<UIScratch.ScratchGrid>();
	public TicketState CurrTicketState { get { return m_State; } }
	/// <summary>
	/// Button strip height scaled from the standard window height.
	/// </summary>
	private float ButtonsAreaHeight { get { return 78f * YScale; } }

	/// <summary>
	/// Ratios of the actual window size to UIFancyWindow.StandardSize, used to scale fixed layout
	/// sizes.
	/// </summary>
	private float YScale { get { return Rect.height / UIFancyWindow.StandardSize.y; } }
	private float XScale { get { return Rect.width / UIFancyWindow.StandardSize.x; } }

	private UISettings m_Settings;
	private SoundStore m_SoundStore;
	private System.Action m_Close;
	private UINode m_RotateDialogNode;
	private UINode m_RotateTicketLayerNode;
	private TicketsWidget m_TicketWidget;
	/// <summary>
	/// Block size comes from the scratch sprite, so the whole grid size follows the HD or normal
	/// skin.
	/// </summary>
	private Vector2 BlockSize { get { return new Vector2(ScratchLayerStyle.SpriteSize.width, ScratchLayerStyle.SpriteSize.height); } }

	private UIStyle ScratchLayerStyle { get { 
			return AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_ticket_scratch_layer_hd") : m_Settings.Skin.GetStyle("lottery_ticket_scratch_layer"); 
		} }
	private UIStyle ScreenshotButtonStyle { get {
			return AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_ticket_screenshot_button_hd") : m_Settings.Skin.GetStyle("lottery_ticket_screenshot_button");
		} }

	private UIStyle SliderBgStyle { get {
			return AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_ticket_screenshot_slider_bg_hd") : m_Settings.Skin.GetStyle("lottery_ticket_screenshot_slider_bg");
		} }

	private UIStyle CollectButtonBgStyle { get {
			return AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_ticket_collect_button_bg_hd") : m_Settings.Skin.GetStyle("lottery_ticket_collect_button_bg");
		} }

	private UIStyle BuymoreButtonBgStyle { get {
			return AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_ticket_buymore_button_bg_hd") : m_Settings.Skin.GetStyle("lottery_ticket_buymore_button_bg");
		} }

	private UIStyle BuymoreSpellStyle { get {
			return AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_ticket_buymore_spell_mask_hd") : m_Settings.Skin.GetStyle("lottery_ticket_buymore_spell_mask");
		} }

	private float Border { get { return 4f; } }

	/// <summary>
	/// A 4 × 2 grid gives the eight blocks TicketDesc fills.
	/// </summary>
	private int ColNum { get { return 4; } }
	private int RowNum { get { return 2; } }

	private float CollectButtonWidth { get { return 366f; } }

	/// <summary>
	/// Centered horizontally, and scaled from the standard size in both axes.
	/// </summary>
	private Rect TitleLabelRect { get {
			var titleStyle = AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_title_bg_hd") : m_Settings.Skin.GetStyle("lottery_title_bg");
			float labelWidth = 350f / UIFancyWindow.StandardSize.x * (float)Rect.width;
			return new Rect(0.5f * (Rect.width - labelWidth), titleStyle.Padding.top, labelWidth, 80f / UIFancyWindow.StandardSize.y * Rect.height);
		} }

	/// <summary>
	/// Centered horizontally. The y value puts the box's middle halfway between the title's bottom
	/// and the scratch area's top.
	/// </summary>
	private Rect WinRect { get { 
			float w = 482f * Rect.width / UIFancyWindow.StandardSize.x;
			float h = 82f * Rect.height / 640f;
			float y = 0.5f * (GetScratchAreaRect().y + TitleLabelRect.yMax - h);
			return new Rect(0.5f * (Rect.width - w), y, w, h);
		} }

	/// <summary>
	/// Creates the component under _Group and runs Create. Callers should use this rather than
	/// adding the component themselves.
	/// </summary>
	public static UILottery Instantiate(UINode _Group, string _ID, Rect _Rect, LotteryDesc _LotteryDesc, UISettings _Settings, System.Action _Close, UINode _RotateDialogNode) {
		var result = UITools.CreateObject<UILottery>(_Group, _ID);
		result.Create(_Rect, _LotteryDesc, _Settings, _Close, _RotateDialogNode);
		return result;
	}

	/// <summary>
	/// Order matters here. Nodes, the scratch zone and the buttons come first, Reset fills the
	/// first ticket, and then events and rotators are attached.
	/// </summary>
	private void Create(Rect _Rect, LotteryDesc _LotteryDesc, UISettings _Settings, System.Action _Close, UINode _RotateDialogNode) {
		base.Create(_Rect);
		m_RotateDialogNode = _RotateDialogNode;
		m_Settings = _Settings;
		m_Close = _Close;

		// Loads the sound prefab and parents it to this window so it goes with the window.
		m_SoundStore = Instantiate(Resources.Load("LotterySoundStore") as GameObject).GetComponent<SoundStore>();
		m_SoundStore.transform.parent = transform;
		m_SoundStore.Initialize();

		var scratchAreaRect = GetScratchAreaRect();
		m_RotateTicketLayerNode = UINode.Create(this, "rotate_ticket_layer_node", RectInLCS);
		m_PlayModeNode = UINode.Create(m_RotateTicketLayerNode, "play_node", RectInLCS);
		// The pivot sits at the win box's horizontal center and the win node is offset by half its
		// width. Scaling the pivot's X therefore flips the box around its own center.
		m_WinNodePivot = UINode.Create(m_RotateTicketLayerNode, "win_node_pivot", new Rect(WinRect.x + .5f * WinRect.width, WinRect.y, WinRect.width, WinRect.height));
		m_WinModeNode = UINode.Create(m_WinNodePivot, "win_node", new Rect(-0.5f * WinRect.width, 0f, WinRect.width, WinRect.height));
		m_ScratchLayerRoot = UINode.Create(m_PlayModeNode, "root", scratchAreaRect);
		// Sized to the scratch area for now. CrtHelpWindow resizes it the first time help is
		// opened.
		m_HelpWindowNode = UINode.Create(this, "help_root", new Rect(0f, 0f, scratchAreaRect.width, scratchAreaRect.height));
		CrtScratchZone();
		var helpStyle = m_Settings.Skin.GetStyle("lottery_ticket_help");
		float multScale = AppConfig.IS_HD ? 0.5f :  1f;
		Vector2 bonusBounding = new Vector2(20f, 20f);
		// The sprite rect is enlarged by 20 units on each axis for a larger tap area. HD uses half
		// the window padding on the right.
		Rect helpButtonRect = new Rect(Rect.width - multScale * WindowPadding.x - helpStyle.SpriteSize.width, WindowPadding.y, helpStyle.SpriteSize.width + bonusBounding.x, helpStyle.SpriteSize.height + bonusBounding.y);
		UIButton.Create(this, "help_button", helpButtonRect, string.Empty, helpStyle, RevertHelpScreen);
		m_TicketWidget = new TicketsWidget(m_RotateTicketLayerNode, new Rect(Rect.width - 210f / UIFancyWindow.StandardSize.x * Rect.width, -2f, 132f / UIFancyWindow.StandardSize.x * Rect.width, 166f / UIFancyWindow.StandardSize.y * Rect.height), this, m_Settings);
		m_Widgets.Add(m_TicketWidget);
		// Balance display is delegated to UIFancyBalance, which reads the amount through the
		// lambda and plays the collect sound through the callback.
		UIFancyBalance.Create(m_RotateTicketLayerNode, "balance", new Rect(WindowPadding.x, WindowPadding.y, 0f, 0f), () => Account.instance.Info.Amount, () => {
			if (m_SoundStore != null) {
				m_SoundStore.PlaySfx2D("lottery_collect", 1f, true);
			}
		},
			"LOTTERY_TICKET_BALANCE",
			Scale);
		var headerloopStyle = AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_title_bg_hd") : m_Settings.Skin.GetStyle("lottery_title_bg");
		m_TitleLabel = UILabel.Create(this, "title", TitleLabelRect, Language.Get("LOTTERY_TICKET_TITLE"), headerloopStyle);
		m_DescAndMaxWinRootNode = UINode.Create(m_WinNodePivot, "desc_and_win_label_root", m_WinModeNode.Rect);
		var maxwinStyle = m_Settings.Skin.GetStyle("lottery_ticket_max_win_label");
		Rect maxWinRect = new Rect(0f, 94f / UIFancyWindow.StandardSize.y * Rect.height - WinRect.y, WinRect.width, 44f / UIFancyWindow.StandardSize.y * Rect.height);
		m_MaxWinLabel = UIText.Create(m_DescAndMaxWinRootNode, "maxwin", maxWinRect, string.Empty, maxwinStyle);
		var howtoStyle = m_Settings.Skin.GetStyle("lottery_ticket_howto_label");
		Rect howtoRect = new Rect(0f, 136f / UIFancyWindow.StandardSize.y * Rect.height - WinRect.y, WinRect.width, 35f / UIFancyWindow.StandardSize.y * Rect.height);
		m_TicketDescLabel = UIText.Create(m_DescAndMaxWinRootNode, "howto", howtoRect, string.Empty, howtoStyle);

		CrtBuyMore();
		CrtCollectButton();
		CrtWinWindow();
		if(UIScreenshot.IsSupport) {
			CrtScreenshotSlider();
		}

		// Runs before the rotators exist. It only reaches SetState for ORIGIN or NOTICKETS,
		// neither of which touches a rotator, because m_State starts as ORIGIN.
		Reset(_LotteryDesc);

		m_Scratch.ON_SCRATCH_BEGIN += OnScratchBegin;
		m_Scratch.ON_SCRATCH_FINISH += OnScratchFinished;
		m_Scratch.ON_BLOCK_SCRATCHED += OnBlockScratched;

		m_Scratch.OnRenderTextureRecreated += OnScratchTextureRecreate;

		// The play area flips against the help window around the supplied dialog node. The
		// description flips against the win box. The scratch zone rotator has no nodes and only
		// scales its pivot.
		m_PlayAreaRotator = new NodeRotator(m_RotateTicketLayerNode, m_HelpWindowNode, m_RotateDialogNode, this, false, true);
		m_DescRotator = new NodeRotator(m_DescAndMaxWinRootNode, m_WinModeNode, m_WinNodePivot, this, false, false);
		m_ScratchZoneRotator = new NodeRotator(null, null, m_ScratchPivot, this, false, false);

		// The default call waits three seconds before requesting store tiers.
		InitProducts();

		// With no tickets, goes straight to the no-tickets screen, whatever Reset chose.
		if(Account.instance.Info.LotteryTicketsNum == 0) {
			SetState(TicketState.NOTICKETS);
		}
	}

	/// <summary>
	/// Removes every handler that Create and InitProducts attached.
	/// </summary>
	protected override void DoDestroy() {
		base.DoDestroy();
		m_Scratch.ON_SCRATCH_BEGIN -= OnScratchBegin;
		m_Scratch.ON_SCRATCH_FINISH -= OnScratchFinished;
		m_Scratch.ON_BLOCK_SCRATCHED -= OnBlockScratched;
		EventSink.PurchaseSuccess -= ProductPurchaseSuccess;
		EventSink.PurchaseFailed -= ProductPurchaseFailed;
		m_Scratch.OnRenderTextureRecreated -= OnScratchTextureRecreate;
	}

	private UISlidingPanel m_ScreenshotPanel;
	private UIButton m_ScreenshotButton;
	private UINode m_ScreenshotAnimationNode;
	private UINode m_ScreenshotCameraNode;
	private bool m_ScreenshotBusy;
	/// <summary>
	/// Builds a sliding share panel in the button strip. Its button stays disabled until the panel
	/// reports it is open.
	/// </summary>
	private void CrtScreenshotSlider() {
		var bgStyle = SliderBgStyle;
		var panelSize = new UISize(76f * XScale, 76f * YScale);
		float width = 0.26914895f * Rect.width;
		float height = panelSize.height;
		float bottomPadding = WindowPadding.y;
		// Centers the panel vertically within the button strip above the bottom padding.
		float lcsY = Rect.height - bottomPadding  + 0.5f * (ButtonsAreaHeight - height) - ButtonsAreaHeight;
		var panelRect = new Rect(0f, lcsY, width, height);
		float stickOut = 0.4f;
		m_ScreenshotPanel = UISlidingPanel.Create(m_RotateTicketLayerNode, "screenshot", panelRect, stickOut, _Node => {
			UIImage.Create(_Node, "scr_bg", _Node.RectInLCS, bgStyle);
			m_ScreenshotAnimationNode = UINode.Create(_Node, "anim", _Node.RectInLCS);
			var style = ScreenshotButtonStyle;
			var camSize = style.GetSpriteSize(UIStyleStateType.Normal);
			Rect cameraRect = new Rect(_Node.Rect.width - camSize.width - bgStyle.Padding.right, 0.5f * (panelSize.height - camSize.height), camSize.width, camSize.height);
			m_ScreenshotCameraNode = UIImage.Create(m_ScreenshotAnimationNode, "cam", cameraRect, style);
			var textStyle = m_Settings.Skin.GetStyle("lottery_ticket_share_button");
			var text = Language.Get("MENU_BASE_SHARE").ToUpper();
			float textWidth = (1f - stickOut) * _Node.RectInLCS.width;
			float textRight = cameraRect.xMin;
			float textLeft = textRight - textWidth;
			Rect textRect = new Rect(textLeft, 0f, textWidth - textLeft, _Node.RectInLCS.height);
			UIText.Create(m_ScreenshotAnimationNode, "text", textRect, text, textStyle);
			Rect buttonRect = _Node.RectInLCS;
			m_ScreenshotButton = UIButton.Create(_Node, "btn", buttonRect, string.Empty, UIStyle.none, () => ShowScreenshot());
			m_ScreenshotButton.Condition = false;
		}, State => {
			// Closing the panel drops any stored screenshot, so the next share takes a new one.
			m_ScreenshotButton.Condition = State;
			if(!State) {
				m_Screenshot = null;
			}
		}, SliderUpdate);
	}

	/// <summary>
	/// Built lazily by RevertHelpScreen the first time help is opened. It fills the space from
	/// under the title to the frame bottom and loads the help page from GetUrl.
	/// </summary>
	private void CrtHelpWindow() {
		var windowStyle = UIUtils.GetWindowFrameStyle(m_Close != null);
		Rect helpWindowRect = new Rect(GetScratchAreaRect().x, TitleLabelRect.yMax + WindowPadding.y, GetScratchAreaRect().width, 0f);
		helpWindowRect.height = Rect.height - helpWindowRect.yMin - WindowPadding.y - windowStyle.Border.bottom;
		m_HelpWindowNode.Rect = helpWindowRect;
		var helpStyle = m_Settings.Skin.GetStyle("lottery_help_bg");
		UIImage.Create(m_HelpWindowNode, "bg", m_HelpWindowNode.RectInLCS, helpStyle);
		Rect innerRect = helpStyle.RemovePaddingFromRect(m_HelpWindowNode.RectInLCS, UIStyleStateType.Normal);
		UIHtmlPage.Create(m_HelpWindowNode, "help_html", innerRect, GetUrl(), true);
		// Starts hidden by layer, matching the back-node visibility mode of m_PlayAreaRotator.
		m_HelpWindowNode.SetLayerVisibility(false);
	}

	/// <summary>
	/// The number labels are created before the scratch layer, and the cover blocks after UIScratch
	/// exists, because they are parented to its BlocksNode.
	/// </summary>
	private void CrtScratchZone() {
		m_ScratchPivot = UINode.Create(m_ScratchLayerRoot, "Scratch_pivot", m_ScratchLayerRoot.RectInLCS, true);
		m_ScratchOrigin = UINode.Create(m_ScratchPivot, "scratch_origin", m_ScratchPivot.RectInLCS);
		m_ScratchActiveLayer = UINode.Create(m_ScratchOrigin, "active", m_ScratchOrigin.RectInLCS);
		m_LoseActiveLayer = UINode.Create(m_ScratchOrigin, "lose", m_ScratchOrigin.RectInLCS);
		CrtNumberBlocks();
		m_Scratch = UIScratch.Create(m_ScratchActiveLayer, "LotteryScratch", m_ScratchOrigin.RectInLCS, LayerMask.NameToLayer("ScratchLayer"), m_SoundStore);
		CrtScratchBlocks();
		// Each cover block is registered as a sound region, separate from the label grids that
		// ResetScratch registers.
		foreach (var block in m_ScratchBlocksList) {
			m_Scratch.RegisterSoundGrid(block.Rect);
		}
		CrtLoseBlocks();
	}

	/// <summary>
	/// Builds the NOTICKETS layer: a full background, an inset panel reduced by Border on every
	/// side, and the buy-more prompt text.
	/// </summary>
	private void CrtLoseBlocks() {
		var loseBackgroundRect = GetScratchAreaRect();
		loseBackgroundRect.x = 0f;
		loseBackgroundRect.y = 0f;
		UIImage.Create(m_LoseActiveLayer, "bg", loseBackgroundRect, m_Settings.Skin.GetStyle("lottery_scratch_layer_bg"));
		var loseBgRect = GetScratchAreaRect();
		loseBgRect.x = 0f;
		loseBgRect.y = 0f;
		RectOffset padding = new RectOffset((int)(Border), (int)(Border), (int)(Border), (int)(Border));
		loseBgRect = padding.Remove(loseBgRect);
		UIImage.Create(m_LoseActiveLayer, "bg", loseBgRect, m_Settings.Skin.GetStyle("lottery_ticket_lose_bg"));

		var labelStyle = AppConfig.IS_HD ? m_Settings.Skin.GetStyle("lottery_ticket_lose_text_hd") : m_Settings.Skin.GetStyle("lottery_ticket_lose_text");
		UIText.Create(m_LoseActiveLayer, "nomore", loseBgRect, Language.Get("LOTTERY_TICKET_NOTICKET_BUYMORE"), labelStyle);
	}

	/// <summary>
	/// The black border style's padding sets the inner box. Background, pattern, rays and value
	/// label share that box, while the frame and lamps are grown outward from it.
	/// </summary>
	private void CrtWinWindow() {
		var winBgStyle = m_Settings.Skin.GetStyle("lottery_ticket_win_bg");
		var winBlackBorderStyle = m_Settings.Skin.GetStyle("lottery_ticket_win_border_black");
		var winLabelRect = WinRect;
		winLabelRect.x = 0f;
		winLabelRect.y = 0f;
		winLabelRect = winBlackBorderStyle.RemovePaddingFromRect(winLabelRect, UIStyleStateType.Normal);
		UIImage.Create(m_WinModeNode, "win_bg", winLabelRect, winBgStyle);
		var winBgPaternStyle = m_Settings.Skin.GetStyle("lottery_ticket_win_bg_pattern");
		UIImage.Create(m_WinModeNode, "bg_pattern", winLabelRect, winBgPaternStyle);
		UIRays.Create(m_WinModeNode, "rays", winLabelRect, true);
		var winValueLabelStyle = m_Settings.Skin.GetStyle("lottery_ticket_win_value_label");
		// Placeholder text, replaced with GetResultDesc in ResetScratch.
		m_WinWindowValueLabel = UIText.Create(m_WinModeNode, "win_value", winLabelRect, "$1,000,000", winValueLabelStyle);
		var blackBorderRect = winBlackBorderStyle.AddPaddingToRect(winLabelRect, UIStyleStateType.Normal);
		UIImage.Create(m_WinModeNode, "frame", blackBorderRect, winBlackBorderStyle);
		var lampsStyle = m_Settings.Skin.GetStyle("lottery_ticket_win_light_border_offset");
		var lampsAreaRect = lampsStyle.AddPaddingToRect(winLabelRect, UIStyleStateType.Normal);
		UILotteryWinLights.Create(m_WinModeNode, "lamps", lampsAreaRect, m_Settings);
		// Hidden until SetState(COLLECT_WIN).
		m_WinModeNode.gameObject.SetActive(false);
	}

	/// <summary>
	/// Occupies the same rect as the buy-more button. TurnCollectButton crossfades between the two.
	/// </summary>
	private void CrtCollectButton() {
		var windowStyle = UIUtils.GetWindowFrameStyle(m_Close != null);
		Rect collectButtomRect = new Rect(Rect.width - windowStyle.Border.right - windowStyle.Padding.right - CollectButtonWidth / 940f * Rect.width, Rect.height - ButtonsAreaHeight - WindowPadding.y,
			CollectButtonWidth / 940f * Rect.width, ButtonsAreaHeight);
		m_CollectButtonNode = UINode.Create(m_RotateTicketLayerNode, "collect_node_root", collectButtomRect);
		var bgSprite = CollectButtonBgStyle;
		UIImage.Create(m_CollectButtonNode, "bg", m_CollectButtonNode.RectInLCS, bgSprite);
		var collectButtonStyle = m_Settings.Skin.GetStyle("lottery_ticket_collect_button");
		Rect collrctButtonRect = bgSprite.RemovePaddingFromRect(m_CollectButtonNode.RectInLCS, UIStyleStateType.Normal);
		m_CollectButton = UIButton.Create(m_CollectButtonNode, "collect_button", collrctButtonRect, Language.Get("LOTTERY_TICKET_COLLECT_BUTTON"), collectButtonStyle, () => {
			// Flips back to the play area first if help is showing.
			if (!m_PlayAreaRotator.Front) {
				RevertHelpScreen();
			}
			// Disabled at once so repeated taps cannot start a second collect.
			// SetState(COLLECT_WIN) re-enables it for the next win.
			SetClickable(m_CollectButton, false);
			if (ExtensionUINode.IsNotNULL(m_ScreenshotPanel)) {
				// With the share panel open, a screenshot is taken first and Collect runs from its
				// callback.
				if (m_ScreenshotPanel.Opened()) {
					TakeScreenshot(false, Collect);
				} else {
					Collect();
				}
			} else {
				Collect();
			}
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
	}

	/// <summary>
	/// Consumes the ticket on the server. Then either flips to the next ticket or animates to the
	/// no-tickets screen.
	/// </summary>
	private void Collect() {
		UseTicket(() => {
			if (Account.instance.Info.LotteryTicketsNum > 0) {
				SeeTicket(true);
			} else {
				GotoNoTicketsWithAnimation();
			}
		});
	}

	private NodeRotator m_PlayAreaRotator;
	private NodeRotator m_DescRotator;
	private NodeRotator m_ScratchZoneRotator;

	/// <summary>
	/// Placed at the same rect as the collect button. The first flash of the spell mask is
	/// scheduled BLINK_DELAY seconds after creation.
	/// </summary>
	private void CrtBuyMore() {
		var windowStyle = UIUtils.GetWindowFrameStyle(m_Close != null);
		Rect collectButtomRect = new Rect(Rect.width - windowStyle.Border.right - windowStyle.Padding.right - CollectButtonWidth / 940f * Rect.width, Rect.height - ButtonsAreaHeight - WindowPadding.y,
		CollectButtonWidth / 940f * Rect.width, ButtonsAreaHeight);
		m_BuyMoreButtonNode = UINode.Create(m_RotateTicketLayerNode, "buymore_root_node", collectButtomRect);
		var buyMoreBg = BuymoreButtonBgStyle;
		Rect backgroundRect = new Rect(0f, 0f, m_BuyMoreButtonNode.Rect.width, m_BuyMoreButtonNode.Rect.height);
		UIImage.Create(m_BuyMoreButtonNode, "bg", m_BuyMoreButtonNode.RectInLCS, buyMoreBg);
		var spellStyle = BuymoreSpellStyle;
		m_BuyMoreSpellMask = UIImage.Create(m_BuyMoreButtonNode, "spell", backgroundRect, spellStyle);
		var buyMorebuttonStyle = m_Settings.Skin.GetStyle("lottery_ticket_buymore_button");
		Rect collrctButtonRect = buyMoreBg.RemovePaddingFromRect(m_BuyMoreButtonNode.RectInLCS, UIStyleStateType.Normal);
		m_BuyMoreButton = UIButton.Create(m_BuyMoreButtonNode, "buymore_button", collrctButtonRect, Language.Get("LOTTERY_TICKET_BUY_MORE").ToUpper(), buyMorebuttonStyle, BuyTickets, UIButtonHoverModificator.BelowTextAppearingEffect);
		m_NextBlinkTime = Time.time + BLINK_DELAY;
	}

	/// <summary>
	/// Widgets always update. After that only one branch runs per frame: a pending buy, a ticket
	/// arriving in NOTICKETS, or the buy-more flash.
	/// </summary>
	private void Update() {
		foreach (var widget in m_Widgets) {
			widget.Update();
		}

		// Once the tier has loaded, removes the waiting overlay and starts the real purchase.
		if (m_BuyTicketRequest) {
			if (m_TicketStoreItem != null) {
				UIProcessing.DestroyInstance();
				BuyTickets();
				m_BuyTicketRequest = false;
			}
		} else if(m_State == TicketState.NOTICKETS && Account.instance.Info.LotteryTicketsNum > 0) {
			if (m_RemoveProcessingAfterTicketsNumIncreased) {
				UIProcessing.DestroyInstance();
			}
			SetState(TicketState.NONE);
			SeeTicket(false);
		} else {
			// Between bursts the phase is held at 0.
			if(Time.time < m_NextBlinkTime) {
				m_BuyMoreButtonSpellPhase = 0f;
				return;
			}
			if(ExtensionUINode.IsNotNULL(m_BuyMoreSpellMask)) {
				m_BuyMoreButtonSpellPhase += Time.deltaTime * BUY_MORE_SPELL_SPEED;
				var prevPhase = m_BuyMoreButtonSpellPhase;
				m_BuyMoreButtonSpellPhase = Mathf.Repeat(m_BuyMoreButtonSpellPhase, 1f);
				if (prevPhase > m_BuyMoreButtonSpellPhase) {
					// Each wrap of the phase is one flash. After BLINK_NUM flashes the counter
					// returns to 0 and the next burst waits BLINK_DELAY seconds.
					m_BlinkCounter = (m_BlinkCounter + 1) % BLINK_NUM;
					if(m_BlinkCounter == 0) {
						m_NextBlinkTime = Time.time + BLINK_DELAY;
					}
				}
				// A triangle wave from 0 up to 1 and back. Example: phase 0.25 gives 0.25 / 0.5 =
				// 0.5 alpha, and phase 0.75 also gives 0.5.
				var x = m_BuyMoreButtonSpellPhase <= 0.5f ? m_BuyMoreButtonSpellPhase : 1f - m_BuyMoreButtonSpellPhase;
				SetupBuyMoreButtonColor(Mathf.Clamp01(x / 0.5f));
			}
		}
	}

	/// <summary>
	/// When _SrcState is true, alpha follows the slide linearly from MIN_ALPHA_SCREENSHOT to 1.
	/// Example: phase 0.5 gives 0.35 + 0.5 × 0.65 = 0.675. When it is false and the phase reaches
	/// 1, a single blink starts.
	/// </summary>
	private void SliderUpdate(float _Phase, bool _SrcState, UINode _ContentNode) {
		if(_SrcState) {
			_ContentNode.StopAllCoroutines();
			float currAlpha = (MIN_ALPHA_SCREENSHOT + _Phase * (1f - MIN_ALPHA_SCREENSHOT));
			m_ScreenshotAnimationNode.SetAlpha(currAlpha);
		} else {
			if(_Phase >= 1f || Mathf.Approximately(_Phase, 1f)) {
				_ContentNode.StopAllCoroutines();
				_ContentNode.StartCoroutine(Blink(m_ScreenshotAnimationNode));
			}
		}
	}

	/// <summary>
	/// Half-second triangle pulses from MIN_ALPHA_SCREENSHOT to 1. It runs BUY_MORE_SPELL_SPEED ×
	/// 0.5 = 0.75 s, one and a half pulses, then sets full alpha.
	/// </summary>
	private IEnumerator Blink(UINode _Node) {
		float start = Time.time;
		float loopsNum = BUY_MORE_SPELL_SPEED;
		float animPhase = 0f;
		do {
			float loopTimeLen = 0.5f;
			float loopTime = Mathf.Repeat(Time.time - start, loopTimeLen);
			// loopPhase runs 0..2 over each half-second loop and is folded back above 1, giving up
			// then down.
			float loopPhase = 2f * loopTime / loopTimeLen;
			if (loopPhase > 1f) {
				loopPhase = 2f - loopPhase;
			}
			float currAlpha = (MIN_ALPHA_SCREENSHOT + loopPhase * (1f - MIN_ALPHA_SCREENSHOT));
			_Node.SetAlpha(currAlpha);
			animPhase = (Time.time - start) / (loopsNum * loopTimeLen);
			yield return null;
		} while(animPhase <= 1f);
		_Node.SetAlpha(1f);
	}

	/// <summary>
	/// Makes the next Update start a full flash burst right away.
	/// </summary>
	private void ImmidiateBlink() {
		m_BlinkCounter = 0;
		m_NextBlinkTime = Time.time;
	}

	private void SetupBuyMoreButtonColor(float _Phase) {
		m_BuyMoreSpellMask.SetAlpha(_Phase);
	}

	/// <summary>
	/// Requests the next ticket's descriptor while the counter is frozen. The reply rebuilds the
	/// ticket, with a flip if _SwitchWithAnimation is true.
	/// </summary>
	private void SeeTicket(bool _SwitchWithAnimation = false) {
		m_TicketWidget.Freeze(true);
		GameClient.instance.Send(new Network.Packets.SeeLotteryTicket((LotteryDesc _Lottery) => {
			// The window may be destroyed before the reply arrives, so every callback returns
			// early in that case.
			if (ExtensionUINode.IsNULL(this)) {
				return;
			}
			m_TicketWidget.Freeze(false);
			if (_SwitchWithAnimation) {
				ResetWithAnimation(_Lottery);
			} else {
				Reset(_Lottery);
			}
		}, _Error => {
			if (ExtensionUINode.IsNULL(this)) {
				return;
			}
			m_TicketWidget.Freeze(false);
			Print.LogError(string.Format("Error use lottery ticket: " + _Error));
		}));
	}

	/// <summary>
	/// Spends the current ticket on the server. On success the returned count is written to the
	/// account before _OnSuccess runs.
	/// </summary>
	private void UseTicket(System.Action _OnSuccess) {
		if(m_UseInProgress) {
			return;
		}
		m_UseInProgress = true;
		m_TicketWidget.Freeze(true);
		GameClient.instance.Send(new Network.Packets.UseLotteryTicket(_TicketsNum => {
			if (ExtensionUINode.IsNULL(this)) {
				return;
			}
			m_TicketWidget.Freeze(false);
			m_UseInProgress = false;
			if(m_Ticket != null) {
				m_Ticket.Used = true;
			}
			Account.instance.Info.LotteryTicketsNum = _TicketsNum;
			if(_OnSuccess != null) {
				_OnSuccess.Invoke();
			}
		}, () => {
			if (ExtensionUINode.IsNULL(this)) {
				return;
			}
			m_TicketWidget.Freeze(false);
			m_UseInProgress = false;
			if (m_Ticket != null) {
				m_Ticket.Used = true;
			}
			SeeTicket(false);
		}));
	}

	/// <summary>
	/// Rebuilds the ticket and the scratch grid at once, without animation.
	/// </summary>
	private void Reset(LotteryDesc _Lottery) {
		SetNewTicketState(_Lottery);
		ResetScratch();
	}

	/// <summary>
	/// Scratching is stopped during the flip. At the hidden midpoint the grid is reset and
	/// NOTICKETS is entered; scratching is re-enabled when the flip ends.
	/// </summary>
	private void GotoNoTicketsWithAnimation() {
		var prevStop = m_Scratch.Stop;
		m_Scratch.Stop = true;
		m_TicketWidget.Freeze(true);
		m_Scratch.Stop = true;
		if (!m_DescRotator.Front) {
			m_DescRotator.Switch(null, null);
		}
		// The edge callback restores the earlier Stop value before SetState(NOTICKETS) sets it
		// again from m_Ticket.Used.
		m_ScratchZoneRotator.Switch(() => {
			m_Scratch.Stop = prevStop;
			ResetScratch();
			SetState(TicketState.NOTICKETS);
		}, () => {
			m_TicketWidget.Freeze(false);
			m_Scratch.Stop = false;
		});
	}

	/// <summary>
	/// The new state is set before the flip, but the old labels stay visible until ResetScratch
	/// runs at the midpoint.
	/// </summary>
	private void ResetWithAnimation(LotteryDesc _Lottery) {
		SetNewTicketState(_Lottery);
		var prevStop = m_Scratch.Stop;
		m_Scratch.Stop = true;
		m_TicketWidget.Freeze(true);
		if (!m_DescRotator.Front) {
			m_DescRotator.Switch(null, null);
		}
		m_ScratchZoneRotator.Switch(() => {
			ResetScratch();
		}, () => {
			m_TicketWidget.Freeze(false);
			m_Scratch.Stop = prevStop;
		});
	}

	/// <summary>
	/// Shows the loss at once, spends the ticket, and only after the server confirms does the
	/// two-second pause start.
	/// </summary>
	private void SetupLoseState() {
		SetState(TicketState.LOSED);
		UseTicket(() => {
			StartCoroutine(LoseAnimationCoroutine());
		});
	}

	/// <summary>
	/// The count stays frozen for two seconds so the loss screen stays on, then moves to the next
	/// ticket or to NOTICKETS.
	/// </summary>
	private IEnumerator LoseAnimationCoroutine() {
		m_TicketWidget.Freeze(true);
		yield return new WaitForSeconds(2f);
		m_TicketWidget.Freeze(false);
		if(Account.instance.Info.LotteryTicketsNum == 0) {
			GotoNoTicketsWithAnimation();
		} else {
			SeeTicket(true);
		}
	}

	/// <summary>
	/// A null descriptor or a zero ticket count leads to NOTICKETS. The TicketDesc is still built
	/// either way, so ResetScratch has a block list.
	/// </summary>
	private void SetNewTicketState(LotteryDesc _Lottery) {
		if (ExtensionUINode.IsNULL(this)) {
			return;
		}
		m_Context = _Lottery;
		m_Ticket = new TicketDesc(_Lottery);
		if (_Lottery != null && Account.instance.Info.LotteryTicketsNum > 0) {
			SetState(TicketState.ORIGIN);
		} else {
			SetState(TicketState.NOTICKETS);
		}
	}

	/// <summary>
	/// Clears the scratch surface and rebuilds all eight labels. Index i matches the shuffled block
	/// order, so the grid registered for label i covers that block.
	/// </summary>
	private void ResetScratch() {
		m_Scratch.Reset();

		var descs = m_Ticket.GetBlocksValues();
		var newLabels = new List<UIText>();
		m_Grids.Clear();
		for (int i = 0; i < RowNum * ColNum; ++i) {
			UIText oldLabel = null;
			if(m_HiddenLabels != null && i < m_HiddenLabels.Count) {
				oldLabel = m_HiddenLabels[i];
			}
			// A missing label is logged and skipped, and that slot gets no scratch grid.
			if(ExtensionUINode.IsNULL(oldLabel)) {
				Print.LogError("oldLabel = null, i: " + i);
				continue;
			}
			TicketDesc.BlockDesc desc = null;
			if(descs != null && i < descs.Count) {
				desc = descs[i];
			}
			var labelStyle = m_Settings.Skin.GetStyle("lottery_ticket_block_number");
			var value = desc == null ?  string.Empty : desc.GetLabelValue();
			// A new UIText is made in place of the old one instead of changing its text, and the
			// old label is removed.
			var newLabel = UIText.Create(oldLabel.Parent, "label", oldLabel.Rect, value, labelStyle);
			newLabel.Text = value;
			oldLabel.Remove();
			newLabels.Add(newLabel);

			Rect rect = new Rect(newLabel.Rect.x + newLabel.Bounding.x, newLabel.Rect.y + newLabel.Bounding.y, newLabel.Bounding.width, newLabel.Bounding.height);
			// The grid covers the middle 60% of the label's bounding height. Example: a height of
			// 100 becomes y + 20 with height 60.
			float scratchFactor = 0.4f;
			rect.y = rect.y + 0.5f * scratchFactor * rect.height;
			rect.height = rect.height * (1f - scratchFactor);
			m_Grids.Add(m_Scratch.RegisterGrid(rect));
		}

		m_HiddenLabels = newLabels;
		// The win text is set now, while hidden, so it is ready when COLLECT_WIN flips the
		// description box.
		m_WinWindowValueLabel.Text = m_Ticket.GetResultDesc();
	}

	/// <summary>
	/// Central state switch. Each case sets node visibility, button, labels and whether scratching
	/// is allowed.
	/// </summary>
	private void SetState(TicketState _State) {
		// Leaving COLLECT_WIN while the win box is showing flips the description back first.
		if(m_State == TicketState.COLLECT_WIN && _State != TicketState.COLLECT_WIN && !m_DescRotator.Front) {
			RevertWinWindowScreen();
		}
		m_State = _State;
		switch(m_State) {
			case TicketState.NONE:
				OriginState();
				m_Scratch.Stop = true;
				SetupBuyMoreButtonColor(0f);
				break;
			case TicketState.ORIGIN:
				OriginState();
				m_Scratch.Stop = false;
				break;
			case TicketState.NOTICKETS:
				TurnCollectButton(false);
				m_LoseActiveLayer.gameObject.SetActive(true);
				m_ScratchActiveLayer.gameObject.SetActive(false);
				if (!m_WinModeNode.gameObject.activeSelf) {
					m_TicketDescLabel.Text = Language.Get("LOTTERY_NEED_TICKETS");
					m_MaxWinLabel.Text = Utility.StringFormat(Language.Get("LOTTERY_TICKET_MAX_WIN"), new object[] { Utility.ToDisplayCurrencyString(Account.instance.MaxLotteryWin, true, false, false, true) });
				}
				// In NOTICKETS scratching stays enabled only when the current ticket has been
				// used.
				m_Scratch.Stop = (m_Ticket == null || !m_Ticket.Used);
				ImmidiateBlink();
				break;
			case TicketState.SCRATCHING_PRCOESS:
				OriginState();
				m_Scratch.Stop = false;
				break;
			case TicketState.COLLECT_WIN:
				m_SoundStore.PlaySfx2D("lottery_win", -1f, true);
				m_WinModeNode.gameObject.SetActive(true);
				m_PlayModeNode.gameObject.SetActive(true);
				TurnCollectButton(true);
				SetClickable(m_CollectButton, true);
				m_TitleLabel.Text = Language.Get("LOTTERY_TICKET_YOU_WIN");
				SpellWinLabels();
				m_Scratch.Stop = false;
				SetupBuyMoreButtonColor(0f);
				// Flips the description box to the win box built in CrtWinWindow.
				RevertWinWindowScreen();
				OpenScreenshotPanel();
				break;
			case TicketState.LOSED:
				m_SoundStore.PlaySfx2D("lottery_lose", -1f, true);
				m_WinModeNode.gameObject.SetActive(false);
				m_PlayModeNode.gameObject.SetActive(true);
				TurnCollectButton(false);
				m_TicketDescLabel.Text = Language.Get("LOTTERY_TICKET_WIN_HOWTO");
				m_TitleLabel.Text = Language.Get("LOTTERY_TICKET_YOU_R_LOSER");
				m_Scratch.Stop = false;
				SetupBuyMoreButtonColor(0f);
				break;
		}
	}

	private int m_SwitchButtonCounter;
	private bool? m_PrevCollectButtonState;

	/// <summary>
	/// A repeat of the current state does nothing. The first call ever switches at once, and later
	/// calls crossfade.
	/// </summary>
	private void TurnCollectButton(bool _On) {
		if(m_PrevCollectButtonState.HasValue && _On == m_PrevCollectButtonState.Value) {
			return;
		}
		if (_On) {
			SwitchButtons(m_CollectButtonNode, m_BuyMoreButtonNode, !m_PrevCollectButtonState.HasValue);
		} else {
			SwitchButtons(m_BuyMoreButtonNode, m_CollectButtonNode, !m_PrevCollectButtonState.HasValue);
		}
		m_PrevCollectButtonState = _On;
	}

	/// <summary>
	/// Bumping the counter makes any crossfade still running stop at its next frame, so only the
	/// newest switch finishes.
	/// </summary>
	private void SwitchButtons(UINode _Active, UINode _Unactive, bool _Immidiate) {
		m_SwitchButtonCounter++;
		StartCoroutine(SwitchButtonsCoroutine(_Active, _Unactive, m_SwitchButtonCounter, _Immidiate));
	}

	/// <summary>
	/// Both nodes stay active during the 0.2 s fade. The hidden one is only deactivated if this run
	/// is still the newest.
	/// </summary>
	private IEnumerator SwitchButtonsCoroutine(UINode _Active, UINode _Unactive, int _Id, bool _Immidiate) {
		if(_Immidiate) {
			_Active.SetAlpha(1f);
			_Unactive.SetAlpha(0f);
			_Active.gameObject.SetActive(true);
			_Unactive.gameObject.SetActive(false);
			yield break;
		} else {
			_Active.gameObject.SetActive(true);
			_Unactive.gameObject.SetActive(true);
			float start = Time.time;
			float len = 0.2f;
			float phase = 0f;
			do {
				if(_Id != m_SwitchButtonCounter) {
					yield break;
				}
				phase = Mathf.Clamp01((Time.time - start) / len);
				_Active.SetAlpha(phase);
				_Unactive.SetAlpha(1- phase);
				yield return null;
			} while(phase < 1f);
			if(_Id != m_SwitchButtonCounter) {
				yield break;
			}
			_Active.SetAlpha(1f);
			_Unactive.SetAlpha(0f);
			_Active.gameObject.SetActive(true);
			_Unactive.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clears any stale screenshot and cancels a pending timed close, so the panel stays open for a
	/// win.
	/// </summary>
	private void OpenScreenshotPanel() {
		m_Screenshot = null;
		if (ExtensionUINode.IsNotNULL(m_ScreenshotPanel)) {
			m_ScreenshotPanel.Open();
		}
		m_CloseScreenshowRequest = false;
	}

	private float m_CloseScreenshotTime;
	private bool m_CloseScreenshowRequest;

	/// <summary>
	/// Each request moves the close time five seconds ahead and starts a new waiting coroutine.
	/// </summary>
	private void SetScreenshotCloseRequest() {
		m_CloseScreenshotTime = Time.time + SCREENSHOT_CLOSE_DELAY;
		m_CloseScreenshowRequest = true;
		StartCoroutine(CloseScreenshotCoroutine());
	}

	private IEnumerator CloseScreenshotCoroutine() {
		yield return new WaitForSeconds(m_CloseScreenshotTime - Time.time);
		// Older coroutines wake before the latest close time and do nothing. Only the one matching
		// the newest request closes the panel.
		if (m_CloseScreenshowRequest && Time.time >= m_CloseScreenshotTime) {
			m_CloseScreenshowRequest = false;
			if (ExtensionUINode.IsNotNULL(m_ScreenshotPanel)) {
				m_ScreenshotPanel.Close();
				m_Screenshot = null;
			}
		}
	}

	/// <summary>
	/// Shows every value after a win: winning blocks get the win style and all others the scratched
	/// style. Labels are replaced, not restyled.
	/// </summary>
	private void SpellWinLabels() {
		var labels = new List<UIText>();
		var descs = m_Ticket.GetBlocksValues();
		for (int i = 0; i < descs.Count; ++i) {
			var desc = descs[i];
			if (m_HiddenLabels.Count - 1 < i) {
				continue;
			}
			var oldLabel = m_HiddenLabels[i];
			if (ExtensionUINode.IsNULL(oldLabel)) {
				continue;
			}
			var labelStyle = desc.Win ? m_Settings.Skin.GetStyle("lottery_ticket_block_number_win") : m_Settings.Skin.GetStyle("lottery_ticket_block_number_scratched");
			var newLabel = UIText.Create(oldLabel.Parent, "label", oldLabel.Rect, desc.GetLabelValue(), labelStyle);
			newLabel.Text = desc.GetLabelValue();
			oldLabel.Remove();
			labels.Add(newLabel);
		}

		m_HiddenLabels = labels;
	}

	/// <summary>
	/// Shared setup for NONE, ORIGIN and SCRATCHING_PRCOESS. It shows the scratch layer, the
	/// buy-more button and the default texts, and schedules the share panel to close.
	/// </summary>
	private void OriginState() {
		m_WinModeNode.gameObject.SetActive(false);
		m_PlayModeNode.gameObject.SetActive(true);
		TurnCollectButton(false);
		m_LoseActiveLayer.gameObject.SetActive(false);
		m_ScratchActiveLayer.gameObject.SetActive(true);
		m_MaxWinLabel.Text = Utility.StringFormat(Language.Get("LOTTERY_TICKET_MAX_WIN"), new object[] { Utility.ToDisplayCurrencyString(Account.instance.MaxLotteryWin, true, false, false, true) });
		m_TicketDescLabel.Text = Language.Get("LOTTERY_TICKET_WIN_HOWTO");
		m_TitleLabel.Text = Language.Get("LOTTERY_TICKET_TITLE");
		SetupBuyMoreButtonColor(0f);
		SetScreenshotCloseRequest();
	}

	private void CrtNumberBlocks() {
		var backScratchAreaRect = GetScratchAreaRect();
		backScratchAreaRect.x = 0f;
		backScratchAreaRect.y = 0f;
		UIImage.Create(m_ScratchActiveLayer, "bg", backScratchAreaRect, m_Settings.Skin.GetStyle("lottery_back_layer_bg"));
		var labelLayer = UINode.Create(m_ScratchActiveLayer, "labelslayer", backScratchAreaRect);
		m_HiddenLabels = new List<UIText>();
		for (int row = 0; row < RowNum; ++row) {
			for (int col = 0; col < ColNum; ++col) {
				CrtNumberBlock(labelLayer, row, col);
			}
		}
	}

	/// <summary>
	/// Blocks are spaced by Border, including the outer edges. Example: column 2 with width 100 and
	/// Border 4 gives x = 200 + 12 = 212.
	/// </summary>
	private void CrtNumberBlock(UINode _Group, int _Row, int _Col) {
		var border = Border;
		var x = _Col * BlockSize.x + (_Col + 1) * border;
		var y = _Row * BlockSize.y + (_Row + 1) * border;
		var rect = new Rect(x, y, BlockSize.x, BlockSize.y);
		var blockBgStyle = m_Settings.Skin.GetStyle("lottery_back_layer_block_bg");
		UIImage.Create(_Group, "img", rect, blockBgStyle);
		var numBlockStyle = m_Settings.Skin.GetStyle("lottery_ticket_block_number");
		var hiddenLabel = UIText.Create(_Group, "number_label", rect, string.Empty, numBlockStyle);
		m_HiddenLabels.Add(hiddenLabel);
	}

	private void CrtScratchBlocks() {
		var backScratchAreaRect = GetScratchAreaRect();
		backScratchAreaRect.x = 0f;
		backScratchAreaRect.y = 0f;
		m_ScratchBlocks = UINode.Create(m_Scratch.BlocksNode, "scratchlayer", backScratchAreaRect);
		UIImage.Create(m_ScratchBlocks, "bg", new Rect(0f, 0f, m_ScratchBlocks.Rect.width, m_ScratchBlocks.Rect.height), m_Settings.Skin.GetStyle("lottery_scratch_layer_bg"));
		m_ScratchBlocksList = new List<UINode>();
		var createdRects = new List<Rect>();
		for (int row = 0; row < RowNum; ++row) {
			for (int col = 0; col < ColNum; ++col) {
				createdRects.Add(CrtScratchBlock(m_ScratchBlocks, row, col));
			}
		}
		foreach (var crtRect in createdRects) {
			CrtScratchBlockLabel(m_ScratchBlocks, crtRect);
		}
	}

	/// <summary>
	/// Uses the same layout as CrtNumberBlock so each cover block sits exactly over its number, and
	/// returns the rect for the label pass.
	/// </summary>
	private Rect CrtScratchBlock(UINode _Group, int _Row, int _Col) {
		var border = Border;
		var x = _Col * BlockSize.x + (_Col + 1) * border;
		var y = _Row * BlockSize.y + (_Row + 1) * border;
		var rect = new Rect(x, y, BlockSize.x, BlockSize.y);
		m_ScratchBlocksList.Add(UIImage.Create(_Group, "img", rect, ScratchLayerStyle));
		return rect;
	}

	private void CrtScratchBlockLabel(UINode _Group, Rect _Rect) {
		var scratchHereStyle = m_Settings.Skin.GetStyle("lottery_ticket_scratch_here");
		// The "scratch here" text is moved down 4 units inside its block.
		_Rect.y += 4f;
		UIText.Create(_Group, "scratch_label", _Rect, Language.Get("LOTTERY_TICKET_SCRATCH_HERE"), scratchHereStyle);
	}

	/// <summary>
	/// Width is 4 blocks plus 5 borders and height is 2 blocks plus 3 borders. The grid is centered
	/// horizontally and its top is scaled from the standard height.
	/// </summary>
	private Rect GetScratchAreaRect() {
		var linesHeight = RowNum * BlockSize.y + (RowNum + 1) * Border;
		var topPadding = 172f / UIFancyWindow.StandardSize.y * Rect.height;
		var rowsWidth = ColNum * BlockSize.x + (ColNum + 1) * Border;
		return new Rect(0.5f * (Rect.width - rowsWidth), topPadding, rowsWidth, linesHeight);
	}

	/// <summary>
	/// Same size as GetScratchAreaRect, but centered in the UI camera, with the y offset by 2.5% of
	/// the camera height.
	/// </summary>
	private Rect GetScratchAreaRectWCS() {
		var y = GetScratchAreaRect().y;
		var rowsWidth = ColNum * BlockSize.x + (ColNum + 1) * Border;
		var linesHeight = RowNum * BlockSize.y + (RowNum + 1) * Border;
		return new Rect(0.5f * (UICamera.width - rowsWidth), y + 0.025f * UICamera.height, rowsWidth, linesHeight);
	}

	private void SetClickable(UIButton _Button, bool _Clickable) {
		if (ExtensionUINode.IsNULL(_Button)) {
			return;
		}
		_Button.Condition = _Clickable;
	}

	/// <summary>
	/// The default call waits three seconds and calls itself with false. Only that call subscribes
	/// to purchase events and requests the tiers.
	/// </summary>
	private void InitProducts(bool _Mock = true) {
		if (_Mock) {
			StartCoroutine(MockDelay(3f, () => InitProducts(false)));
		} else {
			EventSink.PurchaseSuccess += ProductPurchaseSuccess;
			EventSink.PurchaseFailed += ProductPurchaseFailed;
			PaymentManager.instance.RequestStoreTiers(PaymentManager.instance.LotteryItemsRequest, new Rect(0f, 0f, 0f, 0f), items => {
				if (ExtensionUINode.IsNULL(this)) {
					return;
				}
				// Accepts only a single tier with a non-empty ID. The button text then shows its
				// amount and price.
				if (items != null && items.Count == 1 && items[0] != null && !string.IsNullOrEmpty(items[0].ItemID)) {
					Print.Log("Got lottery item id: " + items[0].ItemID);
					m_TicketStoreItem = items[0];
					m_BuyMoreButton.Text = string.Format(Language.Get("LOTTERY_TICKET_BUY_MORE_SINGLE_BUTTON"), m_TicketStoreItem.Amount, m_TicketStoreItem.Price);
				} else {
					Print.LogError("No items for tickets" + (items != null && items.Count > 0 && items[0] != null ? items[0].ItemID : string.Empty));
					// When the tier fails to load, any buy waiting on it is dropped and its
					// overlay removed. m_InitProductsFailed stops later buys from showing the
					// overlay.
					if (m_BuyTicketRequest) {
						UIProcessing.DestroyInstance();
					}
					if (m_CloseIfBuyingFailed && m_Close != null) {
						m_Close();
					}
					m_BuyTicketRequest = false;
					m_InitProductsFailed = true;
				}
			}, _Error => {
				if (ExtensionUINode.IsNULL(this)) {
					return;
				}
				Print.LogError("Couldn't load ticket store item: " + _Error);
				if (m_BuyTicketRequest) {
					UIProcessing.DestroyInstance();
				}
				if (m_CloseIfBuyingFailed && m_Close != null) {
					m_Close();
				}
				m_BuyTicketRequest = false;
				m_InitProductsFailed = true;
			});
		}
	}

	private bool m_InitProductsFailed;

	/// <summary>
	/// Shows the connecting overlay, then either buys at once or leaves a request for Update. After
	/// a failed tier load it does neither.
	/// </summary>
	private void BuyTickets() {
		if(!m_InitProductsFailed) {
			UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));
		}
		if (m_TicketStoreItem != null) {
			Print.Log(string.Format("Starting purchase of {0}", m_TicketStoreItem.ItemID));
			PaymentManager.instance.Purchase(m_TicketStoreItem, null);
		} else {
			if (!m_InitProductsFailed) {
				m_BuyTicketRequest = true;
				Print.Log("Buy ticket request");
			}
		}
	}

	/// <summary>
	/// Calls _Callback after _Delay seconds.
	/// </summary>
	private IEnumerator MockDelay(float _Delay, System.Action _Callback) {
		yield return new WaitForSeconds(_Delay);
		_Callback.Invoke();
	}

	/// <summary>
	/// Calls the success handler for the loaded tier three seconds after logging.
	/// </summary>
	private IEnumerator MockPurchaseProcessSuccess() {
		Print.LogWarning(string.Format("Starting purchase of {0}", m_TicketStoreItem.ItemID));
		yield return new WaitForSeconds(3f);
		ProductPurchaseSuccess(new PurchaseEventArgs(m_TicketStoreItem.ItemID));
	}

	/// <summary>
	/// Calls the failure handler for the loaded tier three seconds after logging.
	/// </summary>
	private IEnumerator MockPurchaseProcessFail() {
		Print.LogWarning(string.Format("Starting purchase of {0}", m_TicketStoreItem.ItemID));
		yield return new WaitForSeconds(3f);
		ProductPurchaseFailed(new PurchaseEventArgs(m_TicketStoreItem.ItemID));
	}

	/// <summary>
	/// Adds a ticket after two seconds. In NOTICKETS, Update reacts to that rise.
	/// </summary>
	private IEnumerator MockProfileNotify() {
		yield return new WaitForSeconds(2f);
		Account.instance.Info.LotteryTicketsNum++;
	}

	/// <summary>
	/// Only the first scratch of a fresh ticket changes state.
	/// </summary>
	private void OnScratchBegin() {
		if (m_State == TicketState.ORIGIN) {
			SetState(TicketState.SCRATCHING_PRCOESS);
		}
	}

	/// <summary>
	/// Ignored unless a ticket was being scratched. A positive payout enters COLLECT_WIN, and
	/// anything else goes through the lose path.
	/// </summary>
	private void OnScratchFinished() {
		if (m_State == TicketState.SCRATCHING_PRCOESS) {
			if (m_Ticket.Win() > 0d) {
				SetState(TicketState.COLLECT_WIN);
			} else {
				SetupLoseState();
			}
		}
	}

	/// <summary>
	/// Redraws the uncovered label in the scratched style. The block sound plays for every block
	/// except the last.
	/// </summary>
	private void OnBlockScratched(int _Index, bool _Last) {
		if (m_HiddenLabels.Count > _Index) {
			var label = m_HiddenLabels[_Index];
			if (ExtensionUINode.IsNotNULL(label)) {
				var scratchedLabelStyle = m_Settings.Skin.GetStyle("lottery_ticket_block_number_scratched");
				var newLabel = UIText.Create(label.Parent, "label", label.Rect, label.Text, scratchedLabelStyle);
				label.Remove();
				m_HiddenLabels[_Index] = newLabel;

				if (!_Last) {
					m_SoundStore.PlaySfx2D("lottery_block_scratched", -1f, true);
				}
			}
		}
	}

	/// <summary>
	/// Ignores purchases of other products. In NOTICKETS with the store installed, the overlay
	/// stays until Update sees the new ticket.
	/// </summary>
	private void ProductPurchaseSuccess(PurchaseEventArgs _Args) {
		if (ExtensionUINode.IsNULL(this)) {
			return;
		}
		Print.LogWarning(string.Format("ProductPurchaseSuccess: {0}", _Args.ProductID));
		if (m_TicketStoreItem != null && m_TicketStoreItem.ItemID == _Args.ProductID) {
			m_CloseIfBuyingFailed = false;
			if (m_State == TicketState.NOTICKETS && PaymentManager.instance.IsStoreInstalled) {
				m_RemoveProcessingAfterTicketsNumIncreased = true;
			} else {
				UIProcessing.DestroyInstance();
			}
		}
	}

	/// <summary>
	/// Ignores failures for other products. Removes the overlay and closes the window when
	/// m_CloseIfBuyingFailed is set.
	/// </summary>
	private void ProductPurchaseFailed(PurchaseEventArgs _Args) {
		if (ExtensionUINode.IsNULL(this)) {
			return;
		}
		Print.LogWarning(string.Format("ProductPurchaseFailed: {0}", _Args.ProductID));
		if (m_TicketStoreItem != null && m_TicketStoreItem.ItemID == _Args.ProductID) {
			UIProcessing.DestroyInstance();
			if (m_CloseIfBuyingFailed && m_Close != null) {
				m_Close();
			}
			m_CloseIfBuyingFailed = false;
		}
	}

	/// <summary>
	/// The help page address is built from the remote domain, the current language and the common
	/// request parameters.
	/// </summary>
	private string GetUrl() {
		return string.Format("{0}/common/lottery/?lang={1}&{2}", RemoteConfig.HelpFaqTermsDomain, Language.Current, Utility.GetRequestParams(false));
	}

	/// <summary>
	/// Rebuilds the ticket from the stored descriptor. A numeric seed restores the same block
	/// order; a random fallback seed may not.
	/// </summary>
	private void OnScratchTextureRecreate() {
		Reset(m_Context);
	}

	/// <summary>
	/// The help page is created on first use, then the play area flips between the ticket and help.
	/// </summary>
	private void RevertHelpScreen() {
		if(m_HelpWindowNode.IsEmpty) {
			CrtHelpWindow();
		}
		m_PlayAreaRotator.Switch();
	}

	private void RevertWinWindowScreen() {
		m_DescRotator.Switch();
	}

	/// <summary>
	/// The first tap takes a screenshot and, through TakeScreenshot's callback, comes back here to
	/// show it. Showing clears it and closes the panel.
	/// </summary>
	private void ShowScreenshot() {
		if(m_ScreenshotBusy) {
			return;
		}
		if (ExtensionUINode.IsNotNULL(this)) {
			if (m_Screenshot != null) {
				UIDialogScreenshot.Instantiate(m_Screenshot);
				m_Screenshot = null;
				m_ScreenshotPanel.Close();
			} else {
				TakeScreenshot();
			}
		}
	}

	/// <summary>
	/// If a capture is already running, the callback runs right away, so Collect is not delayed.
	/// The capture is centered on the camera icon only when it will be shown.
	/// </summary>
	private void TakeScreenshot(bool _ShowAfterTaken = true, System.Action _Callback = null) {
		if (m_ScreenshotBusy) {
			if(_Callback != null) {
				_Callback();
			}
			return;
		}
		m_ScreenshotBusy = true;
		// The flags passed after the callback go to ScreenshotManager unchanged.
		ScreenshotManager.instance.TakeScreenshot(_Screenshot => {
			// A null result clears m_ScreenshotBusy and still runs the callback, but shows nothing.
			if(ExtensionUINode.IsNULL(this)) {
				return;
			}
			m_ScreenshotBusy = false;
			if(_Screenshot != null) {
				m_Screenshot = _Screenshot;
				if(_ShowAfterTaken) {
					ShowScreenshot();
				}
			}
			if(_Callback != null) {
				_Callback();
			}
		}, _ShowAfterTaken ? m_ScreenshotCameraNode.RectInWCS.center : Vector2.zero, true, 0f, true);
	}
}
