namespace Match3Engine
{
	/// <summary>
	/// A cap holding free moves: a match next to it, an explosion or a clear opens it and the moves are
	/// added to the player's count.
	/// </summary>
	public class Cap : Chip
	{
		private int _freeMoves;

		public void Initialize(int freeMoves)
		{
			_freeMoves = freeMoves;
		}

		private bool TryCrush()
		{
			if (destroing)
				return false;
			destroing = true;
			matching = true;

			var logic = SessionAssistant.logic;
			// A timed level has no move limit to add to.
			if (logic && logic.MovesCount != int.MaxValue)
				logic.MovesCount += _freeMoves;

			AudioAssistant.Instance.Shot(AudioFXData.CrushClipName);
			DestroyChip();
			return true;
		}

		protected override bool DoMatchNear(int nearId)
		{
			return TryCrush();
		}

		protected override bool DoExplode()
		{
			return TryCrush();
		}

		protected override bool DoClear()
		{
			return TryCrush();
		}
	}//EndOfclass
}//EndOfnamespace
