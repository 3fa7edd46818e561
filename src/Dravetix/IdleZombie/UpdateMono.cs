/*
 * A scene object that runs keyed callbacks on a repeating interval from its own Update or
 * LateUpdate, plus callbacks that remove themselves once a predicate returns true. Everything goes
 * through static methods that find the instance lazily. Within a list, a key can appear only once:
 * a second registration with the same key is ignored, so the first action is kept. The Register
 * methods require an UpdateMono in the scene, while the Unregister methods do nothing without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class UpdateMono : MonoBehaviour
    {
        static UpdateMono instance { get; set; }

        static UpdateMono Instance
        {
            get
            {
                if(!instance)
                {
                    instance = FindObjectOfType(typeof(UpdateMono)) as UpdateMono;
                    if(!instance)
                    {
                        Debug.Log("Can not find UpdateMono instance");
                    }
                }
                return instance;
            }
        }

        private class UpdateAction
        {
            public string Key { get; private set; }
            private System.Action ac;
            private Timer timer;

            public UpdateAction(string key, System.Action action, Timer timer)
            {
                Key = key;
                ac = action;
                this.timer = timer;
            }

            /// <summary>
            /// When RemainTime reaches zero, the timer is reset before the action runs, so the next
            /// interval starts from this frame.
            /// </summary>
            internal void Update()
            {
                timer.Update();
                if(timer.RemainTime <= 0f)
                {
                    timer.Reset();
                    ac();
                }
            }
        }
        
        private class ResultUpdateAction : UpdateAction
        {
            private Func<bool> resultFunc;
            private System.Action onRemove;

            /// <summary>
            /// The predicate is evaluated again every time Result is read.
            /// </summary>
            public bool Result
            {
                get
                {
                    return resultFunc();
                }
            }

            public Action OnRemove
            {
                get
                {
                    return onRemove;
                }
            }

            public ResultUpdateAction(string key, System.Action action, Timer timer, Func<bool> resultFunc, System.Action onRemove = null) : base(key, action, timer)
            {
                this.resultFunc = resultFunc;
                this.onRemove = onRemove;
            }
        }

        List<UpdateAction> updateActions = new List<UpdateAction>();

        List<UpdateAction> lateUpdateActions = new List<UpdateAction>();
        
        List<ResultUpdateAction> autoRemoveUpdateActions = new List<ResultUpdateAction>();

        /// <summary>
        /// Keys collected during the loop and removed afterwards, because removing from
        /// autoRemoveUpdateActions inside its own foreach would throw.
        /// </summary>
        List<string> pendingRemoves = new List<string>();

        private void Update()
        {
            foreach (var updateAction in updateActions)
            {
                updateAction.Update();
            }
            pendingRemoves.Clear();
            foreach (var act in autoRemoveUpdateActions)
            {
                act.Update();
                // The removal test runs after the action's tick, so an action can still run in the
                // same frame it is removed.
                if(act.Result)
                {
                    pendingRemoves.Add(act.Key);
                }
            }
            foreach (string removeKey in pendingRemoves)
            {
                UnRegisterAutoRemoveUpdate(removeKey);
            }
        }

        private void LateUpdate()
        {
            foreach (var lateUpdateAction in lateUpdateActions)
            {
                lateUpdateAction.Update();
            }
        }

        public static void RegisterUpdate(string key, System.Action action, TimeSpan interval)
        {
            if(Instance.updateActions.Exists((a) => a.Key == key))
            {
                return;
            }
            Instance.updateActions.Add(new UpdateAction(key, action, new Timer((float)interval.TotalSeconds)));
        }

        public static void UnegisterUpdate(string key)
        {
            if(Instance)
            {
                Instance.updateActions.RemoveAll((a) => a.Key == key);
            }
        }

        public static void RegisterLateUpdate(string key, System.Action action, TimeSpan interval)
        {
            if (Instance.lateUpdateActions.Exists((a) => a.Key == key))
            {
                return;
            }
            Instance.lateUpdateActions.Add(new UpdateAction(key, action, new Timer((float)interval.TotalSeconds)));
        }

        public static void UnegisterLateUpdate(string key)
        {
            if(Instance)
            {
                Instance.lateUpdateActions.RemoveAll((a) => a.Key == key);
            }
        }

        public static void RegisterAutoRemoveUpdate(string key, System.Action action, TimeSpan interval, Func<bool> remove, Action onRemove = null)
        {
            if (Instance.autoRemoveUpdateActions.Exists((a) => a.Key == key))
            {
                return;
            }
            Instance.autoRemoveUpdateActions.Add(new ResultUpdateAction(key, action, new Timer((float)interval.TotalSeconds), remove, onRemove));
        }

        /// <summary>
        /// Each matching action's OnRemove runs before that action leaves the list.
        /// </summary>
        private static void UnRegisterAutoRemoveUpdate(string key)
        {
            if(Instance)
            {
                var removeActions = Instance.autoRemoveUpdateActions.Where((a) => a.Key == key).ToList();
                for (int i = 0; i < removeActions.Count; ++i)
                {
                    var act = removeActions[i];
                    act.OnRemove?.Invoke();
                    Instance.autoRemoveUpdateActions.Remove(act);
                }
            }
        }
    }
}
