/// <summary>
/// A bet that a player placed at a table; each game's bet kind derives from it.
/// </summary>
public class PlayerBetInfo
{
	public ulong PlayerID;
}
