/*
 * Plays a dialogue part by part on the news screen. OpenNewsMenu queues one item model for each
 * part that resolves, optionally starts a tutorial timeline, shows the first part and pushes the
 * NewsMenu state. ContinueDialogue is the one step function, shared by every part's
 * ContinueCommand and by the scheduled timer. It cancels any pending timer, then either shows the
 * next part or, once the queue is empty, ends the timeline, pops the state and fires the end
 * callback. Initialize must run before OpenNewsMenu because it creates the queue.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dravetix.IdleZombie
{
    public class DialogueViewModel : BindableObject, IViewModel
    {
        private DialogueType talkerType;
        private DialogueItemModel currentItemModel = null;

        private Queue<DialogueItemModel> dialogueQueue;
        /// <summary>
        /// Callback for the end of the current dialogue; OnNewsEnd runs it at most once and then
        /// clears it.
        /// </summary>
        private Action newsEndAction;
        /// <summary>
        /// Pending timer that advances a part with a non-zero duration; it is kept so a manual
        /// continue can cancel it.
        /// </summary>
        private IEnumerator continueTask = null;

        private TutorialTimeline tutorialTL = null;

        public string ViewModel => "DialogueViewModel";

        public DialogueType TalkerType
        {
            get => talkerType;
            set => SetProperty(ref talkerType, value);
        }

        public DialogueItemModel CurrentItemModel
        {
            get => currentItemModel;
            set => SetProperty(ref currentItemModel, value);
        }

        public void Initialize()
        {
            dialogueQueue = new Queue<DialogueItemModel>();

            // Each entry into the NewsMenu state turns the scene camera on through OnEnterMain.
            ScreenManagerEx.Instance.RegisterStateEvent(ScreenStates.NewsMenu, OnEnterMain);
        }
        public void Release()
        {
            dialogueQueue.Clear();

            if (ScreenManagerEx.Instance)
            {
                ScreenManagerEx.Instance.UnregisterStateEvent(ScreenStates.NewsMenu, OnEnterMain);
            }
        }
        /// <summary>
        /// Returns false without touching the screen stack when the dialogue is unknown or has no
        /// parts that resolve; part IDs that resolve to null are skipped silently.
        /// </summary>
        public bool OpenNewsMenu(string dialogueID, Action onDialogueEnd, TutorialTimeline timeline = null)
        {
            DialogueData data = GameDataSet.Instance.GetDialogueData(dialogueID);
            if (data == null)
            {
                return false;
            }
            if (data.DialoguePartIDs.Count == 0)
            {
                return false;
            }
            foreach (string id in data.DialoguePartIDs)
            {
                DialoguePartData part = GameDataSet.Instance.GetDialoguePartData(id);
                if (part != null)
                {
                    var item = new DialogueItemModel(part);
                    item.ContinueCommand = new RelayCommand(() =>
                    {
                        ContinueDialogue();
                    });
                    dialogueQueue.Enqueue(item);
                }
            }
            if (dialogueQueue.Count == 0)
            {
                return false;
            }

            tutorialTL = timeline;
            if (tutorialTL != null)
            {
                tutorialTL.StartTimeline();
            }

            // The first part is dequeued before the state is pushed.
            ContinueDialogue();

            // Assigned after the first ContinueDialogue call. The queue held at least one item at
            // that point, so that call could not reach the pop-and-callback branch.
            newsEndAction = onDialogueEnd;
            ScreenManagerEx.Instance.PushState(ScreenStates.NewsMenu);
            
            return true;
        }
        private void ContinueDialogue()
        {
            // Cancelling first means that once a part is advanced by its ContinueCommand, the
            // previous part's timer cannot later skip the part now showing.
            if (continueTask != null)
            {
                TimeService.Instance.StopTask(continueTask);
                continueTask = null;
            }

            if (dialogueQueue.Count == 0)
            {
                if (tutorialTL != null)
                {
                    tutorialTL.EndTimeline();
                    tutorialTL = null;
                }

                ScreenManagerEx.Instance.PopState();
                OnNewsEnd();
                return;
            }

            CurrentItemModel = dialogueQueue.Dequeue();

            // A duration within 0.001 of zero waits for the ContinueCommand; any other value
            // advances on its own. Example: with parts of duration 3 and 0, the first shows for 3
            // seconds and the second is held until continued. After that the queue is empty and
            // the screen closes.
            if (!MathUtility.Approximately(currentItemModel.Duration, 0f, 0.001f))
            {
                this.continueTask = TimeService.Instance.CreateScheduledAction(ContinueDialogue, currentItemModel.Duration);
                TimeService.Instance.StartTask(continueTask);
            }
        }

        private void OnNewsEnd()
        {
            if (newsEndAction!=null)
            {
                newsEndAction();
                newsEndAction = null;
            }
        }

        private void OnEnterMain()
        {
            SceneCameraActive(true);
        }

        public void SceneCameraActive(bool enable)
        {
            if (SceneCameraController.Instance)
            {
                SceneCameraController.Instance.SceneCameraActive(enable);
            }
        }
    }
}
