/// <summary>
/// Represents a conduit transport object for subscriptions.
/// </summary>
public class SwappedPairNode
    : NodeBase
{
    /// <summary>
    /// Represents a conduit transport object for subscriptions.
    /// </summary>
    /// <param name="registrationId">The conduit registration ID.</param>
    /// <param name="sessionId">The session ID.</param>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public SwappedPairNode(string registrationId, string sessionId)
    {
        // Adds the registration ID under its own key, not the URL key the other node types use.
        this.Attributes.Add(
            Module.o<string>(-2049410007),
            registrationId
        );

        // Dictionary.Add throws ArgumentException if this key matches the one added above.
        this.Attributes.Add(
            Module.r<string>(-1390889911),
            sessionId
        );
    }
}
