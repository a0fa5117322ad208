using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A special event's window: the event, its progress and the reward that waits; Take claims the reward and
/// Play closes the window and starts a level.
/// </summary>
public class UISpecialEventWindow : UIBaseWindow
{
	[SerializeField]
	private TMP_Text _title;
	[SerializeField]
	private TMP_Text _progress;
	[SerializeField]
	private TMP_Text _reward;
	[SerializeField]
	private Button _takeButton;
	[SerializeField]
	private Button _playButton;
	[SerializeField]
	private Button _closeButton;

	public EventItem EventItem { get; private set; }

	protected override void CreateWindow()
	{
		base.CreateWindow();
		_takeButton.onClick.AddListener(OnTakeButtonClick);
		_playButton.onClick.AddListener(OnPlayButtonClick);
		_closeButton.onClick.AddListener(CloseWindow);
	}

	public void OpenWindow(EventItem eventItem)
	{
		OpenWindow(eventItem, null);
	}

	public void OpenWindow(EventItem eventItem, UISpecialEventParams parameters)
	{
		EventItem = eventItem;
		OpenWindow();
		UpdateView();
	}

	public override void ReceiveUIEvents(UIEventsArgs args)
	{
		if (args.eventType == UIEventType.SpecialEventsUpdated && EventItem != null)
		{
			UpdateView();
		}
	}

	/// <summary>
	/// Claims the reward of N levels, or the line's milestone reward, when one waits.
	/// </summary>
	public void OnTakeButtonClick()
	{
		var levelsPart = EventItem.GetPart<RewardForNLevelsPart>();
		if (levelsPart != null && levelsPart.IsRewardWaiting())
		{
			levelsPart.TakeReward();
		}
		var linePart = EventItem.GetPart<LineEventPart>();
		if (linePart != null)
		{
			linePart.TakePendingReward();
		}
		// The rewards are granted without a refresh of the screen: the main screen shows the new amounts and icons.
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").UpdateElements();
		UpdateView();
	}

	public void OnPlayButtonClick()
	{
		CloseWindow();
		var levelsPart = EventItem.GetPart<RewardForNLevelsPart>();
		if (levelsPart != null)
		{
			levelsPart.OnPopupAction();
			return;
		}
		var linePart = EventItem.GetPart<LineEventPart>();
		if (linePart != null)
		{
			linePart.OnPopupAction();
		}
	}

	private void UpdateView()
	{
		_title.text = EventItem.id;
		RewardsList waiting = null;
		var levelsPart = EventItem.GetPart<RewardForNLevelsPart>();
		var linePart = EventItem.GetPart<LineEventPart>();
		if (levelsPart != null)
		{
			_progress.text = string.Format("{0}/{1}", levelsPart.Progress, levelsPart.levelCount);
			waiting = levelsPart.Progress >= levelsPart.levelCount ? levelsPart.GetRewardsList() : null;
		}
		else if (linePart != null)
		{
			_progress.text = string.Format("{0}/{1}", linePart.ProgressLevels, linePart.levelCount);
			waiting = linePart.GetPendingReward() != null ? linePart.GetPendingReward().rewardsList : null;
		}
		_reward.text = waiting != null ? string.Join(", ", waiting.Rewards.Select(x => x.GetFullAnalyticsName())) : string.Empty;
	}
}//EndOfclass
