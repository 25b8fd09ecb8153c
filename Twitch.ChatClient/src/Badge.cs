/// <summary>A chat badge shown on a message: its set id, version and image.</summary>
public class Badge
{
    public Badge(string id, string version, string imageUrl)
    {
        Id = id;
        Version = version;
        ImageUrl = imageUrl;
    }

    public string Id { get; }

    public string Version { get; }

    public string ImageUrl { get; }
}
