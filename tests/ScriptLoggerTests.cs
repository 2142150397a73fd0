/*
 * Each test writes a script to a temp file, runs it through ModuleHost.Run with an in-memory
 * logger, and asserts on the collected events' level, rendered message, properties and exception.
 * The first line added to every script binds Log to import.meta.Log, so test scripts call Log
 * directly.
 */
using ScriptHostExample;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace ScriptLogging.Tests;

// Each test runs a JS module through the example host, the way scripts reach the logger.
public class ScriptLoggerTests
{
    /// <summary>
    /// Keeps emitted events in arrival order, so tests can index events by the order of the
    /// script's calls.
    /// </summary>
    private class Collector : List<LogEvent>, ILogEventSink
    {
        public void Emit(LogEvent logEvent) => Add(logEvent);
    }

    private static List<LogEvent> Run(string script, bool passLogger = true)
    {
        var events = new Collector();
        var logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Sink(events).CreateLogger();
        var parameters = new Dictionary<string, object>();
        // Without the parameter, the logger becomes Serilog's static Log.Logger, so the module has
        // to fall back to that global logger.
        if (passLogger) parameters["ILogger"] = logger;
        else Log.Logger = logger;

        // A GUID file name gives each run its own file.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".js");
        File.WriteAllText(path, "const Log = import.meta.Log;\n" + script);
        ModuleHost.Run(path, parameters);
        File.Delete(path);
        // Every event must carry SourceContext JS_Script; the quotes appear because a string
        // property renders quoted.
        foreach (var logEvent in events)
            Assert.Equal("\"JS_Script\"", logEvent.Properties["SourceContext"].ToString());
        return events;
    }

    [Fact]
    public void ModuleContextLogsToTheILoggerParameterElseToTheGlobalLogger()
    {
        // The same one-line script must log once both with the ILogger parameter and through the
        // global logger.
        const string script = "Log.infoAsync('type ' + typeof import.meta.ScriptLogger_Type);";
        Assert.Equal("type function", Assert.Single(Run(script)).RenderMessage());
        Assert.Equal("type function", Assert.Single(Run(script, passLogger: false)).RenderMessage());
    }

    [Theory]
    [InlineData("debugAsync", LogEventLevel.Debug)]
    [InlineData("infoAsync", LogEventLevel.Information)]
    [InlineData("warnAsync", LogEventLevel.Warning)]
    [InlineData("errorAsync", LogEventLevel.Error)]
    public void EachLevelMethodWritesItsLevel(string method, LogEventLevel level)
    {
        var logEvent = Assert.Single(Run($"Log.{method}('plain text');"));
        Assert.Equal(level, logEvent.Level);
        Assert.Equal("plain text", logEvent.RenderMessage());
    }

    [Fact]
    public void ValuesListFillsThePlaceholdersInOrder()
    {
        var logEvent = Assert.Single(Run("Log.infoAsync('{A} {B}', ['x', 2]);"));
        // RenderMessage quotes strings but not numbers, so 'x' and 2 render as "x" 2.
        Assert.Equal("\"x\" 2", logEvent.RenderMessage());
    }

    [Fact]
    public void FirstValueIsMergedBeforeTheListAndUndefinedMeansNoValue()
    {
        // The lone 'a' goes before the list, giving a, 1, 2 for three placeholders; undefined adds
        // no value, so {A} stays literal and SourceContext is the only property.
        var events = Run("Log.warnAsync('{A} {B} {C}', 'a', [1, 2]); Log.warnAsync('{A}', undefined);");
        Assert.Equal("\"a\" 1 2", events[0].RenderMessage());
        Assert.Equal("{A}", events[1].RenderMessage());
        Assert.Equal(["SourceContext"], events[1].Properties.Keys);
    }

    [Fact]
    public void ScriptErrorsAreUnwrappedByKind()
    {
        var events = Run("""
            try { new import.meta.ScriptLogger_Type(null); }
            catch (e) { Log.errorAsync(e, 'caught'); Log.errorAsync(e.hostException, 'raw'); }
            Log.errorAsync(new Error('boom'), 'js');
            try { throw { code: 1 }; } catch (e) { Log.errorAsync(e, 'plain'); }
            """);
        Assert.Equal(4, events.Count);
        // Constructing the type with null throws a .NET exception, which becomes the logged
        // exception.
        Assert.IsType<NullReferenceException>(events[0].Exception);
        // The raw hostException wraps the exception logged for the caught error.
        Assert.Same(events[0].Exception, events[1].Exception!.InnerException);
        // A JS Error gives no exception; its text is appended to the message after a newline.
        Assert.StartsWith($"js{Environment.NewLine}boomError: boom", events[2].RenderMessage());
        Assert.Null(events[2].Exception);
        Assert.Equal("plain", events[3].RenderMessage());
        Assert.Null(events[3].Exception);
    }

    [Theory]
    [InlineData("Debug", "debugAsync")]
    [InlineData("Info", "infoAsync")]
    [InlineData("Warn", "warnAsync")]
    [InlineData("Error", "errorAsync")]
    public void CapitalisedFormsWriteTheSameEventAsTheirAsyncForm(string method, string asyncMethod)
    {
        // Doubled braces in the interpolated string leave a literal {A} placeholder in the script.
        var events = Run($"Log.{method}('{{A}}', ['x']); Log.{asyncMethod}('{{A}}', ['x']);");
        Assert.Equal(events[1].Level, events[0].Level);
        Assert.Equal(events[1].RenderMessage(), events[0].RenderMessage());
    }
}
