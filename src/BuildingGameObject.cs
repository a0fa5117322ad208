using UnityEngine;

/// <summary>
/// A building's object in the garden scene, linked by name to the building of the config.
/// </summary>
public class BuildingGameObject : MonoBehaviour
{
	public string buildingName;
}//EndOfclass
