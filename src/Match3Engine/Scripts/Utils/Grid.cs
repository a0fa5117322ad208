namespace Match3Engine.Scripts.Utils
{
	/// <summary>
	/// A width x height store addressed by [x, y]. Reading outside the grid gives default(T) (no slot),
	/// writing outside it is ignored.
	/// </summary>
	public class Grid<T>
	{
		private readonly T[,] _cells;

		public int Width { get; private set; }
		public int Height { get; private set; }

		public Grid(int width, int height, T fill)
		{
			Width = width;
			Height = height;
			_cells = new T[width, height];
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					_cells[x, y] = fill;
		}

		public bool Contains(int x, int y)
		{
			return 0 <= x && x < Width && 0 <= y && y < Height;
		}

		public T this[int x, int y]
		{
			get { return Contains(x, y) ? _cells[x, y] : default(T); }
			set { if (Contains(x, y)) _cells[x, y] = value; }
		}
	}//EndOfclass
}//EndOfnamespace
