/// <summary>
/// Options class with no members, so its instances carry no settings.
/// </summary>
public class ListenerOptions
{
}
