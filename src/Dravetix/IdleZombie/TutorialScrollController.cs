/*
 * Sets a scroll content's anchored position when it is enabled during its condition stage. Outside
 * the stage, or once the stage is complete, the content is reset to zero when resetPos is set.
 * Otherwise it is moved to anchoredPos at once or after skipFrame frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Dravetix.Data;

namespace Dravetix.IdleZombie
{
    public class TutorialScrollController : MonoBehaviour
    {
        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong stage;
        /// <summary>
        /// It is assigned to a Vector2 anchored position, so its z is dropped.
        /// </summary>
        public Vector3 anchoredPos;
        public RectTransform content;
        public bool resetPos;
        public int skipFrame;
        void OnEnable()
        {
            if(!TutorialManager.Instance.InTutorialStage((ConditionTutorialStage)stage) || TutorialManager.Instance.CheckConditionStageStateComplete((ConditionTutorialStage)stage))
            {
                if(resetPos)
                    content.anchoredPosition = Vector3.zero;
                return;
            }
            if(skipFrame == 0)
                content.anchoredPosition = anchoredPos;
            else
                StartCoroutine(DelayAnchoredPos());
        }

        IEnumerator DelayAnchoredPos()
        {
            // A skipFrame of 2 yields twice, so the position is set on the second frame after
            // enable.
            for (int tempCount = skipFrame; tempCount > 0; tempCount--)
                yield return null;
            content.anchoredPosition = anchoredPos;
        }

        [ContextMenu("Test")]
        void Test() {
            content.anchoredPosition = anchoredPos;
        }
    }
}
