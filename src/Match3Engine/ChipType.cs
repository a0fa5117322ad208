namespace Match3Engine
{
	/// <summary>
	/// Collect ids of the pieces, as Constants.COLLECT_CHIP_LOC names them.
	/// </summary>
	public enum ChipType
	{
		Cherry = 0,
		Apple = 1,
		Bilberry = 2,
		Lemon = 3,
		Grape = 4,
		Raspberry = 5,
		Nut = 6,
		Jam = 8,
		Photo = 10,
		Ground = 12,
		Ladybug = 13,
		Lizard = 15,
		Honey = 16,
		ColorBlock = 17
	}
}//EndOfnamespace
