/*
 * A road substrate that stores an animal id and a road id, and redraws its bordered tile from
 * which neighbouring slots also carry a road.
 */
using UnityEngine;

public class AnimalRoad : Substrate
{
    public int animId;
    public int roadId;

    [SerializeField] private Match3Engine.PathBorderedTile _tile;

    public void Initialize(int animId, int roadId)
    {

        this.animId = animId;
        this.roadId = roadId;
    }

    public void UpdateBorders()
    {
        if (!slot)
        {
            return;
        }

        foreach (var item in Match3Engine.Utils.DirMap)
        {
            int[] offset = item.Value;
            Match3Engine.Slot neighbour = Match3Engine.FieldAssistant.Instance.GetSlot(slot.x + offset[0], slot.y + offset[1]);
            // A side gets a border when there is no neighbouring slot or that slot holds no road
            // substrate.
            _tile.Env[item.Key] = !neighbour || !neighbour.GetSubstrate<AnimalRoad>();
        }

        _tile.UpdateState();
    }
}
