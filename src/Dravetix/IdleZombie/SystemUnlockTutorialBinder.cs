/*
 * Extends MaskTutorialItem with an unlock animation that runs before the inherited mask focus. On
 * enable, unlockTarget is shown only if the condition stage is complete. When the manager triggers
 * the step, the target is shown and the circle mask is hidden a frame later. animationRoot may
 * then slide between two anchors, after which the base class's DoMaskFocusTask takes over, with
 * the completion callback kept in completedAction. Showing the step's content can be held back
 * until the main menu is on top and no message box is open.
 */
using Dravetix.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * 解锁系统的引导
 * 1、解锁系统动画
 * 2、每日任务按钮镜头画面
 *
 */
namespace Dravetix.IdleZombie
{
    public class SystemUnlockTutorialBinder : MaskTutorialItem
    {
        public GameObject unlockTarget;
        public RectTransform animationRoot;
        public float unlockDuration;
        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong stage;
        public Vector2[] anchorPos;
        public AnimationCurve posCurve;

        protected override void OnEnable()
        {
            if (TutorialManager.Instance.CheckConditionStageStateComplete(stage))
            {
                if (unlockTarget)
                    unlockTarget.SetActive(true);
            }
            else 
            {
                if (unlockTarget)
                    unlockTarget.SetActive(false);
            }
            base.OnEnable();
        }
        IEnumerator MenuStateCheck(Action action)
        {
            while (true)
            {
                bool state1 = ScreenManagerEx.Instance.GetPeekStateName() == ScreenStates.MainMenu;
                bool state2 = string.IsNullOrEmpty(MessageBoxManager.Instance.CurrentOpenMSG);
                if(state1 && state2)
                {
                    break;
                }
                yield return null;
            }
            action();
        }
        
        IEnumerator DoUnlockTask()
        {

            if (unlockTarget)
                unlockTarget.SetActive(true);
            // One frame passes after unlockTarget is shown before the mask is hidden and the slide
            // begins.
            yield return null;
            TutorialManager.Instance.circleMask.SetActive(false);
            // With two anchor positions, it slides from anchorPos[0] to anchorPos[1].
            if (anchorPos.Length > 1)
            {
                float timer = 0;
                while (true)
                {
                    timer += Time.deltaTime;
                    // The loop stops on the first frame past unlockDuration, and the position is
                    // then snapped to anchorPos[1], so the end pose does not depend on the last
                    // frame's time. Only the first two anchors are used.
                    if (timer > unlockDuration)
                    {
                        break;
                    }
                    float t = timer / unlockDuration;

                    var vec = Vector2.Lerp(anchorPos[0], anchorPos[1], posCurve.Evaluate(t));
                    animationRoot.anchoredPosition = vec;

                    yield return null;
                }

                animationRoot.anchoredPosition = anchorPos[1];
            }

            StartCoroutine(DoMaskFocusTask());
        }

        public override void OnTriggerTutorial(Action completed)
        {
            circleMaskID = Shader.PropertyToID("_CircleMask");
            radiusID = Shader.PropertyToID("_CornerRadius");
            completedAction = completed;
            StartCoroutine(DoUnlockTask());
        }

        


        public override void OverrideShowContent(Action complete)
        {
            if(!gameObject.activeInHierarchy)
            {
                complete();
                return;
            }
            StartCoroutine(MenuStateCheck(complete));
        }

        public override bool IsOverrideContent()
        {
            // Content is deferred while any message box is open; MenuStateCheck then waits for it
            // to close and for the main menu to be on top.
            return !string.IsNullOrEmpty(MessageBoxManager.Instance.CurrentOpenMSG);
        }
    }
}
