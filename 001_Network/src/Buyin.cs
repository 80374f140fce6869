/*
 * Holds a minimum and maximum buy-in, set directly or read from a DESK element's MINAMOUNT and
 * MAXAMOUNT attributes, with missing attributes read as 0.
 */
using System;
using System.Xml.Linq;

public class Buyin 
{
    public long MinBuyin;
    public long MaxBuyin;
    
    public Buyin()
    {
    }

    public Buyin(long _MinAmount, long _MaxAmount)
    {
        MinBuyin = _MinAmount;
        MaxBuyin = _MaxAmount;
    }
    
    public Buyin(XElement _Desk)
    {
        if (_Desk == null)
        {
            throw new Exception("Error in XML-response format: Node DESK not found");
        }
        
        MinBuyin = _Desk.GetLongAttr("MINAMOUNT", 0);
        MaxBuyin = _Desk.GetLongAttr("MAXAMOUNT", 0);
    }

    public bool Available
    {
        get
        {
            // False when no account or account info is loaded. Otherwise it compares RealAmount
            // against the minimum only; for example, 500 against a 500 minimum counts as
            // available.
            return Account.instance != null
                && Account.instance.Info != null
                    && Account.instance.Info.RealAmount >= MinBuyin;
        }
    }
    
    public override string ToString()
    {
        return Utility.TwoBetsString(MinBuyin, MaxBuyin);
    }
    
    /// <summary>
    /// Two nulls count as equal, and one null does not. Otherwise both bounds must match.
    /// </summary>
    public static bool IsEqual(Buyin _Buyin0, Buyin _Buyin1)
    {
        if (_Buyin0 == null && _Buyin1 == null)
        {
            return true;
        }
        if (_Buyin0 == null || _Buyin1 == null)
        {
            return  false;
        }
        return _Buyin0.MinBuyin == _Buyin1.MinBuyin && _Buyin0.MaxBuyin == _Buyin1.MaxBuyin;
    }
}
