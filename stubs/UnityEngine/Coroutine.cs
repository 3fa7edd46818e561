// Stand-in for UnityEngine's Coroutine: the handle StartCoroutine returns; another coroutine can wait on it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;

        /// <summary>The running enumerators: the routine at the bottom, nested ones it yielded above.</summary>
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        internal bool finished;

        internal CoroutineRunner.WaitKind waitKind;
        internal int waitFrame;
        internal double waitUntil;
        internal Coroutine waitCoroutine;
        internal AsyncOperation waitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }
}
