/*
 * Wraps a 32-bit int in which bit n marks layer n; for example, layers 0 and 3 give 1 | 8 = 9.
 * AddLayer, RemoveLayer and Invert change the bits in place and return the same instance, so calls
 * can be chained.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Mask
    {
        private const int ALL_LAYERS = -1;
        private int _mask;

        public Mask(params int[] layers)
        {
            _mask = GetBitMask(layers);
        }

        public bool HasLayer(int layer)
        {
            // With no range check here, C# masks an int shift count to its low five bits, so
            // HasLayer(33) tests bit 1.
            return (_mask & (1 << layer)) != 0;
        }

        public Mask AddLayer(int layer)
        {
            if (layer < 0 || layer > 31)
            {
                Debug.LogError("Layer out of range [0-31]");
                return this;
            }

            _mask |= 1 << layer;

            return this;
        }

        public Mask RemoveLayer(int layer)
        {
            if (layer < 0 || layer > 31)
            {
                Debug.LogError("Layer out of range [0-31]");
                return this;
            }

            _mask &= ~(1 << layer);

            return this;
        }

        public Mask Invert()
        {
            _mask = ~_mask;
            return this;
        }

        public static int GetBitMask(params int[] layers)
        {
            var mask = 0;

            // Only the first 32 entries are read, and entries outside 0–31 are skipped without
            // logging, unlike AddLayer.
            var length = Mathf.Min(32, layers.Length);
            for (var i = 0; i < length; i++)
            {
                if (0 <= layers[i] && layers[i] <= 31)
                {
                    mask |= 1 << layers[i];
                }
            }

            return mask;
        }

    }
}
