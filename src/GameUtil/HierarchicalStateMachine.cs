using System.Collections.Generic;
using UnityEngine;

namespace GameUtil
{
    /// <summary>
    /// Runs a set of states known by name, one of them current. A state whose HierachicalName is
    /// "Parent/Child" is a sub-state of the state named by the path before the last "/": while a
    /// sub-state is current its parents are active too, so they enter before it, update before it
    /// and exit after it.
    /// </summary>
    public class HierarchicalStateMachine
    {
        private const char Separator = '/';

        private readonly bool enableDebug;
        private readonly GameObject owner;
        private readonly Dictionary<string, IState> states = new Dictionary<string, IState>();
        private readonly Dictionary<IState, IState> parents = new Dictionary<IState, IState>();

        /// <summary>
        /// The active states, from the top one down to the current one.
        /// </summary>
        private readonly List<IState> active = new List<IState>();

        private bool changing;
        private string pendingState;
        private bool pendingForce;
        private int changeCount;

        /// <summary>
        /// With enableDebug each change is logged under the owner's name.
        /// </summary>
        public HierarchicalStateMachine(bool enableDebug, GameObject owner)
        {
            this.enableDebug = enableDebug;
            this.owner = owner;
        }

        /// <summary>
        /// Takes the states and enters the initial one. A second state with the same name is left
        /// out, and a state whose parent is not among them is a top state.
        /// </summary>
        public void Init(List<IState> states, string initialStateName)
        {
            this.states.Clear();
            parents.Clear();
            active.Clear();
            pendingState = null;

            var byPath = new Dictionary<string, IState>();
            foreach (var state in states)
            {
                if (this.states.ContainsKey(state.Name))
                {
                    Debug.LogErrorFormat("{0}: state {1} is given twice", OwnerName, state.Name);
                    continue;
                }
                this.states.Add(state.Name, state);
                byPath[state.HierachicalName] = state;
            }

            foreach (var state in this.states.Values)
            {
                var path = state.HierachicalName;
                int split = path.LastIndexOf(Separator);
                if (split < 0)
                {
                    continue;
                }
                if (byPath.TryGetValue(path.Substring(0, split), out var parent))
                {
                    parents.Add(state, parent);
                }
                else
                {
                    Debug.LogErrorFormat("{0}: state {1} has no parent state {2}", OwnerName, state.Name, path.Substring(0, split));
                }
            }

            ChangeState(initialStateName);
        }

        /// <summary>
        /// Updates the active states from the top one down. Once a state changes the current state
        /// the states it left are not updated this time.
        /// </summary>
        public void Update()
        {
            int count = changeCount;
            for (int i = 0; i < active.Count; i++)
            {
                active[i].OnUpdate();
                if (changeCount != count)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Makes the named state the current one. The active states that are not its parents exit,
        /// from the current one up; then those of its parents that are not active yet, and the
        /// state itself, enter from the top down; then the states that stayed active hear the new
        /// state's name through OnStateChange. A change to a state that is active already only
        /// leaves its sub-states, unless force is set: then the state itself exits and enters
        /// again. A change asked for while another is under way (from an OnExit or OnEnter) is
        /// made after it.
        /// </summary>
        public void ChangeState(string stateName, bool force = false)
        {
            if (stateName == null || !states.ContainsKey(stateName))
            {
                Debug.LogErrorFormat("{0}: no state {1}", OwnerName, stateName);
                return;
            }
            if (changing)
            {
                pendingState = stateName;
                pendingForce = force;
                return;
            }

            changing = true;
            Change(states[stateName], force);
            while (pendingState != null)
            {
                var next = states[pendingState];
                force = pendingForce;
                pendingState = null;
                Change(next, force);
            }
            changing = false;
        }

        private void Change(IState target, bool force)
        {
            var chain = new List<IState>();
            for (var state = target; state != null; parents.TryGetValue(state, out state))
            {
                chain.Insert(0, state);
            }

            int shared = 0;
            while (shared < active.Count && shared < chain.Count && active[shared] == chain[shared])
            {
                shared++;
            }
            bool alreadyActive = shared == chain.Count;
            if (alreadyActive && shared == active.Count && !force)
            {
                return;
            }
            if (alreadyActive && force)
            {
                shared--;
            }

            var from = active.Count > 0 ? active[active.Count - 1].HierachicalName : "";
            for (int i = active.Count - 1; i >= shared; i--)
            {
                var state = active[i];
                active.RemoveAt(i);
                state.OnExit();
            }
            for (int i = shared; i < chain.Count; i++)
            {
                active.Add(chain[i]);
                chain[i].OnEnter();
            }
            for (int i = 0; i < shared; i++)
            {
                active[i].OnStateChange(target.Name);
            }
            changeCount++;

            if (enableDebug)
            {
                Debug.LogFormat("{0}: {1} -> {2}", OwnerName, from, target.HierachicalName);
            }
        }

        private string OwnerName => owner ? owner.name : nameof(HierarchicalStateMachine);
    }
}
