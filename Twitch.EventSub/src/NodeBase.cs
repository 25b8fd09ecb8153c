using System.Collections.Generic;

/// <summary>
/// Represents a conduit transport object for subscription.
/// </summary>
public class NodeBase
{
    /// <summary>
    /// Only the public setter on Id lets code outside this type change these values after
    /// construction.
    /// </summary>
    private string id;
    /// <summary>
    /// Stays null unless a derived constructor sets it.
    /// </summary>
    private string kind;

    /// <summary>
    /// Default label; some derived types overwrite it in their constructors.
    /// </summary>
    private string label =
        Module.p<string>(-1967182841);

    /// <summary>
    /// Gets the identifier of the connection channel.
    /// </summary>
    public string Id
    {
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
    }

    /// <summary>
    /// Gets the connection type.
    /// </summary>
    public string Kind
    {
        get
        {
            return this.kind;
        }
        protected set
        {
            this.kind = value;
        }
    }

    /// <summary>
    /// Gets the connection state/method
    /// </summary>
    public string Label
    {
        get
        {
            return this.label;
        }
        protected set
        {
            this.label = value;
        }
    }

    /// <summary>
    /// Stores the dictionary of subscription information for this conduit.
    /// </summary>
    public Dictionary<
        string,
        string
    > Attributes =>
        this.attributes;

    /// <summary>
    /// Read-only reference, so the dictionary is never replaced, though entries can still be added.
    /// </summary>
    readonly Dictionary<string, string> attributes =
        new Dictionary<string, string>();

    /// <summary>
    /// Determines whether the connection object is synced or requires re-sync.
    /// </summary>
    public bool IsSynced
    {
        // Carries no default beyond false; nothing shown here sets it.
        get;
        set;
    }

    /// <summary>
    /// Represents a conduit transport object for subscription.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
    )]
    public NodeBase() { }
}
