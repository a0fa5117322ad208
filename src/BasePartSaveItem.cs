/*
 * Polymorphic base for per-part event save data, serialized through its registered subclasses.
 */
using GameDevWare.Serialization;

[TypeSerializer(typeof(SubClassSerializer<BasePartSaveItem>))]
[SubClass(typeof(FlagsPartSaveItem))]
[SubClass(typeof(RewardForNLevelsSaveItem))]
public class BasePartSaveItem
{
}
