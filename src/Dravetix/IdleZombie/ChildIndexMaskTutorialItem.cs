/*
 * Registers the component with TutorialManager as a tutorial item only while two conditions hold:
 * the value pushed through a data binding equals targetItemID, and the component's sibling index
 * equals childIndex. Start binds path to the ItemID setter, which sets or clears conditionOK.
 * OnEnable then registers at once, or after delayRegisterFrame frames through a coroutine.
 * OnDisable stops that coroutine and unregisters. The register flag keeps the manager from
 * receiving a second registration for the same item.
 */
namespace Dravetix.IdleZombie
{
    using UnityEngine;
    using Dravetix.DataBinding;
    using System.Collections;

    public class ChildIndexMaskTutorialItem : MaskTutorialItem
    {
        public string path;
        public string targetItemID;
        public int childIndex;
        /// <summary>
        /// Zero registers from OnEnable or the setter, and a positive count waits that many frames.
        /// A negative count matches neither branch in OnEnable and never registers.
        /// </summary>
        public int delayRegisterFrame;

        protected bool register = false;

        private IBinding binding;
        private IDataContext dataContext;

        /// <summary>
        /// Stays false until a matching ItemID arrives, so an OnEnable that runs before the binding
        /// delivers a value registers nothing.
        /// </summary>
        private bool conditionOK = false;

        public string ItemID
        {
            set
            {
                // Unlike ChildMaskTutorialItem, a later mismatch resets the condition and
                // unregisters; with no delay, a match while enabled at the child index registers.
                if(targetItemID != value)
                {
                    conditionOK = false;
                    if (register)
                    {
                        TutorialManager.Instance.UnregisterTutorialItem(this);
                        register = false;
                    }
                    return;
                }
                conditionOK = true;
                if (delayRegisterFrame == 0 && isActiveAndEnabled && this.transform.GetSiblingIndex() == this.childIndex)
                    Register();
            }
        }


        private Coroutine registerTask;
        protected override void OnEnable()
        {
            if(delayRegisterFrame == 0)
            {
                if(this.transform.GetSiblingIndex() == this.childIndex)
                {
                    Register();
                }
            }
            else if(delayRegisterFrame > 0)
            {
                // Stops any earlier countdown so that only one DelayRegister is running.
                if(registerTask != null)
                {
                    StopCoroutine(registerTask);
                    registerTask = null;
                }
                registerTask = StartCoroutine(DelayRegister());
            }
        }

        IEnumerator DelayRegister()
        {
            // Yields once per frame: with delayRegisterFrame 3 it resumes three times. The sibling
            // index is checked only afterwards, so a reorder during the wait still counts.
            for (int frame = this.delayRegisterFrame; frame > 0; frame--)
                yield return null;
            if (this.transform.GetSiblingIndex() == this.childIndex)
            {
                Register();
            }
        }

        protected override void OnDisable()
        {
            // A pending delay is stopped too, so it cannot register after disable.
            if (registerTask != null)
            {
                StopCoroutine(registerTask);
                registerTask = null;
            }
            if (!TutorialManager.Instance || !register)
                return;
            TutorialManager.Instance.UnregisterTutorialItem(this);
            register = false;
        }

        protected void Register()
        {
            if (register || conditionOK == false)
                return;
            TutorialManager.Instance.RegisterTutorialItem(this);
            register = true;
        }


        void Start()
        {
            CreateBinding();
        }

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(this.binding,dataContext);
        }
        void CreateBinding()
        {
            binding = new Binding(path,this,"ItemID");
            BindingUtility.AddBinding(binding, this.transform, out dataContext);
        }
    }
}
