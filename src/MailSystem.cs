/*
 * Reads mail definitions from the "mails" settings XML into a dictionary keyed by id when the
 * system is constructed. It can open a mail popup at once or queue it on the garden scene's event
 * queue. Either way it first makes sure the popup window exists, loading its prefab from Resources
 * under "MailWindows/" and attaching it to the "GameUI" window when no window by that name exists.
 * Which mails the player holds is kept in saved data. Adding, removing and claiming mails update
 * that store and notify active windows through two reused event-args objects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Assets.Scripts.Core;

public class MailSystem
{
	/// <summary>
	/// Definitions keyed by the XML "name" attribute. Filled by ReadXml during construction and
	/// only read by GetMailById.
	/// </summary>
	private Dictionary<string, Mail> _mails = new Dictionary<string, Mail>();

	private UIEventsArgs _mailAddedEventAtgs = new UIEventsArgs {eventType = UIEventType.MailAdded};
	/// <summary>
	/// One instance reused for every claim. ClaimMail overwrites MailId before each notification,
	/// so it holds the last claimed id.
	/// </summary>
	private UIEventsMailsArgs _mailRemovedEventAtgs = new UIEventsMailsArgs {eventType = UIEventType.MailRemoved};
	
	public MailSystem()
	{
		Init();
	}

	private void Init()
	{
		ReadXml();
	}

	public Mail GetMailById(string id)
	{
		// An unknown id gives null rather than an exception.
		return _mails.ContainsKey(id) ? _mails[id] : null;
	}

	
	/// <summary>
	/// Returns null only when CreateMailWindowPrefab fails, that is, for a null mail. Otherwise the
	/// window is looked up by the mail's prefab name and opened immediately.
	/// </summary>
	public UIBaseMailPopup AddMailAndOpen(Mail mail, Action<PopupCallbackParameters> onCloseMailPopupWindow)
	{
		if (!CreateMailWindowPrefab(mail)) 
			return null;
		
		UIBaseMailPopup mailPopup = UIMainController.Instance.GetWindow<UIBaseMailPopup>(mail.PrefabName);

		mailPopup.OpenMailPopup(mail, onCloseMailPopupWindow);

		return mailPopup;
	}
	
	public void AddMailAndOpenInQueue(Mail mail, Action<PopupCallbackParameters> onCloseMailPopupWindow, string chapterId = null)
	{
		if (!CreateMailWindowPrefab(mail))
			return;

		// The popup opens only when the queue reaches this event, at Highest priority, with the
		// mail id as the last argument. Chapter data is set only for a non-empty chapterId on a
		// UIChapterCompletedRewardPopup.
		GameController.Instance.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIBaseMailPopup>(mail.PrefabName, x =>
		{
			x.OpenMailPopup(mail, onCloseMailPopupWindow);
			
			if (!string.IsNullOrEmpty(chapterId) && x is UIChapterCompletedRewardPopup rewardPopup)
			{
				rewardPopup.SetData(chapterId);
			}
		 
		}, GameEventsPriority.Highest, mail.Id));
	}
	
	/// <summary>
	/// Returns false only for a null mail. An existing window with that prefab name skips loading,
	/// so each prefab is attached at most once.
	/// </summary>
	private bool CreateMailWindowPrefab(Mail mail)
	{
		if (mail == null)
		{
			UnityEngine.Debug.LogError("Mail == null - починить!!!");
			return false;
		}
		
		if (!UIMainController.Instance.HasWindow(mail.PrefabName))
		{
			var mailPopupPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("MailWindows/" + mail.PrefabName);

			var gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");

			gameUI.AddChildPopupByPrefab(mailPopupPrefab.GetComponent<UIBaseWindow>(), false);
			return true;
		}

		return true;
	}
	
	public void AddMail(string id)
	{
		StorageController.Instance.SavesData.AddMail(id);
		
		UIMainController.Instance.NotifyActiveWindows(_mailAddedEventAtgs);
	}

	public void RemoveMail(string id)
	{
		if (!StorageController.Instance.SavesData.ContainsMail(id))
			return;
		
		StorageController.Instance.SavesData.RemoveMail(id);
		
		UIMainController.Instance.NotifyActiveWindows(_mailAddedEventAtgs);
	}

	/// <summary>
	/// With instantMail set, the saved-data check is skipped, so rewards are granted even when the
	/// store does not hold the id. Removal and notification happen before ReceiveAllRewards.
	/// </summary>
	public void ClaimMail(Mail mail, bool instantMail = false)
	{
		if (!instantMail && !StorageController.Instance.SavesData.ContainsMail(mail.Id))
			return;
		
		StorageController.Instance.SavesData.RemoveMail(mail.Id);

		_mailRemovedEventAtgs.MailId = mail.Id;
		
		UIMainController.Instance.NotifyActiveWindows(_mailRemovedEventAtgs);

		mail.ReceiveAllRewards();
	}

	public IEnumerable<string> GetMailIds()
	{
		return StorageController.Instance.SavesData.GetMailIds();
	}
	
	private bool ReadXml()
	{
		var xmlFile = AssetBundlesLoader.Instance.GetSettingsXMLAsset(null, "mails");
		// A missing asset leaves the dictionary empty, and Init ignores the false result.
		if (!xmlFile)
		{
			UnityEngine.Debug.Log("Problem loading XML");
			return false;
		}

		var xmlData = new System.IO.MemoryStream(xmlFile.bytes);
		XmlReader xmlReader = XmlReader.Create(xmlData);
		xmlReader.MoveToContent();
		// ReadToFollowing finds every "mail" element at any depth. A repeated name reuses the
		// existing Mail and reads the new subtree into it.
		while (xmlReader.ReadToFollowing("mail"))
		{
			if (xmlReader.NodeType == XmlNodeType.Element)
			{
				string id = xmlReader.GetAttribute("name");
				if (!_mails.ContainsKey(id))
					_mails.Add(id, new Mail(id));
				_mails[id].ReadXml(xmlReader.ReadSubtree());
			}
		}
		return true;
	}
}
