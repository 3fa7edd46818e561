/*
 * Drives a scene tutorial step gated by a condition stage. Start checks the stage, and only while
 * it is incomplete does it register with TutorialManager, cache both cameras and find an
 * ITutorialTrigger among its children. OnTriggerTutorial can first wait for a camera focus
 * callback. It then either fades a rounded cutout around focusPoint plus handOffset or opens the
 * mask to a huge rectangle, and calls the completion callback. Advancing to the next step is
 * handed to the child trigger through OverrideNextStep, and autoTrigger sends the manager's click
 * without a player tap. The needTutorial flag from Start gates OnDestroy and OnClick.
 */
using System;
using System.Collections;
using Dravetix.Data;
using Dravetix.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dravetix.IdleZombie
{
    public class SceneClickHandlerTutorialItem : MonoBehaviour, ITutorialBinder
    {
       
        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong stage;
        public GuideStepType stepType;
        public Transform focusPoint;
        /// <summary>
        /// Shifts only the mask centre; the hand is still placed at focusPoint itself.
        /// </summary>
        public Vector3 handOffset;

        public bool useMask;
        /// <summary>
        /// Serves as the cutout size in mask space, with x and y swapped, and also as the
        /// screen-pixel hit box used by InBound.
        /// </summary>
        public Vector2 size;
        public float rectRadius;
        public AnimationCurve curve;
        public float maskFadeDuration;

        public bool autoTrigger = false;
        public float zPlaneDistance = 5f;
        /// <summary>
        /// When true, advancing is routed through the child trigger in OverrideNextStep; when false
        /// with autoTrigger, the click is sent as soon as the mask finishes.
        /// </summary>
        public bool overrideNextSetp = true;

        #region 镜头聚焦
        public bool focus = false;
        public FocusTarget focusTarget;

        #endregion
        

        Camera sceneCamera;
        Camera uiCamera;

        int circleMaskID;
        int radiusID;

        Action OnStepOver;
        Transform cacheHand;

        //引导触发
        ITutorialTrigger tutorialTrigger;
       
        bool focusEnd;//镜头聚焦结束
        
        /// <summary>
        /// Set once in Start. It is false when the stage was already complete; in that case nothing
        /// was registered, so OnDestroy must not unregister.
        /// </summary>
        bool needTutorial;
        void Start()
        {
            needTutorial = !TutorialManager.Instance.CheckConditionStageStateComplete((ConditionTutorialStage)stage);
            if (!needTutorial)
                return;
            TutorialManager.Instance.RegisterTutorialItem(this, stepType);
            sceneCamera = SceneCameraController.Instance.sceneCamera;
            uiCamera = UIItemFlyManager.Instance.uiCamera;
            // Holds the first ITutorialTrigger on this object or its children. It may be null, and
            // OnClick and OverrideNextStep both check for that.
            tutorialTrigger = gameObject.GetComponentInChildren<ITutorialTrigger>();
        }

        void OnDestroy()
        {
            if (!needTutorial)
                return;
            if (TutorialManager.Instance == null)
                return;
            TutorialManager.Instance.UnregisterTutorialItem(this, stepType);
        }


        public bool IsOverrideContent()
        {
            return false;
        }

        //手动触发
        public void OnClick()
        {
            if (!needTutorial)
                return;
            if(tutorialTrigger != null)
            {
                tutorialTrigger.SetTrigger();
            }
        }


        public void OnTriggerTutorial(Action completed)
        {
            circleMaskID = Shader.PropertyToID("_CircleMask");
            radiusID = Shader.PropertyToID("_CornerRadius");
            OnStepOver = completed;
            StartCoroutine(DoTansformFocusTask());
        }

        IEnumerator DoTansformFocusTask()
        {
            TutorialManager manager = TutorialManager.Instance;
            manager.circleMask.SetActive(false);
            if (focus)
            {

                focusEnd = false;
                SceneCameraController.Instance.SetFocusTarget(focusTarget, () =>
                {
                    focusEnd = true;
                });
                while (true)
                {
                    if(focusEnd)
                        break;
                    yield return null;
                }
            }

            float timer = 0;
            // The point goes world to screen through the scene camera, screen to world through the
            // UI camera at zPlaneDistance, then into circleMask local space.
            var position = sceneCamera.WorldToScreenPoint(focusPoint.position + handOffset);
            position = uiCamera.ScreenToWorldPoint(position);
            position.z = zPlaneDistance;
            position = manager.circleMask.transform.InverseTransformPoint(position);
            
            // x and y are swapped, so a size of (4, 2) becomes (2, 4) before the mask transform
            // converts it.
            Vector2 originalSize = size;
            float tempX = originalSize.x;
            originalSize.x = originalSize.y;
            originalSize.y = tempX;
            
            var originalSizeTmp =  manager.circleMask.transform.InverseTransformVector(originalSize);
            var maskSizeMin = originalSizeTmp;
            var maskSizeMax = originalSizeTmp * 1.25f;
            manager.circleMask.SetActive(true);
            manager.SetCircleMaskMaterial(false);
            Shader.SetGlobalFloat(radiusID, rectRadius);
            if (useMask)
            {

                while (true)
                {
                    timer += Time.deltaTime;
                    if (timer > maskFadeDuration)
                    {
                        Shader.SetGlobalVector(circleMaskID, new Vector4(position.x, position.y, maskSizeMin.x, maskSizeMin.y));

                        break;
                    }


                    // Recomputed each frame so the cutout follows mask scale changes; the curve
                    // then blends from 1.25× down to 1× of this size.
                    originalSizeTmp = manager.circleMask.transform.InverseTransformVector(originalSize);
                    maskSizeMin = originalSizeTmp;
                    maskSizeMax = originalSizeTmp * 1.25f;
                    SetHandPosition(cacheHand);

                    float t = timer / maskFadeDuration;

                    Vector2 vec = Vector2.Lerp(maskSizeMax, maskSizeMin, curve.Evaluate(t));


                    Shader.SetGlobalVector(circleMaskID, new Vector4(position.x, position.y, vec.x, vec.y));

                    yield return null;
                }
            }
            else
            {
                // Without a mask the cutout is centred at the origin with an extent of 10000 on
                // each axis, and the hand is placed once.
                Shader.SetGlobalVector(circleMaskID, new Vector4(0, 0, 10000, 10000));
                SetHandPosition(cacheHand);
            }

            if (OnStepOver != null)
            {
                OnStepOver();
                OnStepOver = null;
            }

            // With autoTrigger but no next-step override, the manager's click is sent right after
            // the callback; with the override, OverrideNextStep sends it instead.
            if (autoTrigger)
            {
               if(!overrideNextSetp)
                   TutorialManager.Instance.OnPointerClick(new PointerEventData(ScreenManagerEx.Instance.eventSystem));
            }
        }


        public void OverrideShowContent(Action complete)
        {
            complete();
        }
        

        public void SetHandPosition(Transform hand)
        {
            // A null hand is ignored and cacheHand keeps its previous value, so the mask loop can
            // call this before any hand was cached.
            if (hand == null)
                return;
            var position = sceneCamera.WorldToScreenPoint(focusPoint.position);
            var dest = uiCamera.ScreenToWorldPoint(position);
            dest.z = zPlaneDistance;
            hand.position = dest;
            cacheHand = hand;
        }

        public GuideStepType Step()
        {
            return stepType;
        }

        public bool ValidTutorialState()
        {
            return gameObject.activeInHierarchy; 
        }

        //调用上层触发的方法
        public void OverrideNextStep(Action nextSetp)
        {
            if (!overrideNextSetp)
                return;
            if(tutorialTrigger != null)
            {
                // The child trigger receives the manager's next-step action and is left to invoke
                // it when its own action finishes.
                tutorialTrigger.TutorialCompleted = nextSetp;
            }
            if (autoTrigger)
            {
                TutorialManager.Instance.OnPointerClick(new PointerEventData(ScreenManagerEx.Instance.eventSystem));
            }
        }

        public bool IsOverrideNextStep()
        {
            return overrideNextSetp;
        }

        public bool IsCheckBound()
        {
            // Bounds checking is off for automatic steps.
            if (autoTrigger)
                return false;
            return true;
        }

        public bool InBound(PointerEventData eventData)
        {
            // With no cached hand, every tap counts as inside.
            if (cacheHand == null)
                return true;

            // The hit box is size in screen pixels, centred on the hand: a hand at (500, 300) with
            // size (200, 100) accepts x from 400 to 600 and y from 250 to 350, edges included.
            var position = uiCamera.WorldToScreenPoint(cacheHand.position);
            if(eventData.position.x < position.x - size.x/2f)
                return false;
            if (eventData.position.x > position.x + size.x / 2f)
                return false;
            if (eventData.position.y < position.y - size.y / 2f)
                return false;
            if (eventData.position.y > position.y + size.y / 2f)
                return false;

            return true;
        }
    }
}
