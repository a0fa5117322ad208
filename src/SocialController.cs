using System.Collections.Generic;

/// <summary>
/// Sharing on social networks: a kind of share is available only when a sharing service offers it;
/// the device's share sheet offers the kinds the social settings give a text and link for.
/// </summary>
public class SocialController : MonoSingleton<SocialController>
{
	public readonly FacebookSocialPlatform.FriendsPlatform FriendsPlatform = new FacebookSocialPlatform.FriendsPlatform();

	public readonly HashSet<SocialShareType> availableShares = new HashSet<SocialShareType>();

	protected override void Init()
	{
		base.Init();
		foreach (var shareParams in ResourceManager.GetSocialSettings().nativeShareParams)
		{
			availableShares.Add(shareParams.type);
		}
	}

	public bool IsShareAvailable(SocialShareType type)
	{
		return availableShares.Contains(type);
	}

	/// <summary>
	/// Opens the device's share sheet with the text and link of that kind of share.
	/// </summary>
	public void ShareNative(SocialShareType type)
	{
		var shareParams = ResourceManager.GetSocialSettings().GetNativeShareParams(type);
		new NativeShare().SetText(shareParams.text).SetUrl(shareParams.GetURI()).Share();
	}
}//EndOfclass
