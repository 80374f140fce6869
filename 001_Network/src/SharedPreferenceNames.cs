using System.Linq;
using System.Xml.Linq;

/// <summary>
/// The names of the preference stores that the game's sibling apps share with this one (the login
/// and settings of MutualPlayerPrefs), from &lt;SHARED_PREFERENCE_NAMES&gt;&lt;NAME VALUE=".."/&gt;..
/// of the PROJECT file. Missing gives no names: nothing is shared.
/// </summary>
public class SharedPreferenceNames
{
	#region Properties
	public string[] Names { get; private set; }
	#endregion

	public SharedPreferenceNames()
		: this(null)
	{
	}

	public SharedPreferenceNames(XElement _Names)
	{
		Names = _Names.SelectElements("NAME")
			.Select(_Name => _Name.GetStrAttr("VALUE", string.Empty).Trim())
			.Where(_Name => _Name.Length > 0)
			.ToArray();
	}
}
