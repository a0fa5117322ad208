using System;
using Assets.Scripts.Characters;

/// <summary>
/// Window for choosing the look of a building or a pet, or for previewing one before buying it.
/// It closes Accepted when the choice is taken.
/// </summary>
public class UICustomizeBuildingWindow : UIPopupWindow
{
	public Building Building { get; private set; }
	public BuildingSkinOption SelectedBuildingSkin { get; private set; }
	public BuildingSkinOption[] BuildingSkinOptions { get; private set; }
	public BuildingCollectionElementBase BuildingLot { get; private set; }
	public AnimalSkinCollectionElement Pet { get; private set; }
	public AnimalSkinCollectionElement SelectedPetSkin { get; private set; }
	public bool FreeCustomization { get; private set; }
	public string QuestId { get; private set; }
	public SourceParameters? SourceParams { get; private set; }

	/// <summary>
	/// Offers the looks of the building (skinOptions, or all of them when null), with selectedSkin
	/// chosen at first.
	/// </summary>
	public void OpenForBuildingsChoose(Building building, Action<PopupCallbackParameters> callback, bool freeCustomization, string questId,
		BuildingSkinOption selectedSkin, BuildingSkinOption[] skinOptions = null, SourceParameters? sourceParams = null)
	{
		Clear();
		Building = building;
		FreeCustomization = freeCustomization;
		QuestId = questId;
		SelectedBuildingSkin = selectedSkin;
		BuildingSkinOptions = skinOptions;
		SourceParams = sourceParams;
		OpenPopup(callback);
	}

	public void OpenAnimalChoose(AnimalSkinCollectionElement pet, Action<PopupCallbackParameters> callback, bool freeCustomization, string questId,
		AnimalSkinCollectionElement selectedSkin)
	{
		Clear();
		Pet = pet;
		FreeCustomization = freeCustomization;
		QuestId = questId;
		SelectedPetSkin = selectedSkin;
		OpenPopup(callback);
	}

	public void OpenAnimalPurchase(Action<PopupCallbackParameters> callback, AnimalSkinCollectionElement selectedSkin, bool freeCustomization, string questId)
	{
		OpenAnimalChoose(null, callback, freeCustomization, questId, selectedSkin);
	}

	public void OpenForBuildingPurchase(Action<PopupCallbackParameters> callback, BuildingCollectionElementBase lot)
	{
		Clear();
		BuildingLot = lot;
		OpenPopup(callback);
	}

	private void Clear()
	{
		Building = null;
		SelectedBuildingSkin = null;
		BuildingSkinOptions = null;
		BuildingLot = null;
		Pet = null;
		SelectedPetSkin = null;
		FreeCustomization = false;
		QuestId = null;
		SourceParams = null;
	}
}//EndOfclass
