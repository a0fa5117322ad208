using System.Collections.Generic;
using Match3Engine;
using TMPro;
using UnityEngine;

/// <summary>
/// The goals of the next level with a Play button. Opened from the garden it is for the player's
/// current level, and Play starts match-3; opened for a sequence (daily challenge, tournament) it
/// is for the sequence's loaded level (a tournament's level shows as infinity), and Play loads it.
/// </summary>
public class UIMatch3TaskAdvancedWindow : UIBaseWindow
{
	public TMP_Text levelText;
	public RectTransform tasksRoot;
	public UICollectTaskInfo taskPrefab;

	private bool _sequence;
	private bool _tournament;
	private readonly List<UICollectTaskInfo> _rows = new List<UICollectTaskInfo>();

	public void OpenWindowSequence()
	{
		_sequence = true;
		OpenWindow();
	}

	public void OpenWindowTournamentSequence()
	{
		_sequence = true;
		_tournament = true;
		OpenWindow();
	}

	public override void OpenWindow()
	{
		var levelNum = _sequence ? LevelLoadController.Instance.LoadedLevelNum : GameController.Instance.GetMatch3Level();
		levelText.text = _tournament ? "\u221E" : levelNum.ToString();
		UITaskPanelWindow.ShowTasks(_rows, taskPrefab, tasksRoot, LevelLoadController.Instance.GetLevelTasks(levelNum));
		base.OpenWindow();
	}

	public void OnPlayButtonClick()
	{
		var sequence = _sequence;
		CloseWindow();
		if (sequence)
		{
			LevelLoadController.Instance.LoadCurrLevel();
			FieldCamera.Instance.ShowField();
		}
		else if (GameController.Instance.GetHearts() <= 0 && GameController.Instance.CanSubstractHeart())
		{
			// No heart: the lives popup; its close brings the bars back and an accepted result starts the level.
			UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives").OpenPopup(x =>
			{
				ShowGameHUD();
				if (x.CallbackType == PopupCallbackType.Accepted)
				{
					SceneLoader.Instance.TryStartMatch3();
				}
			});
		}
		else
		{
			SceneLoader.Instance.TryStartMatch3();
		}
	}

	/// <summary>
	/// Closing without playing brings back the main screen's bars that its Play hid.
	/// </summary>
	public override void TryCloseWindowByEscapeButton()
	{
		var sequence = _sequence;
		CloseWindow();
		if (!sequence)
		{
			ShowGameHUD();
		}
	}

	private static void ShowGameHUD()
	{
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ShowHUD();
	}

	public override void CloseWindow()
	{
		_sequence = false;
		_tournament = false;
		base.CloseWindow();
	}
}//EndOfclass
