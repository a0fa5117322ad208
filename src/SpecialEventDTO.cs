/// <summary>
/// Server description of one special event; it is matched to a local event by id.
/// </summary>
[System.Serializable]
public class SpecialEventDTO
{
    public string id;
    public string type;
    public int minm3;
    public int maxm3; 
    public string start; 
    public string end;
}
