/*
 * Runs one scene-space tutorial step. At Start the component registers with TutorialManager under
 * stepType. When the manager calls OnTriggerTutorial, a coroutine waits for the gameplay event to
 * end and pans the scene camera if needed. It then animates a rounded-rectangle cutout over
 * clickArea through global shader values and finally invokes the completion callback.
 * SetHandPosition places the guide hand and caches it, so the mask loop can keep the hand aligned.
 * OnClick forwards a synthetic click to clickHandler and can pan the camera on to endTarget. The
 * remaining binder members return fixed answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dravetix.Data;
using Dravetix.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Dravetix.IdleZombie
{
    public class SceneClickHandlerTutorial : MonoBehaviour, ITutorialBinder
    {
        public GuideStepType stepType;
        public IPointerClickHandler clickHandler;
        public Transform focusPoint;

        public BoxCollider2D clickArea;
        public float rectRadius;
        public AnimationCurve curve;
        public float maskFadeDuration;

        /// <summary>
        /// Focus settings shared by both pans: targetPosition is set from focusPoint at Start and
        /// overwritten with endTarget one second after OnClick, so later focus checks compare
        /// against whichever value was written last.
        /// </summary>
        public SceneCameraController.FocusEffectConfig focus;
        public Transform endTarget;

        Camera sceneCamera;
        Camera uiCamera;
        int circleMaskID;
        int radiusID;
        Action OnStepOver;

        Transform cacheHand;

        public float zPlaneDistance = 5f;

       
        
        void Start()
        {
            //注册
            TutorialManager.Instance.RegisterTutorialItem(this, stepType);
            sceneCamera = SceneCameraController.Instance.sceneCamera;
            uiCamera = UIItemFlyManager.Instance.uiCamera;
            focus.targetPosition = focusPoint.position;
        }

        void OnDestroy()
        {
            if (TutorialManager.Instance == null)
                return;
            TutorialManager.Instance.UnregisterTutorialItem(this, stepType);
        }

        bool CheckNeedCameraFocus()
        {
            // The camera is refocused when it is more than one unit from the target: an offset of
            // (0.8, 0.7, 0) gives 0.64 + 0.49 = 1.13, which exceeds 1.
            if ((sceneCamera.transform.position - focus.targetPosition).sqrMagnitude > 1f)
                return true;
            // When the camera is already close, MathUtility.Approximately on the orthographic size
            // difference alone decides whether the pan is skipped.
            if (MathUtility.Approximately(sceneCamera.orthographicSize - focus.targetCameraSize, 0.1f, 0.001f))
            {
                return false;
            }
            return true;
        }
         
        IEnumerator DoTansformFocusTask()
        {
            TutorialManager manager = TutorialManager.Instance;
            manager.circleMask.SetActive(false);


            while (true)
            {
                if (!ViewModelManager.Instance.GetViewModel<GamePlayController>().IsDoingEvent())
                    break;
                yield return null;
            }

            if(CheckNeedCameraFocus())
            {
                SceneCameraController.Instance.FocusOnTarget(focus, false,true,true);
                while (true)
                {
                    // The positions below are measured only after the camera has left FocusEffect,
                    // because the mask centre comes from the camera's final view.
                    if (SceneCameraController.Instance.State != SceneCameraController.CameraState.FocusEffect)
                        break;
                    yield return null;
                }
            }


            float timer = 0;
            // The collider centre goes world to screen through the scene camera, back to world
            // through the UI camera at zPlaneDistance, then into circleMask local space.
            var position = sceneCamera.WorldToScreenPoint(focusPoint.position + (Vector3)clickArea.offset);
            position = uiCamera.ScreenToWorldPoint(position);
            position.z = zPlaneDistance;
            position = manager.circleMask.transform.InverseTransformPoint(position);

            // Width and height are swapped before use, so a 3 × 1 collider yields (1, 3).
            Vector2 originalSize = clickArea.size;
            float tempX = originalSize.x;
            originalSize.x = originalSize.y;
            originalSize.y = tempX;

            var originalSizeTmp = manager.circleMask.transform.InverseTransformVector(originalSize);
            var maskSizeMin = originalSizeTmp;
            var maskSizeMax = originalSizeTmp * 1.25f;
            manager.circleMask.SetActive(true);
            manager.SetCircleMaskMaterial(false);
            Shader.SetGlobalFloat(radiusID, rectRadius);
            while (true)
            {
                timer += Time.deltaTime;
                if (timer > maskFadeDuration)
                {
                    // On the first frame past maskFadeDuration, the final unscaled size is written
                    // and the loop ends; a duration of 0 reaches this branch on the first frame.
                    Shader.SetGlobalVector(circleMaskID, new Vector4(position.x, position.y, maskSizeMin.x, maskSizeMin.y));

                    break;
                }


                // The size is re-derived every frame from the mask transform, so the cutout
                // follows any scale change during the fade.
                originalSizeTmp = manager.circleMask.transform.InverseTransformVector(originalSize);
                maskSizeMin = originalSizeTmp;
                maskSizeMax = originalSizeTmp * 1.25f;

                // Each frame this re-places the hand cached by an earlier SetHandPosition call.
                SetHandPosition(cacheHand);

                float t = timer / maskFadeDuration;

                // A curve value of 0 gives the 1.25× size and 1 gives the exact size; at 0.5 the
                // cutout is 1.125× the collider.
                Vector2 vec = Vector2.Lerp(maskSizeMax, maskSizeMin, curve.Evaluate(t));
                Shader.SetGlobalVector(circleMaskID, new Vector4(position.x, position.y, vec.x, vec.y));

                yield return null;
            }

            // The callback is cleared after its single call, so it runs at most once per trigger.
            if (OnStepOver != null)
            {
                OnStepOver();
                OnStepOver = null;
            }
        }
        
        //手动触发
        public void OnClick()
        {
            clickHandler.OnPointerClick(new PointerEventData(ScreenManagerEx.Instance.eventSystem));
            if (endTarget != null)
            {
                StartCoroutine(DoEndCameraFocus());
            }
        }

        IEnumerator DoEndCameraFocus()
        {
            yield return new WaitForSeconds(1f);

            focus.targetPosition = endTarget.position;


            SceneCameraController.Instance.FocusOnTarget(focus, false, true, true);
        }
        public void SetHandPosition(Transform hand)
        {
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


        public void OnTriggerTutorial(Action completed)
        {
            // The property IDs are resolved here before the coroutine starts, and the coroutine
            // depends on them.
            circleMaskID = Shader.PropertyToID("_CircleMask");
            radiusID = Shader.PropertyToID("_CornerRadius");
            OnStepOver = completed;
            StartCoroutine(DoTansformFocusTask());
        }

        public void OverrideShowContent(Action complete)
        {
            complete();
        }

        public bool IsOverrideContent()
        {
            return false;
        }

        public bool ValidTutorialState()
        {
            return gameObject.activeInHierarchy;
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
