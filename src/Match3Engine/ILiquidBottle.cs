namespace Match3Engine
{
	/// <summary>
	/// A bottle filled with liquid units up to its capacity. Capacity is reserved for units on their way
	/// in, so no more are sent than fit.
	/// </summary>
	public interface ILiquidBottle
	{
		float Capacity { get; set; }
		float ReservedCapacity { get; }
		float FillingProgress { get; }
		float FillingProgressLimit { get; }
		bool Filled { get; }
		bool Emptied { get; }
		bool FullReserve { get; }
		bool EmptyReserve { get; }

		void ReserveCapacity(float amount);
		void FillIn(float amount);
	}//EndOfinterface
}//EndOfnamespace
