/*
 * Tags the mechanics one level uses: CollectMechanics scans every cell and then the level-wide
 * parts, and MechanicsToString joins the tags with commas. Each call clears the set first, so the
 * string covers only the last level scanned.
 */
using System.Collections.Generic;
using System.Linq;
using Match3Level;

/// <summary>
/// Lists the mechanics a level uses (its blockers, special pieces and goals) for analytics.
/// </summary>
public class MechanicsCollector
{
	/// <summary>
	/// Keeps each tag once, however many cells carry it, in sorted order, so the same mechanics
	/// give the same string.
	/// </summary>
	private readonly SortedSet<string> _mechanics = new SortedSet<string>();

	public void CollectMechanics(FieldData fd)
	{
		_mechanics.Clear();
		// A null level leaves the set empty, so MechanicsToString returns an empty string.
		if (fd == null)
		{
			return;
		}
		foreach (var cell in fd.lines.SelectMany(x => x.cells))
		{
			Add(cell.ice > 0, "ice");
			Add(cell.rock > 0, "stone");
			Add(cell.soil > 0, "soil");
			Add(cell.yogurt > 0, "yogurt");
			// The two are exclusive: a block with blockColor 0 or more counts only as
			// "color_block".
			Add(cell.block > 0 && cell.blockColor < 0, "block");
			Add(cell.blockColor >= 0, "color_block");
			Add(cell.locks > 0, "lock");
			Add(cell.mud > 0, "ground");
			Add(cell.ladyBug > 0, "bottle");
			Add(cell.gardenBox > 0, "garden_box");
			Add(cell.isFruitBox, "fruit_box");
			Add(cell.umbrella > 0, "umbrella");
			Add(cell.countFreeMoves > 0, "cap");
			Add(cell.snail, "snail");
			Add(cell.turtle, "turtle");
			Add(cell.water, "water");
			Add(cell.leaf > 0, "grass");
			Add(cell.rabbitHole != 0, "portal");
			Add(cell.streamCel, "transporter");
			Add(cell.isColletor, "collector");
			Add(cell.animalId > 0, "animal");
			Add(cell.lizardBirth || cell.lizardExtBirth, "lizard");
			Add(cell.borderRight || cell.borderLeft || cell.borderUp || cell.borderDown, "wall");
			Add(cell.bombPower > 0, "bomb");
			Add(cell.star, "berry_with_star");
		}
		Add(fd.jam != null, "jam");
		Add(fd.nuts != null, "nuts");
		// An empty array counts as no colour bottles.
		Add(fd.colorBottles != null && fd.colorBottles.Length > 0, "color_bottle");
		Add(fd.photoFragment != null, "photo");
	}

	private void Add(bool present, string mechanic)
	{
		if (present)
		{
			_mechanics.Add(mechanic);
		}
	}

	public string MechanicsToString()
	{
		return string.Join(",", _mechanics);
	}
}
