/// <summary>
/// Pairs a reward with an integer weight and holds no logic of its own.
/// </summary>
public class RewardWithWeight
{
    public BaseReward reward;

    public int weight;
}
