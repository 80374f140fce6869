/*
 * Sends CLAIMWEEKLYTN with an ID, resent, with no callbacks or request ID.
 */
namespace Network.Packets
{
	public class ClaimWeeklyTournamentReward : Packet
	{
		public ClaimWeeklyTournamentReward ( ulong _QuestId )
		: base ("CLAIMWEEKLYTN -t{0}".F(_QuestId), true)
		{}
	}
}
