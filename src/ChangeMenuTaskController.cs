/*
 * Pushes configured menu states onto ScreenManagerEx, one per call, each call started by a
 * ChangeMenuTask. A timer starts on the first call and holds each step back until the previous
 * action's cumulative end time has elapsed. An action's duration is therefore how long its menu
 * shows before the next push. The task's done flag is set when the push happens, or at once when
 * no steps remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeMenuTaskController : MonoBehaviour
{
    [System.Serializable]
    public class Action
    {
        public float duration;
        public string menuStateName;

        internal float time;
    }

    public List<Action> actions;

    public bool enableDebug = false;

    private Action lastAction = null;

    private int stepIndex = 0;

    private ChangeMenuTask currentTask;

    private bool updateTimer = false;
    private Timer timer = new Timer();

    private void Awake()
    {
        ScreenManagerEx.Instance.Initialize();
        // Turns durations into cumulative end times: durations 1 and 2 give times 1 and 3, so step
        // 1 is pushed no earlier than 1s after the timer started.
        float totalTimer = 0;
        foreach (var item in actions)
        {
            totalTimer += item.duration;
            item.time = totalTimer;
        }
    }

    private void Update()
    {
        if(updateTimer)
        {
            timer.Update();
        }
    }

    public void ExecuteAction(ChangeMenuTask task)
    {
        updateTimer = true;
        currentTask = task;
        currentTask.done = false;
        if (stepIndex >= actions.Count)
        {
            if(enableDebug)
            {
                Debug.LogFormat("All done");
            }

            currentTask.done = true;
            return;
        }
        StartCoroutine(ExecuteAction());
    }

    System.Collections.IEnumerator ExecuteAction( )
    {
        if(lastAction!=null)
        {
            if(!timer.Exceed(lastAction.time))
            {
                float deltaTime = lastAction.time - timer.Elapsed;
                if(enableDebug)
                {
                    Debug.LogFormat("Wait for last action for {0}s", deltaTime);
                }
                yield return new WaitForSeconds(deltaTime);
            }
        }

        if (enableDebug)
        {
            Debug.LogFormat("Execute action step {0}, t={1}", stepIndex, timer.Elapsed);
        }
        var action = actions[stepIndex];
        ScreenManagerEx.Instance.PushState(action.menuStateName);

        lastAction = action;
        stepIndex++;

        currentTask.done = true;
        currentTask = null;

    }
}
