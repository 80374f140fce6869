using System;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// A kind of card collection the player can build (login COLLECTIONS/COLLECTION):
/// <code>&lt;COLLECTION ID="1" TYPE="1" VALUE="2" BUILD_TIME="600000" REWARD="1000"/&gt;</code>
/// ID is the collection type id that Collection.TypeID and PlayerInfo.TopCollectionTypeID name,
/// TYPE the CollectionType (1 Bronze, 2 Silver, 3 Gold), VALUE the CardValue collected (2..14),
/// BUILD_TIME the milliseconds building takes, REWARD the chips paid when it is claimed.
/// </summary>
public class CollectionInfo
{
	public ulong ID;
	public CollectionType Type = CollectionType.Invalid;
	public CardValue Value = CardValue.Two;
	/// <summary>
	/// Milliseconds.
	/// </summary>
	public float BuildTime;
	public double Reward;

	public CollectionInfo()
	{
	}

	/// <summary>
	/// A null element is a malformed response and throws.
	/// </summary>
	public CollectionInfo(XElement _Collection)
	{
		if (_Collection == null)
		{
			throw new Exception("Error in XML-response format: Node COLLECTION not found");
		}
		ID = _Collection.GetULongAttr("ID", 0);
		Type = (CollectionType)_Collection.GetIntAttr("TYPE", (int)CollectionType.Invalid);
		Value = (CardValue)_Collection.GetIntAttr("VALUE", (int)CardValue.Two);
		BuildTime = _Collection.GetFloatAttr("BUILD_TIME", 0f);
		Reward = _Collection.GetDoubleAttr("REWARD", 0);
	}

	/// <summary>
	/// A null input gives an empty array.
	/// </summary>
	public static CollectionInfo[] ParseAll(IEnumerable<XElement> _Collections)
	{
		List<CollectionInfo> collections = new List<CollectionInfo>();
		if (_Collections != null)
		{
			foreach (XElement collection in _Collections)
			{
				collections.Add(new CollectionInfo(collection));
			}
		}
		return collections.ToArray();
	}
}
