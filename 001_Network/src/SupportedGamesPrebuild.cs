/*
 * Maps a parent type and a GameID to the subclass that handles that game. The static constructor
 * seeds a fixed TableLoader entry. Init throws that away and rebuilds the map by reflection:
 * within each assembly it pairs every SupportGame-attributed type with every other one to find a
 * common base, excluding UINode and object. AddType then moves each child under the most general
 * shared base found. GetInheritedTypes reads the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Creates list of supported games and maps it to their parenttypes.
/// </summary>
public static class SupportedGamesPrebuild
{
	/// <summary>
	/// Represents map of types addressed by [ParentType/[GameID/ChildType]].
	/// </summary>
	public static Dictionary<Type, Dictionary<GameID, Type>> SupportedGames;

	/// <summary>
	/// Types that we should exclude from scan.
	/// </summary>
	private static Type[] ExcludedTypes;

	static SupportedGamesPrebuild()
	{
		ExcludedTypes = new Type[]
		{
			typeof(UINode),
			typeof(System.Object)
		};

		SupportedGames = new Dictionary<Type, Dictionary<GameID, Type>>
		{
			{
				typeof(TableLoader), new Dictionary<GameID, Type>()
				{
					{ GameID.BLACKJACK, typeof(BlackjackTableLoader) },
					{ GameID.POKER, typeof(PokerTableLoader) },
					{ GameID.ROULETTE, typeof(RouletteTableLoader) }
				}
			}
		};
	}

	/// <summary>
	/// Gets the type of inherited class of the parent class.
	/// </summary>
	public static Dictionary<GameID, Type> GetInheritedTypes(Type _ParentType)
	{
		Dictionary<GameID, Type> __Return;

		// An exact key is tried first. Otherwise the first key deriving from _ParentType is
		// returned, in dictionary order, so the choice among several matches is not fixed.
		if (SupportedGames.TryGetValue(_ParentType, out __Return))
		{
			return __Return;
		}
		else
		{
			foreach (var __Pair in SupportedGames)
			{
				if (__Pair.Key.IsSubclassOf(_ParentType))
				{
					return __Pair.Value;
				}
			}
		}

		return null;
	}

	public static void Init()
	{
		// Replaces the seeded map, so the hard-coded TableLoader entry is lost once Init runs.
		SupportedGames = new Dictionary<Type, Dictionary<GameID, Type>>();

		var __ChildToParent = new Dictionary<Type, Type>();

		foreach (Assembly __Assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			try
			{
				// Types are paired only within one assembly. If GetTypes or attribute reading
				// throws, the exception is logged and that assembly is skipped.
				var types = __Assembly.GetTypes().Where((_Type) => _Type.GetCustomAttributes(typeof(SupportGame), false).Length > 0).ToArray();

				foreach (Type __Type in types)
				{
					foreach (Type __Type2 in types)
					{
						if (!__Type2.Equals(__Type))
						{
							Type __BaseType = ExtensionType.FindBaseClassWith(__Type2, __Type, ExcludedTypes);
							if (__BaseType != null)
							{
								AddType(__ChildToParent, __Type, __BaseType);
								AddType(__ChildToParent, __Type2, __BaseType);
							}
						}
						else
						{
							if (!__ChildToParent.ContainsKey(__Type))
							{
								// A type with no shared base yet maps to itself, so a lone type is
								// still registered under its own key.
								AddType(__ChildToParent, __Type, __Type);
							}
						}
					}
				}
			}
			catch (Exception __e)
			{
				Debug.LogException(__e);
			}
		}
	}

	private static void AddType(Dictionary<Type, Type> _ChildToParent, Type _Type, Type _BaseType)
	{
		// Example with A and B both deriving from Base. (A,A) maps A→A. (A,B) finds Base; A's
		// parent A derives from Base, so A leaves A's games, the empty A key is dropped, and
		// A→Base and B→Base are recorded.
		bool __Skip = false;
		if (_ChildToParent.ContainsKey(_Type))
		{
			Type __BaseTypeByKey = _ChildToParent[_Type];

			if (__BaseTypeByKey.IsSubclassOf(_BaseType))
			{
				Dictionary<GameID, Type> __ExistingTypeGames = SupportedGames[__BaseTypeByKey];
				// Removes the child from its old parent's games. Nothing is removed if the
				// child is not found there.
				foreach (GameID __Key in __ExistingTypeGames.Where((_Pair) => _Pair.Value == _Type).Select((_Pair) => _Pair.Key).ToList())
				{
					__ExistingTypeGames.Remove(__Key);
				}

				if (__ExistingTypeGames.Count <= 0)
				{
					SupportedGames.Remove(__BaseTypeByKey);
				}
			}
			else
			{
				// The child stays put when its current parent is the new base itself, a more
				// general type, or an unrelated one.
				__Skip = true;
			}
		}

		if (!__Skip)
		{
			_ChildToParent[_Type] = _BaseType;

			Dictionary<GameID, Type> __OutputCachedTypes = null;
			if (SupportedGames.ContainsKey(_BaseType))
			{
				__OutputCachedTypes = SupportedGames[_BaseType];
			}
			else
			{
				__OutputCachedTypes = new Dictionary<GameID, Type>();
				SupportedGames[_BaseType] = __OutputCachedTypes;
			}

			// Index 0 is safe because only attributed types reach this method.
			SupportGame __Attribute = _Type.GetCustomAttributes(typeof(SupportGame), false)[0] as SupportGame;

			foreach (GameID __GameID in __Attribute.GameIDs)
			{
				// A duplicate GameID under the same base is logged, and the child registered first
				// keeps it.
				if (__OutputCachedTypes.ContainsKey(__GameID))
				{
					Debug.LogErrorFormat("Error! Couldn't add {0} as a child of {1}, because {1} already has a child {2} with the same GameID.{3}",
						_Type.ToString(),
						_BaseType.ToString(),
						__OutputCachedTypes[__GameID].ToString(),
						__GameID.ToString());
				}
				else
				{
					__OutputCachedTypes[__GameID] = _Type;
				}
			}
		}
	}
}
