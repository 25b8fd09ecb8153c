using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using WebSocketSharp;

/// <summary>
/// The proxy one-liners the built TwitchEventSubClient fragments call (as EventSubListener.8.cs
/// writes them for its own copy).
/// </summary>
public partial class TwitchEventSubClient
{
    internal static ILogger CreateLogContext(string propertyName, object value, bool destructureObjects) => Serilog.Log.ForContext(propertyName, value, destructureObjects);
    internal static bool IsSocketAlive(WebSocket webSocket) => webSocket.IsAlive;
    internal static Delegate CombineDelegates(Delegate first, Delegate second) => Delegate.Combine(first, second);
    internal static Delegate RemoveDelegate(Delegate source, Delegate value) => Delegate.Remove(source, value);
    internal static CancellationTokenSource CreateCancellationSource() => new CancellationTokenSource();
    internal static AppDomain GetCurrentDomain() => AppDomain.CurrentDomain;
    internal static Assembly[] GetLoadedAssemblies(AppDomain domain) => domain.GetAssemblies();
    internal static void CloseSocket(WebSocket webSocket, CloseStatusCode code, string reason) => webSocket.Close(code, reason);
    internal static void DisposeResource(IDisposable resource) => resource.Dispose();
    internal static void LogDebug(ILogger logger, string message) => logger.Debug(message);
    internal static bool WasCleanClose(CloseEventArgs args) => args.WasClean;
    internal static Exception GetErrorException(ErrorEventArgs args) => args.Exception;
    internal static string GetExceptionMessage(Exception exception) => exception.Message;
    internal static string GetErrorMessage(ErrorEventArgs args) => args.Message;
    internal static string ConcatThree(string first, string second, string third) => first + second + third;
    internal static void LogError(ILogger logger, Exception exception, string message) => logger.Error(exception, message);
    internal static bool IsTextMessage(MessageEventArgs args) => args.IsText;
    internal static string GetMessageData(MessageEventArgs args) => args.Data;
    internal static bool IsBinaryMessage(MessageEventArgs args) => args.IsBinary;
    internal static Encoding GetUtf8Encoding() => Encoding.UTF8;
    internal static byte[] GetRawData(MessageEventArgs args) => args.RawData;
    internal static string DecodeBytes(Encoding encoding, byte[] bytes) => encoding.GetString(bytes);
    internal static JToken ParseJson(string json) => JToken.Parse(json);
    internal static Stopwatch StartStopwatch() => Stopwatch.StartNew();
    internal static DateTime GetCurrentTime() => Clock.Now();
    internal static string ToJsonString(JToken token, Formatting formatting, JsonConverter[] converters) => token.ToString(formatting, converters);
    internal static string FormatTwo(string format, object first, object second) => string.Format(format, first, second);
    internal static void LogVerbose(ILogger logger, string message) => logger.Verbose(message);
    internal static bool AreEqual(string first, string second) => first == second;
    internal static object ToObject(JToken token, Type type) => token.ToObject(type);
    internal static void StopStopwatch(Stopwatch stopwatch) => stopwatch.Stop();
    internal static TimeSpan GetElapsed(Stopwatch stopwatch) => stopwatch.Elapsed;
    internal static string FormatOne(string format, object value) => string.Format(format, value);
    internal static string ConcatTwo(string first, string second) => first + second;
}
