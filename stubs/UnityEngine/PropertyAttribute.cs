// Stand-in for UnityEngine's PropertyAttribute: the base of the inspector attributes on fields.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
