/*
 * An image with a rectangular hole for input. Raycasts inside the rectangle given to SetTargetRect
 * pass through, and the rest hit the image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class CutOutImage : CustomShapeImage
    {
        private Rect borderRect;

        public void SetTargetRect(Rect border)
        {
            borderRect = border;
        }

        public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out var localPoint);
            // The rect is compared in the image's local space, so SetTargetRect needs local
            // coordinates. isRaycasting keeps the result of the latest check.
            isRaycasting = !borderRect.Contains(localPoint);
            return isRaycasting;
        }
    }
}
