/*
 * Redoes the border update for path tiles. For each border, it ORs the corner masks marked true in
 * Env, looks the result up in Utils.PathBorderMasks, and either shows the sprite at the matching
 * index or clears and hides that border. Unlike the base, it recomputes on every call and skips
 * borders with no renderer.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
    public class PathBorderedTile : BorderedTile
    {
        public override void UpdateState(bool isFieldBorder = false)
        {
            int spriteIndex = 0;

            foreach (var tileBorder in Utils.GroundBorderNears)
            {
                Utils.TileBorder key = tileBorder.Key;
                var value = tileBorder.Value;

                //! Computing mask envs and find sprite for it border and tile
                spriteIndex = 0;

                foreach (int cornerMask in value)
                {
                    // Indexing Env throws KeyNotFoundException if a corner mask was never added.
                    if (Env[cornerMask])
                    {
                        spriteIndex |= cornerMask;
                    }
                }

                if (borders[(int)key] == null)
                {
                    continue;
                }

                int[] tileMasks = Utils.PathBorderMasks[key]; //! Masks
                var index = Array.IndexOf(tileMasks, spriteIndex);

                if (index >= 0)
                {
                    // set sprite at index
                    borders[(int)key].enabled = true;
                    borders[(int)key].sprite = borderSprites[key][index];
                }
                else
                {
                    borders[(int)key].sprite = null;
                    borders[(int)key].enabled = false;
                }

            }
        }
    }
}
