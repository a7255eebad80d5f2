/*
 * Extension methods on ILog that write one line per call: the caller's name, filled in by the
 * compiler through CallerMemberName, then the message, then the JSON of the data when there is
 * any. Each public method only picks a log level and hands over to Write, which builds the text
 * and swallows any failure; Serialize falls back to ToString when JSON fails.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Extension;

/// <summary>
/// Log lines of the plug-in: the calling method's name, a message and the data written as JSON.
/// Logging never throws.
/// </summary>
internal static class PluginLog
{
    /// <summary>
    /// A null message still logs, since "Start " + null gives "Start ".
    /// </summary>
    public static void StartMethod(this ILog log, string message = null, object data = null, [CallerMemberName] string method = "")
        => Write(log, l => l.Info, method, "Start " + message, data);

    public static void FinishMethod(this ILog log, string message = null, object data = null, [CallerMemberName] string method = "")
        => Write(log, l => l.Info, method, "Finish " + message, data);

    /// <summary>
    /// DebugInfo writes at Info, the same level as StartMethod and FinishMethod.
    /// </summary>
    public static void DebugInfo(this ILog log, string message, object data = null, [CallerMemberName] string method = "")
        => Write(log, l => l.Info, method, message, data);

    public static void DebugWarn(this ILog log, string message, object data = null, [CallerMemberName] string method = "")
        => Write(log, l => l.Warn, method, message, data);

    public static void DebugError(this ILog log, string message, object data = null, [CallerMemberName] string method = "")
        => Write(log, l => l.Error, method, message, data);

    /// <summary>
    /// A null exception logs the method name with an empty message.
    /// </summary>
    public static void DebugError(this ILog log, Exception exception, [CallerMemberName] string method = "")
        => Write(log, l => l.Error, method, exception?.ToString(), null);

    /// <summary>
    /// level picks which ILog method to call, e.g. l =&gt; l.Warn, so one body serves every level.
    /// </summary>
    private static void Write(ILog log, Func<ILog, Action<string>> level, string method, string message, object data)
    {
        try
        {
            if (log == null)
                return;

            // E.g. method "PrintX", message "Start done" and data new { Sum = 5 } give "PrintX:
            // Start done {"Sum":5}".
            var text = $"{method}: {message}";
            if (data != null)
                text += " " + Serialize(data);

            level(log)(text);
        }
        catch
        {
            // A failing log must not break the operation that writes it.
        }
    }

    private static string Serialize(object data)
    {
        try
        {
            // ReferenceLoopHandling.Ignore skips a property that points back to an object already
            // being written, so object graphs with cycles serialize instead of throwing.
            return JsonConvert.SerializeObject(data, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }
        catch
        {
            // Data that cannot be serialized is logged by its ToString, so the line keeps at least
            // that much of it.
            return data.ToString();
        }
    }
}
