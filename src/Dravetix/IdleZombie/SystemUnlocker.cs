/*
 * Shows or hides a set of transforms according to an unlock mission's state: content is active
 * once the mission reaches Completed, and inverse flips that. Mission ID 0 shows content at once.
 * Otherwise Start looks the mission up among the unlock missions, applies its state, and
 * re-applies it on every State change until OnDestroy unsubscribes.
 */
namespace Dravetix.IdleZombie
{
    using UnityEngine;

    public class SystemUnlocker : MonoBehaviour
    {
        public int unlockMission;
        public bool inverse;
        public Transform[] contents;

        private MissionItemModel mission;

        void Start()
        {
            if (unlockMission == 0)
            {
                this.SetContentActive(true);
                return;
            }
            mission = GameStateManager.Instance.TryGetMissionModel(unlockMission);
            // If no unlock mission has this ID, contents keep their scene state and nothing is
            // subscribed.
            if (mission != null)
            {
                mission.PropertyChanged += Mission_PropertyChanged;
                CheckMissionState();
            }
        }

        void OnDestroy()
        {
            if (mission != null)
            {
                mission.PropertyChanged -= Mission_PropertyChanged;
            }
        }

        private void Mission_PropertyChanged(object arg1, string arg2)
        {
            if (arg2 == "State")
            {
                CheckMissionState();
            }
        }

        private void CheckMissionState()
        {
            if (mission == null)
                return;
            // Unlocked once the mission state reaches Completed or beyond.
            this.SetContentActive(mission.State >= Data.MissionState.Completed);
        }

        private void SetContentActive(bool show)
        {
            if (contents.Length == 0)
                return;
            foreach (var item in contents)
            {
                // With inverse, content is hidden once unlocked and shown before.
                if (inverse)
                    item.gameObject.SetActive(!show);
                else
                    item.gameObject.SetActive(show);
            }
        }
    }
}
