public partial class EventSubClient
{
  /// <summary>
  /// Subscribers are kept in dataReceivedHandler as one multicast delegate. Add and remove swap in
  /// a new delegate with a compare-exchange loop instead of a lock, so subscribers on different
  /// threads never overwrite each other's changes.
  /// </summary>
  public event System.EventHandler<ReportEventArgs> DataReceived
  {
    add
    {
      // The snapshot that the combined delegate is built from; the exchange below succeeds only if
      // the field still holds it.
      System.EventHandler<ReportEventArgs> eventHandler1 = dataReceivedHandler;
      System.EventHandler<ReportEventArgs> eventHandler2;
      do
      {
        eventHandler2 = eventHandler1;
        // CompareExchange stores the combined delegate only when the field still equals
        // eventHandler2, and it returns the value the field held. Example: threads A and B both
        // read null. A stores its handler. B's exchange then returns A's handler, not null, so B
        // loops and stores A+B.
        eventHandler1 = System.Threading.Interlocked.CompareExchange<System.EventHandler<ReportEventArgs>>(ref dataReceivedHandler, (System.EventHandler<ReportEventArgs>) CombineHandlers((System.Delegate) eventHandler2, (System.Delegate) value), eventHandler2);
      }
      while (eventHandler1 != eventHandler2);
    }
    // Mirrors add. Delegate.Remove drops the last matching occurrence of value. If value is not
    // subscribed, the same delegate comes back and the exchange changes nothing. Removing the only
    // handler leaves the field null.
    remove
    {
      System.EventHandler<ReportEventArgs> eventHandler1 = dataReceivedHandler;
      System.EventHandler<ReportEventArgs> eventHandler2;
      do
      {
        eventHandler2 = eventHandler1;
        eventHandler1 = System.Threading.Interlocked.CompareExchange<System.EventHandler<ReportEventArgs>>(ref dataReceivedHandler, (System.EventHandler<ReportEventArgs>) RemoveHandler((System.Delegate) eventHandler2, (System.Delegate) value), eventHandler2);
      }
      while (eventHandler1 != eventHandler2);
    }
  }

  /// <summary>
  /// Uses the same lock-free combine and retry scheme as DataReceived, applied to
  /// statusChangedHandler.
  /// </summary>
  public event System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA> StatusChanged
  {
    add
    {
      System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA> eventHandler1 = statusChangedHandler;
      System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA> eventHandler2;
      do
      {
        eventHandler2 = eventHandler1;
        eventHandler1 = System.Threading.Interlocked.CompareExchange<System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA>>(ref statusChangedHandler, (System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA>) CombineHandlers((System.Delegate) eventHandler2, (System.Delegate) value), eventHandler2);
      }
      while (eventHandler1 != eventHandler2);
    }
    remove
    {
      System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA> eventHandler1 = statusChangedHandler;
      System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA> eventHandler2;
      do
      {
        eventHandler2 = eventHandler1;
        eventHandler1 = System.Threading.Interlocked.CompareExchange<System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA>>(ref statusChangedHandler, (System.EventHandler<_p8D0Owtbe5GSoaibIPcQgQATWFTA>) RemoveHandler((System.Delegate) eventHandler2, (System.Delegate) value), eventHandler2);
      }
      while (eventHandler1 != eventHandler2);
    }
  }

  /// <summary>
  /// Starts ValidateStateMachine at state -1, meaning not yet started. Start runs it on the calling
  /// thread up to its first await that has not completed. The returned task finishes with whatever
  /// bool the machine sets on its builder. The caller's list object itself is handed over, not a
  /// copy.
  /// </summary>
  [System.Runtime.CompilerServices.AsyncStateMachine(typeof (EventSubClient.ValidateStateMachine))]
  public System.Threading.Tasks.Task<bool> SendAllAsync(
    System.Collections.Generic.List<SubscriptionRequest> requests)
  {
    EventSubClient.ValidateStateMachine stateMachine = new EventSubClient.ValidateStateMachine();
    stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<bool>.Create();
    stateMachine.owner = this;
    stateMachine.requests = requests;
    stateMachine.state = -1;
    stateMachine.builder.Start<EventSubClient.ValidateStateMachine>(ref stateMachine);
    return stateMachine.builder.Task;
  }

  /// <summary>
  /// Uses the same start pattern with SubscribeStateMachine and returns a non-generic Task that
  /// completes when that machine finishes.
  /// </summary>
  [System.Runtime.CompilerServices.AsyncStateMachine(typeof (EventSubClient.SubscribeStateMachine))]
  public System.Threading.Tasks.Task ConnectAsync2()
  {
    EventSubClient.SubscribeStateMachine stateMachine = new EventSubClient.SubscribeStateMachine();
    stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    stateMachine.owner = this;
    stateMachine.state = -1;
    stateMachine.builder.Start<EventSubClient.SubscribeStateMachine>(ref stateMachine);
    return stateMachine.builder.Task;
  }

  /// <summary>
  /// Each call restarts a one-shot timer. If heartbeatInterval passes with no further call,
  /// OnHeartbeatElapsed disconnects the client.
  /// </summary>
  private void StartHeartbeat()
  {
    // Cancelling the previous delay moves its task to Canceled. The NotOnCanceled option below
    // then stops that task's continuation, so only the newest timer can trigger a disconnect.
    if (this.keepAliveTask != null)
      CancelSource(this.heartbeatCancellation);
    // A new source is required because a cancelled CancellationTokenSource stays cancelled for
    // good.
    this.heartbeatCancellation = CreateCancellationSource();
    // Task.Delay throws ArgumentOutOfRangeException for a negative interval other than -1 ms,
    // which means wait forever.
    this.keepAliveTask = DelayAsync(this.heartbeatInterval, GetToken(this.heartbeatCancellation));
    // The continuation runs only when the delay ran to completion. The continuation task returned
    // here is not kept.
    ContinueWithTask(this.keepAliveTask, new System.Action<System.Threading.Tasks.Task>(this.OnHeartbeatElapsed), System.Threading.Tasks.TaskContinuationOptions.NotOnCanceled);
  }

  public void RaiseConnected()
  {
    // Copying the field to a local means an unsubscribe between the null check and the call cannot
    // leave a null delegate to invoke. Handlers run synchronously on the caller's thread, and an
    // exception thrown by one escapes here and skips the handlers after it.
    System.EventHandler connectedHandler = this.connectedHandler;
    if (connectedHandler == null)
      return;
    connectedHandler((object) this, System.EventArgs.Empty);
  }

  /// <summary>
  /// Passes the close status itself as the event argument, using the same local-copy pattern as
  /// RaiseConnected.
  /// </summary>
  private void RaiseClosed(System.Net.WebSockets.WebSocketCloseStatus status)
  {
    System.EventHandler<System.Net.WebSockets.WebSocketCloseStatus> closedHandler = this.closedHandler;
    if (closedHandler == null)
      return;
    closedHandler((object) this, status);
  }

  public void RaiseDisconnected()
  {
    System.EventHandler disconnectedHandler = this.disconnectedHandler;
    if (disconnectedHandler == null)
      return;
    disconnectedHandler((object) this, System.EventArgs.Empty);
  }

  /// <summary>
  /// Hands the exception to errorHandler subscribers. Nothing is raised when no one is subscribed.
  /// </summary>
  private void RaiseFailed(System.Exception exception)
  {
    System.EventHandler<System.Exception> errorHandler = this.errorHandler;
    if (errorHandler == null)
      return;
    errorHandler((object) this, exception);
  }

  /// <summary>
  /// Reached only from StartHeartbeat's continuation after a full interval without a restart. The
  /// completed task argument is not read.
  /// </summary>
  private void OnHeartbeatElapsed(System.Threading.Tasks.Task task)
  {
    this.Disconnect();
  }

  /// <summary>
  /// Returns a Serilog logger enriched with one named property. With destructureObjects true, the
  /// value is captured as structured data rather than through ToString.
  /// </summary>
  internal static Serilog.ILogger CreateLogContext(
    string messageTemplate,
    object propertyValue,
    bool destructureObjects)
  {
    return Serilog.Log.ForContext(messageTemplate, propertyValue, destructureObjects);
  }

  internal static bool IsSocketAlive(WebSocketSharp.WebSocket instance) => instance.IsAlive;

  /// <summary>
  /// Delegate.Combine(null, b) returns b, so the first subscription needs no special case in the
  /// event accessors.
  /// </summary>
  internal static System.Delegate CombineHandlers(System.Delegate a, System.Delegate b)
  {
    return System.Delegate.Combine(a, b);
  }

  internal static System.Delegate RemoveHandler(System.Delegate source, System.Delegate value)
  {
    return System.Delegate.Remove(source, value);
  }

  internal static System.Threading.CancellationTokenSource CreateCancellationSource()
  {
    return new System.Threading.CancellationTokenSource();
  }

  internal static System.AppDomain GetCurrentDomain() => System.AppDomain.CurrentDomain;

  internal static System.Reflection.Assembly[] GetAssemblies(System.AppDomain instance)
  {
    return instance.GetAssemblies();
  }

  internal static void CloseSocket(
    WebSocketSharp.WebSocket instance,
    WebSocketSharp.CloseStatusCode code,
    string reason)
  {
    instance.Close(code, reason);
  }

  internal static void DisposeResource(System.IDisposable instance) => instance.Dispose();

  internal static void UnsubscribeOpen(WebSocketSharp.WebSocket instance, System.EventHandler value)
  {
    instance.OnOpen -= value;
  }

  internal static void UnsubscribeClose(
    WebSocketSharp.WebSocket instance,
    System.EventHandler<WebSocketSharp.CloseEventArgs> value)
  {
    instance.OnClose -= value;
  }

  internal static void UnsubscribeError(
    WebSocketSharp.WebSocket instance,
    System.EventHandler<WebSocketSharp.ErrorEventArgs> value)
  {
    instance.OnError -= value;
  }

  internal static void UnsubscribeMessage(
    WebSocketSharp.WebSocket instance,
    System.EventHandler<WebSocketSharp.MessageEventArgs> value)
  {
    instance.OnMessage -= value;
  }

  internal static void LogDebug(Serilog.ILogger instance, string messageTemplate)
  {
    instance.Debug(messageTemplate);
  }

  /// <summary>
  /// WebSocketSharp reports whether the close handshake completed normally.
  /// </summary>
  internal static bool WasCleanClose(WebSocketSharp.CloseEventArgs instance) => instance.WasClean;

  internal static System.Exception GetErrorException(WebSocketSharp.ErrorEventArgs instance)
  {
    return instance.Exception;
  }

  internal static string GetExceptionMessage(System.Exception instance) => instance.Message;

  internal static string GetErrorMessage(WebSocketSharp.ErrorEventArgs instance) => instance.Message;

  internal static string ConcatThree(string str0, string str1, string str2) => str0 + str1 + str2;

  internal static void LogError(Serilog.ILogger instance, System.Exception exception, string messageTemplate)
  {
    instance.Error(exception, messageTemplate);
  }

  internal static bool IsTextMessage(WebSocketSharp.MessageEventArgs instance) => instance.IsText;

  internal static string GetMessageData(WebSocketSharp.MessageEventArgs instance) => instance.Data;

  internal static bool IsBinaryMessage(WebSocketSharp.MessageEventArgs instance) => instance.IsBinary;

  internal static System.Text.Encoding GetUtf8Encoding() => System.Text.Encoding.UTF8;

  internal static byte[] GetRawData(WebSocketSharp.MessageEventArgs instance) => instance.RawData;

  /// <summary>
  /// Encoding.UTF8 replaces invalid byte sequences with U+FFFD instead of throwing, so malformed
  /// binary frames still decode to a string.
  /// </summary>
  internal static string DecodeBytes(System.Text.Encoding instance, byte[] bytes) => instance.GetString(bytes);

  /// <summary>
  /// JToken.Parse throws JsonReaderException on malformed text.
  /// </summary>
  internal static Newtonsoft.Json.Linq.JToken ParseJson(string json) => Newtonsoft.Json.Linq.JToken.Parse(json);

  internal static System.Diagnostics.Stopwatch StartTimer() => System.Diagnostics.Stopwatch.StartNew();

  /// <summary>
  /// Reads the same Clock member that JsonEnvelope.GetTimestamp uses, so both take their times from
  /// one source.
  /// </summary>
  internal static System.DateTime GetNow() => Clock._aNAb7tbg37x6SwQ5qPPhGocZVzZ();

  internal static string JsonToString(
    Newtonsoft.Json.Linq.JToken instance,
    Newtonsoft.Json.Formatting formatting,
    Newtonsoft.Json.JsonConverter[] converters)
  {
    return instance.ToString(formatting, converters);
  }

  internal static string FormatThree(string format, object arg0, object arg1)
  {
    return string.Format(format, arg0, arg1);
  }

  internal static void LogVerbose(Serilog.ILogger instance, string messageTemplate)
  {
    instance.Verbose(messageTemplate);
  }

  internal static object ConvertJsonToObject(Newtonsoft.Json.Linq.JToken instance, System.Type targetType)
  {
    return instance.ToObject(targetType);
  }

  /// <summary>
  /// Uses ordinal string equality: two nulls compare equal, while null and "" do not.
  /// </summary>
  internal static bool AreEqual(string a, string b) => a == b;

  internal static string ConcatStrings(string a, string b) => a + b;

  internal static void StopTimer(System.Diagnostics.Stopwatch instance) => instance.Stop();

  internal static System.TimeSpan GetElapsed(System.Diagnostics.Stopwatch instance) => instance.Elapsed;

  /// <summary>
  /// string.Format throws FormatException if the format refers to any placeholder index above 0.
  /// </summary>
  internal static string FormatString(string format, object arg0) => string.Format(format, arg0);

  internal static void CancelSource(System.Threading.CancellationTokenSource instance) => instance.Cancel();

  internal static System.Threading.CancellationToken GetToken(System.Threading.CancellationTokenSource instance)
  {
    return instance.Token;
  }

  internal static System.Threading.Tasks.Task DelayAsync(
    System.TimeSpan delay,
    System.Threading.CancellationToken cancellationToken)
  {
    // When the token is cancelled, the returned task ends Canceled rather than Faulted.
    // StartHeartbeat's continuation options rely on this.
    return System.Threading.Tasks.Task.Delay(delay, cancellationToken);
  }

  internal static System.Threading.Tasks.Task ContinueWithTask(
    System.Threading.Tasks.Task instance,
    System.Action<System.Threading.Tasks.Task> continuationAction,
    System.Threading.Tasks.TaskContinuationOptions continuationOptions)
  {
    return instance.ContinueWith(continuationAction, continuationOptions);
  }

  /// <summary>
  /// Pairs a JSON payload with the time it was wrapped, taken once in the constructor.
  /// default(JsonEnvelope) has DateTime.MinValue and a null Payload.
  /// </summary>
  internal struct JsonEnvelope
  {
    public System.DateTime Timestamp;
    public Newtonsoft.Json.Linq.JObject Payload;

    public JsonEnvelope(Newtonsoft.Json.Linq.JObject payload)
    {
      this.Timestamp = GetTimestamp();
      this.Payload = payload;
    }

    internal static System.DateTime GetTimestamp() => Clock._aNAb7tbg37x6SwQ5qPPhGocZVzZ();
  }

  [System.Serializable]
  private sealed class TypeScanner
  {
    /// <summary>
    /// The single object whose methods supply the selector steps. It holds no state of its own.
    /// </summary>
    public static readonly EventSubClient.TypeScanner Instance = new EventSubClient.TypeScanner();
    public static System.Func<System.Reflection.Assembly, System.Collections.Generic.IEnumerable<System.Type>> TypesSelector;
    public static System.Func<System.Reflection.Assembly, System.Type, AssemblyTypePair<System.Reflection.Assembly, System.Type>> PairSelector;
    public static System.Func<
      AssemblyTypePair<System.Reflection.Assembly, System.Type>, 
      AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]>
    > WrapSelector;
    public static System.Func<
      AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]>, 
      bool
    > HasAttributeFilter;
    public static System.Func<
      AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]>, 
      string
    > AttributeNameSelector;
    public static System.Func<
      AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]>, 
      System.Type
    > AttributeTypeSelector;

    internal System.Collections.Generic.IEnumerable<System.Type> GetTypesFrom(
      System.Reflection.Assembly assembly)
    {
      // Assembly.GetTypes throws ReflectionTypeLoadException when any type in the assembly fails
      // to load.
      return GetTypes(assembly);
    }

    internal AssemblyTypePair<System.Reflection.Assembly, System.Type> CreatePair(
      System.Reflection.Assembly assembly,
      System.Type type)
    {
      return new AssemblyTypePair<System.Reflection.Assembly, System.Type>(assembly, type);
    }

    internal AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]> CreateAttributedEntry(
      AssemblyTypePair<System.Reflection.Assembly, System.Type> pair)
    {
      // Asks only for TargetAttribute, with inherit true, so an attribute declared on a base class
      // also counts for the derived type.
      return new AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]>(pair, GetCustomAttributesOf((System.Reflection.MemberInfo) pair.t, GetTypeFromHandle(typeof (TargetAttribute).TypeHandle), true));
    }

    internal bool HasAttributes(
      AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]> entry)
    {
      // A null or empty attribute array both give false. This filter must run before
      // GetFirstAttributeName.
      if (entry.attributes != null)
        return ((System.Collections.ICollection) entry.attributes).Count != 0;
      return false;
    }

    /// <summary>
    /// First throws InvalidOperationException on an empty array, so this relies on HasAttributes
    /// having returned true. Cast cannot fail because CreateAttributedEntry requested
    /// TargetAttribute only.
    /// </summary>
    internal string GetFirstAttributeName(
      AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]> entry) => System.Linq.Enumerable.First<TargetAttribute>(System.Linq.Enumerable.Cast<TargetAttribute>((System.Collections.IEnumerable) entry.attributes))._DJOCP7aq9XUwoVjLbdSBDLmOMX2;

    /// <summary>
    /// Unwraps the pair to return just the type, dropping its assembly and attributes.
    /// </summary>
    internal System.Type GetEntryType(
      AssemblyTypeGroup<AssemblyTypePair<System.Reflection.Assembly, System.Type>, object[]> entry) => entry.t1.t;

    internal static System.Type[] GetTypes(System.Reflection.Assembly instance) => instance.GetTypes();

    internal static System.Type GetTypeFromHandle(System.RuntimeTypeHandle handle)
    {
      return System.Type.GetTypeFromHandle(handle);
    }

    internal static object[] GetCustomAttributesOf(System.Reflection.MemberInfo instance, System.Type attributeType, bool inherit)
    {
      return instance.GetCustomAttributes(attributeType, inherit);
    }
  }

  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
  private partial struct SubscribeStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
  {
    /// <summary>
    /// -1 means running or not yet started. The builder owns the returned Task, and the fields
    /// below keep their values across each suspension.
    /// </summary>
    public int state;
    public System.Runtime.CompilerServices.AsyncTaskMethodBuilder builder;
    public EventSubClient owner;
    /// <summary>
    /// The pending subscription-list await is saved here so the machine can resume after it
    /// completes.
    /// </summary>
    private System.Runtime.CompilerServices.ConfiguredTaskAwaitable<SubscriptionListResponse>.ConfiguredTaskAwaiter sessionAwaiter;
    /// <summary>
    /// List&lt;T&gt;.Enumerator is a struct, so it lives in the machine to keep the loop's position
    /// across awaits inside it.
    /// </summary>
    private System.Collections.Generic.List<_flce4FWrhNmetlR8eG2OdDjYNVw>.Enumerator subscriptionEnumerator;
    /// <summary>
    /// The subscription being processed, held across the await on subscribeAwaiter.
    /// </summary>
    private _flce4FWrhNmetlR8eG2OdDjYNVw currentSubscription;
    /// <summary>
    /// The pending per-subscription await, whose bool result is read when the machine resumes.
    /// </summary>
    private System.Runtime.CompilerServices.ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter subscribeAwaiter;
  }
}
