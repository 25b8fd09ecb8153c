using System.Net;

namespace Twitch.Common.Exceptions
{
    /// <summary>A 5xx status: the service failed or is unavailable.</summary>
    public class TwitchApiServerError : TwitchApiError
    {
        public TwitchApiServerError(HttpStatusCode errorCode, string message) : base(errorCode, message)
        {
        }
    }
}
