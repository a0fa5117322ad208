/// <summary>
/// Rewarded videos: whether one was watched for lives before the current level.
/// </summary>
public class AdsController
{
	public bool AdViewForLivesBeforeLevel;
}
