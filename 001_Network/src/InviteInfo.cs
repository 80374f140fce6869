using System.Xml.Linq;

/// <summary>
/// One invite offer of the "invite friends" dialog (InviteManager.LoadInviteInfo): the reward
/// for inviting friends, the redeem code that the invitation carries (SMS, e-mail or social
/// network), and how many of the invited friends already joined out of Max.
/// <code>&lt;INVITE NAME="chips" DESCR="1 000 000" TEXT="..." ICON="invite_chips" REDEEM="AB12CD" PROGRESS="2" MAX="5"/&gt;</code>
/// </summary>
public class InviteInfo
{
	#region Properties

	public string Name { get; set; }

	/// <summary>Short description, shown in the title (e.g. the reward).</summary>
	public string Descr { get; set; }

	/// <summary>Longer text beside the icon.</summary>
	public string Text { get; set; }

	/// <summary>Style name of the icon.</summary>
	public string Icon { get; set; }

	/// <summary>The icon's style (UIStyle.none when the skin has none).</summary>
	public UIStyle IconStyle
	{
		get { return string.IsNullOrEmpty(Icon) ? UIStyle.none : UIRender.GetStyle(Icon); }
	}

	/// <summary>The code the invitation sends; the friend enters it with REDEEM.</summary>
	public string Redeem { get; set; }

	/// <summary>Friends that joined.</summary>
	public int Progress { get; set; }

	/// <summary>Friends that give the whole reward.</summary>
	public int Max { get; set; }

	#endregion

	#region Constructors

	public InviteInfo()
	{
		Name = string.Empty;
		Descr = string.Empty;
		Text = string.Empty;
		Icon = string.Empty;
		Redeem = string.Empty;
	}

	public InviteInfo(XElement _Node) : this()
	{
		if (_Node == null)
			return;
		Name = _Node.GetStrAttr("NAME", string.Empty);
		Descr = _Node.GetStrAttr("DESCR", string.Empty);
		Text = _Node.GetStrAttr("TEXT", string.Empty);
		Icon = _Node.GetStrAttr("ICON", string.Empty);
		Redeem = _Node.GetStrAttr("REDEEM", string.Empty);
		Progress = _Node.GetIntAttr("PROGRESS", 0);
		Max = _Node.GetIntAttr("MAX", 0);
	}

	#endregion

	public override string ToString()
	{
		return string.Format("{0} ({1}/{2}, code {3})", Name, Progress, Max, Redeem);
	}
}
