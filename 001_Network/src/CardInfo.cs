/*
 * Represents one playing card as a suit and value, with XML parsing, value equality and copy
 * helpers. Parse casts the integer SUITE and VALUE attributes straight to the enums, and ParseAll
 * maps each node through Parse. Equals, GetHashCode and the == and != operators all compare by
 * suit and value, so two separately built cards with the same fields are equal.
 */
using System.Xml.Linq;
using System.Collections.Generic;

public class CardInfo : System.ICloneable
{
    public readonly CardSuite Suite;
    public readonly CardValue Value;
    
    public CardInfo()
    {
    }
    
    public CardInfo(CardSuite _Suite, CardValue _Value)
    {
        Suite = _Suite;
        Value = _Value;
    }
    
    public static CardInfo Parse(XElement _Card)
    {
        if (_Card == null)
        {
            return null;
        }

        return new CardInfo((CardSuite) _Card.GetIntAttr("SUITE"), (CardValue) _Card.GetIntAttr("VALUE"));
    }
    
    /// <summary>
    /// Null input gives null, not an empty array.
    /// </summary>
    public static CardInfo[] ParseAll(IEnumerable<XElement> _Nodes)
    {
        if (_Nodes == null)
        {
            return null;
        }

        List<CardInfo> cards = new List<CardInfo>();
        
        foreach (XElement node in _Nodes)
        {
            cards.Add(Parse(node));
        }
        
        return cards.ToArray();
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        CardInfo ccard = obj as CardInfo;
        if (ccard == null)
        {
            return false;
        }

        return ccard.Suite == Suite && ccard.Value == Value;
    }
    
    /// <summary>
    /// The hash is built from suit and value, matching Equals, so equal cards hash the same.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing in a checked
            // build.
            return Suite.GetHashCode() * 31 + Value.GetHashCode();
        }
    }
    
    public override string ToString()
    {
        return string.Format("{0}{1}", Value, Suite);
    }

    public object Clone()
    {
        return new CardInfo(Suite, Value);
    }

    /// <summary>
    /// A null array gives null. Otherwise each card is copied into a new array of the same length.
    /// </summary>
    public static CardInfo[] Clone(CardInfo[] _Cards)
    {
        CardInfo[] cards = null;

        if (_Cards != null)
        {
            cards = new CardInfo[_Cards.Length];

            for (int i = 0; i < _Cards.Length; i++)
            {
                cards[i] = (CardInfo)_Cards[i].Clone();
            }
        }

        return cards;
    }
    
    public CardInfo CloneCard()
    {
        return new CardInfo(Suite, Value);
    }
    
    /// <summary>
    /// Order matters: the arrays must have equal length and equal cards at each index, so the same
    /// cards in another order compare unequal.
    /// </summary>
    public static bool IsEquals(CardInfo[] _Cards0, CardInfo[] _Cards1)
    {
        if (_Cards0 == null && _Cards1 == null)
        {
            return true;
        }
        else if (_Cards0 == null || _Cards1 == null)
        {
            return false;
        }
        
        if (_Cards0.Length != _Cards1.Length)
        {
            return false;
        }

        for (int i = 0; i < _Cards0.Length; i++)
        {
            if (_Cards0[i].Equals(_Cards1[i]) == false)
            {
                return false;
            }
        }

        return true;
    }
    
    public static bool operator ==(CardInfo c1, CardInfo c2)
    {
        // The casts to object stop the null test from calling this operator again. A non-null left
        // side goes through Object.Equals, which then calls the overridden Equals.
        if ((object)c1 == null)
        {
            return (object)c2 == null;
        }
        
        return System.Object.Equals(c1, c2);
    }

    public static bool operator !=(CardInfo c1, CardInfo c2)
    {
        if ((object)c1 == null)
        {
            return (object)c2 != null;
        }
        
        return !System.Object.Equals(c1, c2);
    }
}
