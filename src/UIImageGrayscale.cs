/*
 * Turns a grayscale look on or off for the sibling Image by setting its material to the
 * UIGrayscale resource or clearing it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIImageGrayscale : MonoBehaviour
{
	public void EnableGrayscale(bool enable)
	{
		Image image = GetComponent<Image>();
		// Null makes the Image fall back to its default UI material.
		image.material = enable ? ResourceManager.GetResource<Material>("UIGrayscale") : null;
	}
}
