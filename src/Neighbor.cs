/// <summary>
/// Holds a neighbor's display name, picture URL and numeric id, all filled by the constructor.
/// </summary>
public class Neighbor
{
	public string NeighborName;
	public string FriendPictureUrl;
	public int Id;

    public Neighbor(string neighborName, string friendPictureUrl, int id)
    {
        NeighborName = neighborName;
        FriendPictureUrl = friendPictureUrl;
        Id = id;
    }
}
