// Stand-in for Unity.Entities' ComponentSystemBase: what every system has; the World creates systems and updates them each frame.
using Unity.Core;

namespace Unity.Entities
{
    public abstract class ComponentSystemBase
    {
        /// <summary>The World that created this system.</summary>
        internal World world;

        /// <summary>The time of the frame being updated.</summary>
        public TimeData Time
        {
            get { return new TimeData(UnityEngine.Time.deltaTime); }
        }

        /// <summary>Called once when the system is created, before OnCreate (the hook the package's code generation uses).</summary>
        protected virtual void OnCreateForCompiler()
        {
        }

        /// <summary>Called once when the system is created.</summary>
        protected virtual void OnCreate()
        {
        }

        protected EntityQuery GetEntityQuery(params EntityQueryDesc[] queryDesc)
        {
            return new EntityQuery();
        }

        internal void Create()
        {
            OnCreateForCompiler();
            OnCreate();
        }

        /// <summary>Runs the system once: called by its group every frame.</summary>
        internal abstract void Update();
    }
}
