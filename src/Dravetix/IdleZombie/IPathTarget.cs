/*
 * Three contracts. A path target exposes a transform, branch mission, item model, reward icon and
 * end callback. A pending-event receiver accepts an event with flags and can cancel it. The last
 * is a single start hook.
 */
using System;
using Dravetix.Data;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public interface IPathTarget
    {
        Transform Target { get; }
        BranchMission BranchMission { get; }
        CharacterItemModel ItemModel { get; set; }
        string RewardIcon { get; set; }
        Action OnEnd { get; set; }
    }

    public interface IPendingEventReceiver
    {
        void OnReceiveEvent(Action Complete, bool headInvoke, bool saveCameraSize);

        void CancelEvent();
    }

    public interface IStartHandler
    {
        void OnStart();
    }
}
