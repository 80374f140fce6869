using System;
using System.Xml.Linq;

/// <summary>
/// The daily-bonus marathon: a row of daily prizes, of which the player may claim the current one
/// once it is available. Sent as MARATHON in the login reply and as DAILY_BONUS in the replies of
/// SEEDAILYBONUS and CLAIMDAILYBONUS, in the same shape:
/// <code>
/// &lt;MARATHON LEVEL="2" TIME_LEFT="0" MODIFIER="2" MODIFIER_EXPIRES="1735689600" AUTO_SHOW="1"&gt;
///   &lt;PRIZE LEVEL="1" .../&gt; ... (MarathonPrize)
/// &lt;/MARATHON&gt;
/// </code>
/// LEVEL is the day whose prize is claimed next (from 1), TIME_LEFT the seconds until it can be
/// claimed (0: now), MODIFIER the multiplier of the bonus until MODIFIER_EXPIRES (Unix seconds),
/// AUTO_SHOW whether the lobby opens the marathon by itself when a prize is available.
/// </summary>
public class MarathonInfo
{
	/// <summary>
	/// True while the marathon dialog is open (set by UIMarathon).
	/// </summary>
	public static bool IsShown;
	/// <summary>
	/// Set once the player has sat at a table in this run.
	/// </summary>
	public static bool WasGame;

	public MarathonPrize[] Prizes = new MarathonPrize[0];
	public int Level;
	public float BonusModifier = 1f;
	public DateTime BonusExpirationTime;

	private DateTime m_AvailableTime;
	private bool m_AutoShow;

	public MarathonInfo()
	{
	}

	/// <summary>
	/// A null element is a malformed response and throws. An empty element gives no prizes.
	/// </summary>
	public MarathonInfo(XElement _Marathon)
	{
		if (_Marathon == null)
		{
			throw new Exception("Error in XML-response format: Node DAILY_BONUS not found");
		}
		Prizes = MarathonPrize.ParseAll(_Marathon.SelectElements("PRIZE"));
		Level = _Marathon.GetIntAttr("LEVEL", Prizes.Length > 0 ? Prizes[0].Level : 0);
		// The wait is stored as an absolute time so TimeBeforeAvailable counts down when read later.
		m_AvailableTime = DateTime.Now.AddSeconds(_Marathon.GetDoubleAttr("TIME_LEFT", 0));
		BonusModifier = _Marathon.GetFloatAttr("MODIFIER", 1f);
		BonusExpirationTime = _Marathon.GetDateTimeAttr("MODIFIER_EXPIRES", DateTime.MinValue);
		m_AutoShow = _Marathon.GetBoolAttr("AUTO_SHOW", true);
	}

	/// <summary>
	/// The index in Prizes of the prize claimed next: the one of day Level, else the last one
	/// below it, else 0.
	/// </summary>
	public int CurrentLevelPrizeIndex
	{
		get
		{
			int index = 0;
			for (int i = 0; i < Prizes.Length; i++)
			{
				if (Prizes[i].Level <= Level)
					index = i;
			}
			return index;
		}
	}

	/// <summary>
	/// Zero once the prize can be claimed, never negative.
	/// </summary>
	public TimeSpan TimeBeforeAvailable
	{
		get
		{
			TimeSpan left = m_AvailableTime - DateTime.Now;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}
	}

	public bool IsPrizeAvailable
	{
		get { return Prizes.Length > 0 && TimeBeforeAvailable <= TimeSpan.Zero; }
	}

	/// <summary>
	/// The lobby opens the marathon by itself when a prize waits, the server allows it and the
	/// dialog is not open already.
	/// </summary>
	public bool ShowAutomatically
	{
		get { return m_AutoShow && IsPrizeAvailable && !IsShown; }
	}

	/// <summary>
	/// The multiplier sticker shows while a modifier above 1 has not expired.
	/// </summary>
	public bool ShowSticker
	{
		get { return BonusModifier > 1f && BonusExpirationTime > DateTime.Now; }
	}
}
