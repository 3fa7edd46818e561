/*
 * On Awake, checks with TutorialManager whether stage is complete. If it is not, notifies the
 * tutorial of guideStepType with the flags true, true, false, sending the player back to that
 * step.
 */
namespace Dravetix.IdleZombie
{
    using Dravetix.Data;
    using UnityEngine;

    public class IntroTutorialRegister : MonoBehaviour
    {
        public GuideStepType guideStepType;

        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong stage;

        void Awake()
        {
            //已通过到此节点 返回
            var manager = TutorialManager.Instance;
            bool checkFlag = manager.CheckConditionStageStateComplete(this.stage);
            if (checkFlag)
                return;

            //其他情况 回退到此节点

            manager.TryNotifyTutorial(this.guideStepType, true, true, false);
        }

    }


}
