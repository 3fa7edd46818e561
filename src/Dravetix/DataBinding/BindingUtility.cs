/*
 * Helpers that tie bindings to their data context. FindDataContext climbs the transform hierarchy
 * to the nearest DataContext component, or falls back to the GlobalDataContext singleton.
 * AddBinding registers bindings with that context and hands it back through the out parameter, so
 * the caller can keep it for RemoveBinding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Marks a component that binds a path to what it shows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BinderAttribute : Attribute
    {
    }

    public static class BindingUtility
    {
        /// <summary>
        /// The nearest DataContext on the object or above it, else the global one.
        /// </summary>
        public static IDataContext FindDataContext(Transform transform)
        {
            // The walk starts on the object itself, so a DataContext on the same object is found
            // before one on a parent.
            for (var current = transform; current != null; current = current.parent)
            {
                var context = current.GetComponent<DataContext>();
                if (context != null)
                {
                    return context;
                }
            }
            return GlobalDataContext.Instance;
        }

        public static void AddBinding(IBinding binding, Transform transform, out IDataContext dataContext)
        {
            dataContext = FindDataContext(transform);
            // A null binding is skipped, but dataContext is still set.
            if (binding != null)
            {
                dataContext.AddBinding(binding);
            }
        }

        public static void AddBinding(List<IBinding> bindings, Transform transform, out IDataContext dataContext)
        {
            dataContext = FindDataContext(transform);
            dataContext.AddBinding(bindings);
        }

        /// <summary>
        /// Safe before AddBinding ran: a null binding or context does nothing.
        /// </summary>
        public static void RemoveBinding(IBinding binding, IDataContext dataContext)
        {
            if (binding != null && dataContext != null)
            {
                dataContext.RemoveBinding(binding);
            }
        }

        public static void RemoveBinding(List<IBinding> bindings, IDataContext dataContext)
        {
            if (bindings != null && dataContext != null)
            {
                dataContext.RemoveBinding(bindings);
            }
        }

        public static void SetGameObjectActive(GameObject gameObject, bool active)
        {
            // Only the object's own active flag (activeSelf) is compared, not its state in the
            // hierarchy.
            if (gameObject.activeSelf != active)
            {
                gameObject.SetActive(active);
            }
        }
    }
}
