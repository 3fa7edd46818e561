/*
 * Makes a clickable zombie act as a path target. A valid click queues a GetBagZombieReward action
 * with this object, whose Target, BranchMission, ItemModel and OnEnd BranchNPC.Landed then reads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Dravetix.LocalServer;
using Dravetix.Data;
using System;

namespace Dravetix.IdleZombie
{
    public class OnClickMethod : MonoBehaviour, IPointerClickHandler, IPathTarget, ITutorialTrigger
    {
        public Animator animator;
        public BranchMission branchMission;
        public ZombieController zombieController;
        public Transform Target => transform;
        public BranchMission BranchMission => branchMission;
        public CharacterItemModel ItemModel { get; set; }
        public string RewardIcon { get; set; }
        public Action TutorialCompleted { get; set; }
        public Action OnEnd { get; set; }
        private bool isClick = false;
        public bool canClick = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!canClick)
                return;
            // isClick latches after the first accepted click, so each object queues only one
            // action.
            if (isClick)
                return;
            RewardIcon = "ICON_ZJM_MuCai";
            // Stretches the zombie's DeadState wait to 1000 seconds before it destroys itself.
            zombieController.duraction = 1000;
            CharacterEntityController.Instance.AddCharacterAction(CharacterActionType.GetBagZombieReward, this);
            isClick = true;
            if (branchMission == BranchMission.Bag)
            {
                if (animator)
                    animator.SetBool("Selected", true);
            }
        }

        /// <summary>
        /// Tutorial path: routes the BranchNPC end callback to TutorialCompleted and forces a
        /// synthetic click. It still does nothing if a click was already accepted.
        /// </summary>
        public void SetTrigger()
        {
            this.OnEnd = TutorialCompleted;
            this.canClick = true;
            OnPointerClick(new PointerEventData(ScreenManagerEx.Instance.eventSystem));
        }
    }
}
