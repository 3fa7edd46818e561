/*
 * Placeholder task that fills its progress in stepNumber equal waits over duration seconds. For
 * example, stepNumber 4 and duration 2 give 0.5s waits with progress 0, 0.25, 0.5 and 0.75, then 1
 * and done.
 */
using UnityEngine;
using System.Collections;

public class DummyTask : MonoBehaviour, ITask
{
    public int stepNumber;

    public float duration;

    private float progress=0;

    private bool done=false;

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
        StartCoroutine(DoWork());
    }

    IEnumerator DoWork()
    {
        float delta = duration / stepNumber;
        for(int i=0;i<stepNumber;++i)
        {
            progress = (float)i / stepNumber;
            yield return new WaitForSeconds(delta); 
        }
        progress = 1;
        done = true;
    }
}
