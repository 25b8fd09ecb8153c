/// <summary>A Helix stream record (streams?first=100), read by FetchItemsAsync.</summary>
public class Record2 : StreamData
{
}
