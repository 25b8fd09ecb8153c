namespace Twitch.Common.Http
{
    /// <summary>Values the request bodies send as text.</summary>
    public static class CommonHttpConstants
    {
        public const string BOOLEAN_TRUE = "true";
    }
}
