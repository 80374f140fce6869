/*
 * Tracks, per account in player prefs, a session counter and a shown flag for the social login
 * reward. Init must run first to load the cached values. CanShow combines these values with the
 * remote config, a Facebook account and the registration bonus flag.
 */
using UnityEngine;

public class SocialLoginRewardInfo
{
	/// <summary>
	/// Each key joins a fixed prefix with the account ID, so every account keeps its own counter
	/// and flag.
	/// </summary>
	private string SESSION_COUNT { get { return Utility.CombineKey("SOCIAL_LOGIN_REWARD_SESSION_COUNT", Account.instance.ID.ToString()); } }
	private string SHOWN { get { return Utility.CombineKey("SOCIAL_LOGIN_REWARD_SHOWN", Account.instance.ID.ToString()); } }

	public bool CanShow 
	{
		get
		{
			// The reward becomes eligible from the second counted session onward.
			return !IsShown
				&& RemoteConfig.SocialLoginRewardEnabled
					&& SocialManager.Instance != null
						&& SocialManager.Instance.AccountType == AccountType.Facebook
						&& Account.instance.HasFbRegBonus
						&& SessionCount >= 2;
		}
	}
	
	public SocialLoginRewardInfo()
	{
	}

	private int SessionCount
	{
		get
		{
			return m_SessionCount;
		}
		set
		{
			// Each setter persists the value to prefs and then updates the cache.
			PlayerPrefsController.SetInt(SESSION_COUNT, value);
			m_SessionCount = value;
		}
	}
	
	private bool IsShown
	{
		get
		{
			return m_Shown;
		}
		set
		{
			PlayerPrefsController.SetInt(SHOWN, value ? 1 : 0);
			m_Shown = value;
		}
	}

	public void Init()
	{
		m_SessionCount = PlayerPrefsController.GetInt(SESSION_COUNT, 0);
		m_Shown = PlayerPrefsController.GetInt(SHOWN, 0) == 1;
	}

	public void IncreaseLoginCounter()
	{
		// Counting stops once the reward has been shown or while the feature is disabled. The
		// int.MaxValue check keeps the increment from overflowing.
		if (IsShown)
		{
			return;
		}
		if (!RemoteConfig.SocialLoginRewardEnabled)
		{
			return;
		}
		if (SessionCount < int.MaxValue)
		{
			SessionCount++;
		}
	}

	public void Shown()
	{
		IsShown = true;
	}
	
	private bool m_Shown;
	private int m_SessionCount;
}
