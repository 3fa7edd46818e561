/*
 * Runs one tutorial step that focuses a shaped screen mask on a target and places a pointing hand
 * on it. Enabled items register with TutorialManager. OnTriggerTutorial stores the completion
 * callback and starts DoMaskFocusTask, which waits a frame and an optional delay. It then shrinks
 * the mask from maskSizeMax to maskSizeMin along curve over maskFadeDuration, tracking the target
 * every frame, and finally invokes the callback. Mask position, size and corner radius reach the
 * shaders through global properties.
 */
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using Dravetix.Data;
using Dravetix.Utility;

namespace Dravetix.IdleZombie
{
    public class MaskTutorialItem : MonoBehaviour,ITutorialBinder
    {
        public float zPlaneDistance = 5f;
        /// <summary>
        /// Only x and y are used, as the mask size sent to the shader. An x of maskSizeMin above
        /// 2000 means the step shows no mask.
        /// </summary>
        public Vector3 maskSizeMax;
        public Vector3 maskSizeMin;
        public AnimationCurve curve;
        public float maskFadeDuration;
        public float rectRadius;

        public Transform focusTarget;
        public Transform handTarget;
        public Button relateButton;

        public ContinuousButton continuousButton;

        public bool checkMsgBox;
        public GuideStepType stepType;
        /// <summary>
        /// When true, every trigger after the first completes at once without touching the mask.
        /// </summary>
        public bool onlyOnce;

        public float delayTime = 0;

        protected Action completedAction;

        protected int circleMaskID;

        protected int radiusID;

        /// <summary>
        /// Only SetHandPosition assigns this, and the coroutine repositions it every frame.
        /// </summary>
        protected Transform cachedHand;

        protected int triggeredCount = 0;

        protected bool registerMsgBox;

        protected virtual void OnEnable()
        {
            TutorialManager.Instance.RegisterTutorialItem(this);
        }

        protected virtual void OnDisable() 
        {
            // When no TutorialManager instance exists, unregistering is skipped.
            if (!TutorialManager.Instance) return;
            TutorialManager.Instance.UnregisterTutorialItem(this);
        }

        protected System.Collections.IEnumerator DoMaskFocusTask()
        {
            yield return null;

            TutorialManager manager = TutorialManager.Instance;

            if (!MathUtility.Approximately(delayTime, 0f, 0.001f))
            {
                yield return new WaitForSeconds(delayTime);
            }

            float timer = 0f;
            // A minimum width above 2000 means no focus mask. The step completes straight away,
            // with the mask already opened to full screen by OnTriggerTutorial.
            if (maskSizeMin.x > 2000)
            {
                completedAction?.Invoke();
                yield break;
            }
            manager.circleMask.SetActive(true);
            manager.SetCircleMaskMaterial(false);
            Shader.SetGlobalFloat(radiusID, rectRadius);
            while (true)
            {
                Vector3 localPos = (focusTarget != null ? focusTarget.position : transform.position);
                // The target is moved onto the mask's z plane before converting to the mask's
                // local space, so the x and y sent to the shader are relative to the mask object.
                localPos.z = TutorialManager.Instance.circleMask.transform.position.z;
                localPos = manager.circleMask.transform.InverseTransformPoint(localPos);
                SetHandPosition(cachedHand);
               
                timer += Time.deltaTime;
                // With maskFadeDuration 0.5 the loop runs until timer exceeds 0.5, then writes the
                // exact minimum size once. A duration of 0 finishes on the first frame with a
                // positive deltaTime, and progress is never computed.
                if (timer > maskFadeDuration)
                {
                    Shader.SetGlobalVector(circleMaskID, new Vector4(localPos.x, localPos.y, maskSizeMin.x, maskSizeMin.y));
                    break;
                }

                var progress = timer / maskFadeDuration;

                // Vector2.Lerp clamps its parameter to 0..1, and the z of both sizes is dropped.
                // With a linear curve and timer 0.25 of 0.5, the size is halfway between max and
                // min.
                Vector2 size = Vector2.Lerp(maskSizeMax, maskSizeMin, curve.Evaluate(progress));

                Shader.SetGlobalVector(circleMaskID, new Vector4(localPos.x, localPos.y, size.x, size.y));
                yield return null;
            }
            completedAction?.Invoke();
        }

        public virtual void OnTriggerTutorial(Action completed)
        {
            // Property IDs are fetched before any early exit, so every path that writes shader
            // globals has them.
            circleMaskID = Shader.PropertyToID("_CircleMask");
            radiusID = Shader.PropertyToID("_CornerRadius");
            if (triggeredCount > 0 && onlyOnce)
            {
                completed.Invoke();
                return;
            }
            if (maskSizeMin.x > 2000)
            {
                // Opens the mask to 5000 by 5000 so nothing is covered when the step has no mask.
                Shader.SetGlobalVector(circleMaskID, new Vector4(0f,0f,5000f, 5000f));
            }
            triggeredCount++;
            completedAction = completed;
            if (!MathUtility.Approximately(delayTime, 0f, 0.001f))
            {
                // The mask stays hidden during the delay, and the coroutine shows it again once
                // the delay ends.
                TutorialManager.Instance.circleMask.SetActive(false);
            }
            StartCoroutine(DoMaskFocusTask());
        }

        public virtual void OnClick()
        {
            if (relateButton)
            {
                // Replays the real button's click handlers, so a tap handled by the tutorial acts
                // as a press of the highlighted control.
                relateButton.onClick.Invoke();
            }
            if (continuousButton)
            {
                continuousButton.OnButtonClick();
            }
        }

        public void SetHandPosition(Transform hand)
        {
            Transform target = handTarget ? handTarget : focusTarget;
            TutorialManager mgr = TutorialManager.Instance;
            GameObject circleMask = TutorialManager.Instance.circleMask;
            Camera uiCamera = UIItemFlyManager.Instance.uiCamera;
            Camera worldCamera = mgr.TutorialCamera;
            // Crosses cameras. The UI camera turns the target's world position into screen
            // coordinates, the tutorial camera turns those back into world space, and the result
            // is pinned to the mask's z plane.
            Vector3 screenPos = uiCamera.WorldToScreenPoint(target.position);
            Vector3 worldPos = worldCamera.ScreenToWorldPoint(screenPos);
            worldPos.z = circleMask.transform.position.z;
            hand.transform.position = worldPos;
            cachedHand = hand;
        }

        public GuideStepType Step()
        {
            return stepType;
        }

        public virtual bool ValidTutorialState()
        {
            // Only an item active in the hierarchy counts as a valid step.
            return this.gameObject.activeInHierarchy;
        }

        public virtual void OverrideShowContent(Action complete)
        {
        }

        public virtual bool IsOverrideContent()
        {
            return false;
        }

        public void OverrideNextStep(Action click)
        {
        }

        public bool IsOverrideNextStep()
        {
            return false;
        }

        public bool IsCheckBound()
        {
            return false;
        }

        public bool InBound(PointerEventData eventData)
        {
            return true;
        }
    }
}
