/*
 * Spawns a zombie from prefab under this object and announces a guide step. Nothing happens when
 * the condition stage is complete; with unlockMission 0 it spawns at once; otherwise it spawns
 * when the mission reaches Accept or later. The spawn is flagged alwaysStand, and the notice is
 * sent after a short wait.
 */
using Dravetix.Data;
using System.Collections;
using UnityEngine;

//创建僵尸 僵尸已经在场景中了
namespace Dravetix.IdleZombie
{
    public class TutorialCreateZombie : MonoBehaviour
    {
        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong stage;
        public GuideStepType step;
        public int unlockMission;
        public GameObject prefab;

        MissionItemModel mission;

        void Start()
        {
            if (TutorialManager.Instance.CheckConditionStageStateComplete((ConditionTutorialStage)stage))
            {
                return;
            }
            if (unlockMission == 0)
            {
                CreateCharacter();
                return;
            }

            mission = GameStateManager.Instance.TryGetMissionModel(unlockMission);
            // A missing mission means no subscription and no spawn.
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

        void Mission_PropertyChanged(object arg1, string arg2)
        {
            if (arg2 == "State")
            {
                CheckMissionState();
            }
        }
        void CheckMissionState()
        {
            if (mission == null)
                return;
            // Any state from Accept onward spawns the zombie, once: later State changes are not
            // watched.
            if (mission.State < MissionState.Accept)
                return;
            // Unsubscribing before spawning keeps a later State change from creating a second
            // zombie.
            mission.PropertyChanged -= Mission_PropertyChanged;
            CreateCharacter();
        }

        void CreateCharacter()
        {
            var character = Instantiate(prefab, transform);
            character.GetComponent<ZombieController>().alwaysStand = true;
            character.SetActive(true);
            StartCoroutine(DelayTutorial());
       
        }

        IEnumerator DelayTutorial()
        {
            // The 0.05 s wait lets at least one frame pass after activation, so the new instance's
            // Start has run before the step is announced.
            yield return new WaitForSeconds(0.05f);
            TutorialManager.Instance.TryNotifyTutorial(step, true, true);
        }
    }
}
