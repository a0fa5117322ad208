using UnityEngine;

/// <summary>
/// Reward detail bubble placed at the tapped button and sized to the number of rewards.
/// </summary>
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
    // Any click while the bubble is enabled closes it.
    if (this.CurrentState != UIElementState.Enabled || !Input.GetMouseButtonDown(0))
      return;
    this.CloseWindow();
  }

  public override void OpenWindow()
  {
    base.OpenWindow();
    this.BringToTheForeground();
  }

  public override void CloseWindow()
  {
    base.CloseWindow();
    foreach (Transform transform in this.rewardsRoot)
      Object.Destroy((Object) transform.gameObject);
  }

  public void SetData(M3TournamentReward m3Reward, RectTransform butRect)
  {
    if (m3Reward == null || m3Reward.rewards == null)
      return;
    // Tournament reward data is converted into reward objects before the shared layout runs.
    BaseReward[] rewards = new BaseReward[m3Reward.rewards.Length];
    for (int index = 0; index < m3Reward.rewards.Length; ++index)
      rewards[index] = BaseReward.CreateRewardByRewardData(m3Reward.rewards[index]);
    this.SetData(rewards, butRect);
  }

  public void SetData(BaseReward[] rewards, RectTransform butRect)
  {
    Vector3 localPosition = this.centerBg.InverseTransformPoint(butRect.position);
    this.bg.localPosition = new Vector3(localPosition.x, localPosition.y, 0.0f);
    // Width grows linearly: for example, with a base width of 40 and an element width of 100,
    // three rewards give 340.
    this.bg.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this._nullWidth + this._elementWidth * (float) rewards.Length);
    for (int index = 0; index < ((Transform) this.rewardsRoot).childCount; ++index)
      Object.Destroy((Object) ((Component) ((Transform) this.rewardsRoot).GetChild(index)).gameObject);
    for (int index = 0; index < rewards.Length; ++index)
    {
      BaseReward reward = rewards[index];
      GameObject resource = ResourceManager.GetResource<GameObject>("RewardPrefabs", reward.GetUIPrefabName());
      // Rewards without a prefab are skipped, but the bubble width still counts them.
      if ((Object) resource != (Object) null)
        Object.Instantiate<GameObject>(resource, (Transform) this.rewardsRoot, false).GetComponent<UIRewardItem>().SetReward(reward, true);
    }
  }
}
