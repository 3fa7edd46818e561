// Stand-in for UnityEngine's ExecuteInEditMode: the script also runs in the editor (no effect here: there is no editor).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
