/*
 * Two ways to end a prediction; their upper-cased names become the request status.
 */
using Twitch.Common;

public partial class ApiClient
{
    internal enum PredictionEndType
    {
        Resolved,
        Canceled
    }
}
