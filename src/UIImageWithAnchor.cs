using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIImageWithAnchor : MonoBehaviour
{
	public bool ignoreX;

	public bool ignoreY;

	/// <summary>
	/// Sizes the image natively, then offsets it so the sprite pivot lands on the anchor, unless
	/// ignoreX or ignoreY keep the current axis.
	/// </summary>
	public void SetSprite(Sprite sprite)
	{
		Image component = GetComponent<Image>();
		component.sprite = sprite;
		component.SetNativeSize();
		RectTransform rectTransform = base.transform as RectTransform;
		// Converts pivot pixels to UI units. At 100 ppu a pivot x of 50 with positive x scale
		// gives an x of -50. At 200 ppu it gives -25.
		float num = 100f / sprite.pixelsPerUnit;
		// A negative scale mirrors the image, so the sign flips to keep the pivot on the anchor.
		float x = ((!ignoreX) ? ((0f - Mathf.Sign(rectTransform.localScale.x)) * sprite.pivot.x * num) : rectTransform.anchoredPosition.x);
		float y = ((!ignoreY) ? ((0f - Mathf.Sign(rectTransform.localScale.y)) * sprite.pivot.y * num) : rectTransform.anchoredPosition.y);
		rectTransform.anchoredPosition = new Vector2(x, y);
	}
}
