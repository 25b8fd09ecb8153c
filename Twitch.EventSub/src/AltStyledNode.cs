/// <summary>
/// Represents a websocket conduit transport object.
/// </summary>
public class AltStyledNode
    : SingleValueNode
{
    /// <summary>
    /// Represents a websocket conduit transport object.
    /// </summary>
    /// <param name="url">The websocket URL.</param>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public AltStyledNode(string url)
        : base(url)
    {
        // Sets only Kind, so Label keeps the NodeBase default.
        this.Kind = Module.s<string>(-1790827235);
    }
}
