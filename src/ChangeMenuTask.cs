/*
 * Startup task that hands itself to its owner controller, which performs one menu step and sets
 * done. Progress is never advanced from zero here.
 */
using UnityEngine;

public class ChangeMenuTask : MonoBehaviour, ITask
{
    public ChangeMenuTaskController owner;
 
    internal bool done = false;

    private float progress = 0;

    public float Progress
    {
        get
        {
            return progress;
        }
    }

    public bool IsDone
    {
        get
        {
            return done;
        }
    }

    public void StartTask()
    {
        owner.ExecuteAction(this);
    }
}
