/*
 * Describes a mission entry for data binding: id, text, target and current values, progress,
 * category, KPI type, sort order, state, reward list and a select command. SetMissionOwner
 * attaches an IMissionOwner, which has one parameterless state-change callback.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using System;

namespace Dravetix.IdleZombie
{
    public interface IMissionOwner
    {
        void OnMissionStateChange();
    }
    public interface IMissionItemModel
    {
        int MissionID { get; }
        string Name { get; }
        string Description { get; }
        long TargetValue { get; }
        long CurrentValue { get; }
        string ProgressDesc { get; }
        float Progress { get; }
        MissionCategory Category { get; }
        KPIType KPIType { get; }
        int SortOrder { get; }
        MissionState State { get; }
        ObservableList<RewardItemModel> RewardList { get; }
        ICommand SelectCommand { get; set; }

        void SetMissionOwner(IMissionOwner owner);
    }
}
