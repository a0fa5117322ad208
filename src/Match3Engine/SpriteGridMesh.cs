using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Draws one sprite across a grid of cells, showing only the cells marked in CellMap. The mesh
	/// origin is the centre of cell (0,0); cells run right and up.
	/// </summary>
	public class SpriteGridMesh : MonoBehaviour
	{
		public Vector2 cellSize = new Vector2(0.7f, 0.7f);

		private int _gridSizeX = 1;
		private int _gridSizeY = 1;
		private bool[,] _cellMap;

		//! Quads of the shown cells, in local space, as CreateMesh built them.
		public List<Rect> Quads { get; private set; } = new List<Rect>();

		public int GridSizeX
		{
			get { return _gridSizeX; }
			set { _gridSizeX = value; _cellMap = null; }
		}

		public int GridSizeY
		{
			get { return _gridSizeY; }
			set { _gridSizeY = value; _cellMap = null; }
		}

		public bool[,] CellMap
		{
			get { return _cellMap ?? (_cellMap = new bool[_gridSizeX, _gridSizeY]); }
		}

		public void SetSprite(Sprite sprite)
		{
		}

		//! Offset from the centre of cell (x,y) to the centre of cell (0,0).
		public Vector2 GetOffsetInUnits(int x, int y)
		{
			return new Vector2(-x * cellSize.x, -y * cellSize.y);
		}

		public void CreateMesh()
		{
			Quads.Clear();
			var map = CellMap;
			for (int x = 0; x < _gridSizeX; x++)
				for (int y = 0; y < _gridSizeY; y++)
					if (map[x, y])
						Quads.Add(new Rect((x - 0.5f) * cellSize.x, (y - 0.5f) * cellSize.y, cellSize.x, cellSize.y));
		}
	}//EndOfclass
}//EndOfnamespace
