/*
 * Places a wall substrate on one side of its slot and keeps it in the FieldAssistant cache while
 * it exists. Initialize shifts the wall 0.4275 units toward the chosen side, turns top and bottom
 * walls by -90 degrees, and appends the side to the object's name.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Wall : Substrate
    {
        public Side wallSide;

        public SpriteRenderer art;

        private void Awake()
        {
            FieldAssistant.Instance.CacheItem<Wall>(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance)
            {
                FieldAssistant.Instance.RemoveCachedItem<Wall>(this);
            }
        }

        public void Initialize(Side side)
        {
            wallSide = side;
            float offset = 0.4275f;

            // Left and right keep their current rotation. A Side value not listed here leaves
            // position and rotation unchanged and only renames the object.
            switch (side)
            {
            case Side.Top:
                transform.position += new Vector3(0, offset, 0);
                transform.rotation = Quaternion.Euler(0, 0, -90);
                break;
            case Side.Bottom:
                transform.position += new Vector3(0, -offset, 0);
                transform.rotation = Quaternion.Euler(0, 0, -90);
                break;
            case Side.Right:
                transform.position += new Vector3(offset, 0, 0);
                break;
            case Side.Left:
                transform.position += new Vector3(-offset, 0, 0);
                break;
            }

            name = name + "_" + side;
        }
    }
}
