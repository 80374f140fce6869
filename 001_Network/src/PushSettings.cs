/*
 * Holds five push-notification flags. The parsing constructor first sets all of them on through
 * the default constructor. The attribute form then overrides them, and PUSH children override
 * those in turn, so a child wins when both forms name the same type. Get and Set map a PushType
 * onto the matching property, so children can be applied by type.
 */
using System.Xml.Linq;

/// <summary>
/// Which push notifications the player wants, as GETSETTINGS / UPDATESETTINGS send them under
/// /R/P/SETTINGS/PUSHES (read by NetUtils.ParsePushSettings). Either form is read:
/// <code>&lt;PUSHES DAILY_BONUS="1" GIFTS="1" FRIENDS="0" INVITES="1" MESSAGES="1"/&gt;</code>
/// or one child per PushType: <code>&lt;PUSH TYPE="3" VALUE="0"/&gt;</code>.
/// A missing entry means on.
/// </summary>
public class PushSettings
{
	#region Properties

	public bool ReceiveDailyBonus { get; set; }

	public bool ReceiveGifts { get; set; }

	public bool ReceiveFriendsActivity { get; set; }

	public bool ReceiveInvites { get; set; }

	public bool ReceiveMessages { get; set; }

	#endregion

	#region Constructors

	/// <summary>Everything on.</summary>
	public PushSettings()
	{
		ReceiveDailyBonus = true;
		ReceiveGifts = true;
		ReceiveFriendsActivity = true;
		ReceiveInvites = true;
		ReceiveMessages = true;
	}

	public PushSettings(XElement _Pushes) : this()
	{
		if (_Pushes == null)
			return;

		// Each current value (true) is passed as the default, so a missing or unreadable attribute
		// such as "yes" keeps that push on.
		ReceiveDailyBonus = _Pushes.GetBoolAttr("DAILY_BONUS", ReceiveDailyBonus);
		ReceiveGifts = _Pushes.GetBoolAttr("GIFTS", ReceiveGifts);
		ReceiveFriendsActivity = _Pushes.GetBoolAttr("FRIENDS", ReceiveFriendsActivity);
		ReceiveInvites = _Pushes.GetBoolAttr("INVITES", ReceiveInvites);
		ReceiveMessages = _Pushes.GetBoolAttr("MESSAGES", ReceiveMessages);

		foreach (XElement push in _Pushes.Elements("PUSH"))
		{
			// A numeric TYPE is used as is. Zero, negative or non-numeric text falls through to
			// the name lookup.
			int type = push.GetIntAttr("TYPE", 0);
			if (type <= 0)
			{
				PushType parsed;
				// Names match without regard to case, so TYPE="gifts" selects PushType.Gifts. An
				// unknown name skips the child.
				if (!System.Enum.TryParse(push.GetStrAttr("TYPE", string.Empty), true, out parsed))
					continue;
				type = (int)parsed;
			}
			// A child without VALUE turns its push on. A number that names no handled type is
			// ignored by Set.
			Set((PushType)type, push.GetBoolAttr("VALUE", true));
		}
	}

	#endregion

	#region Methods

	public bool Get(PushType _Type)
	{
		switch (_Type)
		{
			case PushType.DailyBonus: return ReceiveDailyBonus;
			case PushType.Gifts: return ReceiveGifts;
			case PushType.Friends: return ReceiveFriendsActivity;
			case PushType.Invites: return ReceiveInvites;
			case PushType.Messages: return ReceiveMessages;
		}
		// Types outside the switch read as off here, unlike missing XML entries, which parse as
		// on.
		return false;
	}

	public void Set(PushType _Type, bool _Value)
	{
		switch (_Type)
		{
			case PushType.DailyBonus: ReceiveDailyBonus = _Value; break;
			case PushType.Gifts: ReceiveGifts = _Value; break;
			case PushType.Friends: ReceiveFriendsActivity = _Value; break;
			case PushType.Invites: ReceiveInvites = _Value; break;
			case PushType.Messages: ReceiveMessages = _Value; break;
		}
	}

	#endregion

	public override string ToString()
	{
		return string.Format("daily {0}, gifts {1}, friends {2}, invites {3}, messages {4}", ReceiveDailyBonus, ReceiveGifts, ReceiveFriendsActivity, ReceiveInvites, ReceiveMessages);
	}
}
