using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's goals shown before play: one row (icon, task text, count) per goal. Closing it
/// brings the HUD and the board in.
/// </summary>
public class UITaskPanelWindow : UIBaseWindow
{
	public RectTransform tasksRoot;
	public UICollectTaskInfo taskPrefab;

	private readonly List<UICollectTaskInfo> _rows = new List<UICollectTaskInfo>();

	/// <summary>
	/// Keys are the task texts, values the goal's chip id and count.
	/// </summary>
	public void SetData(Dictionary<string, KeyValuePair<int, int>> data)
	{
		foreach (var row in _rows)
		{
			if (row != null)
				Destroy(row.gameObject);
		}
		_rows.Clear();
		if (data == null)
			return;
		foreach (var task in data)
		{
			var row = Instantiate(taskPrefab, tasksRoot, false);
			row.gameObject.SetActive(true);
			row.Id = task.Value.Key;
			row.SetIcon(task.Value.Key);
			row.SetData(task.Key, task.Value.Value);
			_rows.Add(row);
		}
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
		HUDController.Instance.OnTaskPanelClosed();
	}
}//EndOfclass
