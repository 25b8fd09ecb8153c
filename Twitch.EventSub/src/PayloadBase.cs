/// <summary>
/// Empty common base type for the payload classes that EventSubMessage builds.
/// </summary>
public class PayloadBase
{
}
