/*
 * A selectable button that runs a bound command once on press and keeps running it while held.
 * Pressing puts it in Hold; after holdMaxTime it clicks and moves to Lerp, where the interval
 * between clicks eases from continuousRange.x to continuousRange.y over speedLerpTime; after that
 * it repeats at continuousRange.y in Continuous. Releasing the button, or a click that
 * OnButtonClick refuses, returns the state to None. Update keeps interactable in step with the
 * command's CanExecute.
 */
using Dravetix.DataBinding;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
    /// <summary>
    /// 长按持续执行绑定物体的方法
    /// 可以指定点击间隔
    /// 可以指定长按多久之后开始进行持续点击
    /// </summary>
    public class ContinuousButton : Selectable
    {
        public enum InteractionState
        {
            None,

            Hold,//长按直到达到持续点击要求

            Lerp,//将点击间隔进行平滑处理直到达到持续点击要求 分为速度过渡和间隔过渡

            Continuous,//持续点击模式
        }

        /// <summary>
        /// Binding path that supplies the command for the write-only Command property.
        /// </summary>
        public string path;

        /// <summary>
        /// Seconds the button must be held before repeat clicking starts.
        /// </summary>
        public float holdMaxTime;
        [Header("Time span when continuous click")]
        public Vector2 continuousRange;
        public float speedLerpTime;

        public Animator animator;
        public ParticleSystem clickFx;
        /// <summary>
        /// When set, the pooled UI effect is played and clickFx is ignored.
        /// </summary>
        public string clickFxKey;
        public Transform fxPoint;

        private Binding binding;
        private Binding continuousBinding;
        private IDataContext dataContext;
        private ICommand command;
        private float clickSpan = 0f;
        private float holdTimer = 0f;
        private float clickTimer = 0f;
        private InteractionState interactionState = InteractionState.None;
        private PointerEventData pointerEventData;
        private List<RaycastResult> results;
        private List<GameObject> includeUIs;
        private bool pointerDown = false;

        public ICommand Command
        {
            set
            {
                command = value;
            }
        }

        /// <summary>
        /// The binding is created before base.Start. includeUIs holds this object and its direct
        /// children only, not deeper descendants.
        /// </summary>
        protected override void Start()
        {
            CreateBinding();
            base.Start();
            results = new List<RaycastResult>();
            includeUIs = new List<GameObject>();
            includeUIs.Add(gameObject);
            for (int i = 0; i < transform.childCount; ++i)
            {
                includeUIs.Add(transform.GetChild(i).gameObject);
            }
        }

        protected override void OnDestroy()
        {
            BindingUtility.RemoveBinding(binding, dataContext);
            base.OnDestroy();
        }

        private void Update()
        {
            UpdateHoldState();
            // interactable follows CanExecute only while the binding is bound and has a command.
            // When it is false, UpdateHoldState returns early, so the hold timers pause instead of
            // resetting.
            if (binding != null && binding.IsBound && command != null)
            {
                var oldValue = interactable;
                var newValue = command.CanExecute();
                if (oldValue != newValue)
                {
                    interactable = newValue;
                }
            }
        }

        private void UpdateHoldState()
        {
            if (interactionState == InteractionState.None || !interactable) return;
            switch (interactionState)
            {
                case InteractionState.Hold:
                    holdTimer += Time.deltaTime;
                    if (holdTimer > holdMaxTime)
                    {
                        // holdTimer restarts at 0, so speedLerpTime is measured from the end of
                        // the hold. For example, with x 0.3, y 0.1 and speedLerpTime 2, the
                        // interval is 0.2 s after one second of Lerp and 0.1 s from two seconds
                        // on.
                        holdTimer = 0f;
                        clickSpan = continuousRange.x;
                        clickTimer = 0f;
                        interactionState = InteractionState.Lerp;
                        OnButtonClick();
                    }
                    break;
                case InteractionState.Lerp:
                    holdTimer += Time.deltaTime;
                    clickTimer += Time.deltaTime;
                    if (clickTimer > clickSpan)
                    {
                        clickTimer = 0f;
                        // The interval is recomputed only when a click fires, so it moves toward y
                        // in steps rather than every frame.
                        clickSpan = Mathf.Lerp(continuousRange.x, continuousRange.y, holdTimer / speedLerpTime);
                        OnButtonClick();
                    }

                    if (holdTimer > speedLerpTime)
                    {
                        clickTimer = 0f;
                        clickSpan = continuousRange.y;
                        interactionState = InteractionState.Continuous;
                    }
                    break;
                case InteractionState.Continuous:
                    clickTimer += Time.deltaTime;
                    if (clickTimer > clickSpan)
                    {
                        clickTimer = 0f;
                        OnButtonClick();
                    }
                    break;
                default:
                    break;
            }

        }

        public void OnButtonClick()
        {
            // An open coming-soon box cancels the whole press, so holding does not keep clicking
            // behind it.
            if (MessageBoxManager.Instance.CurrentOpenMSG == ScreenStates.ComingSoonMessageBox)
            {
                interactionState = InteractionState.None;
                pointerDown = false;
                return;
            }

            // A busy tutorial cancels only once pointerDown is true, that is for repeat clicks and
            // not for the first click on press.
            if (TutorialManager.Instance && !TutorialManager.Instance.IsTutorialIdle() && pointerDown)
            {
                interactionState = InteractionState.None;
                pointerDown = false;
                return;
            }

            if (binding.IsBound && command != null && command.CanExecute())
            {
                if (animator)
                {
                    animator.SetTrigger("Pressed");
                }
                if (!string.IsNullOrEmpty(clickFxKey))
                {
                    UIFxPlayableController.Instance.Play(clickFxKey, fxPoint, 1);
                }
                else
                {
                    ParticleHelper.PlayFx(clickFx);
                }

                command.Execute();
            }
        }

        private void CreateBinding()
        {
            binding = new Binding(path, this, "Command");
            binding.Flags = Binding.ControlFlags.GetOnly;
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            // The first click fires immediately on press, after the hold starts, so a cancelled
            // click leaves the press at None.
            holdTimer = 0f;
            interactionState = InteractionState.Hold;
            OnButtonClick();
            // Set after the first click so the tutorial check in OnButtonClick cannot block the
            // press click itself.
            pointerDown = true;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            interactionState = InteractionState.None;
            pointerDown = false;
        }

        //判断点击的是哪个UI
        private bool OverUI()
        {
            if (!EventSystem.current)
            {
                return false;
            }

            // Raycasts at the mouse position and returns true only when the topmost hit is this
            // button or one of its direct children.
            pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;

            results.Clear();
            EventSystem.current.RaycastAll(pointerEventData, results);
            if(results.Count > 0)
            {
                Debug.Log(results[0].gameObject);
                return includeUIs.Contains(results[0].gameObject);
            }
            return false;
        }
    }
}
