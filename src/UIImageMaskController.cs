using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen-wide mask with a shaped hole, placed at a screen point over the board. The shape can
/// be transposed (flipXY) and mirrored; ApplyParams puts position, scale, opacity and the flips on
/// the object.
/// </summary>
public class UIImageMaskController : MonoBehaviour
{
	public Vector2 position;
	public Vector2 scale = Vector2.one;
	public float opacity = 1f;
	public bool flipXY;
	public bool mirrorX;
	public bool mirrorY;

	/// <summary>
	/// Makes the mask "UI/Match3/SwapMask/SwapMask&lt;maskName&gt;" in the match-3 window at the
	/// screen point and tweens its opacity and scale over duration.
	/// </summary>
	public static UIImageMaskController Create(string maskName, Vector3 screenPos, float fromOpacity, float toOpacity, float fromScale, float toScale, float duration)
	{
		var prefab = ResourceManager.GetResource<GameObject>("UI/Match3/SwapMask/SwapMask" + maskName);
		var mask = Instantiate(prefab).GetComponent<UIImageMaskController>();
		mask.transform.SetParent(UIMainController.Instance.GetWindow("Match3Window").ContainerForPopups, false);
		mask.position = screenPos;
		mask.scale = Vector2.one * fromScale;
		mask.opacity = fromOpacity;
		mask.ApplyParams();
		DOTween.To(() => mask.opacity, x => { mask.opacity = x; mask.ApplyParams(); }, toOpacity, duration);
		DOTween.To(() => mask.scale.x, x => { mask.scale.x = mask.scale.y = x; mask.ApplyParams(); }, toScale, duration);
		return mask;
	}

	public void ApplyParams()
	{
		if (this == null)
			return;
		var parent = transform.parent as RectTransform;
		Vector2 local;
		if (parent != null && RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, position, UIMainController.Instance.GetUICamera(), out local))
		{
			transform.localPosition = local;
		}
		// Transposing is a quarter turn of the shape mirrored along its own y axis.
		var sx = scale.x * (mirrorX ? -1f : 1f);
		var sy = scale.y * (mirrorY ? -1f : 1f) * (flipXY ? -1f : 1f);
		transform.localRotation = flipXY ? Quaternion.AngleAxis(90f, Vector3.forward) : Quaternion.identity;
		transform.localScale = new Vector3(sx, sy, 1f);
		var image = GetComponent<Image>();
		if (image != null)
		{
			var c = image.color;
			c.a = opacity;
			image.color = c;
		}
	}
}//EndOfclass
