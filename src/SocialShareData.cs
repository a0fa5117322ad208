/// <summary>
/// What a reward lets the player share: the kind of share and the object shared.
/// </summary>
public class SocialShareData
{
	public static readonly SocialShareData NOT_SHAREABLE = new SocialShareData(null, null);

	public SocialShareData(SocialShareType? shareType, string objectId)
	{
	}
}
