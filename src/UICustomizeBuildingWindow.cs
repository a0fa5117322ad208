using System;
using Assets.Scripts.Characters;

/// <summary>
/// Window for choosing the look of a building or a pet, or for previewing one before buying it.
/// It closes Accepted when the choice is taken.
/// </summary>
public class UICustomizeBuildingWindow : UIPopupWindow
{
	/// <summary>
	/// Offers the looks of the building (skinOptions, or all of them when null), with selectedSkin
	/// chosen at first.
	/// </summary>
	public void OpenForBuildingsChoose(Building building, Action<PopupCallbackParameters> callback, bool freeCustomization, string questId,
		BuildingSkinOption selectedSkin, BuildingSkinOption[] skinOptions = null, SourceParameters? sourceParams = null)
	{
		OpenPopup(callback);
	}

	public void OpenAnimalChoose(AnimalSkinCollectionElement pet, Action<PopupCallbackParameters> callback, bool freeCustomization, string questId,
		AnimalSkinCollectionElement selectedSkin)
	{
		OpenPopup(callback);
	}

	public void OpenAnimalPurchase(Action<PopupCallbackParameters> callback, AnimalSkinCollectionElement selectedSkin, bool freeCustomization, string questId)
	{
		OpenAnimalChoose(null, callback, freeCustomization, questId, selectedSkin);
	}

	public void OpenForBuildingPurchase(Action<PopupCallbackParameters> callback, BuildingCollectionElementBase lot)
	{
		OpenPopup(callback);
	}
}//EndOfclass
