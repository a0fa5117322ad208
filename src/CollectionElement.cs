using Assets.Scripts.Core;

/// <summary>
/// An element of the player's collection (pet, skin, plant, shop lot) that starts locked; what is
/// unlocked is kept in the save.
/// </summary>
public abstract class CollectionElement
{
	public string Id;

	private string SaveKey { get { return GetType().Name + ":" + Id; } }

	public bool Locked
	{
		get { return !StorageController.Instance.SavesData.Unlocked.Contains(SaveKey); }
		set
		{
			var unlocked = StorageController.Instance.SavesData.Unlocked;
			if (value)
				unlocked.Remove(SaveKey);
			else if (!unlocked.Contains(SaveKey))
				unlocked.Add(SaveKey);
		}
	}
}//EndOfclass
