/*
 * Names a building cell by three ints and converts both ways to Unity's Vector3Int with no loss.
 * The operators, both Equals overloads and GetHashCode all compare the same three fields, so cells
 * work as dictionary or set keys.
 */
using System;
using UnityEngine;

namespace Dravetix.Data
{
    /// <summary>
    /// A cell of the building: x and z across, y the stage (storey).
    /// </summary>
    [Serializable]
    public struct Vec3PosInt : IEquatable<Vec3PosInt>
    {
        public int x;
        public int y;
        public int z;

        public Vec3PosInt(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3Int(Vec3PosInt pos)
        {
            return new Vector3Int(pos.x, pos.y, pos.z);
        }

        public static implicit operator Vec3PosInt(Vector3Int pos)
        {
            return new Vec3PosInt(pos.x, pos.y, pos.z);
        }

        public static bool operator ==(Vec3PosInt a, Vec3PosInt b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Vec3PosInt a, Vec3PosInt b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Vec3PosInt other)
        {
            return x == other.x && y == other.y && z == other.z;
        }

        public override bool Equals(object obj)
        {
            // A boxed Vec3PosInt compares by its fields. Null or any other type gives false.
            return obj is Vec3PosInt other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Equal cells always combine to the same hash, which keeps hashing consistent with
            // Equals.
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return $"({x}, {y}, {z})";
        }
    }
}
