/*
 * Wraps HttpClient GET, POST, PUT, PATCH and DELETE calls so that network-level failures are
 * logged through Serilog and turned into a null result instead of an exception. Each method builds
 * or sends one request, awaits it without capturing the synchronization context, and returns the
 * HttpResponseMessage untouched, so non-success status codes still arrive as normal responses the
 * caller must inspect. The methods share no state. They share only the same catch layout and the
 * caller's member name, which is filled in automatically when omitted and used as a log tag.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

/// <summary>
/// Callers must treat a null result as "no response was received". That covers a logged transport
/// error, a cancellation or timeout, or, for DELETE only, a disposed client.
/// </summary>
public static class HttpClientExtensions
{
    /// <summary>
    /// Sends a HTTP GET request to the specified relative URL.
    /// </summary>
    public static async Task<HttpResponseMessage> GetUrl(this HttpClient httpClient, string url,
        [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = null)
    {
        try
        {
            // A relative url resolves against the client's BaseAddress. Status codes such as 404
            // or 500 do not throw here and come back as a normal response.
            return await httpClient.GetAsync(url).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is WebException || 
                                          exception is HttpRequestException || 
                                          exception is SocketException)
        {
            // The caller name and url are logged as structured Serilog properties, so a failure
            // can be traced to the API method that issued it.
            Log.Error(exception, "[{CallingMethod}] GET: {Url}", callingMethod, url);
        }
        catch (AggregateException aggregateException)
        {
            // From the chain built by following InnerException, only exceptions whose exact type
            // is WebException are logged. Subclasses and other inner types are skipped, so an
            // aggregate holding none of them returns null with no log entry.
            foreach (var ex in aggregateException.FromHierarchy<Exception>(e => e.InnerException)
                .Where(e => e.GetType() == typeof(WebException)))
            {
                Log.Error(ex, "[{CallingMethod}] GET: {Url}", callingMethod, url);
            }
        }
        catch (TaskCanceledException)
        {
        }

        // HttpClient timeouts and cancellations surface as TaskCanceledException and reach this
        // line without any log entry. Exception types not listed in the catches propagate to the
        // caller.
        return null;
    }

    /// <summary>
    /// Sends a HTTP POST request to the specified relative URL.
    /// </summary>
    public static async Task<HttpResponseMessage> PostUrl(this HttpClient httpClient, string url, JObject requestBody,
        [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = null)
    {
        try
        {
            var requestMessage = new HttpRequestMessage(
                new HttpMethod("POST"), url);

            // With a null body the request goes out with no content at all, not an empty JSON
            // object.
            if (requestBody != null)
            {
                // JObject.ToString() emits indented JSON, and StringContent sets Content-Type to
                // application/json with a utf-8 charset.
                requestMessage.Content = new StringContent(requestBody.ToString(), Encoding.UTF8, "application/json");
            }

            // ConfigureAwait(false) lets the continuation run on any thread. Callers that block on
            // the task from a single-threaded context therefore do not deadlock waiting for it.
            return await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is WebException || 
                                          exception is HttpRequestException || 
                                          exception is SocketException)
        {
            Log.Error(exception, "[{CallingMethod}] GET: {Url}", callingMethod, url);
        }
        catch (AggregateException aggregateException)
        {
            foreach (var ex in aggregateException.FromHierarchy<Exception>(e => e.InnerException)
                .Where(e => e.GetType() == typeof(WebException)))
            {
                Log.Error(ex, "[{CallingMethod}] POST: {Url}", callingMethod, url);
            }
        }
        catch (TaskCanceledException)
        {
        }

        return null;
    }

    /// <summary>
    /// Sends a HTTP PUT request to the specified relative URL.
    /// </summary>
    public static async Task<HttpResponseMessage> PutUrl(this HttpClient httpClient, string url, JObject requestBody,
        [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = null)
    {
        try
        {
            var requestMessage = new HttpRequestMessage(
                new HttpMethod("PUT"), url);

            if (requestBody != null)
            {
                // The body rule is the same as for POST: null sends no content, and otherwise the
                // JObject is sent as UTF-8 JSON.
                requestMessage.Content = new StringContent(requestBody.ToString(), Encoding.UTF8, "application/json");
            }

            return await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is WebException || 
                                          exception is HttpRequestException || 
                                          exception is SocketException)
        {
            Log.Error(exception, "[{CallingMethod}] PUT: {Url}", callingMethod, url);
        }
        catch (AggregateException aggregateException)
        {
            foreach (var ex in aggregateException.FromHierarchy<Exception>(e => e.InnerException)
                .Where(e => e.GetType() == typeof(WebException)))
            {
                Log.Error(ex, "[{CallingMethod}] PUT: {Url}", callingMethod, url);
            }
        }
        catch (TaskCanceledException)
        {
        }

        return null;
    }

    /// <summary>
    /// Sends a HTTP PATCH request to the specified relative URL.
    /// </summary>
    public static async Task<HttpResponseMessage> PatchUrl(this HttpClient httpClient, string url, JObject requestBody,
        [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = null)
    {
        try
        {
            var requestMessage = new HttpRequestMessage(
                new HttpMethod("PATCH"), url);

            if (requestBody != null)
            {
                // A JObject with no properties is still sent, as the two-character body "{}".
                requestMessage.Content = new StringContent(requestBody.ToString(), Encoding.UTF8, "application/json");
            }

            return await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is WebException || 
                                          exception is HttpRequestException || 
                                          exception is SocketException)
        {
            Log.Error(exception, "[{CallingMethod}] PATCH: {Url}", callingMethod, url);
        }
        catch (AggregateException aggregateException)
        {
            foreach (var ex in aggregateException.FromHierarchy<Exception>(e => e.InnerException)
                .Where(e => e.GetType() == typeof(WebException)))
            {
                Log.Error(ex, "[{CallingMethod}] PATCH: {Url}", callingMethod, url);
            }
        }
        catch (TaskCanceledException)
        {
        }

        return null;
    }

    /// <summary>
    /// Sends a HTTP DELETE request to the specified relative URL.
    /// </summary>
    public static async Task<HttpResponseMessage> DeleteUrl(this HttpClient httpClient, string url,
        [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = null)
    {
        // The message is built before the try, so any exception from constructing it reaches the
        // caller directly. DELETE never attaches a body.
        var requestMessage = new HttpRequestMessage(
            new HttpMethod("DELETE"), url);

        try
        {
            return await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is WebException || 
                                          exception is HttpRequestException || 
                                          exception is SocketException)
        {
            Log.Error(exception, "[{CallingMethod}] DELETE: {Url}", callingMethod, url);
        }
        catch (AggregateException aggregateException)
        {
            foreach (var ex in aggregateException.FromHierarchy<Exception>(e => e.InnerException)
                .Where(e => e.GetType() == typeof(WebException)))
            {
                Log.Error(ex, "[{CallingMethod}] DELETE: {Url}", callingMethod, url);
            }
        }
        catch (TaskCanceledException)
        {
        }
        catch (ObjectDisposedException)
        {
        }

        // Unlike the other four methods, DELETE also returns null when the HttpClient has already
        // been disposed, because ObjectDisposedException is caught here as well.
        return null;
    }
}
