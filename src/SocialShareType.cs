/// <summary>
/// What a player can share on social networks.
/// </summary>
public enum SocialShareType
{
	LevelCompleted,
	InviteFriends,
	PetUnlocked,
	PlantUnlocked
}
