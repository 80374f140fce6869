/*
 * Base type for a table category with an ID, a buy-in range, chip amounts and a display index;
 * subclasses supply BetsString. The XML constructor needs CHIPS/CHIP and BUYIN children and throws
 * when either is missing. The plain constructor fills in a blank buy-in and a one-slot chip array.
 * Sort orders categories by Index.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

public abstract class Category
{
    public static int INVALID_ID = -1;

    public int ID;
    public Buyin Buyin;
    public double Total;
    public long[] Chips;
    public int Index;

    public abstract string BetsString();

    public bool Available
    {
        get
        {
            return Buyin != null && Buyin.Available;
        }
    }
    
    public Category()
    {
    }
    
    public Category(int _CategoryID, int _Index)
    {
        ID = _CategoryID;
        Buyin = new Buyin();
        // One slot, holding 0.
        Chips = new long [1];
        Index = _Index;
    }

    public Category(XElement _Category, int _Index)
    {
        if (_Category == null)
        {
            throw new System.Exception("Error in XML-response format: Node TABLE not found");
        }
        
        ID = _Category.GetIntAttr("ID", 0);
        Chips = ParseAllChips(_Category.SelectElements("CHIPS/CHIP"));
        Buyin = ParseBuyin(_Category.SelectSingleElement("BUYIN"));
        Index = _Index;
    }
    
    //static methods
    #region static
    private static long[] ParseAllChips(IEnumerable<XElement> _Chips)
    {
        // Throws when no CHIP nodes exist. Chips with a zero or missing AMOUNT are dropped and the
        // rest are sorted ascending, so 100, 0, 25 becomes [25, 100].
        if (_Chips == null || !_Chips.Any())
        {
            throw new System.Exception("Error in LOGIN response format: Node CHIPS not found");
        }
        List<long> list = new List<long>();

        foreach (XElement node in _Chips)
        {
            long amount = node.GetLongAttr("AMOUNT", 0);
            if (amount != 0)
            {
                list.Add(amount);
            }
        }

        list.Sort();
        return list.ToArray();
    }

    private static Buyin ParseBuyin(XElement _Buyin)
    {
        if (_Buyin == null)
        {
            throw new System.Exception("Error in LOGIN response format: Node BUYIN not found");
        }


        // MIN and MAX are read with no default value.
        Buyin result = new Buyin()
        {
            MinBuyin = _Buyin.GetLongAttr("MIN"),
            MaxBuyin = _Buyin.GetLongAttr("MAX"),
        };
      
        return result;
    }

    /// <summary>
    /// Returns a new list of the dictionary's values ordered by Index. The keys play no part in the
    /// order.
    /// </summary>
    public static IEnumerable<Category> Sort(Dictionary<int, Category> _Categories)
    {
        List<Category> categories = new List<Category>(_Categories.Count);

        foreach (var item in _Categories)
        {
            categories.Add(item.Value);
        }

        categories.Sort(new IndexSortComparer());

        return categories;
    }

    public class IndexSortComparer : IComparer<Category>
    {
        public int Compare(Category _Category1, Category _Category2)
        {
            // Subtracting the indices gives ascending order; for example, indices 3 and 1 yield 2,
            // so the second category sorts first.
            return _Category1 == null ? -1 : _Category1.Index - _Category2.Index;
        }
    }
    #endregion

}
