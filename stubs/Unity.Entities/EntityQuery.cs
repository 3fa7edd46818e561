// Stand-in for Unity.Entities' EntityQuery: the query a system asked for. Nothing here reads entities through one; systems go over them with Entities.ForEach or jobs.
namespace Unity.Entities
{
    public sealed class EntityQuery
    {
        internal EntityQuery()
        {
        }
    }
}
