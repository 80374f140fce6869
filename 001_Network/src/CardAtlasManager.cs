using UnityEngine;

/// <summary>
/// The runtime atlas of the 3D playing cards' faces (Card.CardSprite): kept apart from the UI's
/// AtlasManager so the card faces stay packed together while tables are open.
/// </summary>
public class CardAtlasManager : AbstractAtlasManager
{
	/// <summary>
	/// The static constructor creates the singleton object, and Awake then records it as instance.
	/// </summary>
	static CardAtlasManager()
	{
		PluginUtility.CreateSinglton<CardAtlasManager>();
	}

	public static CardAtlasManager instance { get; set; }

	void Awake()
	{
		instance = this;
	}
}
