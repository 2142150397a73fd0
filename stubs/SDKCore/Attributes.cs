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
    public class SDKClassAttribute(SDKInitializationType initializationType, string customClassName,
        SDKAvailability availability) : Attribute
    {
        public SDKInitializationType InitializationType { get; } = initializationType;
        public string CustomClassName { get; } = customClassName;
        public SDKAvailability Availability { get; } = availability;
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SDKIgnoreAttribute : Attribute;

    [AttributeUsage(AttributeTargets.Parameter)]
    public class SDKParamAttribute(Type type) : Attribute
    {
        public Type Type { get; } = type;
        public bool IsParam { get; set; }
    }
}
