/// <summary>
/// Represents a conduit transport object for subscriptions.
/// </summary>
public class PairNode
    : NodeBase
{
    /// <summary>
    /// Represents a conduit transport object for subscriptions.
    /// </summary>
    /// <param name="url">The webhook URL.</param>
    /// <param name="sessionId">The session ID.</param>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public PairNode(string url, string sessionId)
    {
        // Both entries are added in the base constructor, before any derived constructor sets Kind
        // or Label.
        this.Attributes.Add(
            Module.p<string>(287101657),
            url
        );

        // Dictionary.Add throws ArgumentException if this key matches the one added above.
        this.Attributes.Add(
            Module.o<string>(1162608751),
            sessionId
        );
    }
}
