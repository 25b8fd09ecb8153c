/*
 * Keeps one JSON serializer for the partial ClientApi class.
 */
using Newtonsoft.Json;

public partial class ClientApi
{
    /// <summary>
    /// Static, so every ClientApi instance shares this serializer.
    /// </summary>
    private static readonly JsonSerializer Serializer = new JsonSerializer();
}
