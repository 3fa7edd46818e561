/*
 * On Awake it schedules its own destruction after continueTime seconds and picks a reward icon
 * from branchMission. The first tap marks it Selected, cancels that timer and queues a
 * GetMushRoomReward action for the character, with itself as the target. Destroying it reports
 * back to the owning CreateMushRoom.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dravetix.IdleZombie
{
    public class MushRoom : MonoBehaviour, IPathTarget, IPointerClickHandler
    {
        public BranchMission branchMission;
        Animator animator;
        CreateMushRoom owner;
        bool isClick;
        public float continueTime = 90f;
        public float collectTime = 2.5f;
        public BranchMission BranchMission => branchMission;

        public CharacterItemModel ItemModel { get; set; }

        public Transform Target => transform;

        public string RewardIcon { get; set; }

        public Action TutorialComplete { get; set; }
        public Action OnEnd { get; set; }

        void Awake()
        {
            Init();
        }

        void Init()
        {
            animator = transform.GetComponent<Animator>();
            // Invoke and CancelInvoke name the method by string, so renaming DestroyMushroom
            // silently breaks both the timer and its cancellation.
            Invoke("DestroyMushroom", continueTime);
            // Missions other than these two leave RewardIcon null.
            switch (branchMission)
            {
                case BranchMission.CollectionMuCai:
                    RewardIcon = "ICON_ZJM_MuCai";
                    break;
                case BranchMission.CollectionDiamond:
                    RewardIcon = "ICON_ZJM_ZuanShi";
                    break;
            }
        }

        public void DestroyMushroom()
        {
            Destroy(gameObject);
        }

        void OnDestroy()
        {
            owner.RecycleMushroom(this);
        }

        public void SetOwner(CreateMushRoom owner)
        {
            this.owner = owner;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Replays Birth from its halfway point on every tap, including taps after the first,
            // since this runs before the isClick guard.
            animator.Play("Birth", 0, 0.5f);
            if (isClick)
            {
                return;
            }

            animator.SetBool("Selected", true);
            CancelInvoke("DestroyMushroom");//收集啦，必须得收集掉
            CharacterEntityController.Instance.AddCharacterAction(CharacterActionType.GetMushRoomReward, this);
            isClick = true;
        }

        void OnTriggerEnter(Collider other)
        {
            other.CompareTag("Player");
        }
    }
}
