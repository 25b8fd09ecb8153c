using System.Net;
using System.Net.Http;

namespace Twitch.Common.Exceptions
{
    /// <summary>A 429: the rate limit was hit; Response carries the rate-limit headers.</summary>
    public class RateLimitExceededException : TwitchApiError
    {
        public RateLimitExceededException(HttpResponseMessage response) : base((HttpStatusCode)429, "Too Many Requests")
        {
            Response = response;
        }

        public HttpResponseMessage Response { get; }
    }
}
