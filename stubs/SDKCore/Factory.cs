// Stand-in for the scripting host's SDK core: the factory interfaces a module implements, and the list helper.
using System.Collections;
using System.Reflection;

namespace Calvalor.Scripting.SDKCore.Factory
{
    /// <summary>Receives a module's global registrations.</summary>
    public interface ISDKReceiver;

    public interface ISDKFactory
    {
        static abstract void BuildInto(ISDKReceiver receiver, Dictionary<string, object> parameters);
    }

    public interface IModuleSDKFactory
    {
        static abstract void AppendModuleContext(IDictionary<string, object> map, Dictionary<string, object> parameters);

        /// <summary>Puts the object into the map under its class's script name, else under its type's name.</summary>
        static void AddMappedObject(IDictionary<string, object> map, object value)
        {
            var type = value.GetType();
            map[type.GetCustomAttribute<SDKClassAttribute>()?.CustomClassName ?? type.Name] = value;
        }
    }
}

namespace Calvalor.Scripting.SDKCore.Extensions
{
    public static class ListExtensions
    {
        /// <summary>The list's elements, in order, as an array.</summary>
        public static T[] ToArray<T>(this IList list) => list.Cast<T>().ToArray();
    }
}
