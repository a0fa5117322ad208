/*
 * Abstract contract for an art object's renderers, their sorting layer name and their sorting
 * order.
 */
using UnityEngine;

namespace Match3Engine.Core
{
	public abstract class ArtRootComponent : MonoBehaviour
    {
        public abstract string GetLayer();
        public abstract void SetLayer(string layer);
        public abstract int GetOrderLayer();
        public abstract void SetOrderLayer(int layer);
        public abstract Renderer[] GetRenders();
    }
}
