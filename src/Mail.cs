using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A mail of the "mails" settings: the popup that shows it and the rewards it gives when claimed.
/// Its XML is &lt;mail name="id" prefab="popup"&gt; with &lt;reward type=".." amount=".." objName=".."
/// additionalField=".." itemId=".."/&gt; entries; a reward with an itemId is built from its RewardData.
/// </summary>
public class Mail
{
	public string Id { get; private set; }

	public string PrefabName { get; private set; }

	public RewardsList Rewards { get; private set; }

	public Mail(string id)
	{
		Id = id;
		Rewards = new RewardsList(new List<BaseReward>());
	}

	public void ReadXml(XmlReader reader)
	{
		reader.MoveToContent();
		PrefabName = reader.GetAttribute("prefab") ?? PrefabName;
		while (reader.ReadToFollowing("reward"))
		{
			var type = (RewardType)Enum.Parse(typeof(RewardType), reader.GetAttribute("type"), true);
			var amount = Convert.ToInt32(reader.GetAttribute("amount"));
			var itemId = reader.GetAttribute("itemId");
			var reward = itemId != null
				? BaseReward.CreateRewardByRewardData(new RewardData { type = type, amount = amount, itemId = itemId })
				: BaseReward.CreateRewardByType(type, amount, reader.GetAttribute("objName"), reader.GetAttribute("additionalField"));
			reward.ReadAdditionalParamsFromXml(reader);
			Rewards.Rewards.Add(reward);
		}
	}

	/// <summary>
	/// Grants each reward on its own, saved and shown at once, then runs their post actions.
	/// </summary>
	public void ReceiveAllRewards()
	{
		Rewards.Rewards.ForEach(x => x.ReceiveReward(new RecieveRewardData { sourceTypeId = Id }));
		Rewards.InvokeAllPostActions();
	}
}//EndOfclass
