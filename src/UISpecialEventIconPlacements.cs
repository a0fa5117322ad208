using UnityEngine;

/// <summary>
/// Anchors on the main screen where special-event icons are placed; an anchor shows only while it
/// holds an active icon.
/// </summary>
public class UISpecialEventIconPlacements : MonoBehaviour
{
	[SerializeField]
	private Transform[] _placements = new Transform[0];

	public void UpdateIcons()
	{
		foreach (var placement in _placements)
		{
			bool hasIcon = false;
			foreach (Transform icon in placement)
				hasIcon |= icon.gameObject.activeSelf;
			placement.gameObject.SetActive(hasIcon);
		}
	}
}//EndOfclass
