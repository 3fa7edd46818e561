// Stand-in for Unity.Entities' EntityQueryDesc: the component types a query asks for.
namespace Unity.Entities
{
    public class EntityQueryDesc
    {
        /// <summary>The types an entity must hold every one of.</summary>
        public ComponentType[] All;
    }
}
