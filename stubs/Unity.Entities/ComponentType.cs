// Stand-in for Unity.Entities' ComponentType: names a component type in a query. Nothing here reads entities through a query, so it keeps nothing.
namespace Unity.Entities
{
    public struct ComponentType
    {
        public static ComponentType ReadWrite<T>()
        {
            return default(ComponentType);
        }

        public static ComponentType ReadOnly<T>()
        {
            return default(ComponentType);
        }
    }
}
