// Stand-in for Unity.Entities' ComponentSystemGroup: a system that updates the systems placed in it, in an order that keeps their UpdateBefore.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Unity.Entities
{
    public abstract class ComponentSystemGroup : ComponentSystemBase
    {
        private readonly List<ComponentSystemBase> members = new List<ComponentSystemBase>();

        internal void AddMember(ComponentSystemBase system)
        {
            members.Add(system);
        }

        /// <summary>
        /// Orders the members by type name, then moves each system marked UpdateBefore(X) ahead of X
        /// when X is in this group too. A loop of such marks leaves the rest in name order.
        /// </summary>
        internal void SortMembers()
        {
            List<ComponentSystemBase> pending = members.OrderBy(system => system.GetType().FullName, StringComparer.Ordinal).ToList();
            members.Clear();
            while (pending.Count > 0)
            {
                ComponentSystemBase next = pending.FirstOrDefault(candidate => !pending.Any(other => other != candidate && MustPrecede(other, candidate))) ?? pending[0];
                pending.Remove(next);
                members.Add(next);
            }
        }

        internal override void Update()
        {
            foreach (ComponentSystemBase system in members.ToArray())
            {
                try
                {
                    system.Update();
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogException(exception);
                }
            }
        }

        private static bool MustPrecede(ComponentSystemBase first, ComponentSystemBase second)
        {
            return first.GetType().GetCustomAttributes<UpdateBeforeAttribute>().Any(before => before.SystemType == second.GetType());
        }
    }
}
