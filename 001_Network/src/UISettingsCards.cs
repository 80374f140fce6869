/*
 * Builds a settings panel with one card-hints toggle and a sample row of seven cards that previews
 * the setting. Create sets up the node, then CreateView frames an inner area and stores its
 * container in m_Container. CreatTabContents fills that container with the label, the toggle, the
 * cards and a pair caption. Flipping the toggle writes Account.instance.EnableCardHints, clears
 * the container and rebuilds its contents with the new value, so the preview follows the stored
 * setting.
 */
using UnityEngine;

public class UISettingsCards : UINode {
	private UINode m_Container;

	public static UISettingsCards Create(UINode _Parent, string _ID, Rect _Rect) {
		UISettingsCards result = UITools.CreateObject<UISettingsCards>(_Parent, _ID);
		result.Create(_Rect);
		return result;
	}

	public override void Create(Rect _Rect) {
		// base.Create runs first so RectInLCS holds the final size before CreateView reads it.
		base.Create(_Rect);

		CreateView();
	}

	private void CreateView() {
		// The frame leaves 17 units off the bottom of the node.
		Rect area = new Rect(0f, 0f, RectInLCS.width, RectInLCS.height - 17f);

		UIUtils.CreateInnerFrame(this, area, delegate(Rect _Area) {
			m_Container = UINode.Create(this, "container", _Area);
			}
		);

		// CreatTabContents reads m_Container, so it depends on the frame callback above having
		// assigned it by this point.
		CreatTabContents(Account.instance.EnableCardHints);
	}

	private void CreatTabContents(bool _Enabled) {
		Rect container_rect = m_Container.RectInLCS;
		// Centres a 256-unit-tall block in the container; for a height of 400 the offset is (400 -
		// 256) * 0.5 = 72.
		float vert_offset = (container_rect.height - 256f) * 0.5f;

		// The label and toggle share a 500-unit band centred in the container: the label starts at
		// the band's left edge and the toggle ends at its right edge.
		UIText.Create(m_Container, "enable_card_hints_label", new Rect(container_rect.xMin + (container_rect.width - 500f) / 2f, vert_offset - 19f, 254f, 68f), Language.Get("SETTINGS_CARDS_HINTS_ENABLE"), UIRender.GetStyle("settings_param_label"));
		UIUtils.CreateToggle(m_Container, new Rect(container_rect.xMax - (container_rect.width - 500f) / 2f - 144f, vert_offset - 5f, 144f, 44f), _Enabled, delegate(bool _Value) {
			// Rebuilding only on a real change stops a repeated value from clearing and recreating
			// the whole container; the rebuilt toggle starts at the new value.
			if (Account.instance.EnableCardHints != _Value) {
				Account.instance.EnableCardHints = _Value;
				m_Container.RemoveAllNodes();
				CreatTabContents(_Value);
			}
			return true;
			}
		);

		CreateCards(container_rect, vert_offset + 44f, _Enabled);
		
		UIStyle label_style = UIRender.GetStyle(AppConfig.IS_HD ? "settings_cards_pair_label_hd" : "settings_cards_pair_label");
		string label = Language.Get("SETTINGS_CARDS_PAIR");
		float label_width = label_style.CalcWidth(label);
		// The caption box is the measured text width plus 200 units, centred across the container
		// width.
		float label_total_width = 200f + label_width;
		UIText.Create(m_Container, "pair_label", new Rect((container_rect.xMax - container_rect.xMin - label_total_width) / 2f, vert_offset + 200f, label_total_width, 25f), label, label_style);
	}

	private void CreateCards(Rect _Area, float _Offset, bool _Enabled) {
		// Seven 84-wide cards at a 90-unit pitch span 540 + 84 = 624 units, so centring a 630-unit
		// row leaves them roughly centred; for a width of 730 the row starts at 50.
		float horisontal_offset = (_Area.xMax - _Area.xMin - 630f) * 0.5f;
		float vertical_offset = _Area.yMin + _Offset + 20f;
		// With hints on, the two fours are highlighted and the rest are dimmed; with hints off,
		// only EightSpades and TwoClubs are dimmed and the others are drawn plain.
		if (_Enabled) {
			CreateDarkCard("EightSpades", new Rect(horisontal_offset, vertical_offset, 84f, 112f), UIRender.GetStyle("EightSpades"));
			CreateDarkCard("JackDiamonds", new Rect(horisontal_offset + 90f, vertical_offset, 84f, 112f), UIRender.GetStyle("JackDiamonds"));
			CreateDarkCard("TwoClubs", new Rect(horisontal_offset + 180f, vertical_offset, 84f, 112f), UIRender.GetStyle("TwoClubs"));
			CreateHighlightedCard("FourHearts", new Rect(horisontal_offset + 270f, vertical_offset, 84f, 112f), UIRender.GetStyle("FourHearts"));
			CreateDarkCard("KingClubs", new Rect(horisontal_offset + 360f, vertical_offset, 84f, 112f), UIRender.GetStyle("KingClubs"));
			// This card keeps the same 90-unit spacing as the others, so the row stays evenly
			// spaced.
			CreateHighlightedCard("FourDiamonds", new Rect(horisontal_offset + 450f, vertical_offset, 84f, 112f), UIRender.GetStyle("FourDiamonds"));
			CreateDarkCard("AceClubs", new Rect(horisontal_offset + 540f, vertical_offset, 84f, 112f), UIRender.GetStyle("AceClubs"));
		} else {
			CreateDarkCard("EightSpades", new Rect(horisontal_offset, vertical_offset, 84f, 112f), UIRender.GetStyle("EightSpades"));
			UIImage.Create(m_Container, "JackDiamonds", new Rect(horisontal_offset + 90f, vertical_offset, 84f, 112f), UIRender.GetStyle("JackDiamonds"));
			CreateDarkCard("TwoClubs", new Rect(horisontal_offset + 180f, vertical_offset, 84f, 112f), UIRender.GetStyle("TwoClubs"));
			UIImage.Create(m_Container, "FourHearts", new Rect(horisontal_offset + 270f, vertical_offset, 84f, 112f), UIRender.GetStyle("FourHearts"));
			UIImage.Create(m_Container, "KingClubs", new Rect(horisontal_offset + 360f, vertical_offset, 84f, 112f), UIRender.GetStyle("KingClubs"));
			UIImage.Create(m_Container, "FourDiamonds", new Rect(horisontal_offset + 450f, vertical_offset, 84f, 112f), UIRender.GetStyle("FourDiamonds"));
			UIImage.Create(m_Container, "AceClubs", new Rect(horisontal_offset + 540f, vertical_offset, 84f, 112f), UIRender.GetStyle("AceClubs"));
		}
	}

	private void CreateDarkCard(string _Title, Rect _Rect, UIStyle _Style) {
		UIImage.Create(m_Container, _Title, _Rect, _Style);
		// The dark overlay reuses the card's rect and is set to 30% opacity, dimming the face it
		// is stacked on.
		UIImage dark = UIImage.Create(m_Container, "card_dark", _Rect, UIRender.GetStyle("Card_dark"));
		dark.SetAlpha(0.3f);
	}

	private void CreateHighlightedCard(string _Title, Rect _Rect, UIStyle _Style) {
		UIImage.Create(m_Container, _Title, _Rect, _Style);
		UIImage.Create(m_Container, "card_highlight", _Rect, UIRender.GetStyle("Card_highlight"));
	}
}
