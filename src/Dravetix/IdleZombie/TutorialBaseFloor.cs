/*
 * Acts as the child trigger for a floor step. Start raises guide step 9 only when the CharacterAdd
 * stage is complete and SecretRoomOpen is not. SetTrigger forwards a synthetic click to
 * floorEntity and then calls TutorialCompleted straight away.
 */
using Dravetix.Data;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/*
 * 引导升级第一层
 */
namespace Dravetix.IdleZombie
{
    public class TutorialBaseFloor : MonoBehaviour, ITutorialTrigger
    {
        public FloorEntity floorEntity;

		public Action TutorialCompleted { get; set; }

		void Start()
		{
            var mgr = TutorialManager.Instance;
            if(!mgr.CheckConditionStageStateComplete(ConditionTutorialStage.Tutorial_SecretRoomOpen))
            {
                if(mgr.CheckConditionStageStateComplete(ConditionTutorialStage.Tutorial_CharacterAdd))
                {
                    mgr.TryNotifyTutorial((GuideStepType)9, true, true);
                }
            }
        }
		public void SetTrigger()
        {
            // Without a floor entity, neither the click nor the completion callback happens.
            if (floorEntity == null)
                return;
            floorEntity.OnPointerClick(new PointerEventData(ScreenManagerEx.Instance.eventSystem));

            if (TutorialCompleted != null)
                TutorialCompleted();
        }
    }
}
