/*
 * Builds request URLs or JSON bodies and sends them through the class's Delete, Get and Patch
 * helpers. Deleting formats five caller values into one URL template and returns the helper's
 * boolean result. Fetching a page joins fixed segments with three caller parts. The two ending
 * methods each patch a JSON body and return the first item in the response, or null when the data
 * list is empty.
 */
using Newtonsoft.Json.Linq;

using System;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common;

partial class ApiClient
{
    internal async Task<bool> DeleteItemAsync(
        string firstText,
        string secondText,
        string thirdText,
        string fourthText,
        int number)
    {
        var url = string.Format(
            "<delete-url-format>",
            firstText,
            secondText,
            thirdText,
            fourthText,
            number);

        // Resumes on the captured context, unlike the other awaits here, which pass false.
        return await Delete(url)
            .ConfigureAwait(true);
    }

    internal async Task<CachedPage> GetCachedPageAsync(
        string firstPart,
        string secondPart,
        string thirdPart)
    {
        var url = string.Concat(new[]
        {
            "<page-url-part-1>",
            firstPart,
            "<page-url-part-2>",
            secondPart,
            "<page-url-part-3>",
            thirdPart
        });

        var result = await Get<DataResponse<CachedPage>>(url)
            .ConfigureAwait(false);

        // Yields the type's default value when the response data list is empty.
        return result.Data.FirstOrDefault();
    }

    private async Task<ChatChoice> EndChatChoiceAsync(
        EndStatus status,
        string titleText,
        string bodyText)
    {
        // Only the default EndStatus value maps to the first status text; every other value maps
        // to the second.
        var statusText = status == default(EndStatus)
            ? "<end-status-first>"
            : "<end-status-other>";

        var q = new JObject
        {
            { "titleText", titleText },
            { "bodyText", bodyText },
            { "status", statusText }
        };

        var result = await Patch<DataResponse<ChatChoice>>("<choice-url>", q)
            .ConfigureAwait(false);

        if (result.Data.Count > 0)
            return result.Data[0];
        else
            return null;
    }

    internal async Task<ListItem> EndPredictionAsync(
            PredictionEndType endOperationType,
            string twitchUserId,
            string predictionId,
            string? predictionWinnerOutcomeId)
    {
        // For example, Resolved becomes "RESOLVED" and Canceled becomes "CANCELED".
        var status = endOperationType.ToString().ToUpperInvariant(); // simple enum type to string

        var mutationData =
            new JObject
            {
                { "twitchUserId", twitchUserId },
                { "predictionId", predictionId },
                { "status", status }
            };

        // Resolving without a winner outcome id returns null before any request is sent.
        if (endOperationType == PredictionEndType.Resolved && string.IsNullOrEmpty(predictionWinnerOutcomeId))
            return null;

        if (endOperationType == PredictionEndType.Resolved)
            mutationData["predictionWinnerOutcomeId"] = predictionWinnerOutcomeId; // only used when resolving

        var result = await Patch<DataResponse<ListItem>>("<prediction-url>", mutationData)
            .ConfigureAwait(false);

        if (result.Data.Count > 0)
            return result.Data[0];
        else
            return null;
    }
}
