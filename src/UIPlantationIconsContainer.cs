using UnityEngine;

/// <summary>
/// Holds the icons drawn over the garden's plantations; the main screen hides iconsRoot during cut scenes.
/// </summary>
public class UIPlantationIconsContainer : MonoBehaviour
{
	public Transform iconsRoot;
}//EndOfclass
