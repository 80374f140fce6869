using System.Xml.Linq;

/// <summary>
/// The PlayStation Network sign-in settings of the PROJECT file: the client id that the PSN login
/// (LOGINPSN -s) names. Read from &lt;PSN_SETTINGS CLIENT_ID=".."/&gt;; missing gives "", which
/// means the app has no PSN sign-in.
/// </summary>
public class PSNSettings
{
	#region Properties
	public string ClientId { get; private set; }

	public bool IsSupported
	{
		get { return !string.IsNullOrEmpty(ClientId); }
	}
	#endregion

	public PSNSettings()
		: this(null)
	{
	}

	public PSNSettings(XElement _Settings)
	{
		ClientId = _Settings.GetStrAttr("CLIENT_ID", string.Empty);
	}
}
