/*
 * Holds parts of EventSubListener that open a WebSocket connection, queue incoming JSON with its
 * receive time into a channel, run subscription requests and raise lifecycle events. Connecting
 * creates a fresh cancellation source, a single-reader unbounded channel and a TLS 1.2 socket. The
 * socket's open, close, error and message events route back to the listener, and a long-running
 * reader then drains the channel. A keep-alive timer restarts on each ScheduleReconnect call and
 * calls Disconnect if it runs out. A nested scanner pairs types with their LabelAttribute labels,
 * and small static wrappers expose socket, logging, JSON, timing and delegate operations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models.Api;
using WebSocketSharp;
using WebSocketSharp.Net;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public partial class EventSubListener
{
	/// <summary>
	/// Item queued into the channel: the parsed JSON object plus the time it was wrapped, read from
	/// SystemClock, the same clock GetCurrentTime uses.
	/// </summary>
	internal struct JsonMessage
	{
		public DateTime Timestamp;

		public JObject Payload;

		public JsonMessage(JObject payload)
		{
			Timestamp = GetTimestamp();
			Payload = payload;
		}

		internal static DateTime GetTimestamp()
		{
			return SystemClock.Now();
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct ProcessEventsStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// State for SubscribeAsync across its awaits; SubscribeAsync sets it to -1 before
		/// starting.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<bool> Builder;

		public EventSubListener Owner;

		public List<SubscriptionBase> SubscriptionList;

		private string broadcasterId;

		/// <summary>
		/// The enumerator over SubscriptionList is kept as a field so iteration resumes at the same
		/// subscription after each awaited response.
		/// </summary>
		private List<SubscriptionBase>.Enumerator enumerator;

		private SubscriptionBase currentSubscription;

		private TaskAwaiter<EventSubResponse> responseAwaiter;
	}

	/// <summary>
	/// Steps for finding labelled types: list an assembly's types, pair each with its assembly,
	/// attach its LabelAttribute instances, keep pairs with a non-empty array, then read the first
	/// label and the type. The static delegate fields have the shapes of these steps.
	/// </summary>
	[Serializable]
	private sealed class AttributeTypeScanner
	{
		public static readonly AttributeTypeScanner Instance = new AttributeTypeScanner();

		public static Func<Assembly, IEnumerable<Type>> TypesSelector;

		public static Func<Assembly, Type, AssemblyTypePair<Assembly, Type>> PairSelector;

		public static Func<AssemblyTypePair<Assembly, Type>, AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]>> AttributedSelector;

		public static Func<AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]>, bool> HasAttributeSelector;

		public static Func<AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]>, string> NameSelector;

		public static Func<AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]>, Type> TypeSelector;

		internal IEnumerable<Type> GetTypesFromAssembly(Assembly assembly)
		{
			return GetAssemblyTypes(assembly);
		}
		internal AssemblyTypePair<Assembly, Type> CreatePair(Assembly assembly, Type type)
		{
			return new AssemblyTypePair<Assembly, Type>(assembly, type);
		}
		internal AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]> CreateAttributed(AssemblyTypePair<Assembly, Type> pair)
		{
			// Attributes are requested by LabelAttribute type with inherit true, so a label
			// declared on a base class also counts. The array holds only LabelAttribute instances,
			// which the cast in GetFirstAttributeName relies on.
			return new AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]>(pair, GetCustomAttributes(pair.t, GetTypeFromHandle(typeof(LabelAttribute).TypeHandle), inherit: true));
		}
		internal bool HasAttributes(AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]> pair)
		{
			// Null and empty arrays both count as unlabelled, so only types with at least one
			// label pass.
			if (pair.attributes != null)
			{
				return pair.attributes.Length != 0;
			}
			return false;
		}
		internal string GetFirstAttributeName(AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]> pair)
		{
			// First throws on an empty array, so call this only on pairs accepted by
			// HasAttributes. With several labels, only the one the runtime returns first is used.
			return pair.attributes.Cast<LabelAttribute>().First().Label;
		}
		internal Type GetAttributedType(AttributedTypePair<AssemblyTypePair<Assembly, Type>, object[]> pair)
		{
			return pair.t1.t;
		}
		internal static Type[] GetAssemblyTypes(Assembly assembly)
		{
			// GetTypes throws ReflectionTypeLoadException when any type in the assembly fails to
			// load.
			return assembly.GetTypes();
		}
		internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}
		internal static object[] GetCustomAttributes(MemberInfo member, Type attributeType, bool inherit)
		{
			return member.GetCustomAttributes(attributeType, inherit);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct ConnectAsyncStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<bool> Builder;

		public EventSubListener Owner;

		/// <summary>
		/// Runs the whole connect in one pass with no awaits, so the returned task is already
		/// complete. True means the listener is already connected or a new connection was started.
		/// False means a connect is already under way, flagged by isRunning or by a socket still
		/// Connecting; for example, a second call during the handshake gets false and changes
		/// nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			bool result;
			EventSubListener owner = Owner;
			try
			{
				if (owner.IsConnected)
				{
					result = true;
				}
				else if (owner.isRunning || (owner.socket != null && owner.socket.ReadyState == WebSocketState.Connecting))
				{
					result = false;
				}
				else
				{
					// isRunning marks the setup below as in progress for a concurrent call, and is
					// cleared once the socket and reader are started.
					owner.isRunning = true;
					LogDebugMessage(Log, "Configuring WebSocket client.");
					// Each connection gets a new token source and channel, so it shares no reader
					// or queued messages with an earlier connection.
					owner.connectionCts = CreateSource();
					UnboundedChannelOptions options = CreateChannelOptions();
					// Only the ReadChannelAsync reader consumes the channel; SingleReader declares
					// this so the channel can use a single-consumer implementation.
					SetSingleReader(options, true);
					owner.messageChannel = Channel.CreateUnbounded<JsonMessage>(options);
					owner.socket = CreateSocket("wss://eventsub.example/ws", Array.Empty<string>());
					// Limits the handshake to TLS 1.2, so a server that offers only other versions
					// fails the connection.
					SetSslProtocols(GetSslConfiguration(owner.socket), SslProtocols.Tls12);
					// Handlers are attached before connecting so the open event cannot fire before
					// OnOpen is subscribed.
					SubscribeOpened(owner.socket, owner.OnOpen);
					SubscribeClosed(owner.socket, owner.OnClose);
					SubscribeError(owner.socket, owner.OnError);
					SubscribeMessage(owner.socket, owner.OnMessageReceived);
					// ConnectAsync starts the handshake in the background and returns at once.
					// Success or failure arrives later through OnOpen, OnError or OnClose, so the
					// true result below does not mean the socket is open.
					ConnectSocketAsync(owner.socket);
					// LongRunning asks the scheduler for a dedicated thread for the channel
					// reader; the returned task is neither kept nor awaited.
					GetTaskFactory().StartNew(owner.ReadChannelAsync, TaskCreationOptions.LongRunning);
					owner.isRunning = false;
					result = true;
				}
			}
			catch (Exception exception)
			{
				// -2 marks the machine as finished on both the failure and success paths.
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static void LogDebugMessage(ILogger logger, string message)
		{
			logger.Debug(message);
		}
		internal static CancellationTokenSource CreateSource()
		{
			return new CancellationTokenSource();
		}
		internal static UnboundedChannelOptions CreateChannelOptions()
		{
			return new UnboundedChannelOptions();
		}
		internal static void SetSingleReader(ChannelOptions options, bool value)
		{
			options.SingleReader = value;
		}
		internal static WebSocket CreateSocket(string url, string[] protocols)
		{
			return new WebSocket(url, protocols);
		}
		internal static ClientSslConfiguration GetSslConfiguration(WebSocket webSocket)
		{
			return webSocket.SslConfiguration;
		}
		internal static void SetSslProtocols(SslConfiguration configuration, SslProtocols protocols)
		{
			configuration.EnabledSslProtocols = protocols;
		}
		internal static void SubscribeOpened(WebSocket webSocket, EventHandler handler)
		{
			webSocket.OnOpen += handler;
		}
		internal static void SubscribeClosed(WebSocket webSocket, EventHandler<CloseEventArgs> handler)
		{
			webSocket.OnClose += handler;
		}
		internal static void SubscribeError(WebSocket webSocket, EventHandler<ErrorEventArgs> handler)
		{
			webSocket.OnError += handler;
		}
		internal static void SubscribeMessage(WebSocket webSocket, EventHandler<MessageEventArgs> handler)
		{
			webSocket.OnMessage += handler;
		}
		internal static void ConnectSocketAsync(WebSocket webSocket)
		{
			webSocket.ConnectAsync();
		}
		internal static TaskFactory GetTaskFactory()
		{
			return Task.Factory;
		}
	}

	[AsyncStateMachine(typeof(ProcessEventsStateMachine))]
	public Task<bool> SubscribeAsync(List<SubscriptionBase> subscriptionList)
	{
		// Builder.Start runs the machine synchronously up to its first incomplete await; the
		// caller gets the builder's task, whose bool the machine sets.
		ProcessEventsStateMachine stateMachine = default(ProcessEventsStateMachine);
		stateMachine.Owner = this;
		stateMachine.SubscriptionList = subscriptionList;
		stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// A restartable watchdog: each call cancels the pending delay and starts a new
	/// keepAliveTimeout delay, and only a delay that runs out unreplaced calls Disconnect. Example:
	/// with a 10 s timeout and calls at 0 s and 6 s, the first delay is cancelled and Disconnect
	/// runs at about 16 s unless another call arrives.
	/// </summary>
	private void ScheduleReconnect()
	{
		// On the first call no delay exists yet, so there is nothing to cancel.
		if (receiveTask != null)
		{
			CancelSource(cancellationSource);
		}
		cancellationSource = CreateCancellationSource();
		receiveTask = CreateDelayTask(keepAliveTimeout, GetCancellationToken(cancellationSource));
		// NotOnCanceled keeps a cancelled delay, one replaced by a later call, from reaching
		// OnReconnectDelayComplete.
		ContinueWithTask(receiveTask, OnReconnectDelayComplete, TaskContinuationOptions.NotOnCanceled);
	}

	public void RaiseOpened()
	{
		// Handlers receive EventArgs.Empty; nothing is raised when no handler is attached.
		if (opened != null)
		{
			this.opened(this, EventArgs.Empty);
		}
	}

	private void RaiseCloseStatus(WebSocketCloseStatus status)
	{
		if (closeStatusHandler != null)
		{
			closeStatusHandler(this, status);
		}
	}

	public void RaiseDisconnected()
	{
		// Invokes the connected handlers with EventArgs.Empty, only when at least one is attached.
		if (connected != null)
		{
			connected(this, EventArgs.Empty);
		}
	}

	private void RaiseFailed(Exception exception)
	{
		if (failureHandler != null)
		{
			failureHandler(this, exception);
		}
	}

	private void OnReconnectDelayComplete(Task task)
	{
		Disconnect();
	}

	/// <summary>
	/// Returns a logger that adds the named property to every event it writes; destructureObjects
	/// true logs the value's structure instead of its ToString.
	/// </summary>
	internal static ILogger ForContext(string propertyName, object value, bool destructureObjects)
	{
		return Serilog.Log.ForContext(propertyName, value, destructureObjects);
	}
	internal static bool IsSocketAlive(WebSocket webSocket)
	{
		return webSocket.IsAlive;
	}
	/// <summary>
	/// Delegate.Combine returns the other argument when one is null, so adding to an empty handler
	/// list yields the added handler itself.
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
	/// <summary>
	/// Returns only the assemblies already loaded in the domain at call time.
	/// </summary>
	internal static Assembly[] GetLoadedAssemblies(AppDomain domain)
	{
		return domain.GetAssemblies();
	}
	internal static void CloseSocket(WebSocket webSocket, CloseStatusCode code, string reason)
	{
		webSocket.Close(code, reason);
	}
	internal static void DisposeResource(IDisposable resource)
	{
		resource.Dispose();
	}
	internal static void CancelSource(CancellationTokenSource source)
	{
		source.Cancel();
	}
	internal static void UnsubscribeOpened(WebSocket webSocket, EventHandler handler)
	{
		webSocket.OnOpen -= handler;
	}
	internal static void UnsubscribeClosed(WebSocket webSocket, EventHandler<CloseEventArgs> handler)
	{
		webSocket.OnClose -= handler;
	}
	internal static void UnsubscribeError(WebSocket webSocket, EventHandler<ErrorEventArgs> handler)
	{
		webSocket.OnError -= handler;
	}
	internal static void UnsubscribeMessage(WebSocket webSocket, EventHandler<MessageEventArgs> handler)
	{
		webSocket.OnMessage -= handler;
	}
	internal static void LogDebug(ILogger logger, string message)
	{
		logger.Debug(message);
	}
	internal static bool WasCleanClose(CloseEventArgs args)
	{
		// WasClean is true when the closing handshake completed normally.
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
	internal static string ConcatThree(string first, string second, string third)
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
	internal static byte[] GetRawMessageData(MessageEventArgs args)
	{
		return args.RawData;
	}
	internal static string DecodeBytes(Encoding encoding, byte[] bytes)
	{
		// Encoding.UTF8 replaces invalid byte sequences with U+FFFD instead of throwing, so
		// malformed binary frames still decode to text.
		return encoding.GetString(bytes);
	}
	internal static JToken ParseJson(string json)
	{
		// Throws JsonReaderException for text that is not valid JSON; the result may be an object,
		// an array or a plain value.
		return JToken.Parse(json);
	}
	internal static Stopwatch StartStopwatch()
	{
		return Stopwatch.StartNew();
	}
	internal static DateTime GetCurrentTime()
	{
		return SystemClock.Now();
	}
	internal static string ToJsonString(JToken token, Formatting formatting, JsonConverter[] converters)
	{
		return token.ToString(formatting, converters);
	}
	internal static string FormatMessage(string format, object first, object second)
	{
		return string.Format(format, first, second);
	}
	internal static void LogVerbose(ILogger logger, string message)
	{
		logger.Verbose(message);
	}
	internal static string ConcatStrings(string[] values)
	{
		// Null entries are treated as empty strings.
		return string.Concat(values);
	}
	internal static void LogGlobalError(string message)
	{
		Serilog.Log.Error(message);
	}
	internal static bool StringsEqualWithComparison(string first, string second, StringComparison comparison)
	{
		return string.Equals(first, second, comparison);
	}
	internal static object ConvertToType(JToken token, Type type)
	{
		return token.ToObject(type);
	}
	internal static bool StringsEqual(string first, string second)
	{
		// == compares ordinally and treats two nulls as equal.
		return first == second;
	}
	internal static string JoinStrings(string first, string second)
	{
		return first + second;
	}
	internal static void StopStopwatch(Stopwatch stopwatch)
	{
		stopwatch.Stop();
	}
	internal static TimeSpan GetElapsed(Stopwatch stopwatch)
	{
		// After StopStopwatch the elapsed time no longer grows.
		return stopwatch.Elapsed;
	}
	internal static string FormatSingle(string format, object value)
	{
		return string.Format(format, value);
	}
	internal static CancellationToken GetCancellationToken(CancellationTokenSource source)
	{
		return source.Token;
	}
	internal static Task CreateDelayTask(TimeSpan delay, CancellationToken token)
	{
		// Task.Delay rejects negative delays other than -1 ms, which waits indefinitely;
		// cancelling the token ends the task as cancelled.
		return Task.Delay(delay, token);
	}
	internal static Task ContinueWithTask(Task task, Action<Task> continuation, TaskContinuationOptions options)
	{
		// Returns the continuation task, which is cancelled instead of run when the options
		// exclude the antecedent's outcome.
		return task.ContinueWith(continuation, options);
	}
}
