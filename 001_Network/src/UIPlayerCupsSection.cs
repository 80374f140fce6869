/*
 * Shows a player's cups as a tiled profile section whose data comes from the server on demand.
 * LoadContent sends a GetCups request; the success callback keeps only the cups CupManager knows
 * and then either draws an empty-state placeholder or hands off to the base tiled section, which
 * calls CreateItem for each slot. The error and third callbacks end loading without data. After an
 * empty result m_NeedReload stays true, so NeedLoad asks the server again the next time the
 * section loads.
 */
using System.Collections.Generic;
using UnityEngine;
using Network.Packets;

public class UIPlayerCupsSection : UIPlayerSectionTiled {
	
	private Table m_Table;

	public UIPlayerCupsSection() {
	}

	public static UIPlayerCupsSection Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table) {
		var result = UITools.CreateObject<UIPlayerCupsSection>(_Group, _ID);
		// Each cup slot gets a fixed 150x250 item size; ItemAreaSize adds 10 horizontally, so each
		// slot is 160x250.
		result.Create(_Rect, _Player, _Table, new Vector2(150.0f, 250.0f));
		return result;
	}

	private UIStyle EmptyCupStyle {
		get {
			return UIRender.GetStyle("profile_empty_cups");
		}
	}

	protected override string SectionName {
		get {
			return Language.Get("PROFILE_CUPS");
		}
	}
	
	protected override bool NeedLoad {
		get {
			// Loading is needed when no result has arrived yet, which includes after an error, or
			// when the last result had no known cups.
			return m_Cups == null || m_NeedReload;
		}
	}
	
	private int m_NumItems;
	protected override int NumItems {
		get { return m_NumItems; }
	}
	
	protected override Vector2 ItemAreaSize {
		get {
			return new Vector2(10.0f, 0.0f) + ItemSize;
		}
	}

	protected override bool StretchRaw { get { return true; } }

	private bool m_NeedReload;
	private List<KeyValuePair<int, int>> m_Cups;

	private void Create(Rect _Rect, PlayerInfo _Player, Table _Table, Vector2 _Size) {
		Create(_Rect, _Player, _Size);
		m_Table = _Table;
	}

	protected override void LoadContent() {
		GameClient.instance.Send( new GetCups(
			Player.ID,
			delegate(Dictionary<int, int> _Cups) {
				CreateCupsPage(_Cups);
			},
			delegate(string _Error) {
				CreateErrorPage();
			},
			delegate() {
				CreateErrorPage();
			}
		));
	}
	
	protected override void CreateItem(int _Index, float _xOffset, float _yOffset) {
		// Indices past the cup list are padding slots that NumItems adds to fill the last line.
		// They get a faint half-size empty cup centred in the slot: with the 150x250 item,
		// emptySize is 75 and the image sits at offset (42.5, 87.5) inside the 160x250 area.
		if (_Index >= m_Cups.Count) {
			float emptySize = ItemSize.x / 2;
			var emptyCup = UIImage.Create(Group, "empty_cup",  new Rect(_xOffset + (ItemAreaSize.x - emptySize) / 2f, _yOffset + (ItemAreaSize.y - emptySize) / 2f, emptySize, emptySize), EmptyCupStyle, false);
			emptyCup.Alpha = 0.2f;
			
			return;
		}

		// The dictionary key is looked up as the cup ID, and the entry's value is passed to UICup
		// with the cup info.
		CupInfo cupInfo = CupManager.instance.GetCupInfo(m_Cups[_Index].Key);
		if (cupInfo != null) {
			UICup.Create(
				Group, "cup",
				new Rect(_xOffset + (ItemAreaSize.x - ItemSize.x) / 2f, _yOffset, ItemSize.x, ItemSize.y), cupInfo, m_Cups[_Index].Value,
				180.0f,
				new UICup.CupDescription() { CupBottomOffset = 22, PedestalHeight = 70, PedestalShadowHeight = 50, MinPedestalWidth = 110, BadgeHeight = 35, PedestalFontSize= 20, BadgeOffset = new Vector2(8.0f, 25.0f) }
			);
		}
	}

	/// <summary>
	/// There is no paging, because the whole cup dictionary arrives in one response.
	/// </summary>
	protected override void CreateLoadMore(ref float _yOffset) {
		// Do nothing
		return;
	}

	protected override void LogProfileEvent() {
		StatisticManager.LogUIProfilePageOpen(Player, m_Table, "cups");
	}

	private void CreateCupsPage(Dictionary<int, int> cups) {
		// The response can arrive after this node is destroyed, so the guard drops it.
		if (this.IsNULL()) {
			return;
		}
		
		m_Cups = new List<KeyValuePair<int, int>>();
		foreach (var item in cups) {
			if(CupManager.instance.GetCupInfo(item.Key) != null)
				m_Cups.Add(item);
		}
		Loading = false;
		// Rounds the count up to whole lines. For example, 7 cups with 3 per line gives
		// ceil(7/3)*3 = 9 items, so slots 7 and 8 become empty placeholders.
		m_NumItems = Mathf.CeilToInt((float)m_Cups.Count / (float)NumItemsPerLine) * NumItemsPerLine;
		if (NumItems == 0) {
			// The empty state replaces the tiled content entirely. Keeping m_NeedReload true makes
			// NeedLoad request the cups again later.
			m_NeedReload = true;
			Group.RemoveAllNodes();
			Group.Rect = new Rect(0, kToggleMaxHeight, RectInLCS.width, kMinHeight);
			
			const float kCupSize = 100.0f;
			const float kCupMarginToText = 5.0f;
			
			UIStyle textStyle = UIRender.GetStyle("profile_empty_cups_text");
			
			float emptyHeight = kCupSize + kCupMarginToText + textStyle.CalcLineHeight();
			
			// Centres the 100-px cup, the 5-px gap and one line of text vertically within the
			// group.
			Rect cupRect = new Rect((Group.RectInLCS.width - kCupSize) / 2f, (Group.RectInLCS.height - emptyHeight) / 2f, kCupSize, kCupSize);
			UIImage.Create(Group, "empty_cup", cupRect, EmptyCupStyle, false);
			UIText.Create(Group, "empty_cup_text", new Rect(0, cupRect.yMax + kCupMarginToText, RectInLCS.width, textStyle.LineHeight), Language.Get("NO_CUPS").ToUpperInvariant(), textStyle, false);
			// Resizes the section to its children at full width and then moves the parent layout,
			// the same closing steps UIPlayerModerator.UpdateSection uses.
			ApplyBoundChildRectToSelf(Vector2.zero, new Vector2(RectInLCS.width, 0.0f));
			MoveParentIterator(false);
		} else {
			m_NeedReload = false;
			UpdateSection(false, false);
		}
	}

	private void CreateErrorPage() {
		if (this.IsNULL()) {
			return;
		}
		
		// m_Cups is still null here, so NeedLoad stays true even though m_NeedReload is cleared.
		Loading       = false;
		m_NeedReload  = false;
		UpdateSection(false, false);
	}
}
