// Headless stand-in for Unity UI's Image (UnityEngine.UI): a sprite shown with a colour.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>Sizes the RectTransform to the sprite's pixel size, as on a canvas of 100 reference pixels per unit.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null) return;
            RectTransform rt = rectTransform;
            if (rt == null) return;
            float scale = m_Sprite.pixelsPerUnit > 0f ? 100f / m_Sprite.pixelsPerUnit : 1f;
            Rect r = m_Sprite.rect;
            rt.sizeDelta = new Vector2(r.width * scale, r.height * scale);
        }

        /// <summary>Whether a pointer at screenPoint hits this image; every point does unless a subclass says otherwise.</summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true;
        }
    }
}
