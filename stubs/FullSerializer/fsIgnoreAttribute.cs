// Stands in for FullSerializer's [fsIgnore] attribute (nothing serializes with it here).
using System;

namespace FullSerializer
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsIgnoreAttribute : Attribute { }
}
