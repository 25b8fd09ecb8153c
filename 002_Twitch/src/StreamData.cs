/// <summary>A record of the Helix channel search reply; no member of it is read.</summary>
public class StreamData
{
}
