// Stand-in for Unity.Entities' Entities.ForEach description: the lambda runs at once, on the calling thread, over each entity holding the components it names.
using System;

namespace Unity.Entities
{
    /// <summary>A ForEach body taking two components by ref and one by in.</summary>
    public delegate void RefRefInAction<T0, T1, T2>(ref T0 c0, ref T1 c1, in T2 c2);

    /// <summary>A ForEach body taking one component by ref and one by in.</summary>
    public delegate void RefInAction<T0, T1>(ref T0 c0, in T1 c1);

    public sealed class ForEachLambdaJobDescription
    {
        private readonly EntityManager manager;
        private Action body;

        internal ForEachLambdaJobDescription(EntityManager manager)
        {
            this.manager = manager;
        }

        /// <summary>There is no Burst here: nothing changes.</summary>
        public ForEachLambdaJobDescription WithoutBurst()
        {
            return this;
        }

        public ForEachLambdaJobDescription ForEach<T0, T1, T2>(RefRefInAction<T0, T1, T2> lambda)
        {
            body = () =>
            {
                ComponentStore<T0> s0 = manager.Store<T0>();
                ComponentStore<T1> s1 = manager.Store<T1>();
                ComponentStore<T2> s2 = manager.Store<T2>();
                foreach (int index in manager.Matching(s0, s1, s2))
                {
                    lambda(ref s0.Ref(index), ref s1.Ref(index), in s2.Ref(index));
                }
            };
            return this;
        }

        public ForEachLambdaJobDescription ForEach<T0, T1>(RefInAction<T0, T1> lambda)
        {
            body = () =>
            {
                ComponentStore<T0> s0 = manager.Store<T0>();
                ComponentStore<T1> s1 = manager.Store<T1>();
                foreach (int index in manager.Matching(s0, s1))
                {
                    lambda(ref s0.Ref(index), in s1.Ref(index));
                }
            };
            return this;
        }

        /// <summary>Runs the lambda over the matching entities now.</summary>
        public void Run()
        {
            body?.Invoke();
        }
    }
}
