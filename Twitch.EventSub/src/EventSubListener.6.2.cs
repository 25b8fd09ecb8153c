/*
 * Defines the listener's public events, a ping timer that disconnects when it is not restarted in
 * time, and helpers that raise connection events. It also holds thin static wrappers over
 * websocket-sharp, Serilog, Json.NET, string, stopwatch and task calls. Each event stores its
 * handlers in a private delegate field that is updated without locks. The ChannelMessage struct
 * pairs a JSON payload with the UTC time it was created.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocket = WebSocketSharp.WebSocket;

public partial class EventSubListener
{
	public event EventHandler<ListArgs> MessageReceived
	{
		add
		{
			// The add and remove loops both work as a compare-and-swap retry. They take a snapshot
			// of the field and build a new delegate list from it. CompareExchange stores that list
			// only if the field still holds the snapshot, and it returns what the field really
			// held. If another thread changed the field in between, the returned value differs, so
			// the loop runs again with that fresher list. Without the loop, a handler added at the
			// same moment could be lost.
			EventHandler<ListArgs> eventHandler = messageHandler;
			EventHandler<ListArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ListArgs> value2 = (EventHandler<ListArgs>)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref messageHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<ListArgs> eventHandler = messageHandler;
			EventHandler<ListArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				// Delegate.Remove drops the last matching entry. If nothing matches it returns the
				// list unchanged, and removing the only handler leaves the field null.
				EventHandler<ListArgs> value2 = (EventHandler<ListArgs>)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref messageHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public event EventHandler<ProfileArgs> Notification
	{
		add
		{
			// Uses the same compare-and-swap retry as MessageReceived, applied to the errorHandler
			// field.
			EventHandler<ProfileArgs> eventHandler = errorHandler;
			EventHandler<ProfileArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ProfileArgs> value2 = (EventHandler<ProfileArgs>)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref errorHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<ProfileArgs> eventHandler = errorHandler;
			EventHandler<ProfileArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ProfileArgs> value2 = (EventHandler<ProfileArgs>)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref errorHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public event EventHandler<EventArgsBlock> Closed
	{
		add
		{
			// Uses the same compare-and-swap retry, applied to the closeEventHandler field.
			EventHandler<EventArgsBlock> eventHandler = closeEventHandler;
			EventHandler<EventArgsBlock> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<EventArgsBlock> value2 = (EventHandler<EventArgsBlock>)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref closeEventHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<EventArgsBlock> eventHandler = closeEventHandler;
			EventHandler<EventArgsBlock> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<EventArgsBlock> value2 = (EventHandler<EventArgsBlock>)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref closeEventHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public event EventHandler<ErrorArgs> Opened2
	{
		add
		{
			// Uses the same compare-and-swap retry, applied to the openEventHandler field.
			EventHandler<ErrorArgs> eventHandler = openEventHandler;
			EventHandler<ErrorArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ErrorArgs> value2 = (EventHandler<ErrorArgs>)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref openEventHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<ErrorArgs> eventHandler = openEventHandler;
			EventHandler<ErrorArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ErrorArgs> value2 = (EventHandler<ErrorArgs>)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref openEventHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Works as a watchdog: each call pushes the disconnect back by a full pingInterval. If it is
	/// not called again within that time, the delay finishes and OnPingContinued disconnects.
	/// Task.Delay throws ArgumentOutOfRangeException if pingInterval is negative and not the
	/// infinite value of -1 ms.
	/// </summary>
	private void RestartPing()
	{
		if (pingTask != null)
		{
			// Cancelling the earlier delay keeps its continuation from running, because that
			// continuation was registered with NotOnCanceled. Without this, an older timer could
			// still disconnect a connection that has just been refreshed.
			pingCancellation.Cancel();
		}
		pingCancellation = new CancellationTokenSource();
		pingTask = Task.Delay(pingInterval, pingCancellation.Token);
		// The continuation runs only when the delay completes normally, never when it is
		// cancelled.
		pingTask.ContinueWith(OnPingContinued, TaskContinuationOptions.NotOnCanceled);
	}

	public void RaiseOpen()
	{
		// When nothing is subscribed to connectedHandler, raising the event does nothing.
		if (connectedHandler != null)
		{
			connectedHandler(this, EventArgs.Empty);
		}
	}

	private void RaiseCloseWithStatus(WebSocketCloseStatus closeStatus)
	{
		if (closeWithStatusHandler != null)
		{
			closeWithStatusHandler(this, closeStatus);
		}
	}

	public void RaiseClose()
	{
		if (closeHandler != null)
		{
			closeHandler(this, EventArgs.Empty);
		}
	}

	private void RaiseError(Exception exception)
	{
		if (exceptionHandler != null)
		{
			exceptionHandler(this, exception);
		}
	}

	/// <summary>
	/// Runs only after a full pingInterval passes with no RestartPing call, and then ends the
	/// connection.
	/// </summary>
	private void OnPingContinued(Task previousTask)
	{
		Disconnect();
	}

	internal static Serilog.ILogger CreateLogger(string propertyName, object value, bool destructureObjects)
	{
		return Serilog.Log.ForContext(propertyName, value, destructureObjects);
	}

	internal static bool IsSocketAlive(WebSocket socket)
	{
		return socket.IsAlive;
	}

	internal static Delegate CombineHandlers(Delegate source, Delegate value)
	{
		return Delegate.Combine(source, value);
	}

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

	internal static Assembly[] GetAssemblies(AppDomain domain)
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

	internal static void RemoveOpenHandler(WebSocket socket, EventHandler handler)
	{
		socket.OnOpen -= handler;
	}

	internal static void RemoveCloseHandler(WebSocket socket, EventHandler<CloseEventArgs> handler)
	{
		socket.OnClose -= handler;
	}

	internal static void RemoveErrorHandler(WebSocket socket, EventHandler<ErrorEventArgs> handler)
	{
		socket.OnError -= handler;
	}

	internal static void RemoveMessageHandler(WebSocket socket, EventHandler<MessageEventArgs> handler)
	{
		socket.OnMessage -= handler;
	}

	internal static void LogDebug(Serilog.ILogger logger, string message)
	{
		logger.Debug(message);
	}

	internal static bool WasCleanClose(CloseEventArgs args)
	{
		return args.WasClean;
	}

	internal static Exception GetException(ErrorEventArgs args)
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

	/// <summary>
	/// The C# + operator treats a null string as empty, so ConcatThree("a", null, "c") gives "ac".
	/// </summary>
	internal static string ConcatThree(string first, string second, string third)
	{
		return first + second + third;
	}

	internal static void LogError(Serilog.ILogger logger, Exception exception, string message)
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
	/// Encoding.UTF8 replaces any invalid byte sequence with U+FFFD rather than throwing.
	/// </summary>
	internal static string DecodeBytes(Encoding encoding, byte[] bytes)
	{
		return encoding.GetString(bytes);
	}

	/// <summary>
	/// Throws JsonReaderException when the text is not valid JSON.
	/// </summary>
	internal static JToken ParseJson(string json)
	{
		return JToken.Parse(json);
	}

	internal static Stopwatch StartStopwatch()
	{
		return Stopwatch.StartNew();
	}

	internal static DateTime GetUtcNow()
	{
		return Clock.GetUtcNow();
	}

	internal static string ToJsonString(JToken token, Formatting formatting, JsonConverter[] converters)
	{
		return token.ToString(formatting, converters);
	}

	/// <summary>
	/// Throws FormatException if the format string refers to a placeholder index above {1}.
	/// </summary>
	internal static string FormatTwo(string format, object arg0, object arg1)
	{
		return string.Format(format, arg0, arg1);
	}

	internal static void LogVerbose(Serilog.ILogger logger, string message)
	{
		logger.Verbose(message);
	}

	internal static object ToObject(JToken token, Type type)
	{
		return token.ToObject(type);
	}

	/// <summary>
	/// Compares strings ordinally and case-sensitively. Two nulls count as equal, while null
	/// compared with "" is not equal.
	/// </summary>
	internal static bool AreEqual(string left, string right)
	{
		return left == right;
	}

	internal static string ConcatStrings(string first, string second)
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

	internal static string FormatOne(string format, object arg0)
	{
		return string.Format(format, arg0);
	}

	internal static void CancelSource(CancellationTokenSource source)
	{
		source.Cancel();
	}

	internal static CancellationToken GetCancellationToken(CancellationTokenSource source)
	{
		return source.Token;
	}

	internal static Task CreateDelay(TimeSpan delay, CancellationToken cancellationToken)
	{
		return Task.Delay(delay, cancellationToken);
	}

	internal static Task ContinueWithTask(Task task, Action<Task> continuation, TaskContinuationOptions options)
	{
		return task.ContinueWith(continuation, options);
	}

	/// <summary>
	/// Ties a JSON payload to the moment it was wrapped.
	/// </summary>
	internal struct ChannelMessage
	{
		public DateTime Timestamp;

		public JObject Payload;

		public ChannelMessage(JObject payload)
		{
			// The timestamp comes from Clock when the struct is constructed, not when the payload
			// was received. A default(ChannelMessage) keeps DateTime.MinValue and a null payload.
			Timestamp = GetTimestamp();
			Payload = payload;
		}

		internal static DateTime GetTimestamp()
		{
			return Clock.GetUtcNow();
		}
	}
}
