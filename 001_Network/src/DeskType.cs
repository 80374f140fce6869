/*
 * Describes a poker table category (blinds, seat count, buy-in and the minimum balance needed to
 * join) and builds sorted lists of these from XML elements. ParseCommonDeskTypes reuses
 * ParseAllDeskTypes and then appends one pro entry. FindDefaultCategory picks an index into such a
 * list by comparing the account's real balance with each category's MinBalance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class DeskType
{
	public const int INVALID_ID = 0;

	public long SmallBlind;
	public long BigBlind;
	public Buyin Buyin;
	public int Places;
    public bool IsPro;

    public long MinBalance;


	public DeskType(long _SmallBlind, long _BigBlind, int _Places, Buyin _Buyin, long _MinBalance, bool _IsPro)
	{
		SmallBlind = _SmallBlind;
		BigBlind = _BigBlind;
		Places = _Places;
		Buyin = _Buyin;

        MinBalance = _MinBalance;
        IsPro = _IsPro;
	}

	public DeskType(XElement _DeskType)
	{
		// The blinds come from the MINBET and MAXBET attributes; a missing attribute gives 0.
		SmallBlind = _DeskType.GetLongAttr("MINBET", 0);
		BigBlind = _DeskType.GetLongAttr("MAXBET", 0);
		Places = _DeskType.GetIntAttr("PLACES", 0);

		Buyin = new Buyin(_DeskType);

        // With no BALANCE_MIN attribute the minimum is long.MaxValue, so FindDefaultCategory never
        // selects this category.
        MinBalance = _DeskType.GetLongAttr("BALANCE_MIN", long.MaxValue);

        IsPro = false;
	}

	public bool Available
	{
		get { return Buyin != null && Buyin.Available; }
	}

	public static List<DeskType> ParseAllDeskTypes(IEnumerable<XElement> _DeskTypeNode)
	{
		List<DeskType> ret = new List<DeskType>();

		if (_DeskTypeNode != null)
		{
			foreach (XElement type in _DeskTypeNode)
			{
				ret.Add(new DeskType(type));
			}
		}
		else
		{
			Print.LogWarning("Error in LOGIN response format: Cant find all possible desk types.");
		}

		// A null input still returns an empty list after the warning is logged.
		ret = ret.OrderBy(obj => obj.SmallBlind).ToList();

		return ret;
	}

    public static List<DeskType> ParseCommonDeskTypes( IEnumerable< XElement > _DeskTypeNode, DeskType[] _ProDeskTypes )
    {
        List< DeskType > ret = ParseAllDeskTypes( _DeskTypeNode );

        if(_ProDeskTypes != null)
        {
            DeskType lowest_pro_desk = null;
            foreach(var desk_type in _ProDeskTypes)
            {
                if(lowest_pro_desk == null || desk_type.SmallBlind < lowest_pro_desk.SmallBlind)
                    lowest_pro_desk = desk_type;
            }

            // Only the pro desk with the lowest small blind is added, as a copy flagged IsPro; an
            // empty array adds nothing.
            if(lowest_pro_desk != null)
                ret.Add( new DeskType( lowest_pro_desk.SmallBlind, lowest_pro_desk.BigBlind, lowest_pro_desk.Places, lowest_pro_desk.Buyin, lowest_pro_desk.MinBalance, true ));
        }

        // OrderBy is stable, so the appended pro entry stays after any common desk with the same
        // small blind.
        ret = ret.OrderBy(obj => obj.SmallBlind).ToList();

        return ret;
    }

	public string BlindsToString()
	{
		return IsPro ? Language.Get( "LOBBY_POKER_TABLE_PRO_CATEGORY" ).ToUpperInvariant() :  Utility.TwoBetsString(SmallBlind, BigBlind);
	}

    /// <summary>
    /// Returns the index of the last category whose MinBalance is at or below the balance, or 0 if
    /// none fit; for minimums 0, 1000 and 5000 with a balance of 2000 it returns 1.
    /// </summary>
    public static int FindDefaultCategory( IEnumerable< DeskType > _Categories )
    {
        long balance = Account.instance.Info != null ? (long)Account.instance.Info.RealAmount : 0;

        int first_available_desk = 0;
        int index = 0;
        foreach(var desk in _Categories)
        {
            if(desk.MinBalance <= balance)
                first_available_desk = index;
            index++;
        }

        return first_available_desk;
    }
}
