namespace Match3Engine
{
	/// <summary>
	/// One cell of a conveyor ring. Cells of the same TransportId are linked into a ring through Prev and
	/// Next; the first cell of a ring is its Main. arrowSide is the level's stream direction of the cell.
	/// </summary>
	public class Transporter : Substrate
	{
		public int TransportId;
		public int arrowSide;
		public Transporter Prev;
		public Transporter Next;
		public bool Main;

		/// <summary>
		/// Lists the cell among the field's transporters; runs once the ring is linked.
		/// </summary>
		public void Initialize()
		{
			var field = FieldAssistant.Instance;
			if (!field.allTransporters.Contains(this))
				field.allTransporters.Add(this);
		}

		private void OnDestroy()
		{
			if (FieldAssistant.HasInstance)
				FieldAssistant.Instance.allTransporters.Remove(this);
		}

		/// <summary>
		/// The chip the cell carries, or null.
		/// </summary>
		public Chip GetChip()
		{
			return slot ? slot.GetChip() : null;
		}
	}//EndOfclass
}//EndOfnamespace
