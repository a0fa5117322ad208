namespace Match3Engine
{
	/// <summary>
	/// The logical board: which cells are slots and which chip id each holds (-1 = none).
	/// </summary>
	public class Field
	{
		/// <summary>
		/// Tries per random cell to find a chip id that starts no match; after that the last roll stays.
		/// </summary>
		const int GenerationTries = 30;
		/// <summary>
		/// A random cell not filled yet; it equals no chip id.
		/// </summary>
		const int Pending = -2;

		public int width;
		public int height;
		public bool[,] slots;
		public int[,] chips;

		public Field(int width, int height)
		{
			this.width = width;
			this.height = height;
			slots = new bool[width, height];
			chips = new int[width, height];
		}

		public bool GetSlot(int x, int y)
		{
			return 0 <= x && x < width && 0 <= y && y < height && slots[x, y];
		}

		public int GetChip(int x, int y)
		{
			return GetSlot(x, y) ? chips[x, y] : -1;
		}

		/// <summary>
		/// Turns the level's cell values into chip ids: v > 0 is chip v - 1, -1 stays empty, and 0 is a
		/// random ChipSet id chosen so that no line of three and no 2x2 square is on the board at the start.
		/// Cells that are not slots get -1.
		/// </summary>
		public void FirstChipGeneration()
		{
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
				{
					if (!slots[x, y]) chips[x, y] = -1;
					else if (chips[x, y] > 0) chips[x, y]--;
					else if (chips[x, y] == 0) chips[x, y] = Pending;
				}

			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
				{
					if (chips[x, y] != Pending) continue;
					int id = ChipSet.GetRandomChipId();
					for (int i = 1; i < GenerationTries && MakesMatch(x, y, id); i++)
						id = ChipSet.GetRandomChipId();
					chips[x, y] = id;
				}
		}

		bool MakesMatch(int x, int y, int id)
		{
			if (Run(x, y, 1, 0, id) + Run(x, y, -1, 0, id) >= 2) return true;
			if (Run(x, y, 0, 1, id) + Run(x, y, 0, -1, id) >= 2) return true;
			for (int dx = -1; dx <= 1; dx += 2)
				for (int dy = -1; dy <= 1; dy += 2)
					if (GetChip(x + dx, y) == id && GetChip(x, y + dy) == id && GetChip(x + dx, y + dy) == id)
						return true;
			return false;
		}

		int Run(int x, int y, int dx, int dy, int id)
		{
			int n = 0;
			for (x += dx, y += dy; GetChip(x, y) == id; x += dx, y += dy)
				n++;
			return n;
		}
	}//EndOfclass
}//EndOfnamespace
