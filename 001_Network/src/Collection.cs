using System;
using System.Xml.Linq;

/// <summary>
/// The player's current card collection, from the replies of GETCOLLECTION,
/// STARTBUILDINGCOLLECTION, INSTANTBUILDCOLLECTION and CLAIMCOLLECTIONREWARD (/R/P/COLLECTION):
/// <code>&lt;COLLECTION TYPEID="1" STATE="2" PROGRESS="120000" EXPIRES="1735689600" SKIP_COST="5"/&gt;</code>
/// TYPEID names a login CollectionInfo, STATE is the CollectionState (0 Collecting, 1 Collected,
/// 2 Building, 3 Built, 4 Claimed), PROGRESS the milliseconds already built, EXPIRES (Unix
/// seconds, absent or 0 for never) when the collection runs out, SKIP_COST the coins that finish
/// the building at once.
/// </summary>
public class Collection
{
	public ulong TypeID;
	public CollectionState State;
	public long SkipCost;

	private float m_Progress;
	private DateTime m_ReceivedTime;
	private DateTime m_ExpirationTime;

	public Collection()
	{
	}

	/// <summary>
	/// A null element is a malformed response and throws.
	/// </summary>
	public Collection(XElement _Collection)
	{
		if (_Collection == null)
		{
			throw new Exception("Error in XML-response format: Node COLLECTION not found");
		}
		TypeID = _Collection.GetULongAttr("TYPEID", 0);
		State = (CollectionState)_Collection.GetIntAttr("STATE", 0);
		SkipCost = _Collection.GetLongAttr("SKIP_COST", 0);
		m_Progress = _Collection.GetFloatAttr("PROGRESS", 0f);
		m_ReceivedTime = DateTime.Now;
		m_ExpirationTime = _Collection.GetLongAttr("EXPIRES", 0) > 0 ? _Collection.GetDateTimeAttr("EXPIRES", DateTime.MaxValue) : DateTime.MaxValue;
	}

	/// <summary>
	/// Milliseconds built: while Building it keeps growing from the PROGRESS of the reply.
	/// </summary>
	public float GetProgress()
	{
		if (State != CollectionState.Building)
			return m_Progress;
		return m_Progress + (float)(DateTime.Now - m_ReceivedTime).TotalMilliseconds;
	}

	public bool IsExpired
	{
		get { return DateTime.Now >= m_ExpirationTime; }
	}
}
