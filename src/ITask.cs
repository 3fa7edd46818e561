/*
 * Task contract with progress, a done flag and a start method.
 */
using System;

public interface ITask
{
    float Progress { get; }

    bool IsDone { get; }

    void StartTask();
}
