// Stands in for the Synaptrix mediator library: the Core namespaces the project imports.
namespace Synaptrix.Core
{
    /// <summary>Placeholder: the project imports this namespace but uses none of its types.</summary>
    public static class CoreNamespace
    {
    }
}

namespace Synaptrix.Core.WrappingResults
{
    /// <summary>Placeholder: the project imports this namespace but uses none of its types.</summary>
    public static class WrappingResultsNamespace
    {
    }
}

namespace Synaptrix.Core.Attributes
{
    /// <summary>
    /// Marks a class as a keyed implementation of <paramref name="serviceType"/>; a hint only, the
    /// registration itself is written by hand.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SynaptrixKeyedAttribute(Type serviceType, object key) : Attribute
    {
        public Type ServiceType { get; } = serviceType;
        public object Key { get; } = key;
    }
}
