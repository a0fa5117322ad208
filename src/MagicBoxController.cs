/*
 * Holds five public lists that callers fill and read directly. Each lookup scans one list with
 * List.Find and returns the first element whose Id equals the argument, or the type's default when
 * none matches.
 */
using System.Collections.Generic;
using Assets.Scripts.Characters;

/// <summary>
/// The catalogue of the collection: pets, character and pet skins, plantations and shop lots.
/// </summary>
public class MagicBoxController
{
	public List<AnimalCollectionElement> Pets = new List<AnimalCollectionElement>();
	public List<AnimalSkinCollectionElement> CharacterSkins = new List<AnimalSkinCollectionElement>();
	public List<AnimalSkinCollectionElement> PetSkins = new List<AnimalSkinCollectionElement>();
	public List<PlantElement> Plants = new List<PlantElement>();
	public List<ShopElement> ShopElements = new List<ShopElement>();

	public AnimalCollectionElement GetPetAnimalByName(string name)
	{
		// The name argument is compared with Id using exact, case-sensitive string equality.
		return Pets.Find(x => x.Id == name);
	}

	public AnimalSkinCollectionElement GetCharacterSkinById(string id)
	{
		return CharacterSkins.Find(x => x.Id == id);
	}

	public AnimalSkinCollectionElement GetPetSkinById(string id)
	{
		return PetSkins.Find(x => x.Id == id);
	}

	public PlantElement GetPlantElementByName(string name)
	{
		// Plants are also looked up by Id, despite the name parameter.
		return Plants.Find(x => x.Id == name);
	}

	public ShopElement GetShopElementById(string id)
	{
		return ShopElements.Find(x => x.Id == id);
	}
}//EndOfclass
