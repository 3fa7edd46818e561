// Stand-in for Unity.Entities' UpdateInGroup: the system group that updates a system (SimulationSystemGroup when it is not given).
using System;

namespace Unity.Entities
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UpdateInGroupAttribute : Attribute
    {
        public UpdateInGroupAttribute(Type groupType)
        {
            GroupType = groupType;
        }

        public Type GroupType { get; }
    }
}
