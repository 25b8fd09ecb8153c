/*
 * Wraps a WebSocketSharp connection to Twitch EventSub and turns incoming socket callbacks into
 * parsed JSON messages and public events. Text or binary frames are parsed into JObject values and
 * queued on messageChannel. A close completes that channel, detaches the socket callbacks, clears
 * the socket field and raises OnClosed with a mapped status. Socket errors are logged and passed
 * to OnFaulted. The constructor builds, by reflection, a table from subscription type strings to
 * the types marked with SubscriptionTypeAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using WebSocketSharp;
using Twitch.Common;
using Twitch.EventSub.Payloads;
using Twitch.EventSub.Payloads.Conduit;
using Twitch.EventSub.Payloads.Notifications;

public partial class AsyncTaskRunner
{
  private const string EventSubUrl = "wss://eventsub-beta.wss.twitch.tv/ws";
  /// <summary>
  /// Null before a connection exists and after HandleSocketClosed clears it; IsConnected and
  /// Disconnect both check for that.
  /// </summary>
  private WebSocketSharp.WebSocket socket;
  protected SessionHost sessionHost;
  private CancellationTokenSource loopCancelSource;
  private Task loopTask;
  private SessionInfo sessionInfo;
  /// <summary>
  /// HandleSocketMessage writes parsed messages here and HandleSocketClosed completes the writer,
  /// so nothing can be queued after a close.
  /// </summary>
  private Channel<AsyncTaskRunner.QueuedMessage> messageChannel;
  private EventHandler openedHandler;
  private EventHandler closedHandler;
  private EventHandler<WebSocketCloseStatus> closeStatusHandler;
  private EventHandler<Exception> errorHandler;
  /// <summary>
  /// Filled once in the constructor; the key is the attribute's SubscriptionType string and the
  /// value is the type carrying it.
  /// </summary>
  private readonly Dictionary<string, Type> subscriptionTypes;
  private EventHandler<OpenedArgs> openedHandler2;
  private EventHandler<ClosedArgs2> closedHandler2;
  private EventHandler<ReadyArgs> connectedHandler;
  private EventHandler<DisconnectedArgs> disconnectedHandler;
  private EventHandler<UpdatedArgs> updatedHandler;
  private EventHandler<RemovedArgs> removedHandler;
  private EventHandler<StartedArgs> startedHandler;
  private EventHandler<StoppedArgs> stoppedHandler;
  private EventHandler<FailedArgs> failedHandler;
  private EventHandler<CompletedArgs> completedHandler;
  private EventHandler<OpenedArgs2> openedHandler3;
  private EventHandler<ClosedArgs> closedHandler3;
  private EventHandler<StartedArgs2> startedHandler2;
  private EventHandler<StoppedArgs2> stoppedHandler2;
  private EventHandler<SavedArgs> savedHandler;
  private EventHandler<LoadedArgs> loadedHandler;
  private EventHandler<RenamedArgs> renamedHandler;
  private EventHandler<DeletedArgs> deletedHandler;
  private EventHandler<ConnectedArgs> connectedHandler2;
  private EventHandler<DisconnectedArgs2> disconnectedHandler2;
  private EventHandler<FailedArgs2> failedHandler2;
  private EventHandler<OpenedArgs3> openedHandlers;
  private EventHandler<ClosedArgs3> closedHandlers;
  private EventHandler<StartedArgs3> startedHandlers;
  private EventHandler<StoppedArgs3> stoppedHandlers;
  private EventHandler<UpdatedArgs2> updatedHandlers;
  private EventHandler<RefreshedArgs> refreshedHandlers;
  private EventHandler<SavedArgs2> savedHandlers;
  private EventHandler<LoadedArgs2> loadedHandlers;
  private EventHandler<ResizedArgs> resizedHandlers;
  private EventHandler<MovedArgs> movedHandlers;
  private EventHandler<RenamedArgs2> renamedHandlers;
  private EventHandler<SessionEventArgs> statusChangedHandler;

  public event EventHandler Connected2
  {
    // Lock-free add: read the delegate, build a combined one, and store it only if the field still
    // holds what was read. If another thread changed it first, CompareExchange returns that newer
    // value and the loop retries with it.
    add
    {
      EventHandler current = this.openedHandler;
      EventHandler comparand;
      do
      {
        comparand = current;
        EventHandler updated = (EventHandler) Delegate.Combine(comparand, value);
        current = Interlocked.CompareExchange<EventHandler>(ref this.openedHandler, updated, comparand);
      }
      while (current != comparand);
    }
    // Same retry loop with Delegate.Remove; removing a handler that was never added leaves the
    // list as it was, and removing the last one sets the field to null.
    remove
    {
      EventHandler current = this.openedHandler;
      EventHandler comparand;
      do
      {
        comparand = current;
        EventHandler updated = (EventHandler) Delegate.Remove(comparand, value);
        current = Interlocked.CompareExchange<EventHandler>(ref this.openedHandler, updated, comparand);
      }
      while (current != comparand);
    }
  }

  /// <summary>
  /// Same compare-and-swap accessors as Connected2, here over closedHandler.
  /// </summary>
  public event EventHandler Disconnected
  {
    add
    {
      EventHandler current = this.closedHandler;
      EventHandler comparand;
      do
      {
        comparand = current;
        EventHandler updated = (EventHandler) Delegate.Combine(comparand, value);
        current = Interlocked.CompareExchange<EventHandler>(ref this.closedHandler, updated, comparand);
      }
      while (current != comparand);
    }
    remove
    {
      EventHandler current = this.closedHandler;
      EventHandler comparand;
      do
      {
        comparand = current;
        EventHandler updated = (EventHandler) Delegate.Remove(comparand, value);
        current = Interlocked.CompareExchange<EventHandler>(ref this.closedHandler, updated, comparand);
      }
      while (current != comparand);
    }
  }

  /// <summary>
  /// Same compare-and-swap accessors, over closeStatusHandler.
  /// </summary>
  public event EventHandler<WebSocketCloseStatus> Closed
  {
    add
    {
      EventHandler<WebSocketCloseStatus> current = this.closeStatusHandler;
      EventHandler<WebSocketCloseStatus> comparand;
      do
      {
        comparand = current;
        EventHandler<WebSocketCloseStatus> updated = (EventHandler<WebSocketCloseStatus>) Delegate.Combine(comparand, value);
        current = Interlocked.CompareExchange<EventHandler<WebSocketCloseStatus>>(ref this.closeStatusHandler, updated, comparand);
      }
      while (current != comparand);
    }
    remove
    {
      EventHandler<WebSocketCloseStatus> current = this.closeStatusHandler;
      EventHandler<WebSocketCloseStatus> comparand;
      do
      {
        comparand = current;
        EventHandler<WebSocketCloseStatus> updated = (EventHandler<WebSocketCloseStatus>) Delegate.Remove(comparand, value);
        current = Interlocked.CompareExchange<EventHandler<WebSocketCloseStatus>>(ref this.closeStatusHandler, updated, comparand);
      }
      while (current != comparand);
    }
  }

  /// <summary>
  /// Same compare-and-swap accessors, over errorHandler.
  /// </summary>
  public event EventHandler<Exception> Faulted
  {
    add
    {
      EventHandler<Exception> current = this.errorHandler;
      EventHandler<Exception> comparand;
      do
      {
        comparand = current;
        EventHandler<Exception> updated = (EventHandler<Exception>) Delegate.Combine(comparand, value);
        current = Interlocked.CompareExchange<EventHandler<Exception>>(ref this.errorHandler, updated, comparand);
      }
      while (current != comparand);
    }
    remove
    {
      EventHandler<Exception> current = this.errorHandler;
      EventHandler<Exception> comparand;
      do
      {
        comparand = current;
        EventHandler<Exception> updated = (EventHandler<Exception>) Delegate.Remove(comparand, value);
        current = Interlocked.CompareExchange<EventHandler<Exception>>(ref this.errorHandler, updated, comparand);
      }
      while (current != comparand);
    }
  }

  /// <summary>
  /// Every read builds a new contextual logger from Serilog's global Log, tagged with SourceContext
  /// "EventSub", so it follows whatever logger is configured at that moment.
  /// </summary>
  protected static ILogger Logger2 { [MethodImpl(MethodImplOptions.NoInlining)] get => Log.ForContext("SourceContext", "EventSub", false); }

  public bool IsConnected
  {
    get
    {
      // Copying to a local means a concurrent close that nulls the field cannot cause a null
      // dereference between the check and IsAlive.
      WebSocketSharp.WebSocket webSocket = this.socket;
      return webSocket == null ? false : webSocket.IsAlive;
    }
  }

  private TimeSpan reconnectDelay = TimeSpan.FromSeconds(12.0);
  private CancellationTokenSource cancelSource = new CancellationTokenSource();
  private readonly List<SubscriptionRequest> subscriptions = new List<SubscriptionRequest>();

  public AsyncTaskRunner(SessionHost host)
  {
    this.sessionHost = host;
    // Scans every assembly loaded at this moment. An assembly whose GetTypes throws contributes no
    // types instead of failing construction.
    this.subscriptionTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly =>
    {
      try
      {
        return (IEnumerable<Type>) assembly.GetTypes();
      }
      catch
      {
        return Type.EmptyTypes;
      }
    }, (assembly, type) => new { assembly, type }).Select(pair => new { pair, attributes = pair.type.GetCustomAttributes(typeof (SubscriptionTypeAttribute), true) }).Where(typeAttributes => typeAttributes.attributes.Length != 0).ToDictionary(typeAttributes => ((SubscriptionTypeAttribute) typeAttributes.attributes[0]).SubscriptionType, typeAttributes => typeAttributes.pair.type);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Disconnect()
  {
    if (this.socket == null)
      return;
    try
    {
      // Sends a normal closure code with an empty reason.
      this.socket.Close(CloseStatusCode.Normal, "");
      // The field is read again after Close because HandleSocketClosed sets it to null and could
      // run before Dispose is reached.
      WebSocketSharp.WebSocket webSocket = this.socket;
      if (webSocket == null)
        return;
      ((IDisposable) webSocket).Dispose();
    }
    catch
    {
    }
  }

  private void HandleSocketOpened(object sender, EventArgs e)
  {
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void HandleSocketClosed(object sender, WebSocketSharp.CloseEventArgs e)
  {
    // Completing the writer first lets readers drain what is already queued and then finish. Any
    // later TryWrite returns false.
    this.messageChannel.Writer.Complete(null);
    // All four callbacks are detached before the reference is dropped, so the old socket object no
    // longer calls into this instance.
    this.socket.OnOpen -= new EventHandler(this.HandleSocketOpened);
    this.socket.OnClose -= new EventHandler<WebSocketSharp.CloseEventArgs>(this.HandleSocketClosed);
    this.socket.OnError -= new EventHandler<WebSocketSharp.ErrorEventArgs>(this.HandleSocketError);
    this.socket.OnMessage -= new EventHandler<MessageEventArgs>(this.HandleSocketMessage);
    this.socket = null;
    AsyncTaskRunner.Logger2.Information("Twitch Eventsub has disconnected.");
    // A clean close is reported as NormalClosure. Any other close becomes InternalServerError,
    // whatever close code e carries.
    this.OnClosed(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void HandleSocketError(object sender, WebSocketSharp.ErrorEventArgs e)
  {
    // Logs the exception text when there is one, otherwise the library's message. OnFaulted
    // receives e.Exception, which may be null.
    AsyncTaskRunner.Logger2.Error(e.Exception, "Twitch Eventsub error: " + (e.Exception?.ToString() ?? e.Message) + ".");
    this.OnFaulted(e.Exception);
  }

  private void HandleSocketMessage(object sender, MessageEventArgs e)
  {
    // Binary frames are decoded with the platform default encoding and text frames are used as-is.
    // A frame that is neither leaves an empty string.
    string str = string.Empty;
    if (e.IsBinary)
      str = Encoding.Default.GetString(e.RawData);
    else if (e.IsText)
      str = e.Data;
    try
    {
      // Input that is not valid JSON throws JsonReaderException and is dropped by the catch below.
      // If the writer has already been completed, TryWrite returns false and the message is
      // discarded.
      JObject jobject = (JObject) JsonConvert.DeserializeObject(str);
      this.messageChannel.Writer.TryWrite(new QueuedMessage(jobject));
    }
    catch (JsonReaderException)
    {
    }
  }
}
