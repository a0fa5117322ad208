using System.Collections.Generic;

/// <summary>
/// The root of the player's save: progress, booster stock and the scheduled tutorials.
/// </summary>
public class SavesData
{
	public ProgressData Progress = new ProgressData();

	public Dictionary<BoosterType, int> Boosters = new Dictionary<BoosterType, int>();

	public List<string> ScheduledFUE = new List<string>();

	public GameResources GR = new GameResources();

	public IAPHistory IAPHistory = new IAPHistory();

	/// <summary>Unlocked collection elements, as type:id.</summary>
	public List<string> Unlocked = new List<string>();

	/// <summary>The garden's characters by name, with the skin each wears.</summary>
	public Dictionary<string, string> Characters = new Dictionary<string, string>();

	/// <summary>Free spins held, by roulette id.</summary>
	public Dictionary<string, int> FreeSpins = new Dictionary<string, int>();

	public DCHistory DCHistory = new DCHistory();

	/// <summary>The look each building wears, by save id.</summary>
	public Dictionary<int, string> BuildingSkins = new Dictionary<int, string>();

	/// <summary>Steps done toward building skins, by the building's save id and the skin.</summary>
	public Dictionary<int, Dictionary<string, int>> Buildings = new Dictionary<int, Dictionary<string, int>>();

	/// <summary>The ids of the mails in the player's mailbox.</summary>
	public List<string> Mails = new List<string>();

	public InvitationHistory InvitationHistory = new InvitationHistory();

	public SpecialEventsBlock SpecialEvents = new SpecialEventsBlock();

	public void FixNullElements()
	{
		if (SpecialEvents == null) SpecialEvents = new SpecialEventsBlock();
		if (Progress == null) Progress = new ProgressData();
		if (InvitationHistory == null) InvitationHistory = new InvitationHistory();
		if (Boosters == null) Boosters = new Dictionary<BoosterType, int>();
		if (ScheduledFUE == null) ScheduledFUE = new List<string>();
		if (GR == null) GR = new GameResources();
		if (IAPHistory == null) IAPHistory = new IAPHistory();
		if (Unlocked == null) Unlocked = new List<string>();
		if (Characters == null) Characters = new Dictionary<string, string>();
		if (FreeSpins == null) FreeSpins = new Dictionary<string, int>();
		if (DCHistory == null) DCHistory = new DCHistory();
		if (BuildingSkins == null) BuildingSkins = new Dictionary<int, string>();
		if (Buildings == null) Buildings = new Dictionary<int, Dictionary<string, int>>();
		if (Mails == null) Mails = new List<string>();
	}

	public int GetBoosterCount(BoosterType type)
	{
		int count;
		return Boosters.TryGetValue(type, out count) ? count : 0;
	}

	public void SetBoosterCount(BoosterType type, int count)
	{
		Boosters[type] = count;
	}

	public void AddMail(string id)
	{
		if (!Mails.Contains(id))
		{
			Mails.Add(id);
		}
	}

	public void RemoveMail(string id)
	{
		Mails.Remove(id);
	}

	public bool ContainsMail(string id)
	{
		return Mails.Contains(id);
	}

	public IEnumerable<string> GetMailIds()
	{
		return Mails.ToArray();
	}

	public bool ContainsScheduledFUE(string key)
	{
		return ScheduledFUE.Contains(key);
	}

	public void AddScheduledFUE(string key)
	{
		if (!ScheduledFUE.Contains(key))
		{
			ScheduledFUE.Add(key);
		}
	}
}
