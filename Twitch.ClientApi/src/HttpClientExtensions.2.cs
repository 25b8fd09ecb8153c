/*
 * Wraps HttpClient calls for GET, POST, PUT and DELETE so that network failures become a logged
 * error and a null result instead of an exception. Each sending method builds its request,
 * sometimes attaching a JObject serialized as UTF-8 JSON, sends it, and returns the response as
 * is, including non-success status codes. Caught failures are logged with the URL and the calling
 * member's name, which the compiler fills in through CallerMemberName. Exceptions outside the
 * caught types still propagate, so callers must handle both a null result and a thrown exception.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

public static class HttpClientExtensions
{
	/// <summary>
	/// Sends a GET. The filtered catch runs first and handles the three network exception types
	/// directly. An AggregateException matches none of them, so it falls through to the next
	/// clause.
	/// </summary>
	public async static Task<HttpResponseMessage> SendGetAsync(this HttpClient client, string url, [CallerMemberName] string callerName = null)
	{
		try
		{
			HttpResponseMessage httpResponseMessage = await client.GetAsync(url).ConfigureAwait(false);
			return httpResponseMessage;
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, "Exception on {@httpMethod} {@message}", callerName, url);
		}
		catch (AggregateException ex)
		{
			// Walks the exception chain through GetInnerException and logs only entries whose type
			// is exactly WebException. Any other inner exceptions are dropped without a log entry.
			foreach (Exception current in HierarchyExtensions.Traverse<Exception>(ex, GetInnerException).Where(IsWebException))
			{
				Log.Error(current, "Exception on %s %s", callerName, url);
			}
		}
		catch (TaskCanceledException)
		{
		}
		// Reached after any caught failure. This includes a TaskCanceledException, such as an
		// HttpClient timeout or cancellation, which is swallowed without logging.
		return null;
	}

	/// <summary>
	/// Posts the JObject as JSON. A null json sends a POST with no body at all, not an empty JSON
	/// object.
	/// </summary>
	public async static Task<HttpResponseMessage> SendJsonAsync(this HttpClient client, string url, JObject json, [CallerMemberName] string callerName = null)
	{
		HttpMethod post = HttpMethod.Post;
		HttpRequestMessage httpRequestMessage = new HttpRequestMessage(post, url);
		if (json != null)
		{
			HttpContent httpContent = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
			httpRequestMessage.Content = httpContent;
		}
		try
		{
			HttpResponseMessage httpResponseMessage = await client.SendAsync(httpRequestMessage).ConfigureAwait(false);
			return httpResponseMessage;
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, "Exception on {@httpMethod} {@message}", callerName, url);
		}
		catch (AggregateException ex)
		{
			foreach (Exception current in HierarchyExtensions.Traverse<Exception>(ex, GetInnerException).Where(IsWebException))
			{
				Log.Error(current, "Exception on %s %s", callerName, url);
			}
		}
		catch (TaskCanceledException)
		{
		}
		return null;
	}

	/// <summary>
	/// Same flow as SendJsonAsync, but the request uses PUT.
	/// </summary>
	public async static Task<HttpResponseMessage> SendJsonWithMethodAsync(this HttpClient client, string url, JObject json, [CallerMemberName] string callerName = null)
	{
		HttpMethod put = HttpMethod.Put;
		HttpRequestMessage httpRequestMessage = new HttpRequestMessage(put, url);
		if (json != null)
		{
			HttpContent httpContent = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
			httpRequestMessage.Content = httpContent;
		}
		try
		{
			HttpResponseMessage httpResponseMessage = await client.SendAsync(httpRequestMessage).ConfigureAwait(false);
			return httpResponseMessage;
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, "Exception on {@httpMethod} {@message}", callerName, url);
		}
		catch (AggregateException ex)
		{
			foreach (Exception current in HierarchyExtensions.Traverse<Exception>(ex, GetInnerException).Where(IsWebException))
			{
				Log.Error(current, "Exception on %s %s", callerName, url);
			}
		}
		catch (TaskCanceledException)
		{
		}
		return null;
	}

	/// <summary>
	/// Same flow again with DELETE, carrying the JSON body only when one is given.
	/// </summary>
	public async static Task<HttpResponseMessage> SendJsonLoggedAsync(this HttpClient client, string url, JObject json, [CallerMemberName] string callerName = null)
	{
		HttpMethod delete = HttpMethod.Delete;
		HttpRequestMessage httpRequestMessage = new HttpRequestMessage(delete, url);
		if (json != null)
		{
			HttpContent httpContent = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
			httpRequestMessage.Content = httpContent;
		}
		try
		{
			HttpResponseMessage httpResponseMessage = await client.SendAsync(httpRequestMessage).ConfigureAwait(false);
			return httpResponseMessage;
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, "Exception on {@httpMethod} {@message}", callerName, url);
		}
		catch (AggregateException ex)
		{
			foreach (Exception current in HierarchyExtensions.Traverse<Exception>(ex, GetInnerException).Where(IsWebException))
			{
				Log.Error(current, "Exception on %s %s", callerName, url);
			}
		}
		catch (TaskCanceledException)
		{
		}
		return null;
	}

	/// <summary>
	/// Sends a DELETE with no body. Unlike the other methods, it also swallows
	/// ObjectDisposedException, for example when the client is already disposed, and returns null.
	/// </summary>
	public async static Task<HttpResponseMessage> SendRequestAsync(this HttpClient client, string url, [CallerMemberName] string callerName = null)
	{
		HttpMethod delete = HttpMethod.Delete;
		HttpRequestMessage httpRequestMessage = new HttpRequestMessage(delete, url);
		try
		{
			HttpResponseMessage httpResponseMessage = await client.SendAsync(httpRequestMessage).ConfigureAwait(false);
			return httpResponseMessage;
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, "Exception on {@httpMethod} {@message}", callerName, url);
		}
		catch (AggregateException ex)
		{
			foreach (Exception current in HierarchyExtensions.Traverse<Exception>(ex, GetInnerException).Where(IsWebException))
			{
				Log.Error(current, "Exception on %s %s", callerName, url);
			}
		}
		catch (TaskCanceledException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
		return null;
	}

	/// <summary>
	/// Step function for walking exception chains. It returns null at the end of a chain.
	/// </summary>
	private static Exception GetInnerException(Exception exception)
	{
		return exception.InnerException;
	}

	private static bool IsWebException(Exception exception)
	{
		// Compares exact types, so subclasses of WebException do not match.
		return exception.GetType() == typeof(WebException);
	}
}
