using Match3Engine;
using TMPro;
using UnityEngine;

/// <summary>
/// Shown when the moves ran out with goals left: lists what is still to collect and offers extra
/// moves for coins (dearer after each fail) or giving up, which ends the level.
/// </summary>
public class UIOutOfMovesWindow : UIBaseWindow
{
	public RectTransform goalsRoot;
	public UICollectTaskInfo goalPrefab;
	public TMP_Text priceText;
	public TMP_Text movesText;
	public int extraMovesCount = 5;
	public int[] movesPrices = { 900, 1200, 1500 };

	private int _price;
	private int _packageIndex;

	public void SetData(CollectLevelLogic.CollectingProgressData[] goals, int fails)
	{
		foreach (Transform row in goalsRoot)
		{
			Destroy(row.gameObject);
		}
		if (goals != null)
		{
			foreach (var goal in goals)
			{
				if (goal.collected >= goal.need)
					continue;
				var row = Instantiate(goalPrefab, goalsRoot, false);
				row.gameObject.SetActive(true);
				row.Id = goal.id;
				row.SetIcon(goal.id);
				row.SetData(goal.collected, goal.need);
			}
		}
		_packageIndex = Mathf.Clamp(fails - 1, 0, movesPrices.Length - 1);
		_price = movesPrices[_packageIndex];
		priceText.text = _price.ToString();
		movesText.text = "+" + extraMovesCount;
	}

	/// <summary>
	/// Pays for the extra moves and goes on with the level; without enough coins the bank opens.
	/// </summary>
	public void OnBuyMovesButtonClick()
	{
		if (!GameController.Instance.TrySpendCoins(_price, true))
		{
			var bank = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
			bank.OpenPopup(x => { });
			bank.BringToTheForeground();
			return;
		}
		CloseWindow();
		HUDController.Instance.UpdateCoinsCount();
		SessionAssistant.logic.AnalyticsCollector.OnTurnsRefill(new GameSettings.DealForFail { PackageIndex = _packageIndex, price = _price, moves = extraMovesCount });
		SessionAssistant.logic.ApplyGoods(new ExtraMoves { Count = extraMovesCount });
	}

	public void OnGiveUpButtonClick()
	{
		CloseWindow();
		SessionAssistant.logic.AnalyticsCollector.OnLevelFail();
		LevelLoadController.Instance.OnLevelEnd(false);
		LevelLoadController.Instance.EndMatch3Game();
	}
}//EndOfclass
