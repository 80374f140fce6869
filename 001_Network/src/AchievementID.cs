/// <summary>
/// Server ids of the achievements the client itself reports to the install trackers
/// (Account: "achievement_" + id, when one is newly achieved). The tree names them but not their
/// numbers; these values are this build's, and the server's catalogue must use the same ids.
/// </summary>
public enum AchievementID
{
	/// <summary>Set a profile picture.</summary>
	PROFILE_PICUTRE = 201,

	/// <summary>Join the game's community in the social network.</summary>
	JOIN_ROULETTE_SOCIAL_COMMUNITY = 202,

	/// <summary>Share the game (a post or a win) once.</summary>
	USE_SHARE = 203,
}
