/*
 * A fixed table of six UI attribute types keyed 0–5. Init writes the same numbers into each type's
 * static ID, so a key and its ID must change together. Quantity is the table size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAttributePrebuild
{
	public static int Quantity
	{
		get
		{
			return CachedTypes.Count;
		}
	}

	public static readonly Dictionary<int, Type> CachedTypes;

	static UIAttributePrebuild()
	{
		CachedTypes = new Dictionary<int, Type>
		{
			{ 0, typeof(UIAttributeClipping) },
			{ 1, typeof(UIAttributeColor) },
			{ 2, typeof(UIAttributeForceSuffix) },
			{ 3, typeof(UIAttributeMoving) },
			{ 4, typeof(UIAttributeScale) },
			{ 5, typeof(UIAttributeScratching) }
		};
	}

	public static void Init()
	{
		UIAttributeClipping.ID = 0;
		UIAttributeColor.ID = 1;
		UIAttributeForceSuffix.ID = 2;
		UIAttributeMoving.ID = 3;
		UIAttributeScale.ID = 4;
		UIAttributeScratching.ID = 5;
	}
	
}
