/*
 * Registers with TutorialManager as a tutorial item once the bound ItemID matches a target. The
 * target is targetItemID, or TutorialManager.Instance.cachedItemID when useVariantTarget is set.
 * Start binds path to the ItemID setter. After the first match conditionOK latches, so the item
 * registers on each later enable and unregisters on disable, whatever values arrive afterwards.
 */
namespace Dravetix.IdleZombie
{
    using UnityEngine;
    using Dravetix.DataBinding;

    public class ChildMaskTutorialItem : MaskTutorialItem
    {
        public string path;
        public string targetItemID;

        public bool useVariantTarget;

        private IBinding binding;
        private IDataContext dataContext;

        private bool conditionOK = false;

        protected bool register = false;

        public string ItemID
        {
            set
            {
                // Once matched, every later value is ignored, including a mismatch.
                if(conditionOK)
                {
                    return;
                }
                // The variant target is read at each push, so it matches whatever cachedItemID
                // holds at that moment.
                string targetItem = useVariantTarget? TutorialManager.Instance.cachedItemID : targetItemID;
                if (targetItem != value)
                {
                    return;
                }
                conditionOK = true;
                // An inactive item waits for OnEnable to register.
                if (this.gameObject.activeInHierarchy)
                    Register();
            }
        }

        protected override void OnEnable()
        {
            Register();
        }

        protected override void OnDisable()
        {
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
