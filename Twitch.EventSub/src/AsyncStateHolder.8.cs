/*
 * Manages one WebSocketSharp connection's lifecycle and a set of event subscriptions. RunAsync
 * fetches an EventSubResponse and passes each subscription that survives a status and transport
 * filter to a context call, stopping at the first TwitchApiError. SchedulePing restarts a single
 * delay on every call, and Disconnect runs only when a delay finishes without being replaced. The
 * On* methods raise handler fields with this instance as sender, and most remaining static members
 * are one-line wrappers over socket, delegate, JSON, encoding, stopwatch and logging calls.
 */
using System;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using WebSocketSharp;
using WebSocket = WebSocketSharp.WebSocket;

public partial class AsyncStateHolder
{
	/// <summary>
	/// Pairs a parsed payload with the clock reading taken when the struct is built, not when the
	/// message was sent.
	/// </summary>
	internal struct ChannelMessage
	{
		public DateTime Timestamp;

		public JObject Payload;

		public ChannelMessage(JObject payload)
		{
			Timestamp = GetTimestamp();
			Payload = payload;
		}

		internal static DateTime GetTimestamp()
		{
			return SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
		}
	}

	/// <summary>
	/// Each failure path logs and returns rather than throwing, so callers see a completed task
	/// either way.
	/// </summary>
	public async Task RunAsync()
	{
		EventSubResponse response = null;
		try
		{
			// The response stays null only when this call throws TwitchApiError, and that path
			// returns before response.Data is read.
			response = await Context._DSfbGZgW5Se9dVN5uSrEflg5h1Y().ConfigureAwait(continueOnCapturedContext: false);
		}
		catch (TwitchApiError)
		{
			Logger2.Debug(Module.s<string>(-673794014));
			return;
		}
		Logger2.Debug(Module.q<string>(-2088926059));
		foreach (EventSubData subscription in response.Data)
		{
			// Both comparisons ignore case. A subscription is skipped when its Status equals one
			// fixed string or its transport method differs from another, so only matching-method
			// subscriptions outside that status reach the call below.
			if (string.Equals(subscription.Status, Module.p<string>(-1188211656), StringComparison.OrdinalIgnoreCase) || !string.Equals(subscription.Transport.Method, Module.s<string>(-229276689), StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}
			try
			{
				await Context._h9OP4hw0BAtMxGZiSAIct9xCLGp(subscription.Id).ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (TwitchApiError)
			{
				Logger2.Debug(Module.u<string>(-786898090) + subscription.Type + Module.s<string>(2055389819) + subscription.Version + Module.u<string>(1527554456));
				// Returning instead of continuing means subscriptions after the failing one are
				// never passed to the context call.
				return;
			}
		}
	}

	private void SchedulePing()
	{
		// The task field and pingCancellation are assigned together below, with the source first,
		// so a non-null task means an earlier source exists to cancel.
		if (_AOhaBohL3BF7vpomDIuaOg45Hf4 != null)
		{
			pingCancellation.Cancel();
		}
		pingCancellation = CreateCancellationSource();
		_AOhaBohL3BF7vpomDIuaOg45Hf4 = Task.Delay(pingInterval, pingCancellation.Token);
		// NotOnCanceled stops a replaced delay from disconnecting. With a 30-second interval and
		// calls at 0 s and 20 s, the first delay is cancelled and Disconnect runs at 50 s unless
		// another call comes first.
		_AOhaBohL3BF7vpomDIuaOg45Hf4.ContinueWith(OnPingCompleted, TaskContinuationOptions.NotOnCanceled);
	}

	/// <summary>
	/// Does nothing when no handler is attached; OnClosedWithStatus, OnClosed and OnError follow
	/// the same null check.
	/// </summary>
	public void OnOpened()
	{
		if (openedHandler != null)
		{
			openedHandler.Invoke(this, EventArgs.Empty);
		}
	}

	private void OnClosedWithStatus(WebSocketCloseStatus status)
	{
		if (closeStatusHandler != null)
		{
			closeStatusHandler.Invoke(this, status);
		}
	}

	public void OnClosed()
	{
		if (closedHandler != null)
		{
			closedHandler.Invoke(this, EventArgs.Empty);
		}
	}

	private void OnError(Exception exception)
	{
		if (errorHandler != null)
		{
			errorHandler.Invoke(this, exception);
		}
	}

	/// <summary>
	/// Runs only after a delay has finished uncancelled; the task argument is ignored.
	/// </summary>
	private void OnPingCompleted(Task task)
	{
		Disconnect();
	}

	internal static ILogger CreateContextLogger(string propertyName, object value, bool destructureObjects)
	{
		return Log.ForContext(propertyName, value, destructureObjects);
	}

	internal static bool IsSocketAlive(WebSocket socket)
	{
		return socket.IsAlive;
	}

	/// <summary>
	/// Delegate.Combine returns a new delegate, and combining with null yields the other operand.
	/// </summary>
	internal static Delegate CombineHandlers(Delegate first, Delegate second)
	{
		return Delegate.Combine(first, second);
	}

	/// <summary>
	/// Returns null once the last handler is removed.
	/// </summary>
	internal static Delegate RemoveHandler(Delegate source, Delegate value)
	{
		return Delegate.Remove(source, value);
	}

	internal static CancellationTokenSource CreateCancellationSource()
	{
		return new CancellationTokenSource();
	}

	internal static AppDomain GetCurrentDomain()
	{
		return AppDomain.CurrentDomain;
	}

	internal static Assembly[] GetLoadedAssemblies(AppDomain domain)
	{
		return domain.GetAssemblies();
	}

	internal static void CloseSocket(WebSocket socket, CloseStatusCode code, string reason)
	{
		socket.Close(code, reason);
	}

	internal static void DisposeResource(IDisposable resource)
	{
		resource.Dispose();
	}

	internal static void UnsubscribeOpened(WebSocket socket, EventHandler handler)
	{
		socket.OnOpen -= handler;
	}

	internal static void UnsubscribeClosed(WebSocket socket, EventHandler<CloseEventArgs> handler)
	{
		socket.OnClose -= handler;
	}

	internal static void UnsubscribeError(WebSocket socket, EventHandler<WebSocketSharp.ErrorEventArgs> handler)
	{
		socket.OnError -= handler;
	}

	internal static void UnsubscribeMessage(WebSocket socket, EventHandler<MessageEventArgs> handler)
	{
		socket.OnMessage -= handler;
	}

	internal static void LogDebug(ILogger logger, string message)
	{
		logger.Debug(message);
	}

	internal static bool WasCleanClose(CloseEventArgs args)
	{
		return args.WasClean;
	}

	internal static Exception GetErrorException(WebSocketSharp.ErrorEventArgs args)
	{
		return args.Exception;
	}

	internal static string GetExceptionMessage(Exception exception)
	{
		return exception.Message;
	}

	internal static string GetErrorMessage(WebSocketSharp.ErrorEventArgs args)
	{
		return args.Message;
	}

	internal static string JoinThree(string first, string second, string third)
	{
		return first + second + third;
	}

	internal static void LogError(ILogger logger, Exception exception, string message)
	{
		logger.Error(exception, message);
	}

	internal static bool IsTextMessage(MessageEventArgs args)
	{
		return args.IsText;
	}

	internal static string GetMessageText(MessageEventArgs args)
	{
		return args.Data;
	}

	internal static bool IsBinaryMessage(MessageEventArgs args)
	{
		return args.IsBinary;
	}

	internal static Encoding GetUtf8Encoding()
	{
		return Encoding.UTF8;
	}

	internal static byte[] GetRawBytes(MessageEventArgs args)
	{
		return args.RawData;
	}

	/// <summary>
	/// Paired with GetUtf8Encoding and GetRawBytes to turn binary frames into text.
	/// </summary>
	internal static string DecodeBytes(Encoding encoding, byte[] bytes)
	{
		return encoding.GetString(bytes);
	}

	/// <summary>
	/// JToken.Parse throws JsonReaderException on malformed text.
	/// </summary>
	internal static JToken ParseJson(string json)
	{
		return JToken.Parse(json);
	}

	internal static Stopwatch StartTimer()
	{
		return Stopwatch.StartNew();
	}

	/// <summary>
	/// Reads the same clock member as ChannelMessage.GetTimestamp.
	/// </summary>
	internal static DateTime GetUtcNow()
	{
		return SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
	}

	internal static string ToJsonString(JToken token, Formatting formatting, JsonConverter[] converters)
	{
		return token.ToString(formatting, converters);
	}

	/// <summary>
	/// string.Format throws FormatException when the format names a placeholder index above 1.
	/// </summary>
	internal static string FormatTwo(string format, object first, object second)
	{
		return string.Format(format, first, second);
	}

	internal static void LogVerbose(ILogger logger, string message)
	{
		logger.Verbose(message);
	}

	internal static object ToObjectOfType(JToken token, Type type)
	{
		return token.ToObject(type);
	}

	/// <summary>
	/// The == operator is ordinal and case-sensitive, unlike the case-insensitive checks in
	/// RunAsync; two nulls compare equal.
	/// </summary>
	internal static bool AreEqual(string first, string second)
	{
		return first == second;
	}

	internal static string ConcatTwo(string first, string second)
	{
		return first + second;
	}

	internal static void StopTimer(Stopwatch stopwatch)
	{
		stopwatch.Stop();
	}

	internal static TimeSpan GetElapsed(Stopwatch stopwatch)
	{
		return stopwatch.Elapsed;
	}

	internal static string FormatOne(string format, object value)
	{
		return string.Format(format, value);
	}

	internal static void CancelSource(CancellationTokenSource source)
	{
		source.Cancel();
	}

	internal static CancellationToken GetToken(CancellationTokenSource source)
	{
		return source.Token;
	}

	/// <summary>
	/// Cancelling the token ends the returned task in the Canceled state, which a NotOnCanceled
	/// continuation skips.
	/// </summary>
	internal static Task DelayAsync(TimeSpan delay, CancellationToken token)
	{
		return Task.Delay(delay, token);
	}

	internal static Task ContinueWithTask(Task task, Action<Task> continuation, TaskContinuationOptions options)
	{
		return task.ContinueWith(continuation, options);
	}
}
