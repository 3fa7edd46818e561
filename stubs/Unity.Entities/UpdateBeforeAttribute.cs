// Stand-in for Unity.Entities' UpdateBefore: within their group, a system updates before the system named.
using System;

namespace Unity.Entities
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class UpdateBeforeAttribute : Attribute
    {
        public UpdateBeforeAttribute(Type systemType)
        {
            SystemType = systemType;
        }

        public Type SystemType { get; }
    }
}
