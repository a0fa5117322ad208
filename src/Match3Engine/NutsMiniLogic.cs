namespace Match3Engine
{
	/// <summary>
	/// Lets nuts (chip id 6) fall in from the generators while fewer than maxOnField lie on the field
	/// and the nuts collected plus those on the field are short of the goal.
	/// </summary>
	public class NutsMiniLogic : LevelMiniLogic
	{
		private const int NUT_ID = 6;

		public override void Initialize(Match3Level.FieldData fd)
		{
			base.Initialize(fd);
			_complete = true;
			// A chance of 0 in the XML means the default 100.
			if (fd.nuts.chance == 0)
				fd.nuts.chance = 100;
			TryAddNut();
		}

		public void TryAddNut()
		{
			var nuts = _fieldData.nuts;
			var onField = FieldAssistant.Instance.GetChips<Nut>().Count;
			var data = SessionAssistant.logic != null ? SessionAssistant.logic.GetCollectingProgressData(NUT_ID) : null;
			int need = data != null ? data.need : nuts.count;
			int collected = data != null ? data.collectedNow : 0;
			bool spawn = onField < nuts.maxOnField && collected + onField < need;
			if (spawn && !ChipSet.HasChip(NUT_ID))
				ChipSet.AddChip(NUT_ID, nuts.chance);
			else if (!spawn && ChipSet.HasChip(NUT_ID))
				ChipSet.RemoveChip(NUT_ID);
		}

		public override void ResetAll()
		{
			base.ResetAll();
			if (ChipSet.HasChip(NUT_ID))
				ChipSet.RemoveChip(NUT_ID);
		}
	}//EndOfclass
}//EndOfnamespace
