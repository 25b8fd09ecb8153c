/// <summary>
/// Represents a websocket conduit transport object.
/// </summary>
public class LabeledNode
    : SingleValueNode
{
    /// <summary>
    /// Represents a websocket conduit transport object.
    /// </summary>
    /// <param name="url">The websocket URL.</param>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public LabeledNode(string url)
        : base(url)
    {
        // Runs after the base constructor has already added the URL attribute.
        this.Kind = Module.o<string>(-480227484);
        // Replaces the default label that NodeBase sets when its fields are initialized.
        this.Label = Module.r<string>(634398721);
    }
}
