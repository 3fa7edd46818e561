// Stand-in for UnityEngine's SerializeField: a non-public field that is saved, and copied by Instantiate.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
