// The host's mail popup prefabs, registered where MailSystem loads them (Resources "MailWindows/<prefab>").
using UnityEngine;
using static Example.Wiring;

namespace Example
{
	public static class MailPrefabs
	{
		public static void Build()
		{
			Host.RegisterResource("MailWindows/MailPopup", Prefab("MailPopup", typeof(UIBaseMailPopup)));
			Host.RegisterResource("MailWindows/ChapterCompletedPopup", Prefab("ChapterCompletedPopup", typeof(UIChapterCompletedRewardPopup)));
		}
	}
}
