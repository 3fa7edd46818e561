// Stand-in for Unity.Entities' EntityManager: the entities of a World and the component data each one holds.
using System;
using System.Collections.Generic;

namespace Unity.Entities
{
    public sealed class EntityManager
    {
        /// <summary>By index: the version of the entity there, or of the next one made there (destroying one moves it on).</summary>
        private readonly List<int> versions = new List<int>();
        private readonly List<bool> alive = new List<bool>();
        private readonly Stack<int> freeIndices = new Stack<int>();
        private readonly Dictionary<Type, ComponentStore> stores = new Dictionary<Type, ComponentStore>();

        internal EntityManager()
        {
        }

        /// <summary>A new entity holding a copy of every component of the given one (but not its Prefab tag).</summary>
        public Entity Instantiate(Entity srcEntity)
        {
            RequireExists(srcEntity);
            Entity copy = CreateEntity();
            foreach (ComponentStore store in stores.Values)
            {
                store.Copy(srcEntity.Index, copy.Index);
            }
            Store<Prefab>().Remove(copy.Index);
            return copy;
        }

        /// <summary>Gives the entity that component with that value (or sets the value if it has one already).</summary>
        public void AddComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            RequireExists(entity);
            Store<T>().Set(entity.Index, componentData);
        }

        /// <summary>Sets the value of a component the entity holds; throws if it holds none of that type.</summary>
        public void SetComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            RequireComponent<T>(entity);
            Store<T>().Set(entity.Index, componentData);
        }

        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData
        {
            RequireComponent<T>(entity);
            return Store<T>().Ref(entity.Index);
        }

        /// <summary>Attaches a managed object (a Transform, say) as a component of its own type; systems read it by that type.</summary>
        public void AddComponentObject(Entity entity, object componentData)
        {
            if (componentData == null)
            {
                throw new ArgumentNullException(nameof(componentData));
            }
            RequireExists(entity);
            Store(componentData.GetType()).SetBoxed(entity.Index, componentData);
        }

        public void DestroyEntity(Entity entity)
        {
            RequireExists(entity);
            foreach (ComponentStore store in stores.Values)
            {
                store.Remove(entity.Index);
            }
            alive[entity.Index] = false;
            versions[entity.Index]++;
            freeIndices.Push(entity.Index);
        }

        public bool Exists(Entity entity)
        {
            return entity.Index >= 0 && entity.Index < alive.Count && alive[entity.Index] && versions[entity.Index] == entity.Version;
        }

        internal Entity CreateEntity()
        {
            int index;
            if (freeIndices.Count > 0)
            {
                index = freeIndices.Pop();
            }
            else
            {
                // Index 0 stays unused, so no live entity looks like Entity.Null.
                if (versions.Count == 0)
                {
                    versions.Add(0);
                    alive.Add(false);
                }
                index = versions.Count;
                versions.Add(1);
                alive.Add(false);
            }
            alive[index] = true;
            return new Entity { Index = index, Version = versions[index] };
        }

        internal ComponentStore<T> Store<T>()
        {
            return (ComponentStore<T>)Store(typeof(T));
        }

        /// <summary>
        /// The indices of the live entities (not prefabs) that hold a value in every one of the stores,
        /// in index order: what a system's query or ForEach goes over.
        /// </summary>
        internal IEnumerable<int> Matching(params ComponentStore[] required)
        {
            ComponentStore prefabs = Store<Prefab>();
            for (int index = 0; index < alive.Count; index++)
            {
                if (!alive[index] || prefabs.Has(index) || !HasAll(required, index))
                {
                    continue;
                }
                yield return index;
            }
        }

        internal Entity EntityAt(int index)
        {
            return new Entity { Index = index, Version = versions[index] };
        }

        private static bool HasAll(ComponentStore[] required, int index)
        {
            foreach (ComponentStore store in required)
            {
                if (!store.Has(index))
                {
                    return false;
                }
            }
            return true;
        }

        private ComponentStore Store(Type type)
        {
            if (!stores.TryGetValue(type, out ComponentStore store))
            {
                store = (ComponentStore)Activator.CreateInstance(typeof(ComponentStore<>).MakeGenericType(type), true);
                stores.Add(type, store);
            }
            return store;
        }

        private void RequireExists(Entity entity)
        {
            if (!Exists(entity))
            {
                throw new ArgumentException("The entity " + entity + " does not exist: it was destroyed, or never created.");
            }
        }

        private void RequireComponent<T>(Entity entity)
        {
            RequireExists(entity);
            if (!Store<T>().Has(entity.Index))
            {
                throw new ArgumentException("The entity " + entity + " has no " + typeof(T).Name + " component.");
            }
        }
    }
}
