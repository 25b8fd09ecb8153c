/// <summary>
/// Represents a webhook conduit transport object.
/// </summary>
public class StyledNode
    : SingleValueNode
{
    /// <summary>
    /// Represents a webhook conduit transport object.
    /// </summary>
    /// <param name="url">The webhook URL.</param>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public StyledNode(string url)
        : base(url)
    {
        // Sets only Kind, so Label keeps the NodeBase default.
        this.Kind = Module.s<string>(1092301348);
    }
}
