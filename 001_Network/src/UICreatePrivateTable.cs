/*
 * Shows the private-table dialog's body. The static Create makes the node, and the private Create
 * lays it out. GetLines turns the prepared TableInfo into caption and value pairs depending on
 * whether it is a poker or roulette table. The pair count sets the node's height. The pairs are
 * drawn in two columns with the Create button centred below them. OnCreate switches the button off
 * and runs the stored action at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Content of the "create a private table" dialog (UIDialogCreatePrivateTable): what the new table
/// will be (game, stakes, buy-in, seats, speed or wheel type, read from the table the lobby
/// controller prepared with ID INVALID_ID) and a Create button that runs _Create; the caller then
/// sends the create request (TableManager.Create).
/// </summary>
public class UICreatePrivateTable : UINode
{
	#region Constants

	private const float WIDTH = 560f;
	private const float TITLE_HEIGHT = 60f;
	private const float LINE_HEIGHT = 40f;
	private const float BUTTON_HEIGHT = 64f;
	private const float BUTTON_WIDTH = 260f;
	private const float MARGIN = 20f;

	#endregion

	#region Fields

	private TableInfo m_Table;
	private Action m_Create;
	private UIButton m_CreateButton;

	#endregion

	#region Create

	public static UICreatePrivateTable Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, Action _Create)
	{
		UICreatePrivateTable node = UITools.CreateObject<UICreatePrivateTable>(_Group, _ID);
		node.Create(_Rect, _Table, _Create);
		return node;
	}

	private void Create(Rect _Rect, TableInfo _Table, Action _Create)
	{
		m_Table = _Table;
		m_Create = _Create;

		List<KeyValuePair<string, string>> lines = GetLines(_Table);
		// The node is at least 560 wide even when _Rect is narrower.
		float width = Mathf.Max(_Rect.width, WIDTH);
		// Example: a poker table with a buy-in and 6 seats gives 4 lines, so the height is 60 +
		// 160 + 40 + 64 = 324.
		float height = TITLE_HEIGHT + lines.Count * LINE_HEIGHT + MARGIN * 2f + BUTTON_HEIGHT;
		// Only the position of _Rect is kept. Its height is replaced by the computed one.
		base.Create(new Rect(_Rect.x, _Rect.y, width, height));

		UIText.Create(this, "title", new Rect(0f, 0f, width, TITLE_HEIGHT), Language.Get("LOBBY_CREATE_PRIVATE_TABLE_TITLE", false, "Private table"), UIRender.GetStyle("dialog_title"));

		float y = TITLE_HEIGHT;
		// Each column is half the inner width: (560 - 40) / 2 = 260.
		float half = (width - MARGIN * 2f) * 0.5f;
		for (int i = 0; i < lines.Count; ++i)
		{
			UIText.Create(this, "caption_" + i, new Rect(MARGIN, y, half, LINE_HEIGHT), lines[i].Key, UIRender.GetStyle("create_private_table_caption"));
			UIText.Create(this, "value_" + i, new Rect(MARGIN + half, y, half, LINE_HEIGHT), lines[i].Value, UIRender.GetStyle("create_private_table_value"));
			y += LINE_HEIGHT;
		}

		// One margin goes above the button. The other margin counted in the height stays below it.
		y += MARGIN;
		m_CreateButton = UIButton.Create(this, "button_create", new Rect((width - BUTTON_WIDTH) * 0.5f, y, BUTTON_WIDTH, BUTTON_HEIGHT),
			Language.Get("LOBBY_CREATE_PRIVATE_TABLE_BUTTON", false, "Create"), UIRender.GetStyle("button_positive"), OnCreate, UIButtonHoverModificator.AppearingEffect);
	}

	#endregion

	#region Private

	/// <summary>Caption and value of each line that describes the new table.</summary>
	private static List<KeyValuePair<string, string>> GetLines(TableInfo _Table)
	{
		List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
		// A null table gives no lines, so the dialog holds only the title and button: 60 + 40 + 64
		// = 164 high.
		if (_Table == null)
			return lines;

		// Tables that are neither poker nor roulette get no first line, only the shared ones
		// below.
		PokerTableInfo poker = _Table as PokerTableInfo;
		RouletteTableInfo roulette = _Table as RouletteTableInfo;

		if (poker != null)
		{
			lines.Add(new KeyValuePair<string, string>(Language.Get("CREATE_PRIVATE_PRO_TABLE_STAKES", false, "Blinds") + ":",
				string.Format("{0}/{1}", poker.MinBet.ToDisplayCurrencyString(false, false, true, true), poker.MaxBet.ToDisplayCurrencyString(false, false, true, true))));
		}
		else if (roulette != null)
		{
			lines.Add(new KeyValuePair<string, string>(Language.Get("LOBBY_ROULETTE_TYPE", false, "Roulette") + ":", roulette.Type.ToString()));
		}

		if (_Table.Buyin != null)
		{
			lines.Add(new KeyValuePair<string, string>(Language.Get("CREATE_PRIVATE_PRO_TABLE_BUYINS", false, "Buy-in") + ":",
				string.Format("{0} - {1}", _Table.Buyin.MinBuyin.ToDisplayCurrencyString(false, false, true, true), _Table.Buyin.MaxBuyin.ToDisplayCurrencyString(false, false, true, true))));
		}

		// A seat count of 0 or less leaves the seats line out.
		if (_Table.Places > 0)
		{
			lines.Add(new KeyValuePair<string, string>(Language.Get("LOBBY_POKER_TABLE_SEATS_COUNT", false, "Seats") + ":", _Table.Places.ToString()));
		}

		if (poker != null)
		{
			// Every speed other than FAST reads as Normal.
			lines.Add(new KeyValuePair<string, string>(Language.Get("LOBBY_POKER_TABLE_SPEED", false, "Speed") + ":",
				poker.Speed == PokerSpeedType.FAST ? Language.Get("LOBBY_POKER_TABLE_FAST", false, "Fast") : Language.Get("LOBBY_POKER_TABLE_NORMAL", false, "Normal")));
		}

		return lines;
	}

	/// <summary>Runs the create action once; the dialog closes before it.</summary>
	private void OnCreate()
	{
		if (m_CreateButton.IsNotNULL())
			m_CreateButton.Condition = false;

		// The field is cleared before the call, so a second tap, or a call made from within the
		// action, finds null and does nothing.
		Action create = m_Create;
		m_Create = null;
		if (create != null)
			create();
	}

	#endregion
}
