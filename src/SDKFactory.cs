using Calvalor.Scripting.SDKCore.Factory;
using Serilog;
using Calvalor.Scripting.SDKCore;
using Calvalor.Scripting.SDKCore.Enums;
using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;
using Calvalor.Scripting.SDKCore.Extensions;

namespace calvalor.SDK.Logging;

public class SDKFactory : ISDKFactory, IModuleSDKFactory
{
    public static void BuildInto(ISDKReceiver receiver, Dictionary<string, object> parameters)
    {
        AddGlobalSDKHostClasses(receiver);
        AddGlobalSDKEnumClasses(receiver);
    }

    public static void AppendModuleContext(IDictionary<string, object> map, Dictionary<string, object> parameters)
    {
        // Attempt to extract a ILogger from parameters dictionary
        if (!parameters.TryGetValue("ILogger", out var value) || value is not ILogger logger)
        {
            // No match found - use Serilog's Log.Logger directly
            logger = Log.Logger;

            // As an absolute backup in case a code error occurs in Serilog, use the "None" notation.
            // logger will then always at least be of Serilog.Core.Logger.None.
            logger ??= Serilog.Core.Logger.None;
        }

        // Always create a fresh instance of the logger per scritp to
        // isolate the context to the actual JS script.
        IModuleSDKFactory.AddMappedObject(map, new ScriptLogger(logger));

        // Append script class type maps as requested.
        AppendModuleHostTypeMap(map);
    }

    private static IDictionary<string, object> AppendModuleHostTypeMap(IDictionary<string, object>? map = null)
    {
        // Only a null argument gets a new map; a passed map is mutated and returned itself.
        map ??= new Dictionary<string, object>();

        // Key is "ScriptLogger_Type", which lets script code reach the type itself next to the
        // instance.
        map[nameof(ScriptLogger) + "_Type"] = typeof(ScriptLogger).ToHostType();
        return map;
    }

    private static void AddGlobalSDKHostClasses(ISDKReceiver receiver)
    {
    }

    private static void AddGlobalSDKEnumClasses(ISDKReceiver receiver)
    {
    }
}
