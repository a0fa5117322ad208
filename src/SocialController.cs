using System.Collections.Generic;

/// <summary>
/// Sharing on social networks: a kind of share is available only when a sharing service offers it
/// (none by default).
/// </summary>
public class SocialController : MonoSingleton<SocialController>
{
	public readonly FacebookSocialPlatform.FriendsPlatform FriendsPlatform = new FacebookSocialPlatform.FriendsPlatform();

	public readonly HashSet<SocialShareType> availableShares = new HashSet<SocialShareType>();

	public bool IsShareAvailable(SocialShareType type)
	{
		return availableShares.Contains(type);
	}
}//EndOfclass
