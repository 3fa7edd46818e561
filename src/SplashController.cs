/*
 * Timed sequence of actions in which each action starts at the sum of the durations before it and
 * hands over to the next once its own duration has passed on the timer. The only function,
 * ChangeMenu, pushes stringValue as a ScreenManagerEx state. Start loads the "Start" scene at
 * once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour
{
    public enum Function
    {
        ChangeMenu,
    }

    [System.Serializable]
    public class Action
    {
        public float duration;
        public string stringValue;
        public Function function;

        internal float time;
    }


    public Action[] actions;
    public bool enableDebug = true;

    private Timer timer;
    private Action current;
    private List<Action> pendingActionList;
    private float totalTimer = 0;

    private bool end = false;

    private void Start()
    {
        ResumeGame();
    }

    private void ResumeGame()
    {
        SceneManager.LoadScene("Start");
    }

    private void Update()
    {
        timer.Update();

        // Loops so that several actions whose end times passed in the same frame all run in order;
        // Advance sets current to null after the last one.
        while (current!=null)
        {
            if(!timer.Exceed(current.time+current.duration))
            {
                break;
            }
            Advance();
        }
    }

    private void ResetAction()
    {
        pendingActionList.Clear();
        foreach (var item in this.actions)
        {
            // Start times are cumulative: durations 2 and 3 give times 0 and 2, and the second
            // action ends at 5. The sort by time keeps this order.
            item.time = totalTimer;
            totalTimer += item.duration;
            pendingActionList.Add(item);

        }
        pendingActionList.Sort((Action lhs,Action rhs)=> {
            return lhs.time.CompareTo(rhs.time);
        });
        current = null;

        Advance();
    }

    // Move to next action..
    private void Advance()
    {
        // Removes the finished action, then takes the earliest remaining one; with none left,
        // OnEnd marks the sequence ended.
        pendingActionList.Remove(current);
        current = GetCurrentAction();
        if (current == null)
        {
            OnEnd();
        }
        else
        {
            ExecuteAction(current);
        }
    }

    private void OnEnd()
    {
        if(enableDebug)
        {
            Debug.LogFormat("OnEnd, elapsed={0}", timer.Elapsed);
        }
        end = true;
    }

    private Action GetCurrentAction()
    {
        if(pendingActionList.Count==0)
        {
            return null;
        }
        return pendingActionList[0];
    }

    private void ExecuteAction(Action action)
    {
        switch(action.function)
        {
            case Function.ChangeMenu:
                ScreenManagerEx.Instance.PushState(action.stringValue);
                break;
            default:
                Debug.LogErrorFormat("Unhandled function {0}", action.function);
                break;

        }
        if(enableDebug)
        {
            Debug.LogFormat("Execute action={0}, value={1}, elapsed={2}", action.function, action.stringValue, timer.Elapsed);
        }
    }
}
