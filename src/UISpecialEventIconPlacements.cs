using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anchors on the main screen where special-event icons are placed, one for each UISpecialEventIconAnchor;
/// an anchor shows only while it holds an active icon.
/// </summary>
public class UISpecialEventIconPlacements : MonoBehaviour
{
	[SerializeField]
	private Transform[] _placements = new Transform[0];

	private readonly Dictionary<IconPart, UISpecialEventIcon> _icons = new Dictionary<IconPart, UISpecialEventIcon>();

	/// <summary>
	/// Puts up the icon of each event that shows one at its part's anchor, takes down those of events that
	/// no longer do, and refreshes the texts.
	/// </summary>
	public void UpdateIcons()
	{
		var events = GameController.HasInstance ? GameController.Instance.SpecialEvents : null;
		foreach (var part in events != null ? events.GetParts<IconPart>() : new IconPart[0])
		{
			UISpecialEventIcon prefab = part.GetIconPrefab();
			UISpecialEventIcon icon;
			_icons.TryGetValue(part, out icon);
			if (prefab == null && icon != null)
			{
				icon.gameObject.SetActive(false);
				Destroy(icon.gameObject);
				_icons.Remove(part);
			}
			else if (prefab != null && icon == null)
			{
				icon = Instantiate(prefab, _placements[(int)part.GetAnchor()]);
				icon.name = part.EventItem.id;
				icon.Init(part);
				_icons[part] = icon;
			}
			else if (icon != null)
			{
				icon.UpdateView();
			}
		}
		foreach (var placement in _placements)
		{
			bool hasIcon = false;
			foreach (Transform icon in placement)
				hasIcon |= icon.gameObject.activeSelf;
			placement.gameObject.SetActive(hasIcon);
		}
	}
}//EndOfclass
