/*
 * Builds a Debug-level console logger and runs the script at the first argument with it.
 */
using Serilog;
using ScriptHostExample;

var logger = new LoggerConfiguration()
    .MinimumLevel.Debug()
    .WriteTo.Console(outputTemplate: "[{Level:u3}] {SourceContext}: {Message:lj}{NewLine}{Exception}")
    .CreateLogger();

ModuleHost.Run(args[0], new Dictionary<string, object> { ["ILogger"] = logger });
