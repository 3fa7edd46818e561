/*
 * Acts as the child trigger for a collect step. Start raises guide step 7 only when LookHeart is
 * complete and CharacterAdd is not, and SetTrigger asks the floor model to collect.
 */
using Dravetix.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
/*
 * 3层升级
 */
namespace Dravetix.IdleZombie
{
    public class TutorialCollect : MonoBehaviour, ITutorialTrigger
    {
        public FloorEntity floorEntity;

        public Action TutorialCompleted { get; set; }

        void Start()
        {
            var mgr = TutorialManager.Instance;
            if (!mgr.CheckConditionStageStateComplete(ConditionTutorialStage.Tutorial_CharacterAdd))
            {
                if(mgr.CheckConditionStageStateComplete(ConditionTutorialStage.Tutorial_LookHeart))
                {
                    mgr.TryNotifyTutorial((GuideStepType)7, true,true);
                }
            }
        }
        //触发
        public void SetTrigger()
        {
            if (floorEntity == null)
                return;

            floorEntity.floorModel.RquestCollect();
            // Completion is not invoked here; the callback is handed to CharacterEntityController,
            // which holds it in collectTutorial.
            CharacterEntityController.Instance.collectTutorial = TutorialCompleted;
        }
    }
}
