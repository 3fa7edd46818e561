namespace GameUtil
{
    /// <summary>
    /// A state of a HierarchicalStateMachine that acts on an owner. Every hook does nothing until a
    /// subclass overrides it; the state is known by its class name.
    /// </summary>
    public abstract class State<T> : IState
    {
        protected T owner;
        protected HierarchicalStateMachine hsm;

        protected State(T owner, HierarchicalStateMachine hsm)
        {
            this.owner = owner;
            this.hsm = hsm;
        }

        public string Name => GetType().Name;

        /// <summary>
        /// The state's path from the top of the machine; the machine's states are flat, so it is
        /// the name.
        /// </summary>
        public virtual string HierachicalName => Name;

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnFixedUpdate()
        {
        }

        public virtual void OnStateChange(string newState)
        {
        }
    }
}
