using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which tabs of the journal are open to the player, and the historical photos it collects.
/// </summary>
public class JournalSettings : ScriptableObject
{
	/// <summary>
	/// A historical photo: its id and the number of fragments it is cut into.
	/// </summary>
	[Serializable]
	public class PhotoInfo
	{
		public string id;
		public int fragments;
	}

	public bool friendsTabEnabled;
	public bool shopTabEnabled;
	public List<PhotoInfo> historicalPhotos = new List<PhotoInfo>();

	public bool IsFriendsTabEnabled()
	{
		return friendsTabEnabled;
	}

	public bool IsShopTabEnabled()
	{
		return shopTabEnabled;
	}
}//EndOfclass
