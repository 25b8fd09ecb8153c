/// <summary>
/// Represents a websocket conduit transport object.
/// </summary>
public class StyledPairNode
    : PairNode
{
    /// <summary>
    /// Represents a websocket conduit transport object.
    /// </summary>
    /// <param name="url">The websocket URL.</param>
    /// <param name="sessionId">The session ID.</param>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public StyledPairNode(
        string url,
        string sessionId
    )
        : base(url, sessionId)
    {
        // Runs after both attributes have been added by the PairNode constructor.
        this.Kind = Module.s<string>(2083328323);
        // Uses the same label as LabeledNode, replacing the NodeBase default.
        this.Label = Module.r<string>(634398721);
    }
}
