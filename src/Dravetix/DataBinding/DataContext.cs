using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Where the bindings below an object find their source.
    /// </summary>
    public interface IDataContext
    {
        object Source { get; }

        void AddBinding(IBinding binding);

        void RemoveBinding(IBinding binding);

        void AddBinding(List<IBinding> bindings)
        {
            foreach (var binding in bindings)
            {
                AddBinding(binding);
            }
        }

        void RemoveBinding(List<IBinding> bindings)
        {
            foreach (var binding in bindings)
            {
                RemoveBinding(binding);
            }
        }
    }

    /// <summary>
    /// Gives the bindings on this object and below it their source; a new source rebinds them all.
    /// </summary>
    public class DataContext : MonoBehaviour, IDataContext
    {
        private readonly List<IBinding> bindings = new List<IBinding>();
        private object source;

        public object Source
        {
            get => source;
            set
            {
                source = value;
                foreach (var binding in bindings.ToArray())
                {
                    binding.Bind(source);
                }
            }
        }

        public void AddBinding(IBinding binding)
        {
            bindings.Add(binding);
            binding.Bind(source);
        }

        public void RemoveBinding(IBinding binding)
        {
            if (bindings.Remove(binding))
            {
                binding.Unbind();
            }
        }
    }

    /// <summary>
    /// The context of the bindings that no DataContext holds: their path starts at a
    /// BindingManager source.
    /// </summary>
    public class GlobalDataContext : IDataContext
    {
        public static readonly GlobalDataContext Instance = new GlobalDataContext();

        public object Source => null;

        public void AddBinding(IBinding binding)
        {
            binding.Bind(null);
        }

        public void RemoveBinding(IBinding binding)
        {
            binding.Unbind();
        }
    }
}
