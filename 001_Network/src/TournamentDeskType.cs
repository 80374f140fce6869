/// <summary>
/// The desk type of a poker tournament table as the lobby's table views read it (the values of
/// PokerTournamentDeskType). The shootout desks start at NoneShootout: a desk of type t is shootout
/// round t - 2 (PokerTableLoader.PlayShootoutTournament); the types before it are watched from the
/// lobby, not joined.
/// </summary>
public enum TournamentDeskType : int
{
	Regular = 0,
	Private = 1,
	Sitngo = 2,
	/// <summary>The first shootout type (round 1): below it no shootout.</summary>
	NoneShootout = 3,
	ShootoutRound1 = 3,
	ShootoutRound2 = 4,
	ShootoutRound3 = 5,
	NewbieWithBots = 9,
}
