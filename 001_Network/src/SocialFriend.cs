/// <summary>
/// A friend of the player in a social network, as its friend list gives him: the network's own
/// ID, the name and the picture shown in the invite lists.
/// </summary>
public class SocialFriend
{
	public string ID = string.Empty;
	public string Name = string.Empty;
	public string PictureUrl = string.Empty;

	public SocialFriend()
	{
	}

	public SocialFriend(string _ID, string _Name, string _PictureUrl)
	{
		this.ID = _ID ?? string.Empty;
		this.Name = _Name ?? string.Empty;
		this.PictureUrl = _PictureUrl ?? string.Empty;
	}

	public override string ToString()
	{
		return string.Format("{0} ({1})", this.Name, this.ID);
	}
}
