/*
 * Thin helpers that send authenticated GET and DELETE requests to a Helix endpoint through
 * _baseHelixAuthAsync, with no body.
 */
using System.Net.Http;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    protected async Task<T> _getHelixAuthAsync<T>(string endpoint)
    {
        return await _baseHelixAuthAsync<T>(endpoint, HttpMethod.Get.Method, null, "helix").ConfigureAwait(false);
    }

    /// <summary>
    /// Query parameters must already be appended to the endpoint, because no body is sent.
    /// </summary>
    protected async Task<bool> _deleteHelixAuthAsync(string endpoint_with_param)
    {
        return await _baseHelixAuthAsync<bool>(endpoint_with_param, HttpMethod.Delete.Method, null, "helix").ConfigureAwait(false);
    }

}
