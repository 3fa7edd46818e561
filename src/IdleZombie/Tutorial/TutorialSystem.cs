/*
 * Tutorial helper components. AnimatorFollower hides its reference sprites and reads how far an
 * animated marker has moved from refStart, as a share of the refStart–refEnd distance. It then
 * places itself at that share of the way from a caller-given start to end, on a fixed z plane.
 * ColorFollower and TransformFollower copy a colour or a position every frame.
 * TutorialAnimationIntroBinder registers with TutorialManager unless its stage is already
 * complete; when triggered, it plays the camera intro with input blocked, then reports completion
 * after duration seconds.
 */
using System;
using Dravetix;
using Dravetix.Data;
using Dravetix.IdleZombie;
using UnityEngine;
using UnityEngine.UI;


namespace IdleZombie.Tutorial
{
    public class AnimatorFollower : MonoBehaviour
    {
        public Transform refStart;

        public Transform refEnd;

        public Transform refMoveItem;

        public Transform targetPosition;

        public SpriteRenderer moveRenderer;
        
        public Transform root;

        public AnimationClip clip;
        
        private float distance;
       
        private Transform startPosition;
        private bool enable;

        private Animator controller;

        private float zPlane;
        
        void Start()
        {
            // Reference length of the animated path, used as the divisor for progress in Update.
            distance = (refEnd.position - refStart.position).magnitude;
            refStart.GetComponentInChildren<SpriteRenderer>(true).enabled = false;
            refEnd.GetComponentInChildren<SpriteRenderer>(true).enabled = false;
            refMoveItem.GetComponentInChildren<SpriteRenderer>(true).enabled = false;

            // The Animator stays off until SetEnable turns it on; SetEnable relies on Start having
            // found it.
            controller = root.GetComponentInChildren<Animator>();
            controller.enabled = false;
            
            moveRenderer.gameObject.SetActive(false);

            // The z plane the follower keeps, taken from its starting position.
            zPlane = transform.position.z;
        }

        // Update is called once per frame
        void Update()
        {
            if (!enable)
                return;
            
            // Straight-line distance from refStart, not a projection: with distance 6 and the
            // marker 3 units out, delta is 0.5 and the follower sits midway; values above 1 are
            // clamped by Lerp.
            var delta = (refMoveItem.position - refStart.position).magnitude / distance;
            var start = startPosition.position;
            start.z = zPlane;
            var end = targetPosition.position;
            end.z = zPlane;
            transform.position = Vector3.Lerp(start, end, delta);
        }

        /// <summary>
        /// Switches the whole guide on or off. On enable, root jumps to the start point on the z
        /// plane; on disable, the follower returns to its local origin.
        /// </summary>
        public void SetEnable(bool flag,Transform startPosition,Transform endPosition)
        {
            root.gameObject.SetActive(flag);
            this.startPosition = startPosition;
            targetPosition = endPosition;
            moveRenderer.gameObject.SetActive(flag);

            controller.enabled = flag;
            enable = flag;
            if (enable)
            {
                var posA = startPosition.position;
                posA.z = zPlane;
                var posB = targetPosition.position;
                posB.z = zPlane;
              root.position =posA;
            }
            else
            {
                transform.localPosition = Vector3.zero;
            }

        }
    }  
    
    public class ColorFollower : MonoBehaviour
    {
        public SpriteRenderer target;

        public SpriteRenderer source;
        // Update is called once per frame
        private void Update()
        {
            // Copies target's colour onto source each frame.
            source.color = target.color;
        }
    }

    public class FocusCookRoomTutorialBinder : MonoBehaviour
    {
    }
    
    public class TransformFollower : MonoBehaviour
    {
        public Transform target;

        public Vector3 offset;
        // Update is called once per frame
        private void Update()
        {
            // Follows the target with a fixed world offset each frame.
            transform.position = target.position + offset;
        }
    }

    
    
    public class TutorialAnimationIntroBinder: MonoBehaviour ,ITutorialBinder
    {
        public GuideStepType step;
        
        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong stage;

        public float duration;

        public Animator cameraAnimator;
        
        private Action OnCompleted;
        
        private bool registerTutorial;

        void Start()
        {
            cameraAnimator.enabled = false;
            var tutorialMessager = TutorialManager.Instance;
            // A stage already completed is never registered, so OnDestroy then skips
            // unregistering.
            if (tutorialMessager.CheckConditionStageStateComplete(stage))
            {
                return;
            }

            registerTutorial = true;
            tutorialMessager.RegisterTutorialItem(this);
        }

        private void OnDestroy()
        {
            if (!registerTutorial)
                return;
            var tutorialMessager = TutorialManager.Instance;
            // Skips unregistering when the manager instance tests false, so teardown order does
            // not matter.
            if (!tutorialMessager)
            {
                return;
            }

            tutorialMessager.UnregisterTutorialItem(this);
        }

        /// <summary>
        /// Input is blocked under this class's name, and OnAnimationCompleted releases it under the
        /// same key. The method is scheduled by its string name, so renaming it breaks the
        /// callback.
        /// </summary>
        public void OnTriggerTutorial(Action completed)
        {
            OnCompleted = completed;
            cameraAnimator.enabled = true;
            cameraAnimator.Play("IntroScene");
            ScreenManagerEx.Instance.SetInputState(nameof(TutorialAnimationIntroBinder),false);
            Invoke("OnAnimationCompleted",duration);
        }

        public void OnClick()
        {
          
        }

        public void SetHandPosition(Transform hand)
        {
        }

        public GuideStepType Step()
        {
            return step;
        }

        public bool ValidTutorialState()
        {
            return gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Has no custom content, so it completes at once.
        /// </summary>
        public void OverrideShowContent(Action complete)
        {
            complete?.Invoke();
        }

        public bool IsOverrideContent()
        {
            return false;
        }

        void OnAnimationCompleted()
        {
            cameraAnimator.enabled = false;
            ScreenManagerEx.Instance.SetInputState(nameof(TutorialAnimationIntroBinder),true);
            OnCompleted?.Invoke();
        }

        public void OverrideNextStep(Action click)
        {
        }
        
        public bool IsOverrideNextStep(){ return false;}

        public bool IsCheckBound()
        {
            return false;
        }

        /// <summary>
        /// With IsCheckBound false, every pointer position counts as inside.
        /// </summary>
        public bool InBound(UnityEngine.EventSystems.PointerEventData eventData)
        {
            return true;
        }
    }
}
