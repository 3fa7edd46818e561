/*
 * Runs startup tasks one after another and publishes overall progress through the data binding
 * source "Startup". Awake queues each configured worker's ITask with a share of progress
 * proportional to its weight. Update polls the current task, blends its own progress into the
 * total and starts the next task when IsDone turns true. When the queue empties, an init-success
 * analytics event is sent and Progress becomes 1.
 */
using Dravetix.DataBinding;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;
using Dravetix.Service;

/// <summary>
/// 启动的控制器，包含了按顺序启动的各种任务。
/// </summary>
public class StartupController : BindableMonoBehaviour
{
    [Serializable]
    public class TaskConfig
    {
        public GameObject worker;

        // 动态配置
        public string[] analyticsStepids;
        // 进度配置
        public float weight = 1;
        internal float percentage;
    }

    public List<TaskConfig> configs;
    public bool enableDebug = true;

    private const string PreString = "Version_1_";
    
    
    private float progress;
    public float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            SetProperty(ref progress, value);
        }
    }

    private ITask currentTask;
    private Queue<ITask> pendingList;
    private Dictionary<ITask, TaskConfig> configDictionary;

    private int initPendingListCount = 0;
    private float doneProgress = 0; 

    private bool done = false;

    private void Awake()
    {
        configDictionary = new Dictionary<ITask, TaskConfig>();
        pendingList = new Queue<ITask>();

        float totalWeight = 0;

        foreach (var item in configs)
        {
            totalWeight += item.weight;
        }

        foreach (var item in configs)
        {
            // Shares are weight over the sum of all configured weights, including workers skipped
            // below for lacking an ITask: weights 1 and 3 give 0.25 and 0.75.
            item.percentage = item.weight / totalWeight;

            var task = item.worker.GetComponent<ITask>();
            if(task==null)
            {
                Debug.LogWarningFormat("Invalid worker {0}", item.worker.name);
                continue;
            }

            pendingList.Enqueue(task);
            // Dictionary.Add throws if two entries resolve to the same ITask component.
            configDictionary.Add(task, item);
        }
        initPendingListCount = pendingList.Count;
    }

    private void Start()
    {
        StartNextTask();

        BindingManager.Instance.AddSource(this, "Startup");
    }

    private void OnDestroy()
    {
        BindingManager bm = BindingManager.Instance;
        if(bm!=null)
        {
            bm.RemoveSource(this);
        }
    }

    private void Update()
    {
        if(currentTask!=null)
        {
            if(currentTask.IsDone)
            {
                StartNextTask();
            }
            else
            {
                var config = configDictionary[currentTask];
                // Example: with shares 0.25 and 0.75, the second task at half progress reports
                // 0.25 + 0.5 * 0.75 = 0.625.
                Progress = (doneProgress + currentTask.Progress * config.percentage);
            }
        }
    }

    private void StartNextTask()
    {
        if (pendingList.Count == 0)
        {
            if (enableDebug)
            {
                Debug.Log("All done");
            }
            // Sent after the last queued task reports done, or right away when no task was queued.
            AnalyticsManager.Instance.SendEvent(new melravan_game_init()
            {
                initid = 1,
                initname = "InitSuccess",
                initresult = 0,
                initerror = ""
            });
            currentTask = null;
            Progress = 1;
            done = true;
            return;
        }
        else
        {
            // The previous task's whole share is added when moving on, so the total does not
            // depend on the last Progress value it reported.
            if (currentTask != null)
            {
                var config = configDictionary[currentTask];
                doneProgress += config.percentage;
                Progress = doneProgress;
            }

            currentTask = pendingList.Dequeue();
            if (enableDebug)
            {
                var config = configDictionary[currentTask];
                Debug.LogFormat("Start next task {0}", config.worker.name);
            }
            currentTask.StartTask();
        }
    }


    #region  Event Analytics
    /// <summary>
    /// Returns true only the first time a step id is seen on this device. It writes a marker to
    /// PlayerPrefs under the prefixed key, so later runs return false.
    /// </summary>
    bool NeedSendData(string analyticsStepid)
    {
        string key = PreString + analyticsStepid;

        bool value =  string.IsNullOrEmpty(PlayerPrefs.GetString(key));

        if (value)
        {            
            PlayerPrefs.SetString(key, "AlreadySet");
            PlayerPrefs.Save();
        }

        return value;
    }

    /// <summary>
    /// Calls to this method are compiled out unless the symbol "Zensalia" is defined.
    /// </summary>
    [System.Diagnostics.Conditional("Zensalia")]
    void Send(string analyticsStepid)
    {
        // Empty step ids are rejected with a warning; others are sent as newbie_guide events at
        // most once per device.
        if(string.IsNullOrEmpty(analyticsStepid)){ Debug.LogWarning("UnValid AnalyticsStepid"); return; }

        if(!NeedSendData(analyticsStepid)) { return; }

        AnalyticsManager.Instance.SendEvent(new newbie_guide() { stepid= analyticsStepid});

        if (enableDebug) { Debug.Log(string.Format("Send AnalyticsStepid:{0}", analyticsStepid));}
     
    }

    #endregion


}
