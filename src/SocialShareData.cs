/// <summary>
/// What a reward lets the player share: the kind of share and the object shared.
/// </summary>
public class SocialShareData
{
	public static readonly SocialShareData NOT_SHAREABLE = new SocialShareData(null, null);

	public SocialShareType? ShareType { get; private set; }
	public string ObjectId { get; private set; }

	public SocialShareData(SocialShareType? shareType, string objectId)
	{
		ShareType = shareType;
		ObjectId = objectId;
	}
}
