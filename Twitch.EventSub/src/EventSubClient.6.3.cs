/*
 * Declares three public events whose subscribe and unsubscribe are safe under concurrent callers,
 * a keep-alive timer that disconnects the client when it runs out, raisers for other handlers, and
 * thin static wrappers over WebSocketSharp, Serilog, Json.NET, delegate, task and string calls.
 * Each event accessor loops a compare-and-swap on its backing delegate field, so a subscription
 * made at the same moment on another thread is not lost. ResetPingTimer has to be called again
 * before ConnectTimeout passes, or OnPingElapsed calls Disconnect. LoadRequest pairs a JSON
 * payload with the Clock time at which it was built.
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
using WebSocketSharp;
using CloseEventArgs = WebSocketSharp.CloseEventArgs;
using ErrorEventArgs = WebSocketSharp.ErrorEventArgs;

public partial class EventSubClient
{
	public event EventHandler<FilterChangedEventArgs> NotificationReceived
	{
		add
		{
			// CompareExchange stores combined only if the field still holds previous. For example,
			// if another thread added handler B after this read, the call returns the field with B
			// in it, which differs from previous, so the loop combines again with B included.
			EventHandler<FilterChangedEventArgs> current = notificationHandler;
			EventHandler<FilterChangedEventArgs> previous;
			do
			{
				previous = current;
				var combined = (EventHandler<FilterChangedEventArgs>)CombineDelegates(previous, value);
				current = Interlocked.CompareExchange(ref notificationHandler, combined, previous);
			}
			while (current != previous);
		}
		// Same retry loop as add, using Delegate.Remove. Removing a handler that was never added
		// leaves the field unchanged, and removing the last one leaves it null.
		remove
		{
			EventHandler<FilterChangedEventArgs> current = notificationHandler;
			EventHandler<FilterChangedEventArgs> previous;
			do
			{
				previous = current;
				var remaining = (EventHandler<FilterChangedEventArgs>)RemoveDelegate(previous, value);
				current = Interlocked.CompareExchange(ref notificationHandler, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Same compare-and-swap pattern as NotificationReceived, applied to disconnectHandler.
	/// </summary>
	public event EventHandler<ProgressEventArgs> Disconnected
	{
		add
		{
			EventHandler<ProgressEventArgs> current = disconnectHandler;
			EventHandler<ProgressEventArgs> previous;
			do
			{
				previous = current;
				var combined = (EventHandler<ProgressEventArgs>)CombineDelegates(previous, value);
				current = Interlocked.CompareExchange(ref disconnectHandler, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<ProgressEventArgs> current = disconnectHandler;
			EventHandler<ProgressEventArgs> previous;
			do
			{
				previous = current;
				var remaining = (EventHandler<ProgressEventArgs>)RemoveDelegate(previous, value);
				current = Interlocked.CompareExchange(ref disconnectHandler, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Same compare-and-swap pattern, applied to sessionErrorHandler.
	/// </summary>
	public event EventHandler<RenderCompletedEventArgs> SessionError
	{
		add
		{
			EventHandler<RenderCompletedEventArgs> current = sessionErrorHandler;
			EventHandler<RenderCompletedEventArgs> previous;
			do
			{
				previous = current;
				var combined = (EventHandler<RenderCompletedEventArgs>)CombineDelegates(previous, value);
				current = Interlocked.CompareExchange(ref sessionErrorHandler, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<RenderCompletedEventArgs> current = sessionErrorHandler;
			EventHandler<RenderCompletedEventArgs> previous;
			do
			{
				previous = current;
				var remaining = (EventHandler<RenderCompletedEventArgs>)RemoveDelegate(previous, value);
				current = Interlocked.CompareExchange(ref sessionErrorHandler, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Restarts the keep-alive countdown. On the first call pingTask is null, so there is nothing
	/// to cancel.
	/// </summary>
	private void ResetPingTimer()
	{
		if (pingTask != null)
		{
			// The old delay is cancelled before its source is replaced. Without this it would
			// still finish, and its continuation would disconnect a live session.
			keepAliveCancellation.Cancel();
		}

		keepAliveCancellation = new CancellationTokenSource();
		// Task.Delay throws ArgumentOutOfRangeException unless ConnectTimeout is non-negative or
		// exactly -1 ms, which means wait forever.
		pingTask = Task.Delay(ConnectTimeout, keepAliveCancellation.Token);
		// NotOnCanceled makes the continuation run only when the delay completes. A reset
		// therefore never triggers a disconnect.
		pingTask.ContinueWith(OnPingElapsed, TaskContinuationOptions.NotOnCanceled);
	}

	public void OnOpened()
	{
		// The null-conditional reads the handler field once, so no subscribers means nothing is
		// raised.
		openedHandler?.Invoke(this, EventArgs.Empty);
	}

	private void OnClosed(WebSocketCloseStatus closeStatus)
	{
		closeStatusHandler?.Invoke(this, closeStatus);
	}

	public void OnReady()
	{
		readyHandler?.Invoke(this, EventArgs.Empty);
	}

	private void OnError(Exception exception)
	{
		errorHandler?.Invoke(this, exception);
	}

	/// <summary>
	/// This is reached only when a full ConnectTimeout passed with no reset. The finished delay
	/// task is not inspected.
	/// </summary>
	private void OnPingElapsed(Task task)
	{
		Disconnect();
	}

	/// <summary>
	/// Every event written through the returned logger carries this property. When
	/// destructureObjects is true, Serilog captures the value's structure instead of its ToString.
	/// </summary>
	internal static ILogger CreateLogger(string propertyName, object value, bool destructureObjects)
	{
		return Log.ForContext(propertyName, value, destructureObjects);
	}

	internal static bool IsSocketAlive(WebSocketSharp.WebSocket socket)
	{
		return socket.IsAlive;
	}

	/// <summary>
	/// When either argument is null, the other is returned, so the first subscription to an empty
	/// event works.
	/// </summary>
	internal static Delegate CombineDelegates(Delegate first, Delegate second)
	{
		return Delegate.Combine(first, second);
	}

	/// <summary>
	/// Removes the last occurrence of value's invocation list and returns null when nothing is
	/// left.
	/// </summary>
	internal static Delegate RemoveDelegate(Delegate source, Delegate value)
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

	internal static Assembly[] GetAssemblies(AppDomain domain)
	{
		return domain.GetAssemblies();
	}

	internal static void CloseSocket(WebSocketSharp.WebSocket socket, WebSocketSharp.CloseStatusCode code, string reason)
	{
		socket.Close(code, reason);
	}

	internal static void DisposeResource(IDisposable resource)
	{
		resource.Dispose();
	}

	/// <summary>
	/// Unsubscribing a handler that was never attached leaves the socket's event unchanged.
	/// </summary>
	internal static void RemoveOpenHandler(WebSocketSharp.WebSocket socket, EventHandler handler)
	{
		socket.OnOpen -= handler;
	}

	internal static void RemoveCloseHandler(WebSocketSharp.WebSocket socket, EventHandler<WebSocketSharp.CloseEventArgs> handler)
	{
		socket.OnClose -= handler;
	}

	internal static void RemoveErrorHandler(WebSocketSharp.WebSocket socket, EventHandler<WebSocketSharp.ErrorEventArgs> handler)
	{
		socket.OnError -= handler;
	}

	internal static void RemoveMessageHandler(WebSocketSharp.WebSocket socket, EventHandler<WebSocketSharp.MessageEventArgs> handler)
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

	internal static Exception GetErrorException(ErrorEventArgs args)
	{
		return args.Exception;
	}

	internal static string GetExceptionMessage(Exception exception)
	{
		return exception.Message;
	}

	internal static string GetErrorMessage(ErrorEventArgs args)
	{
		return args.Message;
	}

	internal static string ConcatStrings(string first, string second, string third)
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

	internal static string GetMessageData(MessageEventArgs args)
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

	internal static byte[] GetRawData(MessageEventArgs args)
	{
		return args.RawData;
	}

	/// <summary>
	/// Encoding.UTF8 replaces invalid byte sequences with U+FFFD rather than throwing.
	/// </summary>
	internal static string DecodeBytes(Encoding encoding, byte[] bytes)
	{
		return encoding.GetString(bytes);
	}

	/// <summary>
	/// Malformed JSON throws JsonReaderException, which reaches the caller.
	/// </summary>
	internal static JToken ParseJToken(string json)
	{
		return JToken.Parse(json);
	}

	internal static Stopwatch StartStopwatch()
	{
		return Stopwatch.StartNew();
	}

	/// <summary>
	/// Uses Clock, the same time source as LoadRequest timestamps.
	/// </summary>
	internal static DateTime GetUtcNow()
	{
		return Clock.UtcNow();
	}

	internal static string ToJsonString(JToken token, Formatting formatting, JsonConverter[] converters)
	{
		return token.ToString(formatting, converters);
	}

	/// <summary>
	/// Throws FormatException if the format refers to a placeholder index above 1.
	/// </summary>
	internal static string FormatString(string format, object first, object second)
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
	/// Ordinal value comparison, so two nulls count as equal.
	/// </summary>
	internal static bool StringEquals(string first, string second)
	{
		return first == second;
	}

	internal static string ConcatTwo(string first, string second)
	{
		return first + second;
	}

	internal static void StopStopwatch(Stopwatch stopwatch)
	{
		stopwatch.Stop();
	}

	internal static TimeSpan GetElapsed(Stopwatch stopwatch)
	{
		return stopwatch.Elapsed;
	}

	internal static string FormatSingle(string format, object value)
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
	/// A token that is already cancelled yields a task in the Canceled state instead of a delay.
	/// </summary>
	internal static Task DelayTask(TimeSpan delay, CancellationToken token)
	{
		return Task.Delay(delay, token);
	}

	/// <summary>
	/// The continuation runs only when options allow it for the antecedent's final state.
	/// </summary>
	internal static Task ContinueWithTask(Task task, Action<Task> continuation, TaskContinuationOptions options)
	{
		return task.ContinueWith(continuation, options);
	}

	/// <summary>
	/// Holds a payload together with the moment it was created.
	/// </summary>
	internal struct LoadRequest
	{
		public DateTime Timestamp;

		public JObject Payload;

		/// <summary>
		/// The timestamp is taken at construction, so it records when the request was built. A
		/// default(LoadRequest) instead has DateTime.MinValue and a null Payload.
		/// </summary>
		public LoadRequest(JObject payload)
		{
			this.Timestamp = CurrentTimestamp();
			this.Payload = payload;
		}

		internal static DateTime CurrentTimestamp()
		{
			return Clock.UtcNow();
		}
	}
}
