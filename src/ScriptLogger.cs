/*
 * Exposes a Serilog ILogger to scripts at four levels: debug, info, warn and error. Each level has
 * five lower-case async methods: plain text, template with a value list, a .NET exception, a
 * script error object, and one leading value plus an optional list. Each capitalized,
 * obsolete-marked method only awaits the lower-case method with the same arguments. Every event
 * goes through one logger created in the constructor and tagged with a SourceContext. The
 * lower-case methods contain no await, so they log synchronously and return an already completed
 * task.
 */
using System.Collections;
using Serilog;
using Calvalor.Scripting.SDKCore;
using Calvalor.Scripting.SDKCore.Enums;
using Microsoft.ClearScript;
using Calvalor.Scripting.SDKCore.Extensions;

namespace calvalor.SDK.Logging;

/// <summary>
/// Erlaubt das sequenzielle Ausgeben von strukturierten Texten für Debug-Zwecke der aktuell aktiven Modul-Instanz
/// </summary>
[SDKClass(initializationType: SDKInitializationType.DefaultGlobal,
          customClassName: "Log",
          availability: SDKAvailability.Public)]
public class ScriptLogger
{
    /// <summary>
    /// The logger shared by every method; it is assigned once in the constructor and already
    /// carries the SourceContext property, so no method adds it again.
    /// </summary>
    private readonly ILogger log;
    
    /// <summary>
    /// The caller's logger is not changed; ForContext returns a new logger that adds SourceContext
    /// "JS_Script" to each event it writes. A null log throws here, because ForContext is called on
    /// it.
    /// </summary>
    [SDKIgnore]
    public ScriptLogger(ILogger log)
    {
        this.log = log.ForContext("SourceContext", "JS_Script");
    }

    /// <summary>
    /// Each capitalized method holds no logic of its own and passes its arguments on unchanged, so
    /// changes in behavior belong only in the lower-case methods.
    /// </summary>
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link debugAsync} ersetzt wurde.")]
    public async Task Debug(string messageTemplate)
    {
        await debugAsync(messageTemplate);
    }

    /// <summary>
    /// When called from C# with just a string, the compiler prefers the one-argument Debug overload
    /// above, because it needs no optional parameter.
    /// </summary>
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link debugAsync} ersetzt wurde.")]
    public async Task Debug(string messageTemplate, [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await debugAsync(messageTemplate, values);
    }

    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link debugAsync} ersetzt wurde.")]
    public async Task Debug(Exception exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await debugAsync(exception, messageTemplate, values);
    }

    /// <summary>
    /// Forwards to the script-object debugAsync overload, which looks inside the script object for
    /// an exception before logging.
    /// </summary>
    [SDKIgnore]
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link debugAsync} ersetzt wurde.")]
    public async Task Debug(IScriptObject exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await debugAsync(exception, messageTemplate, values);
    }

    [SDKIgnore]
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link debugAsync} ersetzt wurde.")]
    public async Task Debug(string messageTemplate, object param1, IList? param2 = null)
    {
        await debugAsync(messageTemplate, param1, param2);
    }

    /// <summary>
    /// Erstellt eine Debug-Ausgabe
    /// </summary>
    /// <param name="messageTemplate">Nur-Text, ohne Sonderzeichen oder Platzhalter.</param>
    public async Task debugAsync(string messageTemplate)
    {
        // Serilog still reads the text as a message template, so this is meant for text without
        // placeholders.
        log.Debug(messageTemplate);
    }

    /// <summary>
    /// Konstruiert eine Nachricht aus einem Text und den dazugehörog aufgelösten Platzhalterwerten oder Parametern.
    /// </summary>
    /// <param name="messageTemplate">Text, mit Platzhalter {} für Parameter-Daten in Reihenfolge</param>
    /// <param name="values">beliebige Anzahl an Werten, die an Stelle der Platzhalter {} eingetragen werden sollen</param>
    public async Task debugAsync(string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        // The null-conditional leaves a missing list as null; otherwise the list becomes the
        // object array Serilog's params overload expects. Serilog fills placeholders by position,
        // so "User {Name} has {Count}" with ["a", 3] yields Name = "a" and Count = 3.
        log.Debug(messageTemplate, values?.ToArray<object>());
    }

    /// <summary>
    /// The exception is attached to the event as its exception, apart from the rendered message,
    /// while the values fill the template as in the overload above.
    /// </summary>
    public async Task debugAsync(Exception exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        log.Debug(exception, messageTemplate, values?.ToArray<object>());
    }

    [SDKIgnore]
    public async Task debugAsync(IScriptObject exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        // Passing log.Debug as the delegate picks Serilog's Debug(Exception?, string, object[]?)
        // overload, so HandleExternalObject writes at debug level. The other levels reuse the
        // helper by passing their own method.
        HandleExternalObject(exception, messageTemplate, values?.ToArray<object>(), log.Debug);
    }

    [SDKIgnore]
    public async Task debugAsync(string messageTemplate, object param1, IList? param2 = null)
    {
        // Only a non-null list with at least one element joins param1. For param1 = "x" and param2
        // = [1, 2], parameters becomes ["x", 1, 2] and the template is filled in that order.
        if (param2 is { Count: > 0 })
        {
            var parameters = new object[param2.Count + 1];
            parameters[0] = param1;

            // Copying from index 1 keeps param1 in slot 0, ahead of the list's elements.
            param2.CopyTo(parameters, 1);
            log.Debug(messageTemplate, parameters);
        }
        else switch (param1)
        {
            // ClearScript uses Undefined for a JavaScript undefined, so a call that sends no value
            // logs the bare text instead of a value that means "undefined".
            case Undefined:
                log.Debug(messageTemplate);
                break;
            default:
                // A null param1 also lands here, because the type pattern Undefined never matches
                // null. It is then logged as a single null value.
                log.Debug(messageTemplate, param1);
                break;
        }
    }

    /// <summary>
    /// Same forwarding pattern as the Debug group, targeting infoAsync at information level.
    /// </summary>
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link infoAsync} ersetzt wurde.")]
    public async Task Info(string messageTemplate)
    {
        await infoAsync(messageTemplate);
    }

    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link infoAsync} ersetzt wurde.")]
    public async Task Info(string messageTemplate, [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await infoAsync(messageTemplate, values);
    }

    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link infoAsync} ersetzt wurde.")]
    public async Task Info(Exception exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await infoAsync(exception, messageTemplate, values);
    }

    [SDKIgnore]
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link infoAsync} ersetzt wurde.")]
    public async Task Info(IScriptObject exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await infoAsync(exception, messageTemplate, values);
    }

    [SDKIgnore]
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link infoAsync} ersetzt wurde.")]
    public async Task Info(string messageTemplate, object param1, IList? param2 = null)
    {
        await infoAsync(messageTemplate, param1, param2);
    }

    /// <summary>
    /// Erstellt eine Info-Nachricht ohne Platzhalter oder Auflösung von Strings.
    /// </summary>
    /// <param name="messageTemplate">Nur-Text, ohne Sonderzeichen oder Platzhalter.</param>
    public async Task infoAsync(string messageTemplate)
    {
        log.Information(messageTemplate);
    }

    /// <summary>
    /// Erstellt eine Info-Nachricht.
    /// </summary>
    /// <param name="messageTemplate">Der zu übermittelnde Text.</param>
    /// <param name="values">Beliebige Anzahl an Platzhaltern</param>
    public async Task infoAsync(string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        // As in debugAsync, the list is converted to an array, or stays null when absent, before
        // Serilog fills the template.
        log.Information(messageTemplate, values?.ToArray<object>());
    }

    public async Task infoAsync(Exception exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        log.Information(exception, messageTemplate, values?.ToArray<object>());
    }

    [SDKIgnore]
    public async Task infoAsync(IScriptObject exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        // log.Information as the delegate makes the shared helper write at information level.
        HandleExternalObject(exception, messageTemplate, values?.ToArray<object>(), log.Information);
    }

    [SDKIgnore]
    public async Task infoAsync(string messageTemplate, object param1, IList? param2 = null)
    {
        // Same merging as the debug variant: param1 goes first, then the list's elements. With no
        // elements, param1 alone decides between bare text and a single value.
        if (param2 is { Count: > 0 })
        {
            object[] parameters = new object[param2.Count + 1];
            parameters[0] = param1;

            param2.CopyTo(parameters, 1);
            log.Information(messageTemplate, parameters);
        }
        else switch (param1)
        {
            // JavaScript undefined logs the text without values.
            case Undefined:
                log.Information(messageTemplate);
                break;
            default:
                log.Information(messageTemplate, param1);
                break;
        }
    }

    /// <summary>
    /// Same forwarding pattern as the Debug group, targeting warnAsync at warning level.
    /// </summary>
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link warnAsync} ersetzt wurde.")]
    public async Task Warn(string messageTemplate)
    {
        await warnAsync(messageTemplate);
    }

    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link warnAsync} ersetzt wurde.")]
    public async Task Warn(string messageTemplate, [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await warnAsync(messageTemplate, values);
    }

    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link warnAsync} ersetzt wurde.")]
    public async Task Warn(Exception exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await warnAsync(exception, messageTemplate, values);
    }

    [SDKIgnore]
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link warnAsync} ersetzt wurde.")]
    public async Task Warn(IScriptObject exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await warnAsync(exception, messageTemplate, values);
    }

    [SDKIgnore]
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link warnAsync} ersetzt wurde.")]
    public async Task Warn(string messageTemplate, object param1, IList? param2 = null)
    {
        await warnAsync(messageTemplate, param1, param2);
    }

    /// <summary>
    /// Erstellt eine Warn-Nachricht ohne Platzhalter oder Auflösung von Strings.
    /// </summary>
    /// <param name="messageTemplate">Nur-Text, ohne Sonderzeichen oder Platzhalter.</param>
    public async Task warnAsync(string messageTemplate)
    {
        log.Warning(messageTemplate);
    }

    /// <summary>
    /// Erstellt eine Warn-Nachricht.
    /// </summary>
    /// <param name="messageTemplate">Der zu übermittelnde Text.</param>
    /// <param name="values">Beliebige Anzahl an Platzhaltern</param>
    public async Task warnAsync(string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        // A missing list stays null; otherwise its elements fill the placeholders in order.
        log.Warning(messageTemplate, values?.ToArray<object>());
    }

    public async Task warnAsync(Exception exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        log.Warning(exception, messageTemplate, values?.ToArray<object>());
    }

    [SDKIgnore]
    public async Task warnAsync(IScriptObject exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        // log.Warning as the delegate makes the shared helper write at warning level.
        HandleExternalObject(exception, messageTemplate, values?.ToArray<object>(), log.Warning);
    }

    [SDKIgnore]
    public async Task warnAsync(string messageTemplate, object param1, IList? param2 = null)
    {
        // Same merging as the debug variant. For param1 = 5 and param2 = ["a"], Serilog receives
        // [5, "a"].
        if (param2 is { Count: > 0 })
        {
            var parameters = new object[param2.Count + 1];
            parameters[0] = param1;

            param2.CopyTo(parameters, 1);
            log.Warning(messageTemplate, parameters);
        }
        else switch (param1)
        {
            // JavaScript undefined logs the text without values. A null param1 goes to the default
            // branch instead.
            case Undefined:
                log.Warning(messageTemplate);
                break;
            default:
                log.Warning(messageTemplate, param1);
                break;
        }
    }

    /// <summary>
    /// Same forwarding pattern as the Debug group, targeting errorAsync at error level.
    /// </summary>
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link errorAsync} ersetzt wurde.")]
    public async Task Error(string messageTemplate)
    {
        await errorAsync(messageTemplate);
    }

    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link errorAsync} ersetzt wurde.")]
    public async Task Error(string messageTemplate, [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await errorAsync(messageTemplate, values);
    }

    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link errorAsync} ersetzt wurde.")]
    public async Task Error(Exception exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await errorAsync(exception, messageTemplate, values);
    }

    [SDKIgnore]
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link errorAsync} ersetzt wurde.")]
    public async Task Error(IScriptObject exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        await errorAsync(exception, messageTemplate, values);
    }

    [SDKIgnore]
    [Obsolete(
        "Die Funktion steht in zukünftigen Versionen eventuell nicht mehr zur Verfügung und sollte nicht mehr verwendet werden, da diese durch die Funktion {@link errorAsync} ersetzt wurde.")]
    public async Task Error(string messageTemplate, object param1, IList? param2 = null)
    {
        await errorAsync(messageTemplate, param1, param2);
    }

    /// <summary>
    /// Erstellt eine Fehler-Nachricht ohne Platzhalter oder Auflösung von Strings.
    /// </summary>
    /// <param name="messageTemplate">Nur-Text, ohne Sonderzeichen oder Platzhalter.</param>
    public async Task errorAsync(string messageTemplate)
    {
        log.Error(messageTemplate);
    }

    /// <summary>
    /// Erstellt eine Fehler-Nachricht.
    /// </summary>
    /// <param name="messageTemplate">Der zu übermittelnde Text.</param>
    /// <param name="values">Beliebige Anzahl an Platzhaltern</param>
    public async Task errorAsync(string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        // A missing list stays null; otherwise its elements fill the placeholders in order.
        log.Error(messageTemplate, values?.ToArray<object>());
    }

    public async Task errorAsync(Exception exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        log.Error(exception, messageTemplate, values?.ToArray<object>());
    }

    [SDKIgnore]
    public async Task errorAsync(IScriptObject exception, string messageTemplate,
        [SDKParam(typeof(object[]), IsParam = true)] IList? values = null)
    {
        // log.Error as the delegate makes the shared helper write at error level.
        HandleExternalObject(exception, messageTemplate, values?.ToArray<object>(), log.Error);
    }

    [SDKIgnore]
    public async Task errorAsync(string messageTemplate, object param1, IList? param2 = null)
    {
        // Same merging as the debug variant: a non-empty list puts param1 in front of its
        // elements, otherwise param1 is checked for undefined.
        if (param2 is { Count: > 0 })
        {
            var parameters = new object[param2.Count + 1];
            parameters[0] = param1;

            param2.CopyTo(parameters, 1);
            log.Error(messageTemplate, parameters);
        }
        else switch (param1)
        {
            // JavaScript undefined logs the text without values.
            case Undefined:
                log.Error(messageTemplate);
                break;
            default:
                log.Error(messageTemplate, param1);
                break;
        }
    }

    /// <summary>
    /// Turns a script-side error object into one logging call through action, which carries the
    /// level. The three branches are tried in order: a wrapped host exception, then message and
    /// stack strings, then the bare template.
    /// </summary>
    private void HandleExternalObject(IScriptObject exception, string messageTemplate, object[]? values,
        Action<Exception?, string, object[]?> action)
    {
        // The property name is checked before GetProperty, and the value must really be an
        // Exception. A hostException property holding anything else falls through to the message
        // and stack check.
        if (exception.PropertyNames.Contains("hostException")
            && exception.GetProperty("hostException") is Exception hostException)
        {
            // When the host exception wraps another one, only the inner exception is logged. For
            // example, a wrapper around an InvalidOperationException attaches the
            // InvalidOperationException itself.
            if (hostException.InnerException is not null)
            {
                action(hostException.InnerException, messageTemplate, values);
            }
            else
            {
                action(hostException, messageTemplate, values);
            }
        }
        // No host exception, but maybe the object has a message and stack property
        else if (exception.GetProperty("message") is string message && exception.GetProperty("stack") is string stack)
        {
            // Both properties must be strings; an object with only a message falls through to the
            // last branch. The text is appended to the template, so template "Failed", message
            // "boom" and stack "at f" give "Failed", a newline, then "boomat f".
            action(null, messageTemplate + $"{Environment.NewLine}{message}{stack}", values);
        }
        // No match, just profide the messageTemplate as is
        else
        {
            // No exception is attached and the values are passed unchanged, so the call behaves
            // like the template-with-values overload.
            action(null, messageTemplate, values);
        }
    }
}
