/// <summary>A Helix video record (videos), read by PageLoader.13's LoadPagesAsync.</summary>
public class Record
{
}
