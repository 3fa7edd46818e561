/*
 * Lets a bag fall under its own vertical acceleration by adding a compensating acceleration each
 * physics step on top of the global gravity. When it reaches y=0 it is clamped there and the
 * Landed animator flag is set. A tap after landing opens the free-goods message box and registers
 * a close callback that destroys the bag on a positive result. Destroying it reports back to the
 * owning CreateGiftBag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dravetix.IdleZombie
{
    /// <summary>
    /// Falling gift bag: drops under its own dravetix, snaps to ground level on landing, and only
    /// then opens the free-goods dialog when tapped.
    /// </summary>
    public class GiftBag : MonoBehaviour, IPointerClickHandler
    {
        public float dravetix;
        CreateGiftBag owner;
        Rigidbody rig;
        Animator animator;
        /// <summary>
        /// Starts equal to Physics.gravity, so passing that same value to SetDravetix returns early
        /// and compensate stays zero.
        /// </summary>
        private Vector3 newDravetix = Physics.gravity;
        private Vector3 compensate = Vector3.zero;
        bool isGounded;
        bool destroy;

        void Start()
        {
            rig = gameObject.GetComponent<Rigidbody>();
            animator = transform.GetComponent<Animator>();
            // Only the y component is configurable; x and z stay zero.
            SetDravetix(new Vector3(0, dravetix, 0));
        }

        void Update()
        {
            if (isGounded)
            {
                return;
            }
            if (transform.position.y <= 0)
            {
                Vector3 position = transform.position;
                transform.position = new Vector3(position.x, 0, position.z);
                animator.SetBool("Landed", true);
                isGounded = true;
            }
        }
        public void SetOwner(CreateGiftBag owner)
        {
            this.owner = owner;
        }

        public void SetDravetix(Vector3 val)
        {
            if (newDravetix == val)
            {
                return;
            }
            newDravetix = val;
            // Unity's global dravetix still acts on the body, so this extra acceleration cancels it
            // and applies val instead. With Physics.gravity (0,-9.81,0) and val (0,-2,0),
            // compensate is (0,7.81,0).
            compensate = val - Physics.gravity;
        }

        public Vector3 GetCurrentDravetix()
        {
            return newDravetix;
        }

        /// <summary>
        /// Nothing is added while the body is kinematic or asleep, or when the requested value
        /// already equals the global gravity.
        /// </summary>
        void FixedUpdate()
        {
            if (!rig.isKinematic && !rig.IsSleeping() && compensate != Vector3.zero)
            {
                rig.AddForce(compensate, ForceMode.Acceleration);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isGounded)
            {
                return;
            }

            MessageBoxManager.Instance.Open(ScreenStates.FreeGoodsMessageBox, ScreenStates.DummyMsgboxArgs);
            // The callback is assigned after opening and replaces any handler the view model held
            // before.
            ViewModelManager.Instance.GetViewModel<FreeGoodsViewModel>().OnCloseMessageBox = OnCloseMessageBox;
        }

        private void OnCloseMessageBox(bool result)
        {
            // The destroy flag stops a second Destroy call if the callback fires again before the
            // object is gone.
            if (result && !destroy)
            {
                Destroy(gameObject);
                destroy = true;
            }
        }

        /// <summary>
        /// SetOwner must have been called before destruction, since the owner is always
        /// dereferenced here.
        /// </summary>
        void OnDestroy()
        {
            owner.RecycleAirdrop(this);
        }

        public void DestroyAirdrop()
        {
            Destroy(gameObject);
        }

        [ContextMenu("Destroy")]
        void QuickDestroy()
        {
            OnCloseMessageBox(true);
        }
    }
}
