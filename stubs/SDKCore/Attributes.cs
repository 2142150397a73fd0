// Stand-in for the scripting host's SDK core: the attributes and enums that describe a class to scripts.
namespace Calvalor.Scripting.SDKCore.Enums
{
    public enum SDKInitializationType { DefaultGlobal }

    public enum SDKAvailability { Public }
}

namespace Calvalor.Scripting.SDKCore
{
    using Calvalor.Scripting.SDKCore.Enums;

    [AttributeUsage(AttributeTargets.Class)]
    public class SDKClassAttribute : Attribute
    {
        public SDKClassAttribute(SDKInitializationType initializationType, string customClassName,
            SDKAvailability availability) => CustomClassName = customClassName;

        public string CustomClassName { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SDKIgnoreAttribute : Attribute;

    [AttributeUsage(AttributeTargets.Parameter)]
    public class SDKParamAttribute : Attribute
    {
        public SDKParamAttribute(Type type) { }

        public bool IsParam { get; set; }
    }
}
