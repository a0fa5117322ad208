namespace Assets.Scripts.Roulette
{
	/// <summary>
	/// The secret-chest roulette; its button shows on the main screen while it is enabled.
	/// </summary>
	public class RouletteController
	{
		/// <summary>
		/// Switched on by the server's roulette settings; off until they arrive.
		/// </summary>
		public bool Enabled { get; set; }

		/// <summary>
		/// Gives one free spin of the roulette, kept in the save.
		/// </summary>
		public void AddFreeSpin(string rouletteId, RewardSourceType sourceType)
		{
			var spins = Assets.Scripts.Core.StorageController.Instance.SavesData.FreeSpins;
			int count;
			spins.TryGetValue(rouletteId, out count);
			spins[rouletteId] = count + 1;
		}

		public bool IsRouletteEnabled()
		{
			return Enabled;
		}
	}//EndOfclass
}//EndOfnamespace
