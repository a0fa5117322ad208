/*
 * Shows a tooltip-style popup that lists rewards next to a button. SetData moves the background
 * onto the button, sizes it to the reward count and fills rewardsRoot with one prefab item per
 * reward. Any mouse press while the window is enabled closes it, and closing destroys the spawned
 * items.
 */
using UnityEngine;

public class DetailRewardPopUp : UIBaseWindow
{
  public RectTransform polzynok;
  public RectTransform rewardsRoot;
  public RectTransform bg;
  public RectTransform centerBg;
  [SerializeField]
  private float _elementWidth;
  [SerializeField]
  private float _nullWidth;

  private void Update()
  {
    // A press anywhere closes the popup, including a press inside it.
    if (CurrentState != UIElementState.Enabled || !Input.GetMouseButtonDown(0))
      return;
    CloseWindow();
  }

  public override void OpenWindow()
  {
    base.OpenWindow();
    BringToTheForeground();
  }

  public override void CloseWindow()
  {
    base.CloseWindow();
    foreach (Transform child in rewardsRoot)
      Object.Destroy(child.gameObject);
  }

  public void SetData(M3TournamentReward m3Reward, RectTransform butRect)
  {
    if (m3Reward == null || m3Reward.rewards == null)
      return;
    BaseReward[] rewards = new BaseReward[m3Reward.rewards.Length];
    for (int index = 0; index < m3Reward.rewards.Length; ++index)
      rewards[index] = BaseReward.CreateRewardByRewardData(m3Reward.rewards[index]);
    SetData(rewards, butRect);
  }

  public void SetData(BaseReward[] rewards, RectTransform butRect)
  {
    // The button's world position is converted into centerBg's local space and used as bg's local
    // position, with z dropped.
    Vector3 localPosition = centerBg.InverseTransformPoint(butRect.position);
    bg.localPosition = new Vector3(localPosition.x, localPosition.y, 0.0f);
    // Width is a base plus one slot per reward, e.g. _nullWidth 40 and _elementWidth 100 with 3
    // rewards gives 340.
    bg.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _nullWidth + _elementWidth * rewards.Length);
    for (int index = 0; index < rewardsRoot.childCount; ++index)
      Object.Destroy(rewardsRoot.GetChild(index).gameObject);
    for (int index = 0; index < rewards.Length; ++index)
    {
      BaseReward reward = rewards[index];
      // A reward whose prefab can't be loaded gets no item.
      GameObject resource = ResourceManager.GetResource<GameObject>("RewardPrefabs", reward.GetUIPrefabName());
      if (resource != null)
        Object.Instantiate<GameObject>(resource, rewardsRoot, false).GetComponent<UIRewardItem>().SetReward(reward, true);
    }
  }
}
