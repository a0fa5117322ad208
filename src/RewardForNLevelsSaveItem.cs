/*
 * Part save data for the completed-level count, saved under key "c" with class id 1.
 */
using GameDevWare.Serialization;

[TypeSerializer(typeof(SubClassSerializer<RewardForNLevelsSaveItem>))]
[ClassIdentificator(1)]
public class RewardForNLevelsSaveItem : BasePartSaveItem
{
    [ExtendedDataMember("c")]
    public int levelsCompleted;
}
