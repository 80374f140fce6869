using System.Text;

/// <summary>
/// Helpers on UISuffix: the file name form of a suffix combination.
/// </summary>
public static class ExtensionUISuffix
{
	#region Public

	/// <summary>The flags in file name order.</summary>
	public static readonly UISuffix[] Order = new UISuffix[] { UISuffix.HD, UISuffix.Retina, UISuffix.VIP };

	/// <summary>
	/// The suffix as it ends a resource name: empty for None, otherwise the separator followed by
	/// the set flags in lower case joined by '_', e.g. HD|VIP with "@" gives "@hd_vip".
	/// </summary>
	public static string ToFilenameSuffix(this UISuffix _Suffix, string _Separator)
	{
		if (_Suffix == UISuffix.None)
			return string.Empty;
		StringBuilder builder = new StringBuilder(_Separator ?? string.Empty);
		bool first = true;
		foreach (UISuffix flag in Order)
		{
			if ((_Suffix & flag) == 0)
				continue;
			if (!first)
				builder.Append('_');
			builder.Append(FlagName(flag));
			first = false;
		}
		return builder.ToString();
	}

	/// <summary>The suffix contains every flag of _Flags.</summary>
	public static bool Has(this UISuffix _Suffix, UISuffix _Flags)
	{
		return (_Suffix & _Flags) == _Flags;
	}

	#endregion

	#region Private

	private static string FlagName(UISuffix _Flag)
	{
		switch (_Flag)
		{
			case UISuffix.HD: return "hd";
			case UISuffix.Retina: return "qd";
			case UISuffix.VIP: return "vip";
			default: return _Flag.ToString().ToLowerInvariant();
		}
	}

	#endregion
}
