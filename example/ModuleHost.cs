// Stand-in for the scripting host: it does the host's part for the logging module and no more.
using Calvalor.Scripting.SDKCore.Factory;
using calvalor.SDK.Logging;
using Microsoft.ClearScript;
using Microsoft.ClearScript.JavaScript;
using Microsoft.ClearScript.V8;

namespace ScriptHostExample;

public class ModuleHost : ISDKReceiver
{
    /// <summary>Runs the script file at <paramref name="path"/> as a standard module with the logging module loaded.</summary>
    public static void Run(string path, Dictionary<string, object> parameters)
    {
        SDKFactory.BuildInto(new ModuleHost(), parameters);

        using var engine = new V8ScriptEngine();
        // Each module gets its own map, which becomes its import.meta.
        engine.DocumentSettings.ContextCallback = _ =>
        {
            var map = new Dictionary<string, object>();
            SDKFactory.AppendModuleContext(map, parameters);
            return map;
        };
        engine.Execute(new DocumentInfo(path) { Category = ModuleCategory.Standard }, File.ReadAllText(path));
    }
}
