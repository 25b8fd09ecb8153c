/*
 * Sends HTTP requests through an HttpClient and turns network failures into a logged null result
 * instead of an exception. Each extension method issues one request and awaits it without resuming
 * on the captured context. On a WebException, HttpRequestException or SocketException it logs the
 * error with the calling member's name and the URL. Any other exception type, such as a
 * cancellation, propagates to the caller.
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
	/// Sends a request with no body to url; when callerName is omitted it is filled with the
	/// calling member's name, so it only needs passing when forwarding for another caller.
	/// </summary>
	public static async Task<HttpResponseMessage> SendRequestAsync(this HttpClient client, string url, [CallerMemberName] string callerName = null)
	{
		HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(Module.r<string>(1230539772)), url);
		// A response with an error status code is still returned here; only a thrown exception
		// leads to null.
		try
		{
			return await client.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, Module.q<string>(-1712912445), callerName, url);
		}
		catch (AggregateException ex)
		{
			// Only exceptions whose exact type is WebException are logged, and subclasses are
			// skipped; an AggregateException holding none of them returns null with no log entry.
			foreach (Exception inner in ex.Traverse<Exception>(e => e.InnerException).Where(e => e.GetType() == typeof(WebException)))
			{
				Log.Error(inner, Module.o<string>(-1311361875), callerName, url);
			}
		}
		// Null means no response was obtained, so callers must check for it before reading the
		// result.
		return null;
	}

	/// <summary>
	/// Same flow as SendRequestAsync, but the request goes through GetAsync instead of a built
	/// HttpRequestMessage.
	/// </summary>
	public static async Task<HttpResponseMessage> GetWithLogAsync(this HttpClient client, string url, [CallerMemberName] string callerName = null)
	{
		try
		{
			return await client.GetAsync(url).ConfigureAwait(continueOnCapturedContext: false);
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, Module.s<string>(1262235533), callerName, url);
		}
		catch (AggregateException ex)
		{
			foreach (Exception inner in ex.Traverse<Exception>(e => e.InnerException).Where(e => e.GetType() == typeof(WebException)))
			{
				Log.Error(inner, Module.o<string>(-837899887), callerName, url);
			}
		}
		return null;
	}

	public static async Task<HttpResponseMessage> SendJsonAsync(this HttpClient client, string url, JObject body, [CallerMemberName] string callerName = null)
	{
		HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(Module.r<string>(205463385)), url);
		// With a null body the request is sent with no content at all, not an empty JSON document.
		if (body != null)
		{
			// The JObject is serialized to text and sent as UTF-8 with the content type given
			// here.
			request.Content = new StringContent(body.ToString(), Encoding.UTF8, Module.o<string>(827669422));
		}
		try
		{
			return await client.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, Module.q<string>(-1041947815), callerName, url);
		}
		catch (AggregateException ex)
		{
			foreach (Exception inner in ex.Traverse<Exception>(e => e.InnerException).Where(e => e.GetType() == typeof(WebException)))
			{
				Log.Error(inner, Module.q<string>(-1041947815), callerName, url);
			}
		}
		return null;
	}

	/// <summary>
	/// Same as SendJsonAsync apart from the values given for the method, content type and log
	/// message.
	/// </summary>
	public static async Task<HttpResponseMessage> SendJsonBodyAsync(this HttpClient client, string url, JObject body, [CallerMemberName] string callerName = null)
	{
		HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(Module.p<string>(849482241)), url);
		if (body != null)
		{
			request.Content = new StringContent(body.ToString(), Encoding.UTF8, Module.s<string>(-1015858996));
		}
		try
		{
			return await client.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, Module.q<string>(-736477062), callerName, url);
		}
		catch (AggregateException ex)
		{
			foreach (Exception inner in ex.Traverse<Exception>(e => e.InnerException).Where(e => e.GetType() == typeof(WebException)))
			{
				Log.Error(inner, Module.q<string>(-736477062), callerName, url);
			}
		}
		return null;
	}

	/// <summary>
	/// Differs from SendJsonBodyAsync only in the value passed to HttpMethod; the content type and
	/// log message are shared.
	/// </summary>
	public static async Task<HttpResponseMessage> SendJsonContentAsync(this HttpClient client, string url, JObject body, [CallerMemberName] string callerName = null)
	{
		HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(Module.p<string>(-1652829797)), url);
		if (body != null)
		{
			request.Content = new StringContent(body.ToString(), Encoding.UTF8, Module.s<string>(-1015858996));
		}
		try
		{
			return await client.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
		}
		catch (Exception ex) when (ex is WebException || ex is HttpRequestException || ex is SocketException)
		{
			Log.Error(ex, Module.q<string>(-736477062), callerName, url);
		}
		catch (AggregateException ex)
		{
			foreach (Exception inner in ex.Traverse<Exception>(e => e.InnerException).Where(e => e.GetType() == typeof(WebException)))
			{
				Log.Error(inner, Module.q<string>(-736477062), callerName, url);
			}
		}
		return null;
	}
}
