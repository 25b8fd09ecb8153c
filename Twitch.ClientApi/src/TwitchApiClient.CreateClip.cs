using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Creates a clip on the specified channel
    /// </summary>
    /// <param name="clipId">The channel id to create the clip on.</param>
    [SuppressMessage("ReSharper", "PossibleNullReferenceException", Justification = "Error handling for these is via TwitchApiError exceptions and not null.")]
    public async Task<ClipData> CreateClip(string clipId)
    {
        // The argument is appended as the final URL segment with no encoding, so it must be an id
        // that is already URL-safe.
        var url = Module.p<string>(-618225129) + clipId;

        try
        {
            // Send the initial clip request.
            var clipCreationResponse = await this.Post<ApiResponse<ClipCreated>>(url, new JObject()).ConfigureAwait(false);
            if (clipCreationResponse.Data.Count > 0)
            {
                var clip = clipCreationResponse.Data[0];
                var clipUrl = Module.o<string>(-2114085752) + clip.Id;

                // Delay for a few seconds to allow for creation
                await Task.Delay(TimeSpan.FromSeconds(15));

                // Get the clip data
                var get = await this.Get<ApiResponse<ClipData>>(clipUrl);
                // Only one retry is made and it follows at once, with no further delay.
                if (get.Data.Count == 0)
                {
                    // Query once more if the clip is not available yet.
                    get = await this.Get<ApiResponse<ClipData>>(clipUrl).ConfigureAwait(false);
                }

                // Null stands for a clip that is still not available after the retry, as well as a
                // failed create.
                return get.Data.Count > 0 ? get.Data[0] : null;
            }

            return null;
        }
        catch (TwitchApiError)
        {
            // API errors from either the create or the fetch come back as null, so callers cannot
            // tell failure from a slow clip.
            return null;
        }
    }
}
