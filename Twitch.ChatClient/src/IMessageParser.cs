using System.Threading.Tasks;

/// <summary>Parses text tokens into media items.</summary>
public interface IMessageParser
{
    void ProcessMessage(string message, string sender);

    /// <summary>
    /// Returns false and sets item to null when the text is not parsed.
    /// </summary>
    bool TryParse(string text, out MediaItem item);

    Task RunAsync();
}
