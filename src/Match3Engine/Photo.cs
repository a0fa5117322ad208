/*
 * Draws one picture across a group of field slots. Each slot is mapped to a cell of a sprite grid,
 * the grid mesh is built from the marked cells, and the object is centred on the slots. SetRect
 * and SetOffset must run before Initialize, because they supply the minimum slot point and the
 * cell offset used to turn slot coordinates into grid cells. Crush explodes every slot of the
 * photo and can also destroy the object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Photo : MonoBehaviour
    {
        public string PhotoId;
        public SpriteGridMesh SpriteGrid;
        public List<Slot> Slots;

        private int _offsetX;
        private int _offsetY;
        private Point _minSlotPoint;

        private void Awake()
        {
            FieldAssistant.Instance.CacheItem(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance)
            {
                FieldAssistant.Instance.RemoveCachedItem(this);
            }
        }

        /// <summary>
        /// Sizes of zero or less fall back to a 10 by 8 grid. Slots must hold at least one entry,
        /// because the first slot drives placement and the centre divides by the count.
        /// </summary>
        public void Initialize(int gridSizeX = 0, int gridSizeY = 0)
        {
            SpriteGrid.GridSizeX = gridSizeX <= 0 ? 10 : gridSizeX;
            SpriteGrid.GridSizeY = gridSizeY <= 0 ? 8 : gridSizeY;

            var cellMapXLength = SpriteGrid.CellMap.GetLength(0);
            var cellMapYLength = SpriteGrid.CellMap.GetLength(1);

            foreach (var slot in Slots)
            {
                // Example: a slot at x=5, with minimum X 3 and offset 1, lands in grid column 3.
                var cellPointX = slot.x - _minSlotPoint.X + _offsetX;
                var cellPointY = slot.y - _minSlotPoint.Y + _offsetY;

                // Only the upper bounds are checked. A cell outside the map is reported to the
                // server log and left unmarked.
                if(cellMapXLength > cellPointX && cellMapYLength > cellPointY)
                {
                    SpriteGrid.CellMap[cellPointX, cellPointY] = true;
                }
                else
                {
                    AppUtils.LogToUnityServerWithLevel(string.Format("[Photo.Initialize] Out of range! cell:{0}x{1} map:{2}x{3}", cellPointX, cellPointY, cellMapXLength, cellMapYLength));
                }
            }

            SpriteGrid.CreateMesh();

            {
                var firstSlot = Slots[0];

                var offsetInUnits = SpriteGrid.GetOffsetInUnits(firstSlot.x - _minSlotPoint.X + _offsetX, firstSlot.y - _minSlotPoint.Y + _offsetY);
                // The world position of grid cell (0,0), found from the first slot's position plus
                // the grid offset for that slot's cell.
                var ceil00Center = firstSlot.transform.position + new Vector3(offsetInUnits.x, offsetInUnits.y, 0f);

                {
                    var center = Vector3.zero;
                    foreach (Slot slot in Slots)
                        center += slot.transform.position;
                    center /= Slots.Count;

                    transform.position = center;
                    // Parenting happens after the world position is set, so the photo keeps its
                    // centre while following the first slot.
                    transform.SetParent(firstSlot.transform);

                    SpriteGrid.transform.position = ceil00Center;
                }
            }
        }

        public void SetOffset(int x, int y)
        {
            _offsetX = x;
            _offsetY = y;
        }

        public void SetSprite(Sprite sprite)
        {
            SpriteGrid.SetSprite(sprite);
        }

        public void SetRect(Point min, Point max)
        {
            _minSlotPoint = min;
        }

        public void Crush(bool destroy)
        {
            Field _field = FieldAssistant.Instance.field;
            // An exception from any slot's explosion ends the loop at that slot, but destruction
            // still proceeds.
            try
            {
                foreach (Slot slot in Slots)
                {
                    slot.OnExplode();
                }
            }
            catch(System.Exception){}

            if (destroy)
                Destroy(gameObject);
        }
    }
}
