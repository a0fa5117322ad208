using Assets.Scripts.Core;

/// <summary>
/// A character of the garden; the skin it wears is kept in the save.
/// </summary>
public class Character
{
	public string Name { get; private set; }

	public Character(string name)
	{
		Name = name;
	}

	public void SetCharacterSkin(string skinId)
	{
		StorageController.Instance.SavesData.Characters[Name] = skinId;
	}
}//EndOfclass
