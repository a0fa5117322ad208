using UnityEngine;

/// <summary>
/// The button of the level HUD that opens the booster panel.
/// </summary>
public class BoostersButton : MonoBehaviour
{
}//EndOfclass
