/// <summary>
/// Where an invitation of friends was started from.
/// </summary>
public enum InvitationType
{
	MainScene
}
