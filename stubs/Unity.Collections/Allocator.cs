// Stand-in for Unity.Collections' Allocator: how long native memory lives. Only here so the namespace CreateEnemy imports exists.
namespace Unity.Collections
{
    public enum Allocator
    {
        Temp,
        TempJob,
        Persistent
    }
}
