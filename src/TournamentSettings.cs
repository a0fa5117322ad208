using UnityEngine;

/// <summary>
/// When match-3 tournaments are open to the player.
/// </summary>
public class TournamentSettings : ScriptableObject
{
	public bool disableTournaments;
	public int minM3LevelForTournaments;
}
