using UnityEngine;

/// <summary>
/// The garden's plantations, unlocked from the magic box.
/// </summary>
public class PlantationController
{
	public void UnlockPlantation(PlantElement plant)
	{
		if (plant == null)
		{
			Debug.LogError("UnlockPlantation: no such plantation");
			return;
		}
		plant.Locked = false;
	}
}//EndOfclass
