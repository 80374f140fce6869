using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Small shared helpers: text and money formatting, easing curves, time stamps, hashes, player ids,
/// colours and a few engine shortcuts. Several members are extension methods as well, because some
/// callers write them as "text".StringFormat(..) or amount.ToDisplayCurrencyString(..).
/// </summary>
public static class Utility
{
	#region Constants
	/// <summary>
	/// Single letters for thousands, millions, billions and trillions, in that order.
	/// </summary>
	private static readonly string[] COMPACT_PREFIXES = { "K", "M", "B", "T" };

	private const string CURRENCY_SYMBOL = "$";

	/// <summary>
	/// Separator between the digit groups of a player id as users see it: 12345678 is "12-345-678".
	/// </summary>
	private const char PLAYER_ID_GROUP_SEPARATOR = '-';

	private const string GUEST_NAME_PREFIX = "Guest";

	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private static readonly Regex EMAIL_REGEX = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]{2,}$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

	/// <summary>
	/// Digits, optionally in groups split by '-' or spaces, e.g. "12-345-678", "12 345 678" or "12345678".
	/// </summary>
	private static readonly Regex PLAYER_ID_REGEX = new Regex(@"^\d+([\- ]\d+)*$", RegexOptions.CultureInvariant);

	private static readonly int[] ROMAN_VALUES = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
	private static readonly string[] ROMAN_NUMERALS = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

	/// <summary>
	/// The back easings overshoot by this much (about 10 %), as in Penner's equations.
	/// </summary>
	private const float BACK_OVERSHOOT = 1.70158f;
	#endregion

	#region Fields
	private static NumberFormatInfo m_CurrencyFormatInfo;
	#endregion

	#region Properties
	/// <summary>
	/// Money and counts as the game shows them: "$" before the amount, "," between thousands and no
	/// fraction, so 1234567 gives "$1,234,567" with "C" and "1,234,567" with "N".
	/// </summary>
	public static NumberFormatInfo CurrencyFormatInfo
	{
		get
		{
			if (m_CurrencyFormatInfo == null)
			{
				NumberFormatInfo info = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
				info.CurrencySymbol = CURRENCY_SYMBOL;
				info.CurrencyDecimalDigits = 0;
				info.CurrencyGroupSeparator = ",";
				info.CurrencyDecimalSeparator = ".";
				info.CurrencyPositivePattern = 0;
				info.CurrencyNegativePattern = 1;
				info.NumberDecimalDigits = 0;
				info.NumberGroupSeparator = ",";
				info.NumberDecimalSeparator = ".";
				m_CurrencyFormatInfo = NumberFormatInfo.ReadOnly(info);
			}

			return m_CurrencyFormatInfo;
		}
	}
	#endregion

	#region Text
	/// <summary>
	/// string.Format that does not throw on a bad format: a localized text with broken braces or more
	/// slots than arguments still shows, with each {n} that has an argument filled in.
	/// </summary>
	public static string StringFormat(this string _Format, params object[] _Args)
	{
		if (_Format == null)
		{
			return string.Empty;
		}

		if (_Args == null || _Args.Length == 0)
		{
			return _Format;
		}

		try
		{
			return string.Format(CultureInfo.InvariantCulture, _Format, _Args);
		}
		catch (FormatException)
		{
			Print.LogWarning("Utility.StringFormat: bad format \"" + _Format + "\" for " + _Args.Length + " argument(s)");

			string result = _Format;
			for (int i = 0; i < _Args.Length; i++)
			{
				string value = _Args[i] == null ? string.Empty : Convert.ToString(_Args[i], CultureInfo.InvariantCulture);
				result = result.Replace("{" + i + "}", value);
			}

			return result;
		}
	}

	/// <summary>
	/// A prefs key made per owner, e.g. ("FirstLoginKey", "42") gives "FirstLoginKey_42". No second
	/// separator is added when the key already ends with '_'.
	/// </summary>
	public static string CombineKey(string _Key, string _Suffix)
	{
		string key = _Key ?? string.Empty;
		string suffix = _Suffix ?? string.Empty;

		return key.EndsWith("_", StringComparison.Ordinal) ? key + suffix : key + "_" + suffix;
	}

	/// <summary>
	/// A new array without the null, empty and blank entries; a null array gives an empty one.
	/// </summary>
	public static string[] RemoveEmptyStrings(string[] _Strings)
	{
		if (_Strings == null)
		{
			return new string[0];
		}

		List<string> result = new List<string>(_Strings.Length);
		foreach (string item in _Strings)
		{
			if (!string.IsNullOrEmpty(item) && item.Trim().Length > 0)
			{
				result.Add(item);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// The items of the first array, then those of the second; a null array counts as empty.
	/// </summary>
	public static T[] Concat<T>(T[] _First, T[] _Second)
	{
		int firstLength = _First == null ? 0 : _First.Length;
		int secondLength = _Second == null ? 0 : _Second.Length;

		T[] result = new T[firstLength + secondLength];
		if (firstLength > 0)
		{
			Array.Copy(_First, 0, result, 0, firstLength);
		}
		if (secondLength > 0)
		{
			Array.Copy(_Second, 0, result, firstLength, secondLength);
		}

		return result;
	}

	/// <summary>
	/// Roman numerals, e.g. 4 gives "IV" and 1987 "MCMLXXXVII". Zero and negative numbers have none
	/// and are returned as digits.
	/// </summary>
	public static string ToRoman(int _Number)
	{
		if (_Number <= 0)
		{
			return _Number.ToString(CultureInfo.InvariantCulture);
		}

		StringBuilder result = new StringBuilder();
		int rest = _Number;
		for (int i = 0; i < ROMAN_VALUES.Length; i++)
		{
			while (rest >= ROMAN_VALUES[i])
			{
				result.Append(ROMAN_NUMERALS[i]);
				rest -= ROMAN_VALUES[i];
			}
		}

		return result.ToString();
	}

	/// <summary>
	/// Whether the text has the form name@domain.tld, with no spaces and one '@'.
	/// </summary>
	public static bool IsEmailAddressValid(string _Address)
	{
		return !string.IsNullOrEmpty(_Address) && EMAIL_REGEX.IsMatch(_Address.Trim());
	}

	/// <summary>
	/// Whether a nick the player typed can be sent: some visible text, no control characters, no
	/// '<' or '>' (texts are shown with markup), and not the default guest nick.
	/// </summary>
	public static bool CheckNick(string _Nick)
	{
		if (string.IsNullOrEmpty(_Nick))
		{
			return false;
		}

		string nick = _Nick.Trim();
		if (nick.Length == 0)
		{
			return false;
		}

		foreach (char c in nick)
		{
			if (char.IsControl(c) || c == '<' || c == '>')
			{
				return false;
			}
		}

		return !string.Equals(nick, GetGuestUserName(), StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// The nick a guest of this device plays under: "Guest" and five digits taken from the device id,
	/// so it is the same at every start, e.g. "Guest04817".
	/// </summary>
	public static string GetGuestUserName()
	{
		byte[] hash;
		using (MD5 md5 = MD5.Create())
		{
			hash = md5.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier ?? string.Empty));
		}

		uint number = BitConverter.ToUInt32(hash, 0) % 100000u;
		return GUEST_NAME_PREFIX + number.ToString("D5", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// How long ago, in words, e.g. "5 minutes ago"; the texts are the notification box's.
	/// </summary>
	public static string TimeSpanToWords(TimeSpan _TimeSpan)
	{
		TimeSpan span = _TimeSpan < TimeSpan.Zero ? TimeSpan.Zero : _TimeSpan;

		if (span.TotalDays >= 365.0)
		{
			return StringFormat(Language.Get("NOTIFICATION_BOX_YEARS_AGO"), (int)(span.TotalDays / 365.0));
		}
		if (span.TotalDays >= 30.0)
		{
			return StringFormat(Language.Get("NOTIFICATION_BOX_MONTHS_AGO"), (int)(span.TotalDays / 30.0));
		}
		if (span.Days > 0)
		{
			return StringFormat(Language.Get("NOTIFICATION_BOX_DAYS_AGO"), span.Days);
		}
		if (span.Hours > 0)
		{
			return StringFormat(Language.Get("NOTIFICATION_BOX_HOURS_AGO"), span.Hours);
		}
		if (span.Minutes > 0)
		{
			return StringFormat(Language.Get("NOTIFICATION_BOX_MINUTES_AGO"), span.Minutes);
		}
		if (span.Seconds > 5)
		{
			return StringFormat(Language.Get("NOTIFICATION_BOX_SECONDS_AGO"), span.Seconds);
		}

		return Language.Get("NOTIFICATION_BOX_TIME_NOW");
	}
	#endregion

	#region Money
	/// <summary>
	/// An amount for a label. _IsInt rounds it to whole units; otherwise a fraction shows with two
	/// digits when there is one, and _RemoveFloatZeros drops its trailing zeros (2.50 as 2.5).
	/// _DisplayCent puts the currency sign "$" before the number. _ShortenedM writes a million or
	/// more with a letter, e.g. 1,250,000 as "1.25M". Thousands are split by ",".
	/// </summary>
	public static string ToDisplayCurrencyString(this double _Value, bool _IsInt = false, bool _DisplayCent = false, bool _RemoveFloatZeros = false, bool _ShortenedM = false)
	{
		if (double.IsNaN(_Value) || double.IsInfinity(_Value))
		{
			return string.Empty;
		}

		decimal amount = ToDecimal(Math.Abs(_Value));
		string number;

		if (_ShortenedM && amount >= 1000000m)
		{
			number = ToCompactNumber(amount, 2);
		}
		else if (_IsInt)
		{
			number = Math.Round(amount, MidpointRounding.AwayFromZero).ToString("#,0", CurrencyFormatInfo);
		}
		else
		{
			decimal rounded = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
			if (rounded == decimal.Truncate(rounded))
			{
				number = rounded.ToString("#,0", CurrencyFormatInfo);
			}
			else
			{
				number = rounded.ToString(_RemoveFloatZeros ? "#,0.##" : "#,0.00", CurrencyFormatInfo);
			}
		}

		bool negative = _Value < 0.0 && number.Trim('0', '.', ',').Length > 0;
		return (negative ? "-" : string.Empty) + (_DisplayCent ? CURRENCY_SYMBOL : string.Empty) + number;
	}

	/// <summary>
	/// The same for whole amounts.
	/// </summary>
	public static string ToDisplayCurrencyString(this long _Value, bool _IsInt = false, bool _DisplayCent = false, bool _RemoveFloatZeros = false, bool _ShortenedM = false)
	{
		return ToDisplayCurrencyString((double)_Value, _IsInt, _DisplayCent, _RemoveFloatZeros, _ShortenedM);
	}

	/// <summary>
	/// The first two switches under the names some callers use: allowIntegers is _IsInt and addSign
	/// is _DisplayCent.
	/// </summary>
	public static string ToDisplayCurrencyString(this double _Value, bool allowIntegers, bool addSign)
	{
		return ToDisplayCurrencyString(_Value, allowIntegers, addSign, false, false);
	}

	/// <summary>
	/// A short amount for chips and tight labels: under 1000 as it is, then with K, M, B or T and at
	/// most two decimals, cut rather than rounded, e.g. 1500 gives "1.5K" and 999,999 "999.99K".
	/// </summary>
	public static string CashToCompactString(double _Cash)
	{
		if (double.IsNaN(_Cash) || double.IsInfinity(_Cash))
		{
			return string.Empty;
		}

		string number = ToCompactNumber(ToDecimal(Math.Abs(_Cash)), 0);
		return (_Cash < 0.0 && number != "0" ? "-" : string.Empty) + number;
	}

	/// <summary>
	/// The letters CashToCompactString writes after a number, from thousands up: K, M, B, T.
	/// </summary>
	public static string[] GetCurrentCompactStringPrefixes()
	{
		return (string[])COMPACT_PREFIXES.Clone();
	}

	/// <summary>
	/// Two amounts as "small/big", e.g. blinds 1000 and 2000 give "1K/2K".
	/// </summary>
	public static string TwoBetsString(long _First, long _Second)
	{
		return CashToCompactString(_First) + "/" + CashToCompactString(_Second);
	}
	#endregion

	#region Cards
	/// <summary>
	/// A card as the chat writes it: its value sign and the localized suit, e.g. "K" and the
	/// POKER_CARD_SUITE_CLUBS text. Null gives an empty string.
	/// </summary>
	public static string GetPokerCardLocalizedName(this CardInfo _Card)
	{
		if (_Card == null)
		{
			return string.Empty;
		}

		return _Card.Value.GetShortName() + Language.Get("POKER_CARD_SUITE_" + _Card.Suite.ToString().ToUpperInvariant());
	}

	/// <summary>
	/// The cards' names split by spaces; null gives an empty string.
	/// </summary>
	public static string GetPokerCardLocalizedName(CardInfo[] _Cards)
	{
		if (_Cards == null)
		{
			return string.Empty;
		}

		List<string> names = new List<string>(_Cards.Length);
		foreach (CardInfo card in _Cards)
		{
			if (card != null)
			{
				names.Add(GetPokerCardLocalizedName(card));
			}
		}

		return string.Join(" ", names.ToArray());
	}
	#endregion

	#region Players
	/// <summary>
	/// A player id as users see it, in groups of three digits from the right: "12345678" gives
	/// "12-345-678". Text that is not a number comes back unchanged. ConvertPlayerIdToSerachFormat
	/// and GenerateIDFromQuery turn it back into the id.
	/// </summary>
	public static string GetConvertedUserID(string _ID)
	{
		if (string.IsNullOrEmpty(_ID))
		{
			return string.Empty;
		}

		string digits = _ID.Trim();
		foreach (char c in digits)
		{
			if (c < '0' || c > '9')
			{
				return _ID;
			}
		}

		StringBuilder result = new StringBuilder(digits.Length + digits.Length / 3);
		for (int i = 0; i < digits.Length; i++)
		{
			if (i > 0 && (digits.Length - i) % 3 == 0)
			{
				result.Append(PLAYER_ID_GROUP_SEPARATOR);
			}
			result.Append(digits[i]);
		}

		return result.ToString();
	}

	/// <summary>
	/// Whether a search text is a player id, typed as shown ("12-345-678") or as plain digits.
	/// </summary>
	public static bool StringIsPlayerID(string _Query)
	{
		if (string.IsNullOrEmpty(_Query))
		{
			return false;
		}

		string query = _Query.Trim();
		return PLAYER_ID_REGEX.IsMatch(query) && GenerateIDFromQuery(ConvertPlayerIdToSerachFormat(query)) != 0;
	}

	/// <summary>
	/// The digits of a player id typed as shown: "12-345-678" gives "12345678".
	/// </summary>
	public static string ConvertPlayerIdToSerachFormat(string _Query)
	{
		if (string.IsNullOrEmpty(_Query))
		{
			return string.Empty;
		}

		StringBuilder digits = new StringBuilder(_Query.Length);
		foreach (char c in _Query)
		{
			if (c >= '0' && c <= '9')
			{
				digits.Append(c);
			}
		}

		return digits.ToString();
	}

	/// <summary>
	/// The id a search text in search format stands for; 0 when it is not a number that fits.
	/// </summary>
	public static ulong GenerateIDFromQuery(string _Query)
	{
		ulong id;
		if (string.IsNullOrEmpty(_Query) || !ulong.TryParse(_Query.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out id))
		{
			return 0;
		}

		return id;
	}

	/// <summary>
	/// The players' ids joined with commas, as the -u argument of GIFT and SEARCHUSER takes them,
	/// e.g. "12,34"; null players are skipped and no players give an empty string.
	/// </summary>
	public static string GenerateUsersList(PlayerInfo[] _Players)
	{
		if (_Players == null)
		{
			return string.Empty;
		}

		List<string> ids = new List<string>();
		foreach (PlayerInfo player in _Players)
		{
			if (player != null)
			{
				ids.Add(player.ID.ToString(CultureInfo.InvariantCulture));
			}
		}

		return string.Join(",", ids.ToArray());
	}
	#endregion

	#region Requests
	/// <summary>
	/// Query parameters that describe this client for the game's web services, joined with '&amp;' and
	/// without a leading one: bundle id, version, device model, OS version and device id, plus the
	/// shown language when _AddLanguage is set. Values are URL-escaped.
	/// </summary>
	public static string GetRequestParams(bool _AddLanguage = false)
	{
		List<string> pairs = new List<string>();
		pairs.Add("bundle_id=" + WWW.EscapeURL(HWUtils.getBundleIdentifier()));
		pairs.Add("version=" + WWW.EscapeURL(HWUtils.getBundleVersion()));
		pairs.Add("device_model=" + WWW.EscapeURL(SystemInfo.deviceModel));
		pairs.Add("os_version=" + WWW.EscapeURL(HWUtils.getOSVersion()));
		pairs.Add("udid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier));

		if (_AddLanguage)
		{
			pairs.Add("lang=" + WWW.EscapeURL(GetCurrentLanguage()));
		}

		return string.Join("&", pairs.ToArray());
	}

	/// <summary>
	/// A random 32-digit hex text, e.g. to make a URL unique.
	/// </summary>
	public static string RandomHash()
	{
		return Guid.NewGuid().ToString("N");
	}

	/// <summary>
	/// A random number from _Min up to but not including _Max; _Min when the range is empty.
	/// </summary>
	public static long LongRandom(long _Min, long _Max, System.Random _Random)
	{
		if (_Max <= _Min)
		{
			return _Min;
		}

		System.Random random = _Random ?? new System.Random();
		ulong range = (ulong)(_Max - _Min);
		// Values at or above the last whole multiple of range are drawn again, so every result is
		// equally likely.
		ulong limit = ulong.MaxValue - ulong.MaxValue % range;
		byte[] buffer = new byte[8];
		ulong value;
		do
		{
			random.NextBytes(buffer);
			value = BitConverter.ToUInt64(buffer, 0);
		}
		while (value >= limit);

		return (long)((ulong)_Min + value % range);
	}
	#endregion

	#region Time
	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static ulong GetUnixTimeStamp()
	{
		return (ulong)((DateTime.UtcNow - UNIX_EPOCH).Ticks / TimeSpan.TicksPerSecond);
	}

	/// <summary>
	/// Milliseconds since 1970-01-01 UTC, the unit of the server's clock.
	/// </summary>
	public static long GetUnixMilliTimeStamp()
	{
		return (DateTime.UtcNow - UNIX_EPOCH).Ticks / TimeSpan.TicksPerMillisecond;
	}

	/// <summary>
	/// Ticks (100 ns) since 1970-01-01 UTC.
	/// </summary>
	public static long GetUnixTicksTimeStamp()
	{
		return (DateTime.UtcNow - UNIX_EPOCH).Ticks;
	}
	#endregion

	#region Hashes
	/// <summary>
	/// The MD5 of the text's UTF-8 bytes as 32 lower-case hex digits.
	/// </summary>
	public static string GetMD5Hash(string _Text)
	{
		return GetMD5Hash(Encoding.UTF8.GetBytes(_Text ?? string.Empty));
	}

	/// <summary>
	/// The MD5 of the bytes as 32 lower-case hex digits.
	/// </summary>
	public static string GetMD5Hash(byte[] _Data)
	{
		byte[] hash;
		using (MD5 md5 = MD5.Create())
		{
			hash = md5.ComputeHash(_Data ?? new byte[0]);
		}

		StringBuilder result = new StringBuilder(hash.Length * 2);
		foreach (byte b in hash)
		{
			result.Append(b.ToString("x2", CultureInfo.InvariantCulture));
		}

		return result.ToString();
	}
	#endregion

	#region Easing
	/// <summary>
	/// Quadratic ease out from _Start to _End; _Time is clamped to 0..1.
	/// </summary>
	public static float EaseOutQuadFunc(float _Start, float _End, float _Time)
	{
		float t = Mathf.Clamp01(_Time);
		return _Start + (_End - _Start) * t * (2f - t);
	}

	/// <summary>
	/// Quadratic ease in from _Start to _End; _Time is clamped to 0..1.
	/// </summary>
	public static float EaseInQuadFunc(float _Start, float _End, float _Time)
	{
		float t = Mathf.Clamp01(_Time);
		return _Start + (_End - _Start) * t * t;
	}

	/// <summary>
	/// Circular ease out from _Start to _End; _Time is clamped to 0..1.
	/// </summary>
	public static float EaseOutCircFunc(float _Start, float _End, float _Time)
	{
		float t = Mathf.Clamp01(_Time) - 1f;
		return _Start + (_End - _Start) * Mathf.Sqrt(1f - t * t);
	}

	/// <summary>
	/// A spring that passes _End, swings back and settles on it at _Time 1. _Frequency is the number
	/// of swings over the run and _Damping how fast they die out; e.g. (0, 1, t, 1, 5) overshoots to
	/// about 1.04 at t = 0.5. _Time is clamped to 0..1.
	/// </summary>
	public static float EaseOutSpring(float _Start, float _End, float _Time, float _Frequency, float _Damping)
	{
		float t = Mathf.Clamp01(_Time);
		float swing = (1f - t) * (float)Math.Exp(-_Damping * t) * Mathf.Cos(2f * Mathf.PI * _Frequency * t);
		return _Start + (_End - _Start) * (1f - swing);
	}

	/// <summary>
	/// Ease out that overshoots _To a little and comes back (a UIPopupButton.OffsetCurve).
	/// </summary>
	public static Vector2 EaseOutBack(Vector2 _From, Vector2 _To, float _Time)
	{
		float t = Mathf.Clamp01(_Time) - 1f;
		float phase = t * t * ((BACK_OVERSHOOT + 1f) * t + BACK_OVERSHOOT) + 1f;
		return new Vector2(_From.x + (_To.x - _From.x) * phase, _From.y + (_To.y - _From.y) * phase);
	}

	/// <summary>
	/// Ease in and out that pulls back before _From and overshoots _To (a UIPopupButton.OffsetCurve).
	/// </summary>
	public static Vector2 EaseInOutBack(Vector2 _From, Vector2 _To, float _Time)
	{
		float s = BACK_OVERSHOOT * 1.525f;
		float t = Mathf.Clamp01(_Time) * 2f;
		float phase;
		if (t < 1f)
		{
			phase = 0.5f * (t * t * ((s + 1f) * t - s));
		}
		else
		{
			t -= 2f;
			phase = 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
		}

		return new Vector2(_From.x + (_To.x - _From.x) * phase, _From.y + (_To.y - _From.y) * phase);
	}
	#endregion

	#region Colours
	/// <summary>
	/// A colour from 0..255 channels, e.g. (108, 164, 73).
	/// </summary>
	public static Color CreateColor(int _R, int _G, int _B, int _A = 255)
	{
		return new Color32(ToByte(_R), ToByte(_G), ToByte(_B), ToByte(_A));
	}

	/// <summary>
	/// A colour from "#RRGGBBAA" or "#RRGGBB" (opaque), with or without '#'. Hex digits past the
	/// eighth are ignored; text that does not parse gives white and a warning.
	/// </summary>
	public static Color Str2Color(string _Text)
	{
		string hex = (_Text ?? string.Empty).Trim().TrimStart('#');
		if (hex.Length > 8)
		{
			hex = hex.Substring(0, 8);
		}

		uint value;
		if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
		{
			if (hex.Length == 6)
			{
				value = (value << 8) | 0xFFu;
			}

			return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
		}

		Print.LogWarning("Utility.Str2Color: not a colour: \"" + _Text + "\"");
		return Color.white;
	}
	#endregion

	#region Engine
	/// <summary>
	/// A new object named _Name under _Parent (null: at the root), at the parent's origin and on its
	/// layer, with a component T, which is returned.
	/// </summary>
	public static T CreateObject<T>(Transform _Parent, string _Name) where T : Component
	{
		GameObject holder = new GameObject(string.IsNullOrEmpty(_Name) ? typeof(T).Name : _Name);
		if (_Parent != null)
		{
			holder.transform.SetParent(_Parent, false);
			holder.layer = _Parent.gameObject.layer;
		}

		return holder.AddComponent<T>();
	}

	/// <summary>
	/// The rect grown by _Size on each side.
	/// </summary>
	public static Rect ExpandRect(Rect _Rect, float _Size)
	{
		return new Rect(_Rect.x - _Size, _Rect.y - _Size, _Rect.width + 2f * _Size, _Rect.height + 2f * _Size);
	}

	/// <summary>
	/// The world-space box around local bounds moved by _Transform (its 8 corners transformed).
	/// </summary>
	public static Bounds TransformBounds(Bounds _Bounds, Transform _Transform)
	{
		if (_Transform == null)
		{
			return _Bounds;
		}

		Vector3 center = _Bounds.center;
		Vector3 extents = _Bounds.extents;
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = new Vector3(
				center.x + ((i & 1) == 0 ? -extents.x : extents.x),
				center.y + ((i & 2) == 0 ? -extents.y : extents.y),
				center.z + ((i & 4) == 0 ? -extents.z : extents.z));
			Vector3 point = _Transform.TransformPoint(corner);

			min = new Vector3(Mathf.Min(min.x, point.x), Mathf.Min(min.y, point.y), Mathf.Min(min.z, point.z));
			max = new Vector3(Mathf.Max(max.x, point.x), Mathf.Max(max.y, point.y), Mathf.Max(max.z, point.z));
		}

		return new Bounds(
			new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, (min.z + max.z) * 0.5f),
			new Vector3(max.x - min.x, max.y - min.y, max.z - min.z));
	}

	/// <summary>
	/// The bytes a texture of this size and format takes, with its smaller mip levels when _MipMap.
	/// </summary>
	public static int CalculateTexture2DSizeBytes(int _Width, int _Height, bool _MipMap, TextureFormat _Format)
	{
		int bytesPerPixel = GetBytesPerPixel(_Format);
		long total = 0;
		int width = Math.Max(0, _Width);
		int height = Math.Max(0, _Height);

		while (true)
		{
			total += (long)width * height * bytesPerPixel;
			if (!_MipMap || (width <= 1 && height <= 1))
			{
				break;
			}
			width = Math.Max(1, width / 2);
			height = Math.Max(1, height / 2);
		}

		return (int)Math.Min(total, int.MaxValue);
	}

	/// <summary>
	/// The bytes a render texture takes: its colour buffer plus a depth buffer of _DepthBits (16 bits
	/// take 2 bytes a pixel, 24 or 32 bits with stencil 4, 0 none).
	/// </summary>
	public static int CalculateRenderTextureSizeBytes(int _Width, int _Height, RenderTextureFormat _Format, int _DepthBits)
	{
		long pixels = (long)Math.Max(0, _Width) * Math.Max(0, _Height);
		int colorBytes = 4;
		int depthBytes = _DepthBits <= 0 ? 0 : (_DepthBits <= 16 ? 2 : 4);

		return (int)Math.Min(pixels * (colorBytes + depthBytes), int.MaxValue);
	}

	/// <summary>
	/// The bytes of an image file, or null when it cannot be read or is bigger than _MaxSize bytes.
	/// </summary>
	public static byte[] LoadImageFromFile(string _Path, int _MaxSize = int.MaxValue)
	{
		if (string.IsNullOrEmpty(_Path))
		{
			return null;
		}

		try
		{
			FileInfo file = new FileInfo(_Path);
			if (!file.Exists)
			{
				Print.LogWarning("Utility.LoadImageFromFile: no file " + _Path);
				return null;
			}
			if (file.Length > _MaxSize)
			{
				Print.LogWarning("Utility.LoadImageFromFile: " + _Path + " has " + file.Length + " bytes, more than " + _MaxSize);
				return null;
			}

			return File.ReadAllBytes(_Path);
		}
		catch (Exception e)
		{
			Print.LogWarning("Utility.LoadImageFromFile: cannot read " + _Path + ": " + e.Message);
			return null;
		}
	}
	#endregion

	#region Private methods
	private static byte ToByte(int _Value)
	{
		return (byte)Math.Max(0, Math.Min(255, _Value));
	}

	private static int GetBytesPerPixel(TextureFormat _Format)
	{
		switch (_Format)
		{
		case TextureFormat.Alpha8:
			return 1;
		case TextureFormat.ARGB4444:
		case TextureFormat.RGB565:
		case TextureFormat.RGBA4444:
			return 2;
		case TextureFormat.RGB24:
			return 3;
		default:
			return 4;
		}
	}

	private static decimal ToDecimal(double _Value)
	{
		// decimal holds up to about 7.9e28; amounts never come near it.
		return _Value < 7.9e27 ? (decimal)_Value : 7.9e27m;
	}

	/// <summary>
	/// _Amount (not negative) with the letter of its largest power of 1000 at or above
	/// 1000^_MinPower, at most two decimals, cut: 1,250,000 gives "1.25M". Below that power it is
	/// written as it is, with up to two decimals.
	/// </summary>
	private static string ToCompactNumber(decimal _Amount, int _MinPower)
	{
		int power = 0;
		decimal scale = 1m;
		while (power < COMPACT_PREFIXES.Length && _Amount >= scale * 1000m)
		{
			scale *= 1000m;
			power++;
		}

		if (power == 0 || power < _MinPower)
		{
			return (decimal.Truncate(_Amount * 100m) / 100m).ToString("0.##", CultureInfo.InvariantCulture);
		}

		decimal scaled = decimal.Truncate(_Amount / scale * 100m) / 100m;
		return scaled.ToString("0.##", CultureInfo.InvariantCulture) + COMPACT_PREFIXES[power - 1];
	}

	/// <summary>
	/// The shown language, else the device language before one is loaded.
	/// </summary>
	private static string GetCurrentLanguage()
	{
		string current = Language.Current;
		return string.IsNullOrEmpty(current) ? HWUtils.getCurrentLanguage() : current;
	}
	#endregion
}
