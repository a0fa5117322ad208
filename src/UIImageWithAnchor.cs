/*
 * Puts a sprite on the sibling Image at native size, then moves the RectTransform so the sprite's
 * pivot lands on the anchor. Either axis can be left where it is.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIImageWithAnchor : MonoBehaviour
{
	public bool ignoreX;

	public bool ignoreY;

	public void SetSprite(Sprite sprite)
	{
		Image image = GetComponent<Image>();
		image.sprite = sprite;
		image.SetNativeSize();
		RectTransform rectTransform = transform as RectTransform;
		// Example: pivot.x of 50 at 200 pixels per unit gives 100/200 = 0.5, so anchoredPosition.x
		// becomes -25 at positive scale and +25 when the x scale is negative.
		float unitsPerPixel = UIConstants.REFERENCE_PIXELS_PER_UNIT / sprite.pixelsPerUnit;
		float x = !ignoreX ? -Mathf.Sign(rectTransform.localScale.x) * sprite.pivot.x * unitsPerPixel : rectTransform.anchoredPosition.x;
		float y = !ignoreY ? -Mathf.Sign(rectTransform.localScale.y) * sprite.pivot.y * unitsPerPixel : rectTransform.anchoredPosition.y;
		rectTransform.anchoredPosition = new Vector2(x, y);
	}
}
