using System.Net;

namespace Twitch.Common.Exceptions
{
    /// <summary>A 401: the token is missing, expired or lacks the scope.</summary>
    public class TwitchApiUnauthorized : TwitchApiError
    {
        public TwitchApiUnauthorized(string message) : base(HttpStatusCode.Unauthorized, message)
        {
        }
    }
}
