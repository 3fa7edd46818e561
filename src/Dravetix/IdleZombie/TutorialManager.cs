/*
 * Runs a scripted tutorial. Step configs loaded from stage tables are chained into linked
 * sequences, and scene objects register as binders for the steps they host. Requests to start a
 * step are queued until Update finds the matching menu, message box and delay. A started step
 * shows intro text, an interaction on a highlighted binder, or a dialogue, and clicks walk it
 * through its flags before it moves to the next linked step. Finished stages are kept as bits in a
 * mask mirrored to the server; the mask skips done stages and gates mission-triggered ones. Awake
 * must run before Init so the flag replies are handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using Dravetix.Service;
using Dravetix.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Dravetix.IdleZombie
{
    /// <summary>
    /// Singleton kept across scene loads. Taps on its own overlay arrive through
    /// IPointerClickHandler and advance the active step through CheckNextStep.
    /// </summary>
    public class TutorialManager : BindableMonoBehaviour, IPointerClickHandler
    {
        public GameObject circleMask;
        public GameObject hand;

        public Animator contentPanel;
        public Text contentText;

        public Material circleMaterial;
        public Material rectMaterial;

        public GameObject inputMask;

        public RectTransform layout;
        
        public Canvas canvas;
        
        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong debugStage;
        
        /// <summary>
        /// Awake clones each table and keeps each of its three sub-configs only when that
        /// sub-config's stage is non-zero, so a table may carry any subset of them.
        /// </summary>
        public TutorialStageTable[] tutorialConfigTables;

        private List<ConditionTutorialConfig> tutorialConfigs;
        private List<SystemUnlockConfig> systemUnlockConfigs;
        private List<TutorialHintConfig> tutorialHintConfigs;
        
        /// <summary>
        /// When true, every stage reads as complete. Mission hooks are then not set up, and head
        /// steps don't start through the completion checks.
        /// </summary>
        public bool disableTutorial = false;

        /// <summary>
        /// Checked by Update after a step is selected. While set, each frame resets waitTime and
        /// passes true to the "TutorialManager" input state before the other gates run.
        /// </summary>
        internal bool lockTutorial = false;

        /// <summary>
        /// Stages with a red point type subscribe their RedpointStateChanged here once their
        /// missions are hooked up. Invoking it lets each stage re-check whether its head step can
        /// be queued.
        /// </summary>
        internal Action OnRedpointChanged;
        
        /// <summary>
        /// One stage's step chain plus the missions that gate it. missionModel and
        /// addtionMissionModel are filled in by Client_ReplyGetTutorialFlagEvent, only for stages
        /// that are not yet complete and have a non-zero conditionMission.
        /// </summary>
        [Serializable]
        public class ConditionTutorialConfig
        {
            [ULongEnum(typeof(ConditionTutorialStage))]
            public ulong stage;

            public int conditionMission;
            public int addtionMission;
            public RedPointType pointType;
            
            /// <summary>
            /// Ordered steps of this stage. Awake links them through nextConfig and marks the first
            /// as head. Every trigger starts from stepConfigs[0], so the array must not be empty.
            /// </summary>
            public TutorialStepConfig[] stepConfigs;
            
            internal MissionItemModel missionModel;
            internal MissionItemModel addtionMissionModel;

            /// <summary>
            /// Returns false while any hooked mission is below Completed. An unhooked mission
            /// counts as done, so with neither model set it returns true.
            /// </summary>
            public bool CheckCompleted()
            {
                if (missionModel != null && missionModel.State < MissionState.Completed)
                {
                    return false;
                }

                if (addtionMissionModel != null && addtionMissionModel.State < MissionState.Completed)
                {
                    return false;
                }

                return true;
            }
            
            public void MissionModel_PropertyChanged(object sender, string propName)
            {
                // Only State changes matter; other property names are ignored.
                if (propName == "State")
                {
                    if (!CheckCompleted())
                    {
                        return;
                    }

                    // With a red point type configured, completion alone isn't enough: the
                    // matching red point count must also be above zero. Otherwise the step waits
                    // until RedpointStateChanged sees one.
                    var rpVM = ViewModelManager.Instance.GetViewModel<RedPointViewModel>();
                        
                    // RedPointType might none 
                    if (pointType != RedPointType.None)
                    {
                        // RedPoint might be miss
                        if (rpVM.GetRedPointNumber(pointType) <= 0)
                        {
                            return;
                        }
                    }
                    
                    // Try notify tutorial
                    TutorialManager.Instance.TryNotifyTutorial(stepConfigs[0].stepType, true, true);
                }
            }

            /// <summary>
            /// Runs the same two tests as the mission handler, in the other order. It is subscribed
            /// only when pointType isn't None, so no None check is needed here.
            /// </summary>
            public void RedpointStateChanged()
            {
                var rpVM = ViewModelManager.Instance.GetViewModel<RedPointViewModel>();
                
                if (rpVM.GetRedPointNumber(pointType) <= 0)
                {
                    return;
                }

                if (!CheckCompleted())
                {
                    return;
                }
                
                TutorialManager.Instance.TryNotifyTutorial(stepConfigs[0].stepType, true, true);
            }
        }

        /// <summary>
        /// Bit flags, so one step can combine phases. NotifyTutorial runs the lowest set bit first
        /// (Intro, then Interaction, then Dialogue), and each finished phase is subtracted. For
        /// example, 3 (Intro|Interaction) shows the text, becomes 2 after the click, then runs the
        /// interaction.
        /// </summary>
        [Flags]
        public enum StepAction
        {
            None = 0,
            Intro = 1,
            Interaction = 2,
            Dialogue = 4,
        }
        
        /// <summary>
        /// One step. The serialized fields are authored data; the internal fields are run-time
        /// state filled by this class: stage, nextConfig and headConfig in Awake, item by
        /// RegisterTutorialItem, currentCount by CheckNextStep. introStep is also rewritten at run
        /// time as phases finish.
        /// </summary>
        [Serializable]
        public class TutorialStepConfig
        {
            [ULongEnum(typeof(ConditionTutorialStage))]
            internal ulong stage;
            public GuideStepType stepType;
            public StepAction introStep;
            public float activeDelay;
            public bool checkPoint;
            /// <summary>
            /// Each CheckNextStep tap adds one to currentCount, intro taps included. With
            /// Intro|Interaction and repeatCount 2, the intro tap makes the count 1 and the
            /// interaction tap makes it 2, so the mask hides and the step advances.
            /// </summary>
            public int repeatCount;
            /// <summary>
            /// Update starts this step only while this message box is the open one. When empty, the
            /// step waits until no box is open.
            /// </summary>
            public string relateMsgBox;

            /// <summary>
            /// Update also requires this to equal the top screen state, so a step bound to another
            /// menu waits.
            /// </summary>
            public string relateMenu = ScreenStates.MainMenu;

            public string dialogueID;

            /// <summary>
            /// Important steps are inserted at the front of queuedSteps instead of the end.
            /// </summary>
            public bool important;
            /// <summary>
            /// When reached through nextConfig, the chain stops here and the step is re-requested
            /// through TryNotifyTutorial, so it competes in the queue like a fresh step.
            /// </summary>
            public bool interrupt;

            /// <summary>
            /// When set and an entry exists for this stage, NotifyTutorial opens that message box
            /// instead of running the step and records the stage as complete; systemUnlock works
            /// the same way.
            /// </summary>
            public bool tutorialHint;

            public bool systemUnlock;

            public bool disableHand;
            public bool disableUI;
            
            // auto link tutorial config table head
            public bool autoLinkNextStage;
            
            /// <summary>
            /// Applies to the Intro phase only. It schedules OnClick after skipDelay seconds, which
            /// closes the text as if tapped; the next NotifyTutorial stops the task.
            /// </summary>
            public bool autoSkip;
            public float skipDelay;
            
            public bool cameraFocus;
            public FocusTarget focusTarget;

            internal ITutorialBinder item;

            internal int currentCount = 0;

            internal TutorialStepConfig nextConfig;

            internal bool headConfig;

        }

        /// <summary>
        /// Content of a stage's unlock message box and where to go once it closes: nextMessageBox
        /// first, else nextMenu, else nextStep.
        /// </summary>
        [Serializable]
        public class SystemUnlockConfig
        {
            [ULongEnum(typeof(ConditionTutorialStage))]
            public ulong stage;
            public string iconName;

            public string title;
            public string description;
            public string introTip;

            public string nextMessageBox;
            public string nextMenu;

            public GuideStepType nextStep;
        }

        /// <summary>
        /// Hint message box content for a stage, with the same follow-up order as the unlock entry.
        /// </summary>
        [Serializable]
        public class TutorialHintConfig
        {
            [ULongEnum(typeof(ConditionTutorialStage))]
            public ulong stage;
            public string title;
            public string animPrefab;
            public string description;

            public string nextMessageBox;
            public string nextMenu;

            public GuideStepType nextStep;
        }

        /// <summary>
        /// Prefix for the localization keys of intro texts; GetTutorialContent appends the step
        /// name.
        /// </summary>
        public static readonly string TutorialLoacalize = "Tutorial.";

        /// <summary>
        /// While true, Update does no queue work and IsTutorialIdle reports busy.
        /// </summary>
        internal bool doingTutorial;
        
        /// <summary>
        /// While set, Update picks a candidate step but returns before any gate or timer runs.
        /// </summary>
        internal bool doingHelicoper;

        internal string cachedItemID;

        public string ViewModel
        {
            get { return "TutorialManager"; }
        }

        /// <summary>
        /// Shares the UI camera of UIItemFlyManager; NotifyTutorial assigns the same camera to the
        /// overlay canvas.
        /// </summary>
        public Camera TutorialCamera
        {
            get { return UIItemFlyManager.Instance.uiCamera; }
        }

        internal Func<Action<MessageBoxResult>, GuideStepType, bool> PopHandler;
        
        internal int tutorialItemCount;

        public float disableContentTime = .5f;
        public float contentActiveTime = 1.0f;

        /// <summary>
        /// One binder per step. Only the first registration for a step is kept.
        /// </summary>
        Dictionary<GuideStepType, ITutorialBinder> tutorialContainer;
        /// <summary>
        /// All steps of all stages, keyed by step type. Awake throws on a duplicate step type
        /// because Dictionary.Add rejects repeated keys.
        /// </summary>
        Dictionary<GuideStepType, TutorialStepConfig> tutorialConfigContainer;
        Dictionary<ConditionTutorialStage, SystemUnlockConfig> unlockConfigContainer;
        Dictionary<ConditionTutorialStage, TutorialHintConfig> tutorialHintConfigContainer;

        /// <summary>
        /// Bitmask of completed stages, one bit per ConditionTutorialStage value. It is seeded from
        /// the server reply and grown by the save methods.
        /// </summary>
        ulong conditionTutorialFlag;

        Animator currentContent;
        Text currentText;
        /// <summary>
        /// The active step. Null, or a config whose stepType is None, both count as idle; a real
        /// step makes NotifyTutorial queue other steps and makes Update hold the queue.
        /// </summary>
        TutorialStepConfig currentConfig;
        SystemUnlockConfig unlockConfig;
        TutorialHintConfig tutorialHintConfig;

        /// <summary>
        /// Steps waiting for their binder to register or become valid. RegisterTutorialItem moves a
        /// matching one into the queue, and UnregisterTutorialItem drops it.
        /// </summary>
        Dictionary<GuideStepType, TutorialStepConfig> pendingConfigs;
        /// <summary>
        /// Requested steps in start order. Update starts at most one per frame once its gates and
        /// delays are met.
        /// </summary>
        List<TutorialStepConfig> queuedSteps;

        /// <summary>
        /// Blocks CheckNextStep while a tap is being handled or the circle mask is animating.
        /// TryMoveNextStep and OnCircleMaskEnd clear it.
        /// </summary>
        bool ignoreInput;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        private static TutorialManager instance;

        private static bool init;

        /// <summary>
        /// Seconds the chosen step has passed every Update gate in a row; it is reset whenever a
        /// gate fails.
        /// </summary>
        private float waitTime;

        /// <summary>
        /// Unscaled time the text panel last opened. Clicks within contentActiveTime of it are
        /// ignored.
        /// </summary>
        private float activeContentTime;
        
        /// <summary>
        /// Set by ShowTutorialDialogue. When present, closing the panel calls it instead of
        /// advancing the step.
        /// </summary>
        private Action DialogueCallback;

        /// <summary>
        /// Finds the scene instance lazily, once. The init flag stops repeated FindObjectOfType
        /// calls, so after OnDestroy clears the instance the getter returns null instead of
        /// searching again.
        /// </summary>
        public static TutorialManager Instance
        {
            get
            {
                if (!instance && !init)
                {
                    init = true;
                    instance = Object.FindObjectOfType<TutorialManager>();
                }

                return instance;
            }
        }

        void Awake()
        {
            // For strange rebinding issue
            DontDestroyOnLoad(gameObject);
            
            // Assigning both here makes Instance valid even if the getter ran earlier and found
            // nothing.
            instance = this;
            init = true;
            
            // Handlers are added only if ClientService exists at this point; Init's server
            // requests are answered through them.
            RegisterClientService();

            tutorialContainer = new Dictionary<GuideStepType, ITutorialBinder>();
            tutorialConfigContainer = new Dictionary<GuideStepType, TutorialStepConfig>();        
            pendingConfigs = new Dictionary<GuideStepType, TutorialStepConfig>();
            queuedSteps = new List<TutorialStepConfig>();
            unlockConfigContainer = new Dictionary<ConditionTutorialStage, SystemUnlockConfig>();
            tutorialHintConfigContainer = new Dictionary<ConditionTutorialStage, TutorialHintConfig>();
            
            tutorialConfigs = new List<ConditionTutorialConfig>();
            systemUnlockConfigs = new List<SystemUnlockConfig>();
            tutorialHintConfigs = new List<TutorialHintConfig>();

            if (tutorialConfigTables.Length > 0)
            {
                foreach (var t in tutorialConfigTables)
                {
                    // Works on a copy of each table, so the links, counters and flags written at
                    // run time don't alter the source table.
                    var ic = Object.Instantiate(t);
                    // A zero stage marks an unused section of the table.
                    if (ic.tutorialConfig.stage != 0)
                    {
                        tutorialConfigs.Add(ic.tutorialConfig);
                    }

                    if (ic.systemUnlockConfig.stage != 0)
                    {
                        systemUnlockConfigs.Add(ic.systemUnlockConfig);
                    }

                    if (ic.tutorialHintConfig.stage != 0)
                    {
                        tutorialHintConfigs.Add(ic.tutorialHintConfig);
                    }
                }
            }
            
            // lastSetp carries the final step of the previous stage into the next iteration. If
            // that step has autoLinkNextStage, its nextConfig becomes this stage's head; otherwise
            // stage chains stay separate.
            TutorialStepConfig lastSetp = null;
            foreach (var con in tutorialConfigs)
            {
                if (lastSetp != null && lastSetp.autoLinkNextStage)
                {
                    lastSetp.nextConfig = con.stepConfigs[0];
                    lastSetp = null;
                }
                
                TutorialStepConfig lastStep = null;
                con.stepConfigs[0].headConfig = true;
                foreach (var cfg in con.stepConfigs)
                {
                    // Each step inherits its stage, so completion checks and checkpoint saves work
                    // per step.
                    cfg.stage = con.stage;

                    if (lastStep != null)
                    {
                        lastStep.nextConfig = cfg;
                    }

                    lastStep = cfg;
                    
                    tutorialConfigContainer.Add(cfg.stepType, cfg);
                    lastSetp = cfg;
                }
            }

            foreach (var entry in systemUnlockConfigs)
            {
                // Dictionary.Add throws if two unlock entries share a stage; the hint loop below
                // behaves the same way.
                unlockConfigContainer.Add((ConditionTutorialStage) entry.stage, entry);
            }

            foreach (var entry in tutorialHintConfigs)
            {
                tutorialHintConfigContainer.Add((ConditionTutorialStage) entry.stage, entry);
            }
            
            currentConfig = null;
        }

        void OnDestroy()
        {
            UnregisterClientService();

            instance = null;
        }

        void RegisterClientService()
        {
            var clientService = ClientService.Instance;
            if (clientService != null)
            {
                clientService.ReplySetTutorialFlagEvent += Client_ReplySetTutorialFlagEvent;
                clientService.ReplyGetTutorialFlagEvent += Client_ReplyGetTutorialFlagEvent;
            }
        }

        void UnregisterClientService()
        {
            var clientService = ClientService.Instance;
            if (clientService != null)
            {
                clientService.ReplySetTutorialFlagEvent -= Client_ReplySetTutorialFlagEvent;
                clientService.ReplyGetTutorialFlagEvent -= Client_ReplyGetTutorialFlagEvent;
            }
        }

        /// <summary>
        /// Handles the reply to GetTutorialFlag from Init. It stores the server mask, then, for
        /// each unfinished stage gated by a mission, hooks the mission and red point events and
        /// queues the head step right away if the missions are already done.
        /// </summary>
        void Client_ReplyGetTutorialFlagEvent(ulong flag)
        {
            conditionTutorialFlag= flag;

            foreach (var stageConfig in tutorialConfigs)
            {
                // Stages with conditionMission 0 get no hooks here.
                if (!CheckConditionStageStateComplete((ConditionTutorialStage) stageConfig.stage))
                {
                    if (stageConfig.conditionMission != 0)
                    {
                        MissionItemModel missionItemModel = GameStateManager.Instance.TryGetMissionModel(stageConfig.conditionMission);
                        if (missionItemModel == null)
                        {
                            // A missing condition mission skips only this stage.
                            continue;
                        }
                        
                        stageConfig.missionModel = missionItemModel;
                        stageConfig.missionModel.PropertyChanged += stageConfig.MissionModel_PropertyChanged;
                        
                        
                        // addtionMission is optional. A missing model leaves addtionMissionModel
                        // null, which CheckCompleted treats as done.
                        MissionItemModel addtionMissionItemModel = GameStateManager.Instance.TryGetMissionModel(stageConfig.addtionMission);
                        if (addtionMissionItemModel != null)
                        {
                            stageConfig.addtionMissionModel = addtionMissionItemModel;
                            stageConfig.addtionMissionModel.PropertyChanged += stageConfig.MissionModel_PropertyChanged;
                        }

                        if (stageConfig.pointType != RedPointType.None)
                        {
                            OnRedpointChanged += stageConfig.RedpointStateChanged;
                        }

                        // Unlike the event handlers, this immediate check ignores the red point
                        // count.
                        if (stageConfig.CheckCompleted())
                        {
                            TryNotifyTutorial(stageConfig.stepConfigs[0].stepType, true, true);
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Merges the stored bits only on success. SaveConditonTutorialState has already set them
        /// locally, so a failed reply leaves the local bits as they are.
        /// </summary>
        void Client_ReplySetTutorialFlagEvent(MissionResult result, ulong flag)
        {
            if (result == MissionResult.Success)
            {
                conditionTutorialFlag |= flag;
            }
        }

        /// <summary>
        /// Builds the key from the prefix plus the enum name; for example, GuideStepType.AutoMatch
        /// gives "Tutorial.AutoMatch". It returns the localized text for that key.
        /// </summary>
        string GetTutorialContent(GuideStepType stepType)
        {
            string str = string.Empty;

            str = string.Format("{0}{1}", TutorialLoacalize, stepType.ToString());

            return global::Localization.Instance.Get(str);
        }

        /// <summary>
        /// Called by the binder once its highlight is in place. It shows the hand unless disabled,
        /// re-enables taps, and turns back on the "TutorialStep" input state that NotifyTutorial
        /// switched off.
        /// </summary>
        void OnCircleMaskEnd()
        {
            hand.SetActive(!currentConfig.disableHand);
            ignoreInput = false;
            ScreenManagerEx.Instance.SetInputState("TutorialStep", true);
        }

        IEnumerator DoQueuedTutorailCheck()
        {
            yield return new WaitForSeconds(0.5f);
            while (queuedSteps.Count > 0)
            {
                var step = queuedSteps[0];
                queuedSteps.RemoveAt(0);

                ITutorialBinder tutorialbinder;
                
                if (!tutorialContainer.TryGetValue(step.stepType, out tutorialbinder) || !tutorialbinder.ValidTutorialState())
                {
                    if (!pendingConfigs.ContainsKey(step.stepType))
                    {
                        pendingConfigs.Add(step.stepType, step);
                    }
                }
                else if (((MonoBehaviour) tutorialbinder).gameObject.activeInHierarchy)
                {
                    currentConfig = step;
                    NotifyTutorial(currentConfig.stepType);
                    break;
                }
            }
        }

        /// <summary>
        /// Advances after a phase ends, and the order matters. A remaining Interaction phase reruns
        /// the same step, then repeats are served. Only a fully done step saves its checkpoint,
        /// reports analytics and follows nextConfig; with no next step the tutorial goes idle.
        /// </summary>
        void TryMoveNextStep()
        {
            ignoreInput = false;
            
            if (ScreenManagerEx.Instance)
            {
                ScreenManagerEx.Instance.SetCanvasActive(true);
            }
            
            if ((currentConfig.introStep & StepAction.Interaction) != 0)
            {
                NotifyTutorial(currentConfig.stepType);
                return;
            }
            
            // For example, with repeatCount 3 after one interaction tap, 3 > 1, so introStep is
            // reset to Interaction and the highlight shows again; once the count reaches 3 the
            // step moves on.
            if (currentConfig.repeatCount > currentConfig.currentCount)
            {
                currentConfig.introStep = StepAction.Interaction;
                NotifyTutorial(currentConfig.stepType);
                return;
            }

            // A checkpoint step records its stage, after which that stage's head step no longer
            // starts through the completion checks.
            if (currentConfig.checkPoint)
            {
                SaveConditonTutorialState(currentConfig.stage);
            }
            
            AnalyticsManager.Instance.SendGuide(currentConfig.stepType.ToString());
            
            if (currentConfig.nextConfig != null)
            {
                currentConfig = currentConfig.nextConfig;

                // Need interaction
                ITutorialBinder tutorialBinder;
                
                // An interaction step whose binder isn't registered waits in pendingConfigs. The
                // chain resumes when RegisterTutorialItem queues it.
                if (((currentConfig.introStep & StepAction.Interaction) == StepAction.Interaction) && 
                    !tutorialContainer.TryGetValue(currentConfig.stepType, out tutorialBinder))
                {
                    pendingConfigs[currentConfig.stepType] = currentConfig;
                    return;
                }
                
                // Interrupt
                if (currentConfig.interrupt)
                {
                    // currentConfig is cleared first, so TryNotifyTutorial sees an idle state and
                    // records the step as pending as well as queued. checkCompleted is false
                    // because the stage may already be saved.
                    var stepType = currentConfig.stepType;
                    currentConfig = null;
                    TryNotifyTutorial(stepType, false, true);
                    return;
                }

                NotifyTutorial(currentConfig.stepType);
            }
            else
            {
                currentConfig = null;
            }
        }

        /// <summary>
        /// After 0.1 s, marks the text layout for rebuild, skipping it if a rebuild is already
        /// running.
        /// </summary>
        IEnumerator DelayRefreshLayout()
        {
            yield return new WaitForSeconds(0.1f);
            if (!CanvasUpdateRegistry.IsRebuildingLayout())
            {
                LayoutRebuilder.MarkLayoutForRebuild(this.layout);
            }
        }

        /// <summary>
        /// False during the panel's close animation, so OnClick can't start a second close.
        /// </summary>
        private bool canClick = true;
        
        /// <summary>
        /// Plays the close animation and hides the panel after disableContentTime, then either runs
        /// the dialogue callback or advances the step. Both OnClick and CheckNextStep end here.
        /// </summary>
        IEnumerator DelayDisableContent()
        {
            canClick = false;
            
            currentContent.SetBool("Open", false);
            
            yield return new WaitForSeconds(disableContentTime);
            
            currentContent.gameObject.SetActive(false);
            canClick = true;

            if (DialogueCallback != null)
            {
                DialogueCallback();
            }
            else
            {
                TryMoveNextStep();
            }
        }

        /// <summary>
        /// Waits 0.3 s after an interaction tap before advancing.
        /// </summary>
        IEnumerator DelayMoveToNextStep()
        {
            yield return new WaitForSeconds(0.3f);
            MoveToNextSetp();
        }

        /// <summary>
        /// Also handed to binders that advance the step themselves (see IsOverrideNextStep). It
        /// hides the input mask shown after the tap.
        /// </summary>
        void MoveToNextSetp()
        {
            inputMask.SetActive(false);
            TryMoveNextStep();
        }

        bool TryPopPackage(TutorialStepConfig config)
        {
            return false;
        }

        /// <summary>
        /// Opens the unlock box in place of the step when the step asks for it and its stage has an
        /// entry. The stage is saved as soon as the box opens, before the player answers.
        /// </summary>
        bool TryDoSystemUnlock(TutorialStepConfig config)
        {
            if (!config.systemUnlock)
            {
                return false;
            }

            if (!unlockConfigContainer.ContainsKey((ConditionTutorialStage)config.stage))
            {
                return false;
            }

            unlockConfig = unlockConfigContainer[(ConditionTutorialStage) config.stage];

            var desc = global::Localization.Instance.Get(unlockConfig.description);
            // Non-breaking spaces keep the description from wrapping at its spaces.
            desc = desc.Replace(" ", "\u00A0");
            
            var args = new MessageBoxManager.MessageBoxArgs()
            {
                titleText =
 global::Localization.Instance.Get(unlockConfig.title),
                messageText = desc,
                yesText =
 global::Localization.Instance.Get(unlockConfig.introTip),
                resultCallback = OnSystemUnlockResult,
                iconName = unlockConfig.iconName
            };
            MessageBoxManager.Instance.Open(ScreenStates.SystemUnlockMessageBox, args);

            SaveConditonTutorialState(config.stage);
            
            return true;
        }

        /// <summary>
        /// Hint counterpart of TryDoSystemUnlock. NotifyTutorial checks it first, so a step with
        /// both flags shows only the hint.
        /// </summary>
        bool TryShowTutorialHint(TutorialStepConfig config)
        {
            if (!config.tutorialHint)
            {
                return false;
            }

            if (!tutorialHintConfigContainer.ContainsKey((ConditionTutorialStage) config.stage))
            {
                return false;
            }

            tutorialHintConfig = tutorialHintConfigContainer[(ConditionTutorialStage) config.stage];

            var args = new MessageBoxManager.MessageBoxArgs()
            {
                titleText =
 global::Localization.Instance.Get(tutorialHintConfig.title),
                messageText = 
 global::Localization.Instance.Get(tutorialHintConfig.description),
                resultCallback = OnTutorialHintResult,
                iconName = tutorialHintConfig.animPrefab
            };
            MessageBoxManager.Instance.Open(ScreenStates.TutorialHintMessageBox, args);

            SaveConditonTutorialState(config.stage);   
            
            return true;
        }

        void OnPopResult(MessageBoxResult result)
        {
            currentConfig = null;
        }
        
        /// <summary>
        /// Continues after the unlock box: nextMessageBox wins over nextMenu, which wins over
        /// nextStep. unlockConfig must still hold the entry set when the box opened.
        /// </summary>
        void OnSystemUnlockResult(MessageBoxResult result)
        {
            currentConfig = null;

            if (!string.IsNullOrEmpty(unlockConfig.nextMessageBox))
            {
                // Any recorded message box names are dropped and the current box is closed before
                // the next one opens.
                if (MessageBoxManager.Instance.MsgboxNameStack.Count > 0)
                {
                    MessageBoxManager.Instance.MsgboxNameStack.Clear();
                    MessageBoxManager.Instance.VirtualCloseCurrentMsgBox();
                }
                
                MessageBoxManager.Instance.Open(unlockConfig.nextMessageBox, ScreenStates.DummyMsgboxArgs);
                return;
            }

            if (!string.IsNullOrEmpty(unlockConfig.nextMenu))
            {
                ScreenManagerEx.Instance.PushState(unlockConfig.nextMenu);
                return;
            }
            
            // checkCompleted is false, so nextStep queues even though this stage was just saved.
            TryNotifyTutorial(unlockConfig.nextStep, false, true);
        }

        /// <summary>
        /// Same routing for hints, using tutorialHintConfig.
        /// </summary>
        void OnTutorialHintResult(MessageBoxResult result)
        {
            currentConfig = null;
            
            if (!string.IsNullOrEmpty(tutorialHintConfig.nextMessageBox))
            {
                if (MessageBoxManager.Instance.MsgboxNameStack.Count > 0)
                {
                    MessageBoxManager.Instance.MsgboxNameStack.Clear();
                    MessageBoxManager.Instance.VirtualCloseCurrentMsgBox();
                }
                
                MessageBoxManager.Instance.Open(tutorialHintConfig.nextMessageBox, ScreenStates.DummyMsgboxArgs);
                return;
            }

            if (!string.IsNullOrEmpty(tutorialHintConfig.nextMenu))
            {
                ScreenManagerEx.Instance.PushState(tutorialHintConfig.nextMenu);
                return;
            }
            
            TryNotifyTutorial(tutorialHintConfig.nextStep, false, true);
        }
        
        /// <summary>
        /// Starts at most one queued step per frame. It picks a candidate, then requires the
        /// relateMsgBox, relateMenu and timing gates to pass. Any failed gate resets waitTime, so
        /// the waits must be met without interruption.
        /// </summary>
        void Update()
        {
            if (queuedSteps.Count == 0 || doingTutorial)
            {
                return;
            }

            // A real active step holds the queue; a None step counts as idle.
            if (currentConfig != null)
            {
                if (currentConfig.stepType != GuideStepType.None)
                {
                    return;
                }
            }
            
            var stateName = MessageBoxManager.Instance.CurrentOpenMSG;
            
            // Select trigger step
            var theStep = queuedSteps[0];
            // With several queued steps, the first whose relateMsgBox is open wins, and a step
            // without one is picked only when no box is open; otherwise the head stays the
            // candidate. For example, with the queue [A, B with "Shop"] while Shop is open, A is
            // passed over and B is chosen.
            if (queuedSteps.Count > 1)
            {
                foreach (var item in queuedSteps)
                {
                    if (!string.IsNullOrEmpty(item.relateMsgBox) || !string.IsNullOrEmpty(item.relateMenu))
                    {
                        // For relateMsgBox
                        if (!string.IsNullOrEmpty(item.relateMsgBox))
                        {
                            if (item.relateMsgBox == stateName)
                            {
                                theStep = item;
                                break;
                            }
                        }
                        else
                        {
                            // For no relateMsgBox
                            if (stateName == null)
                            {
                                theStep = item;
                                break;
                            }
                        }
                    }
                }
            }

            if (doingHelicoper)
            {
                return;
            }
            
            // Tutorial was locked
            if (lockTutorial)
            {
                ScreenManagerEx.Instance.SetInputState("TutorialManager", true);
                waitTime = 0.0f;
            }
            
            // Have no relateMsgBox
            if (string.IsNullOrEmpty(theStep.relateMsgBox))
            {
                // But there is a msgbox is opening
                if (!string.IsNullOrEmpty(stateName))
                {
                    ScreenManagerEx.Instance.SetInputState("TutorialManager", true);
                    waitTime = 0.0f;
                    return;
                }
            }
            else if (stateName != theStep.relateMsgBox)
            {
                // relateMsgBox is not opening
                ScreenManagerEx.Instance.SetInputState("TutorialManager", true);
                waitTime = 0.0f;
                return;
            }

            // Wrong relate menu
            if (ScreenManagerEx.Instance.GetPeekStateName() != theStep.relateMenu)
            {
                ScreenManagerEx.Instance.SetInputState("TutorialManager", true);
                waitTime = 0.0f;
                return;
            }
            
            // The "TutorialManager" input state is passed false only while the step counts down;
            // every failed gate, and the start itself, passes true.
            ScreenManagerEx.Instance.SetInputState("TutorialManager", false);

            // Time out
            waitTime += Time.deltaTime;
            // The wait is the larger of 0.5 s and activeDelay. For example, activeDelay 2 waits 2
            // s, while activeDelay 0.2 still waits 0.5 s.
            if (waitTime < .5f)
            {
                return;
            }

            // The step is done while we waiting for input activing
            if (currentConfig != null)
            {
                if (currentConfig.stepType != GuideStepType.None)
                {
                    if (currentConfig.stepType != theStep.stepType)
                    {
                        return;
                    }
                }
            }
            
            if (waitTime < theStep.activeDelay)
            {
                return;
            }
            
            waitTime = 0.0f;
            
            ScreenManagerEx.Instance.SetInputState("TutorialManager", true);

            // List.Remove takes the first matching entry, so a step queued twice leaves one copy
            // behind.
            queuedSteps.Remove(theStep);

            // dialogue only
            if (theStep.introStep == StepAction.Intro || theStep.introStep == StepAction.Dialogue)
            {
                // Reached only when introStep is exactly Intro or exactly Dialogue, which start
                // without a binder. Any combined value goes through the binder checks below.
                currentConfig = theStep;
                NotifyTutorial(currentConfig.stepType);
                return;
            }
            
            // need interaction
            ITutorialBinder tutorialBinder;
            // A missing or not-ready binder parks the step in pendingConfigs. An inactive one puts
            // it back at the end of the queue to retry on a later frame.
            if( !tutorialContainer.TryGetValue(theStep.stepType, out tutorialBinder) || !tutorialBinder.ValidTutorialState())
            {
                if (!pendingConfigs.ContainsKey(theStep.stepType))
                {
                    pendingConfigs.Add(theStep.stepType, theStep);
                }
            }
            else if( !((MonoBehaviour)tutorialBinder).gameObject.activeInHierarchy)
            {
                queuedSteps.Add(theStep);
            }
            else
            {
                currentConfig = theStep;
                NotifyTutorial(currentConfig.stepType);
            }
        }

        /// <summary>
        /// Requests the tutorial state and flag from the server. The flag reply lands in
        /// Client_ReplyGetTutorialFlagEvent, which relies on the handlers added in Awake.
        /// </summary>
        public void Init()
        {
            var service = ClientService.Instance;
            service.ServerService.GetTutorialState();
            service.ServerService.GetTutorialFlag();
        }

        /// <summary>
        /// Any shared bit counts. For example, mask 0b0110 and stage 0b0100 give 0b0100, so the
        /// stage is complete.
        /// </summary>
        public bool CheckConditionStageStateComplete(ConditionTutorialStage stage)
        {
            if (disableTutorial)
            {
                return true;
            }
            
            return (conditionTutorialFlag & (ulong) stage) != 0;
        }

        public bool CheckConditionStageStateComplete(ulong stage)
        {
            if (disableTutorial)
            {
                return true;
            }
            
            return (conditionTutorialFlag & stage) != 0;
        }

        public void RegisterTutorialItem(ITutorialBinder item)
        {
            RegisterTutorialItem(item, item.Step());
        }

        /// <summary>
        /// The first binder for a step wins; later ones are ignored until it unregisters. If the
        /// step was waiting, currentConfig is cleared and the step is queued (at the front if
        /// important) for Update to start, while its pendingConfigs entry stays.
        /// </summary>
        public void RegisterTutorialItem(ITutorialBinder item, GuideStepType step)
        {
            if (tutorialContainer.ContainsKey(step))
            {
                return;
            }

            tutorialContainer.Add(step, item);

            TutorialStepConfig cfg;
            if (tutorialConfigContainer.TryGetValue(step, out cfg))
            {
                cfg.item = item;
            }

            if (pendingConfigs.Count == 0)
            {
                return;
            }
            
            TutorialStepConfig pendingConfig;
            if( !pendingConfigs.TryGetValue(step, out pendingConfig))
            {
                return;
            }

            currentConfig = null;
            if (pendingConfig.important)
            {
                queuedSteps.Insert(0, pendingConfig);
            }
            else
            {
                queuedSteps.Add(pendingConfig);    
            }
        }

        /// <summary>
        /// Keyed by step only; the item argument isn't compared. Any caller for the step removes
        /// whatever binder holds it, and a waiting step for it is dropped.
        /// </summary>
        public void UnregisterTutorialItem(ITutorialBinder item, GuideStepType step)
        {
            if (!tutorialContainer.ContainsKey(step))
            {
                return;
            }

            tutorialContainer.Remove(step);

            TutorialStepConfig cfg;
            if (tutorialConfigContainer.TryGetValue(step, out cfg))
            {
                cfg.item = null;
            }

            if (pendingConfigs.ContainsKey(step))
            {
                pendingConfigs.Remove(step);
            }
        }

        public void UnregisterTutorialItem(ITutorialBinder item)
        {
            UnregisterTutorialItem(item, item.Step());
        }

        /// <summary>
        /// Tries to start a step now. Head steps of completed stages stop here, and hint or unlock
        /// boxes take over if configured. Otherwise a different active step sends it to the queue,
        /// a not-ready binder parks it, and a failing ITutorialCondition cancels it. The first set
        /// phase flag then decides what runs.
        /// </summary>
        public void NotifyTutorial(GuideStepType guideStep)
        {
            // The overlay canvas gets the UI camera on first use after start or after ClearState.
            if (!canvasInit)
            {
                canvasInit = true;
                
                canvas.worldCamera = UIItemFlyManager.Instance.uiCamera;
            }
            
            // Any pending auto-skip from the previous step is cancelled, so it can't tap through
            // this one.
            if (autoSkipTask != null)
            {
                TimeService.Instance.StopTask(autoSkipTask);
                autoSkipTask = null;
            }
            
            TutorialStepConfig config;
            if (!tutorialConfigContainer.TryGetValue(guideStep, out config))
            {
                return;
            }

            if (config.headConfig)
            {
                if (CheckConditionStageStateComplete(config.stage))
                {
                    return;
                }
            }

            if (TryShowTutorialHint(config))
            {
                return;
            }
            
            if (TryDoSystemUnlock(config))
            {
                return;
            }

            if (TryPopPackage(config))
            {
                return;
            }
            
            if (currentConfig != null)
            {
                if (currentConfig.stepType != GuideStepType.None)
                {
                    // A different active step blocks this one, which is queued.
                    if (currentConfig != config)
                    {
                        queuedSteps.Add(config);
                        return;
                    }
                }
            }

            if (config.item != null)
            {
                if (!config.item.ValidTutorialState())
                {
                    if (!pendingConfigs.ContainsKey(config.stepType))
                    {
                        pendingConfigs.Add(config.stepType, config);
                    }
                    // The step becomes current even though it waits, so other steps queue behind
                    // it.
                    currentConfig = config;
                    
                    return;
                }
            }

            if (queuedSteps.Contains(config))
            {
                queuedSteps.Remove(config);
            }

            currentConfig = config;

            var conditionItem = currentConfig.item as ITutorialCondition;
            if (conditionItem != null)
            {
                if (!conditionItem.CheckCondition())
                {
                    currentConfig = null;
                    return;
                }
            }

            if (ScreenManagerEx.Instance)
            {
                ScreenManagerEx.Instance.SetCanvasActive(!config.disableUI);
            }

            if (config.cameraFocus)
            {
                SceneCameraController.Instance.SetFocusTarget(config.focusTarget);
            }

            if ((config.introStep & StepAction.Intro) != 0)
            {
                if (config.item == null || !config.item.IsOverrideContent())
                {
                    ShowTutorialContent();
                }
                else
                {
                    config.item.OverrideShowContent(ShowTutorialContent);
                }

                if (config.autoSkip)
                {
                    autoSkipTask = TimeService.Instance.CreateScheduledAction(OnClick, config.skipDelay);
                    TimeService.Instance.StartTask(autoSkipTask);
                }
            }
            else if ((config.introStep & StepAction.Interaction) != 0)
            {
                if (config.item == null)
                {
                    currentConfig = null;
                    return;
                }

                // Taps stay blocked until the binder calls OnCircleMaskEnd after its highlight.
                ignoreInput = true;
                
                ScreenManagerEx.Instance.SetInputState("TutorialStep", false);

                circleMask.SetActive(true);
                config.item.OnTriggerTutorial(OnCircleMaskEnd);

                currentConfig.item.SetHandPosition(hand.transform);

                // Such binders later call MoveToNextSetp themselves, and CheckNextStep then skips
                // its own delayed advance.
                if (config.item.IsOverrideNextStep())
                {
                    config.item.OverrideNextStep(MoveToNextSetp);
                }
            }
            else if ((config.introStep & StepAction.Dialogue) != 0)
            {
                ViewModelManager.Instance.GetViewModel<DialogueViewModel>()
                    .OpenNewsMenu(config.dialogueID, 
                        () =>
                        {
                            // This branch is reached only with the Intro and Interaction bits
                            // clear, so subtracting Dialogue leaves no phase bit set before
                            // TryMoveNextStep runs.
                            currentConfig.introStep -= (int) StepAction.Dialogue;
                            ScreenManagerEx.Instance.SetInputState("Temp", false);
                            // The "Temp" input state stays off for one frame, until
                            // DelayMoveNextStep advances and turns it back on.
                            StartCoroutine(DelayMoveNextStep());
                        }, 
                        config.stepType == GuideStepType.AutoMatch ? FindObjectOfType<TutorialTimeline>() : null);
            }
            else
            {
                // With no phase bits, the binder runs the step itself and calls TryMoveNextStep
                // when done; ignoreInput keeps taps out meanwhile.
                if (config.item == null)
                {
                    currentConfig = null;
                    return;
                }

                ignoreInput = true;
                config.item.OnTriggerTutorial(TryMoveNextStep);
            }
        }
        /// <summary>
        /// Advances on the next frame, then turns the "Temp" input state back on.
        /// </summary>
        private IEnumerator DelayMoveNextStep()
        {
            yield return null;
            TryMoveNextStep();
            ScreenManagerEx.Instance.SetInputState("Temp", true);
        }
        /// <summary>
        /// Opens the text panel for the current step and restarts its Open animation from the
        /// beginning. Clearing DialogueCallback makes the later close advance the step. Requires
        /// currentConfig to be set.
        /// </summary>
        public void ShowTutorialContent()
        {
            DialogueCallback = null;
            var stepType = currentConfig.stepType;

            currentContent = contentPanel;

            currentText = contentText;
            currentText.text = GetTutorialContent(stepType);
            currentContent.gameObject.SetActive(true);
            currentContent.SetBool("Open", true);
            currentContent.Play("Open", 0, 0.0f);

            activeContentTime = Time.unscaledTime;
            StartCoroutine(DelayRefreshLayout());
        }

        /// <summary>
        /// Uses the same panel for free text outside any step. Closing it runs callback instead of
        /// advancing.
        /// </summary>
        public void ShowTutorialDialogue(Action callback, string desc)
        {
            DialogueCallback = callback;
          
            currentContent = contentPanel;

            currentText = contentText;
            currentText.text = desc;
            currentContent.gameObject.SetActive(true);
            currentContent.SetBool("Open", true);
            currentContent.Play("Open", 0, 0.0f);

            activeContentTime = Time.unscaledTime;

            StartCoroutine(DelayRefreshLayout());
        }

        public void UnregisterDialogueCallBack()
        {
            DialogueCallback = null;
        }
        
        /// <summary>
        /// Closes the intro text. Taps during the close animation or within contentActiveTime of
        /// opening are dropped. With no active step, as with a ShowTutorialDialogue panel, it just
        /// closes; otherwise only a step still in its Intro phase clears that bit and closes.
        /// Unlike CheckNextStep, it doesn't add to currentCount.
        /// </summary>
        public void OnClick()
        {
            if (!canClick)
            {
                return;
            }

            if (Time.unscaledTime - activeContentTime < contentActiveTime)
            {
                return;
            }
            
            if (currentConfig == null)
            {
                StartCoroutine(DelayDisableContent());
                return;
            }

            if ((currentConfig.introStep & StepAction.Intro) == 0)
            {
                return;
            }

            currentConfig.introStep -= (int)StepAction.Intro;
            StartCoroutine(DelayDisableContent());
        }

        /// <summary>
        /// When the binder asks for bound checks, taps outside its area are dropped before
        /// CheckNextStep.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (currentConfig != null)
            {
                if (currentConfig.item != null)
                {
                    if (currentConfig.item.IsCheckBound())
                    {
                        if (!currentConfig.item.InBound(eventData))
                        {
                            return;
                        }
                    }
                }
            }

            CheckNextStep();
        }

        /// <summary>
        /// Handles a tap on the overlay for the active step. It counts the tap, blocks further
        /// input, then either closes the intro text or finishes the interaction. An interaction tap
        /// is passed to the binder, and the step advances after 0.3 s unless the binder advances
        /// itself.
        /// </summary>
        public void CheckNextStep()
        {
            if (currentConfig == null)
            {
                return;
            }

            if (ignoreInput)
            {
                return;
            }

            if (currentConfig.stepType == GuideStepType.None)
            {
                return;
            }

            // As in OnClick: a tap on the overlay within contentActiveTime after the panel
            // opens is ignored, so the opening tap cannot clear the intro.
            if ((currentConfig.introStep & StepAction.Intro) != 0 && Time.unscaledTime - activeContentTime < contentActiveTime)
            {
                return;
            }

            currentConfig.currentCount++;

            ignoreInput = true;

            if ((currentConfig.introStep & StepAction.Intro) != 0)
            {
                currentConfig.introStep -= (int) StepAction.Intro;
                StartCoroutine(DelayDisableContent());
            }
            else
            {
                currentConfig.introStep -= (int) StepAction.Interaction;

                // The mask and hand stay up while repeats remain; for example, repeatCount 2 with
                // a count of 1 keeps them for the next round.
                if (currentConfig.repeatCount <= currentConfig.currentCount)
                {
                    circleMask.SetActive(false);
                    hand.SetActive(false);
                }
                
                if (currentConfig.item != null)
                {
                    currentConfig.item.OnClick();
                }
                
                // inputMask stays up until MoveToNextSetp hides it.
                inputMask.SetActive(true);
                
                if (currentConfig.item != null)
                {
                    if (currentConfig.item.IsOverrideNextStep())
                    {
                        return;
                    }
                }

                StartCoroutine(DelayMoveToNextStep());
            }
        }

        public void SaveConditonTutorialState(ConditionTutorialStage stage)
        {
            // If this stage was set yet
            if (((ulong) stage & conditionTutorialFlag) != 0)
            {
                return;
            }

            // The bit joins conditionTutorialFlag at once, so a second save sent before the first
            // reply keeps it; the reply adds what the server stored.
            ulong modifyFlag = conditionTutorialFlag |= (ulong)stage;
            ClientService.Instance.ServerService.SetTutorialFlag(modifyFlag);
        }
        
        /// <summary>
        /// For example, with mask 0b0001 and stage 0b0100 there is no overlap, so the mask becomes
        /// 0b0101, and the whole mask, not just the new bit, is sent.
        /// </summary>
        public void SaveConditonTutorialState(ulong stage)
        {
            // If this stage was set yet
            if ((stage & conditionTutorialFlag) != 0)
            {
                return;
            }

            ulong modifyFlag = conditionTutorialFlag |= stage;
            ClientService.Instance.ServerService.SetTutorialFlag(modifyFlag);
        }

        public void SetCircleMaskMaterial(bool isCircle)
        {
            circleMask.GetComponent<Image>().material = isCircle ? circleMaterial : rectMaterial;
        }

        /// <summary>
        /// Requests a step without starting it; Update starts it later. Returns false for unknown
        /// steps or duplicates, and true when the step was queued or its stage is already complete.
        /// When idle and not forced, the step is also recorded in pendingConfigs, and a step
        /// already there is rejected; when busy or forced, it is only queued.
        /// </summary>
        public bool TryNotifyTutorial(GuideStepType step, bool checkCompleted = true, bool checkSame = true, 
            bool forceQueue = false)
        {
            if (!tutorialConfigContainer.ContainsKey(step))
            {
                return false;
            }

            var cfg = tutorialConfigContainer[step];
            
            if (checkCompleted && CheckConditionStageStateComplete(cfg.stage))
            {
                return true;
            }

            if (!forceQueue)
            {
                if (currentConfig == null || currentConfig.stepType == GuideStepType.None)
                {
                    if (!pendingConfigs.ContainsKey(step))
                    {
                        var tutorialConfig = tutorialConfigContainer[step];

                        // checkSame rejects a step that is already queued. With it false, the same
                        // config can be queued twice.
                        if (checkSame && queuedSteps.Contains(tutorialConfig))
                        {
                            return false;
                        }

                        pendingConfigs.Add(step, tutorialConfig);
                        if (tutorialConfigContainer[step].important)
                        {
                            queuedSteps.Insert(0, tutorialConfigContainer[step]);    
                        }
                        else
                        {
                            queuedSteps.Add(tutorialConfigContainer[step]);    
                        }

                        return true;
                    }
                    return false;
                }
            }
            
            var waitingPendingConfig = tutorialConfigContainer[step];
            if (checkSame && queuedSteps.Contains(waitingPendingConfig))
            {
                return false;
            }
            
            if (waitingPendingConfig.important)
            {
                queuedSteps.Insert(0, waitingPendingConfig);
            }
            else
            {
                queuedSteps.Add(waitingPendingConfig);     
            }
            
            return true;
        }

        
        public bool DoingTutorial(GuideStepType step)
        {
            if (currentConfig != null)
            {
                if (currentConfig.stepType == step)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Idle means no real active step and doingTutorial false. Queued steps don't count here;
        /// CanReload adds that check.
        /// </summary>
        public bool IsTutorialIdle()
        {
            return (currentConfig == null || currentConfig.stepType == GuideStepType.None) && !doingTutorial;
        }

        /// <summary>
        /// Conditional removes calls to this method outside editor builds.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void DebugTutorialIdle()
        {
            if (currentConfig != null)
            {
                Debug.LogFormat("Developer:<color=red>" + (ConditionTutorialStage) currentConfig.stage +
                                "</color>");
            }

            if (currentConfig != null && currentConfig.stepType != GuideStepType.None)
            {
                Debug.LogFormat("Developer:<color=red>" + currentConfig.stepType +
                                "</color>");
            }
            
            Debug.LogFormat("Developer:<color=red>" + doingTutorial +
                            "</color>");
        }
        public TutorialStepConfig GetCurrentTutorial()
        {
            return currentConfig;
        }

        public bool InTutorialStage(ConditionTutorialStage stage)
        {
            if (currentConfig == null)
            {
                return false;
            }
            
            return currentConfig.stage == (ulong) stage;
        }
        
        public bool InTutorialStep(GuideStepType step)
        {
            if (currentConfig == null)
            {
                return false;
            }
            
            return currentConfig.stepType == step;
        }
        
        /// <summary>
        /// Drops the active step only when it belongs to the given stage and that stage is recorded
        /// complete.
        /// </summary>
        public void TryClearTutorial(ConditionTutorialStage stage)
        {
            if (currentConfig != null)
            {
                if (currentConfig.stage == (ulong) stage && CheckConditionStageStateComplete(currentConfig.stage))
                {
                    currentConfig = null;
                }
            }
        }

        public bool CanReload()
        {
            if(!IsTutorialIdle())
            {
                return false;
            }
            
            if(queuedSteps.Count != 0)
            {
                return false;
            }
            
            return true;
        }

        // Reset on reload game
        private bool canvasInit;
        private IEnumerator autoSkipTask;
        /// <summary>
        /// Resets run-time links and queues for a reload. The completion mask and the step chains
        /// built in Awake are kept, and binders must register again.
        /// </summary>
        public void ClearState()
        {
            // clear item
            foreach (var con in tutorialConfigs)
            {
                foreach (var cfg in con.stepConfigs)
                {
                    cfg.item = null;
                }
            }
            
            pendingConfigs.Clear();
            queuedSteps.Clear();
            currentConfig = null;
            ignoreInput = false;
            // The next NotifyTutorial then assigns the canvas camera again.
            canvasInit = false;
            unlockConfig = null;

            tutorialContainer.Clear();
        }
    }
}
