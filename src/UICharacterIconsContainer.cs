using UnityEngine;

/// <summary>
/// Holds the icons drawn over the garden's characters; the main screen hides iconsRoot during cut scenes.
/// </summary>
public class UICharacterIconsContainer : MonoBehaviour
{
	public Transform iconsRoot;
}//EndOfclass
