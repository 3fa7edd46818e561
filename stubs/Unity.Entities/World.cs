// Stand-in for Unity.Entities' World: the one default world, with its EntityManager and the systems of the loaded assemblies, updated by the player loop every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Unity.Entities
{
    public sealed class World
    {
        private static World defaultWorld;

        /// <summary>Set when an assembly loads, so the next update looks in it for systems.</summary>
        private static volatile bool assemblyLoaded;

        private readonly HashSet<Assembly> scannedAssemblies = new HashSet<Assembly>();
        private readonly Dictionary<Type, ComponentSystemBase> systems = new Dictionary<Type, ComponentSystemBase>();

        private World()
        {
            EntityManager = new EntityManager();
        }

        /// <summary>The default World, made (with its systems) on first use, or by the first frame.</summary>
        public static World DefaultGameObjectInjectionWorld
        {
            get
            {
                if (defaultWorld == null)
                {
                    defaultWorld = new World();
                    AppDomain.CurrentDomain.AssemblyLoad += (sender, args) => assemblyLoaded = true;
                    defaultWorld.CreateSystems();
                }
                return defaultWorld;
            }
        }

        public EntityManager EntityManager { get; }

        /// <summary>
        /// Stand-in extra: PlayerLoop.Frame calls this after Update and before LateUpdate. It creates
        /// the systems of assemblies loaded since, then updates SimulationSystemGroup and
        /// PresentationSystemGroup with the systems in them.
        /// </summary>
        internal static void UpdateDefaultWorld()
        {
            World world = DefaultGameObjectInjectionWorld;
            if (assemblyLoaded)
            {
                assemblyLoaded = false;
                world.CreateSystems();
            }
            world.systems[typeof(SimulationSystemGroup)].Update();
            world.systems[typeof(PresentationSystemGroup)].Update();
        }

        /// <summary>
        /// Creates every system class of the loaded assemblies not seen yet (non-abstract, not
        /// [DisableAutoCreation]), runs their OnCreate and puts each in its [UpdateInGroup] group
        /// (SimulationSystemGroup when none is named).
        /// </summary>
        private void CreateSystems()
        {
            List<ComponentSystemBase> created = new List<ComponentSystemBase>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scannedAssemblies.Add(assembly) || !MayHoldSystems(assembly))
                {
                    continue;
                }
                foreach (Type type in LoadableTypes(assembly).Where(IsAutoCreated))
                {
                    if (systems.ContainsKey(type))
                    {
                        continue;
                    }
                    ComponentSystemBase system;
                    try
                    {
                        system = (ComponentSystemBase)Activator.CreateInstance(type, true);
                    }
                    catch (TargetInvocationException exception)
                    {
                        UnityEngine.Debug.LogException(exception.InnerException ?? exception);
                        continue;
                    }
                    system.world = this;
                    systems.Add(type, system);
                    created.Add(system);
                }
            }
            foreach (ComponentSystemBase system in created)
            {
                try
                {
                    system.Create();
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogException(exception);
                }
            }
            HashSet<ComponentSystemGroup> changedGroups = new HashSet<ComponentSystemGroup>();
            foreach (ComponentSystemBase system in created)
            {
                Type type = system.GetType();
                if (type == typeof(SimulationSystemGroup) || type == typeof(PresentationSystemGroup))
                {
                    continue;
                }
                Type groupType = type.GetCustomAttribute<UpdateInGroupAttribute>()?.GroupType ?? typeof(SimulationSystemGroup);
                if (systems.TryGetValue(groupType, out ComponentSystemBase found) && found is ComponentSystemGroup group)
                {
                    group.AddMember(system);
                    changedGroups.Add(group);
                }
                else
                {
                    UnityEngine.Debug.LogWarning(type.Name + " is not updated: its group " + groupType.Name + " is not a system group of the World.");
                }
            }
            foreach (ComponentSystemGroup group in changedGroups)
            {
                group.SortMembers();
            }
        }

        /// <summary>Only this assembly and the ones that reference it can declare systems.</summary>
        private static bool MayHoldSystems(Assembly assembly)
        {
            Assembly own = typeof(World).Assembly;
            if (assembly == own)
            {
                return true;
            }
            if (assembly.IsDynamic)
            {
                return false;
            }
            string ownName = own.GetName().Name;
            return assembly.GetReferencedAssemblies().Any(name => name.Name == ownName);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(type => type != null);
            }
        }

        private static bool IsAutoCreated(Type type)
        {
            return type.IsClass
                && !type.IsAbstract
                && !type.ContainsGenericParameters
                && typeof(ComponentSystemBase).IsAssignableFrom(type)
                && !type.IsDefined(typeof(DisableAutoCreationAttribute), false)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
    }
}
