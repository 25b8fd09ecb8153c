/// <summary>
/// Declares an empty class with no members, state or behavior.
/// </summary>
public class EmptyMarker
{
}
