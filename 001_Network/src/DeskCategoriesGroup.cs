/*
 * Answers buy-in questions about table categories for roulette, blackjack and poker. Poker desk
 * types live in an array, and a poker "category ID" is a position in that array. Roulette and
 * blackjack use dictionaries of Category objects, where the ID is Category.ID and the ordering is
 * Category.Index. GetCategories filters the two dictionaries, and every public query for a
 * non-poker game goes through it. A player can afford a category when their amount is at least
 * five times its maximum buy-in.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class DeskCategoriesGroup
{
	private const int DESK_CATEGORY_BUYIN_MULTIPLIER = 5;
	
	public DeskCategoriesGroup() { }
	
	public DeskCategoriesGroup(Dictionary<int, Category> _RouletteCategories, Dictionary<int, Category> _BlackjackCategoreis, DeskType[] _PokerDeskTypes, DeskType[] _PokerProDeskTypes)
	{
		RouletteCategories = _RouletteCategories;
		BlackjackCategories = _BlackjackCategoreis;
		PokerDeskTypes = _PokerDeskTypes;
		PokerProDeskTypes = _PokerProDeskTypes;
	}
	
	public Dictionary<int, Category> RouletteCategories{ get; private set; }
	public Dictionary<int, Category> BlackjackCategories{ get; set; }
	public DeskType[] PokerDeskTypes { get; private set; }
	public DeskType[] PokerProDeskTypes { get; private set; }
	
	public void Reset()
	{
		RouletteCategories  = null;
		BlackjackCategories = null;
		PokerDeskTypes      = null;
		PokerProDeskTypes   = null;
	}
	
	public int GetCategoryIDByBuyIn(GameID _GameID, Buyin _BuyIn)
	{
		if (_GameID == GameID.POKER)
		{
			// A desk type matches only when both its minimum and maximum buy-in are equal to the
			// requested ones. With no match the method returns 0, which is the same value as a
			// match on the first desk type.
			var cat = PokerDeskTypes.FirstOrDefault(r => r.Buyin.MaxBuyin == _BuyIn.MaxBuyin && r.Buyin.MinBuyin == _BuyIn.MinBuyin);
			if (cat == null)
				return 0;
			
			return PokerDeskTypes.ToList().IndexOf(cat);
		}
		
		var category = GetCategories(_GameID, r => r.Buyin.MinBuyin == _BuyIn.MinBuyin && r.Buyin.MaxBuyin == _BuyIn.MaxBuyin).FirstOrDefault();
		if (category == null) 
			return 0;
		
		return category.ID;
	}
	
	public int GetMaxAvailableForAmount(GameID _GameID, double _Amount)
	{
		if (_GameID == GameID.POKER)
		{
			if (PokerDeskTypes == null)
				return 0;
			
			// Example: a MaxBuyin of 200 needs a balance of 1000, so an amount of 999 leaves that
			// desk type out.
			var availableCategories = PokerDeskTypes.Where(r => CountMinPlayerBalance(r.Buyin) <= _Amount).ToList();
			DeskType amountCategory = null;
			int amountCategoryId = 0;
			
			for (int i = 0; i < availableCategories.Count; i++)
			{
				// The strict comparison keeps the earlier desk type when two require the same
				// balance. The method returns 0 when nothing is affordable.
				if (amountCategory == null || CountMinPlayerBalance(amountCategory.Buyin) < CountMinPlayerBalance(availableCategories[i].Buyin))
				{
					amountCategory = availableCategories[i];
					amountCategoryId = i;
				}
			}
			
			return amountCategoryId;
		}
		
		var availableCategories2 = GetCategories(_GameID, r => CountMinPlayerBalance(r.Buyin) <= _Amount).ToList();
		Category amountCategory2 = null;
		
		foreach (var category in availableCategories2)
		{
			if (amountCategory2 == null || CountMinPlayerBalance(category.Buyin) > CountMinPlayerBalance(amountCategory2.Buyin))
			{
				amountCategory2 = category;
			}
		}
		
		// If nothing is affordable, the method falls back to the first category in dictionary
		// order, and returns 0 only if the game has no categories at all.
		if (amountCategory2 == null)
			amountCategory2 = GetCategories(_GameID).FirstOrDefault();
		
		if (amountCategory2 == null)
			return 0;
		
		return amountCategory2.ID;
	}
	
	public string GetBetsStringByCategoryID(GameID _GameID, int _CategoryID)
	{
		if (_GameID == GameID.POKER)
		{
			// Only an upper bound on the index is checked here.
			if (PokerDeskTypes == null || _CategoryID >= PokerDeskTypes.Length)
				return null;
			
			return PokerDeskTypes[_CategoryID].BlindsToString();
		}
		
		var category = GetCategories(_GameID, r => r.ID == _CategoryID).FirstOrDefault();
		if (category == null)
			return null;
		
		return category.BetsString();
	}
	
	public bool IsCategoryNew(GameID _GameID, int _CurCategoryID, int _NewCategoryID)
	{
		if (_GameID == GameID.POKER)		
			return _NewCategoryID > _CurCategoryID && _NewCategoryID != 0;
		
		var newCat = GetCategories(_GameID, r => r.ID == _NewCategoryID).FirstOrDefault();
		var curCat = GetCategories(_GameID, r => r.ID == _CurCategoryID).FirstOrDefault();
		
		if (newCat != null && curCat != null)
			return newCat.Index > curCat.Index;
		
		return false;
	}
	
	//- PRIVATE
	private double CountMinPlayerBalance(Buyin _BuyIn)
	{
		return _BuyIn.MaxBuyin * DESK_CATEGORY_BUYIN_MULTIPLIER;
	}
	
	private IEnumerable<Category> GetCategories(GameID _GameID, Func<Category, bool> _Selector = null)
	{
		// With no selector, every category is returned.
		if (_Selector == null) _Selector = c => true;
		
		if (_GameID == GameID.ROULETTE)
		{
			if (RouletteCategories == null) return new List<Category>();
			return RouletteCategories.Values.Cast<Category>().Where(r => _Selector(r));
		}
		else if (_GameID == GameID.BLACKJACK)
		{
			if (BlackjackCategories == null) return new List<Category>();
			return BlackjackCategories.Values.Cast<Category>().Where(r => _Selector(r));
		}
		
		// Games other than roulette and blackjack are logged and get an empty list.
		Print.Log(string.Format("[GetCategories] Not Available category ID = {0}", _GameID));
		return new List<Category>();
	}
}
