// Stand-in for Unity.Entities' Entity: an index into the EntityManager's data and the version of that index (a destroyed entity's handle goes stale).
using System;

namespace Unity.Entities
{
    public struct Entity : IEquatable<Entity>
    {
        public int Index;
        public int Version;

        /// <summary>No entity: index 0, version 0 (live entities have a version of 1 or more).</summary>
        public static Entity Null
        {
            get { return default(Entity); }
        }

        public static bool operator ==(Entity lhs, Entity rhs)
        {
            return lhs.Index == rhs.Index && lhs.Version == rhs.Version;
        }

        public static bool operator !=(Entity lhs, Entity rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Entity other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Entity other && this == other;
        }

        public override int GetHashCode()
        {
            return Index * 397 ^ Version;
        }

        public override string ToString()
        {
            return "Entity(" + Index + ":" + Version + ")";
        }
    }
}
