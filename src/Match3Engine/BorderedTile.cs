using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Class for handling border sprites on ground tile.
    ///
    /// Use Env.dictionary to keep border sprites state on tile:
    /// - Key: bitmask for environment.
    /// - Value: true if sprite present on environment.
    /// </summary>
    public class BorderedTile : MonoBehaviour
    {
        /// <summary>
        /// When UpdateState gets isFieldBorder and a corner matches mask index 3, the border takes
        /// sprite 1 and an instantiated child takes sprite 4. Each sprite array then needs at least
        /// five entries.
        /// </summary>
        private const int ADD_INDEX_BORDER = 3;
        private const int ADD_INDEX_PARENT = 1;
        private const int ADD_INDEX_CHILD  = 4;
        //! Bordered Tile states.
        public Dictionary<int, bool> Env;
        //! Sprites for each type of border
        public Sprite[] ltBorderSprites;
        public Sprite[] lbBorderSprites;
        public Sprite[] rtBorderSprites;
        public Sprite[] rbBorderSprites;
        //! The Border.
        public SpriteRenderer[] borders;
        //! Mapping TileBorder to Sprite
        protected Dictionary<Utils.TileBorder, Sprite[]> borderSprites;
        //! Previous environment mask.
        private int _prevEnvMask;

        /// <summary>
        /// Called on awake.
        /// </summary>
        private void Awake()
        {
            // Keys are single neighbour bits. Every bit listed in Utils.GroundBorderNears must be
            // present before UpdateState, or the Env indexer throws KeyNotFoundException.
            Env = new Dictionary<int, bool>(8);

            // Built from the inspector arrays in Awake, so UpdateState must not run before Awake.
            borderSprites = new Dictionary<Utils.TileBorder, Sprite[]> {
                { Utils.TileBorder.LeftTop, ltBorderSprites },
                { Utils.TileBorder.LeftBottom, lbBorderSprites },
                { Utils.TileBorder.RightTop, rtBorderSprites },
                { Utils.TileBorder.RightBottom, rbBorderSprites }
            };
        }

        /// <summary>
        /// Gets bitmask for the environment.
        /// </summary>
        /// <returns>Envs Bitmask.</returns>
        private int GetEnvMask()
        {
            // ORs the keys whose value is true. For example, keys 1 and 4 set gives 5, and an
            // empty Env gives 0.
            var mask = 0;
            foreach (var pair in Env)
            {
                if (pair.Value)
                {
                    mask |= pair.Key;
                }
            }

            return mask;
        }

        /// <summary>
        /// Update border state.
        /// </summary>
        public virtual void UpdateState(bool isFieldBorder = false)
        {
            int spriteIndex = 0;
            int mask = GetEnvMask();
            // Unchanged neighbours skip all work. _prevEnvMask starts at 0, so a first call with
            // no neighbour set leaves the borders as they are.
            if (mask != _prevEnvMask)
            {
                _prevEnvMask = mask;
            }
            else
            {
                return;
            }
            foreach (var tileBorder in Utils.GroundBorderNears)
            {
                Utils.TileBorder key = tileBorder.Key;
                var value = tileBorder.Value;

                //! Computing mask envs and find sprite for it border and tile
                spriteIndex = 0;

                // Only the neighbour bits belonging to this corner go into its pattern.
                foreach (int cornerMask in value)
                {
                    if (Env[cornerMask])
                    {
                        spriteIndex |= cornerMask;
                    }
                }
                int[] tileMasks = Utils.GroundBorderMasks[key]; //! Masks
                // Gives -1 when the pattern is not listed for this corner, which hides the border
                // below.
                var index = Array.IndexOf(tileMasks, spriteIndex);
                // Borders are indexed by the enum value, so the array must follow the TileBorder
                // order.
                var curBorder = borders[(int)key];
                if (index >= 0)
                {
                    // set sprite at index
                    curBorder.enabled = true;
                    if (isFieldBorder && index == ADD_INDEX_BORDER)
                    {
                        //! В подложку копируется табличка.
                        SpriteRenderer children = Instantiate(curBorder, curBorder.transform);
                        // Resetting local scale and position makes the copy sit exactly on its
                        // parent, whatever the parent's own offset.
                        children.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        children.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                        children.sprite = borderSprites[key][ADD_INDEX_CHILD];
                        //! Родитель становится вообще другой табличкой.
                        curBorder.sprite = borderSprites[key][ADD_INDEX_PARENT];
                    }
                    else
                    {
                        curBorder.sprite = borderSprites[key][index];
                    }
                }
                else
                {
                    // Only the renderer is switched off. The previous sprite stays assigned.
                    curBorder.enabled = false;
                }

            }
        }
    }
}
