/// <summary>A record of the Helix users reply; no member of it is read.</summary>
public class PageSummary
{
}
