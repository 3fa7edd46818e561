// Stand-in for Unity.Entities' SystemBase: a system with an OnUpdate that goes over entities with Entities.ForEach.
namespace Unity.Entities
{
    public abstract class SystemBase : ComponentSystemBase
    {
        /// <summary>Starts an Entities.ForEach over this system's World.</summary>
        protected ForEachLambdaJobDescription Entities
        {
            get { return new ForEachLambdaJobDescription(world.EntityManager); }
        }

        protected abstract void OnUpdate();

        internal override void Update()
        {
            OnUpdate();
        }
    }
}
