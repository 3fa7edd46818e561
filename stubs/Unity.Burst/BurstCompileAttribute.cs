// Stand-in for Unity.Burst's BurstCompile: marks a job for the Burst compiler; here jobs run as plain C#, so it changes nothing.
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public sealed class BurstCompileAttribute : Attribute
    {
    }
}
