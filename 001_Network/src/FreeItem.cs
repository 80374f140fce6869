/*
 * A store item that carries no purchase data: the base receives 0 for both numeric arguments and
 * BadgeType.None. It holds rewarded-video and offerwall settings instead. Every value is set once
 * in the constructor and has a private setter after that. Every instance has NotDefault set to
 * true.
 */
using System.Collections.Generic;

public class FreeItem : StoreItem
{						
	public FreeItem(string _Icon, string _Title, string _Price, string _ItemID, 
	                ItemType _Type,

	                bool _VideoEnabled,
					int _VideoRewardMaxMultiplier, int _VideoRewardMultiplier,
					int _VideoRewardAmount,
	                Dictionary<string, Dictionary<string, string>> _VideoProvedersParameters, 
					string _VideoOfferPriority,

					bool _OfferWallEnabled,
					int _OfferwalMaxReward,
					string _OfferwallPriotity
		) : base(_Icon, _Title, _Price, _ItemID, 0, BadgeType.None, _Type, 0)
	{
		VideoEnabled = _VideoEnabled;
		VideoRewardMaxMultiplier = _VideoRewardMaxMultiplier;
		VideoRewardMultiplier = _VideoRewardMultiplier;
		VideoRewardAmount = _VideoRewardAmount;
		// The dictionary is stored by reference, so later changes the caller makes to it show
		// through this property.
		VideoProviders = _VideoProvedersParameters;
		VideoOfferPriority = _VideoOfferPriority;
		OfferwallPriotity = _OfferwallPriotity;
		OfferWallEnabled = _OfferWallEnabled;
		OfferwalMaxReward = _OfferwalMaxReward;
		// Set for every FreeItem, whatever the arguments.
		NotDefault = true;
	}

	public bool VideoEnabled
	{
		get; private set;
	}

	public int VideoRewardMaxMultiplier
	{
		get; private set;
	}
	
	public int VideoRewardMultiplier
	{
		get; private set;
	}
	
	public int VideoRewardAmount
	{
		get; private set;
	}

	public Dictionary<string, Dictionary<string, string>> VideoProviders
	{
		get; private set;
	}

	public string VideoOfferPriority
	{
		get; private set;
	}

	public string OfferwallPriotity
	{
		get; private set;
	}

	public bool OfferWallEnabled
	{
		get; private set;
	}

	public int OfferwalMaxReward
	{
		get; private set;
	}
}
