/*
 * Spawns a tutorial character and announces its guide step while a condition stage is pending and,
 * when unlockMission is nonzero, once that mission reaches Accept or later. With unlockMission 0,
 * Start creates the character at once; otherwise it subscribes to the mission's State changes. The
 * spawned entity is kept in characterEntity, which TutorialLeadIn reads in order to move it.
 */
using Dravetix.Data;
using UnityEngine;

//跟随匹配出生在 订单的建筑类型 创建，然后加入引导步骤，
namespace Dravetix.IdleZombie
{
    public class TutorialCreateCharacter : MonoBehaviour
    {
        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong stage;
        public GuideStepType step;
        public int unlockMission;
        public string itemID;
        
        MissionItemModel mission;
        internal CharacterEntity characterEntity;
       
        void Start()
        {
            if(TutorialManager.Instance.CheckConditionStageStateComplete((ConditionTutorialStage)stage))
            {
                return;
            }
            if(unlockMission == 0)
            {
                CreateCharacter();
                return;
            }

            // An unknown mission id leaves the component idle, with no subscription and no spawn.
            mission = GameStateManager.Instance.TryGetMissionModel(unlockMission);
            if(mission != null)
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
            if(arg2 == "State")
            {
                CheckMissionState();
            }
        }
        void CheckMissionState()
        {
            if (mission == null)
                return;
            if (mission.State < MissionState.Accept)
                return;
            CreateCharacter();
        }
        void CreateCharacter()
        {
            // Nothing is spawned or announced when the bag has no entry for itemID or that
            // character is already unlocked.
            if(!BagManager.Instance.CharacterItemModels.TryGetValue(itemID,out var item))
            {
                return;
            }
            if(item.Unlocked)
            {
                return;
            }
            characterEntity = CharacterEntityController.Instance.CreateCharacterEntity(itemID, transform.position, true);
            TutorialManager.Instance.TryNotifyTutorial(step, true, true);

        }
    }
}
