/// <summary>
/// The player's pets: unlocking a pet gives it a character in the garden.
/// </summary>
public class MyPetsController
{
	/// <summary>
	/// With silent set the garden is not told (no popups or UI refresh).
	/// </summary>
	public void UnlockPetAndCreateCharacter(AnimalCollectionElement pet, bool silent)
	{
		pet.Locked = false;
		GameController.Instance.Characters.CreateCharacter(pet.Id);
		if (!silent && UIMainController.HasInstance())
		{
			UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs() { eventType = UIEventType.MagicBoxUpdated });
		}
	}

	/// <summary>
	/// Unlocks the pet's default skin and puts it on the pet.
	/// </summary>
	public void UnlockDefaultSkin(AnimalCollectionElement pet)
	{
		var skin = GameController.Instance.MagicBox.GetPetSkinById(pet.DefaultSkinId);
		if (skin != null)
		{
			skin.Locked = false;
		}
		var character = GameController.Instance.Characters.GetCharacterByName(pet.Id);
		if (character != null && !string.IsNullOrEmpty(pet.DefaultSkinId))
		{
			character.SetCharacterSkin(pet.DefaultSkinId);
		}
	}
}//EndOfclass
