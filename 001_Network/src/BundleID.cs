using System.Xml.Linq;

/// <summary>
/// The application's identity in the PROJECT settings: its id (e.g. "com.casino.client") and the
/// name shown for it, which AppConfig.LOCALIZED_TITLE_NAME falls back to. Read from
/// &lt;BUNDLE_ID ID=".." DISPLAY_NAME=".."/&gt;; a missing element or attribute gives "".
/// </summary>
public class BundleID
{
	#region Properties
	public string ID { get; private set; }
	public string DisplayName { get; private set; }
	#endregion

	public BundleID()
		: this(null)
	{
	}

	public BundleID(XElement _BundleID)
	{
		ID = _BundleID.GetStrAttr("ID", string.Empty);
		DisplayName = _BundleID.GetStrAttr("DISPLAY_NAME", string.Empty);
	}

	public override string ToString()
	{
		return ID;
	}
}
