namespace FacebookSocialPlatform
{
	/// <summary>
	/// A Facebook friend of the signed-in player who plays the game.
	/// </summary>
	public class FBFriend
	{
		public string FriendId { get; private set; }

		public FBFriend(string friendId)
		{
			FriendId = friendId;
		}
	}
}
