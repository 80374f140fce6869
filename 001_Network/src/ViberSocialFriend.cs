using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// A Viber contact that ADDVIBERFRIENDS found among the game's players (R/P/VIBER_FRIENDS):
/// <code>&lt;VIBER_FRIENDS&gt;&lt;FRIEND ID="viber id" NAME="..." PICTURE="url" PLAYER_ID="42"/&gt;...&lt;/VIBER_FRIENDS&gt;</code>
/// PLAYER_ID is the game account of the contact (0: the contact does not play yet).
/// </summary>
public class ViberSocialFriend : SocialFriend
{
	/// <summary>The contact's game account (0 when he does not play).</summary>
	public ulong PlayerID;

	public ViberSocialFriend()
	{
	}

	public ViberSocialFriend(string _ID, string _Name, string _PictureUrl, ulong _PlayerID)
		: base(_ID, _Name, _PictureUrl)
	{
		PlayerID = _PlayerID;
	}

	/// <summary>True when the contact already plays.</summary>
	public bool HasApp { get { return PlayerID != 0; } }

	/// <summary>Reads every child of the VIBER_FRIENDS node; null gives an empty list.</summary>
	public static List<ViberSocialFriend> ParseFriends(XElement _Node)
	{
		List<ViberSocialFriend> friends = new List<ViberSocialFriend>();
		if (_Node == null)
			return friends;

		foreach (XElement friend in _Node.Elements())
		{
			friends.Add(new ViberSocialFriend(
				friend.GetStrAttr("ID", string.Empty),
				friend.GetStrAttr("NAME", string.Empty),
				friend.GetStrAttr("PICTURE", string.Empty),
				friend.GetULongAttr("PLAYER_ID", 0UL)));
		}
		return friends;
	}
}
