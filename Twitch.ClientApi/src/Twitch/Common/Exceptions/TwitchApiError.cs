using System;
using System.Net;

namespace Twitch.Common.Exceptions
{
    /// <summary>
    /// A Helix request that came back with a failure status; ErrorCode is that status and the
    /// message is the response body.
    /// </summary>
    public class TwitchApiError : Exception
    {
        public TwitchApiError(HttpStatusCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public HttpStatusCode ErrorCode { get; }
    }
}
