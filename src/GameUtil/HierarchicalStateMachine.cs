using System.Collections.Generic;
using UnityEngine;

namespace GameUtil
{
    /// <summary>
    /// Runs a set of states known by name, one of them current.
    /// </summary>
    public class HierarchicalStateMachine
    {
        private readonly bool enableDebug;
        private readonly GameObject owner;
        private readonly Dictionary<string, IState> states = new Dictionary<string, IState>();
        private IState current;

        /// <summary>
        /// With enableDebug each change is logged under the owner's name.
        /// </summary>
        public HierarchicalStateMachine(bool enableDebug, GameObject owner)
        {
            this.enableDebug = enableDebug;
            this.owner = owner;
        }

        /// <summary>
        /// Takes the states and enters the initial one.
        /// </summary>
        public void Init(List<IState> states, string initialStateName)
        {
            this.states.Clear();
            current = null;
            foreach (var state in states)
            {
                this.states.Add(state.Name, state);
            }
            ChangeState(initialStateName);
        }

        public void Update()
        {
            current?.OnUpdate();
        }

        /// <summary>
        /// Makes the named state the current one: the current state exits, then the named one
        /// enters. A change to the current state does nothing, unless force is set: then the state
        /// exits and enters again.
        /// </summary>
        public void ChangeState(string stateName, bool force = false)
        {
            if (stateName == null || !states.TryGetValue(stateName, out var target))
            {
                Debug.LogErrorFormat("{0}: no state {1}", OwnerName, stateName);
                return;
            }
            if (target == current && !force)
            {
                return;
            }

            var from = current?.Name ?? "";
            current?.OnExit();
            current = target;
            target.OnEnter();

            if (enableDebug)
            {
                Debug.LogFormat("{0}: {1} -> {2}", OwnerName, from, target.Name);
            }
        }

        private string OwnerName => owner ? owner.name : nameof(HierarchicalStateMachine);
    }
}
