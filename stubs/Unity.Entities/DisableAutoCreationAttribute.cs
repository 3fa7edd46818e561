// Stand-in for Unity.Entities' DisableAutoCreation: the default World does not create a system class marked with it.
using System;

namespace Unity.Entities
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisableAutoCreationAttribute : Attribute
    {
    }
}
