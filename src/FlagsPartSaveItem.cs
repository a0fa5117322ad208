/*
 * Part save data holding a PartsFlags bit set, serialized under key "f" with class id 2.
 */
using GameDevWare.Serialization;

[TypeSerializer(typeof(SubClassSerializer<FlagsPartSaveItem>))]
[ClassIdentificator(2)]
public class FlagsPartSaveItem: BasePartSaveItem
{
    [ExtendedDataMember("f")]
    public PartsFlags partsFlags;

    public void SetPartFlags(PartsFlags flags, bool value)
    {
        if(value)
        {
            partsFlags |= flags;
        }
        else
        {
            partsFlags &= ~flags;
        }
    }

    public bool CheckPartFlags(PartsFlags flags)
    {
        // True only when every requested bit is set; when several flags are passed, one missing
        // bit gives false.
        return (partsFlags & flags) == flags;
    }
}
