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
		ShowTasks(_rows, taskPrefab, tasksRoot, data);
	}

	/// <summary>
	/// Replaces the rows under root with one row a task, made from the prefab.
	/// </summary>
	public static void ShowTasks(List<UICollectTaskInfo> rows, UICollectTaskInfo prefab, RectTransform root, Dictionary<string, KeyValuePair<int, int>> tasks)
	{
		foreach (var row in rows)
		{
			if (row != null)
				Destroy(row.gameObject);
		}
		rows.Clear();
		if (tasks == null)
			return;
		foreach (var task in tasks)
		{
			var row = Instantiate(prefab, root, false);
			row.gameObject.SetActive(true);
			row.Id = task.Value.Key;
			row.SetIcon(task.Value.Key);
			row.SetData(task.Key, task.Value.Value);
			rows.Add(row);
		}
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
		HUDController.Instance.OnTaskPanelClosed();
	}
}//EndOfclass
