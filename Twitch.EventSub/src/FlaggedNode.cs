/// <summary>
/// Represents a websocket conduit transport object.
/// </summary>
public class FlaggedNode
    : SingleValueNode
{
    /// <summary>
    /// Represents a websocket conduit transport object.
    /// </summary>
    /// <param name="url">The websocket URL.</param>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public FlaggedNode(string url)
        : base(url)
    {
        // Sets only Kind, so Label keeps the NodeBase default.
        this.Kind = Module.q<string>(496731134);
    }
}
