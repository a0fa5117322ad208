using UnityEngine;

/// <summary>
/// Which tabs of the journal are open to the player.
/// </summary>
public class JournalSettings : ScriptableObject
{
	public bool friendsTabEnabled;
	public bool shopTabEnabled;

	public bool IsFriendsTabEnabled()
	{
		return friendsTabEnabled;
	}

	public bool IsShopTabEnabled()
	{
		return shopTabEnabled;
	}
}//EndOfclass
