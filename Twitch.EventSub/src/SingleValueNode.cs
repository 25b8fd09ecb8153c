/// <summary>
/// Represents a webhook conduit transport object.
/// </summary>
public class SingleValueNode
    : NodeBase
{
    /// <summary>
    /// Represents a webhook conduit transport object.
    /// </summary>
    /// <param name="url">The webhook URL.</param>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public SingleValueNode(string url)
    {
        // Dictionary.Add throws on a duplicate key, so a derived type must not add this key again.
        this.Attributes.Add(
            Module.p<string>(287101657),
            url
        );
    }
}
