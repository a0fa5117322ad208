using UnityEngine;

/// <summary>
/// Holds the icons drawn over the garden's buildings.
/// </summary>
public class UIBuildingIconsContainer : MonoBehaviour
{
}//EndOfclass
