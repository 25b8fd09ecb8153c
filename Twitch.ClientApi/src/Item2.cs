/// <summary>A Helix stream record (streams), read by FetchAllAsync.</summary>
public class Item2 : StreamData
{
}
