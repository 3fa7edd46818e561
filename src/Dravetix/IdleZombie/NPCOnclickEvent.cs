/*
 * Turns a locked character into a click target that queues a help action for it. While the owner's
 * model is locked, this object stays active and the kill collider is off. Unlocking hides the
 * object and turns the collider on, and this is tracked through PropertyChanged. A click, taken at
 * most once, queues HelpSomeone with this object as the path target. Start also looks up branch
 * mission data for the player's current level and round, which the message box code reads.
 */
using System;
using Dravetix.Data;
using Dravetix.IdleZombie;
using Dravetix.LocalServer;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
    public class NPCOnclickEvent : MonoBehaviour, IPointerClickHandler, IPathTarget
    {
        public BranchMission branchMission;
        public CharacterEntity owner;
        public Collider killCollider;
        private bool isClick;
        private BranchMissionItemData itemData;
        public string  messageBoxName;
        public Transform Target
        {
            get { return transform; }
        }

        public BranchMission BranchMission
        {
            get { return branchMission; }
        }

        public CharacterItemModel ItemModel { get; set; }
        public string RewardIcon { get; set; }
        public Action TutorialComplete { get; set; }
        public Action OnEnd { get; set; }

        private void Start()
        {
            if (owner && owner.characterModel!=null)
            {
                owner.characterModel.PropertyChanged += CharacterModelOnPropertyChanged;
                // Applies the current unlock state at once, because the handler only reacts to
                // later changes.
                UpdateInteractableState();
            }
            var player = PlayerCharacter.Instance.PlayerMsg;
            var levelMessage = player.LevelState;
            int level = levelMessage.Level;
            int round = levelMessage.Round;
            itemData = GameDataSet.Instance.GetBranchMissionData(level, round, branchMission);
        }

        private void CharacterModelOnPropertyChanged(object sender, string propertyName)
        {
            // A null property name is treated as every property changing, so it also triggers a
            // refresh.
            if (propertyName == null || propertyName == "Unlocked")
            {
                UpdateInteractableState();
            }
        }

        void UpdateInteractableState()
        {
            if (owner.characterModel.Unlocked)
            {
                killCollider.enabled = true;
                // Deactivating this object removes the click target once the character is
                // unlocked.
                gameObject.SetActive(false);
            }
            else
            {
                killCollider.enabled = false;
                gameObject.SetActive(true);
                
            }
        }
        private void OnDestroy()
        {
            if (owner && owner.characterModel != null)
            {
                // Unsubscribes so the model stops calling into this component after it is
                // destroyed.
                owner.characterModel.PropertyChanged -= CharacterModelOnPropertyChanged;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Nothing in this class resets isClick, so every click after the first is ignored.
            if (isClick)
                return;
            RewardIcon ="PIC_DYLB_ZhuJue2";
            CharacterEntityController.Instance.AddCharacterAction(CharacterActionType.HelpSomeone, this);
            isClick = true;
        }

        private void OpenMessageBox()
        {
            var args = new MessageBoxManager.MessageBoxArgs();
            args.messageText = itemData.MissionDesc;
            args.count = itemData.RewardCount.ToString();
            args.resultCallback = OnMessageBox;
            args.iconName = itemData.IconName.ToString();

            MessageBoxManager.Instance.Open(messageBoxName, args);
        }
        private void OnMessageBox(MessageBoxResult result)
        {
           // Only a Yes result queues the help action, but the box is closed for every result.
           if (result == MessageBoxResult.Yes)
           {
                CharacterEntityController.Instance.AddCharacterAction(CharacterActionType.HelpSomeone, this);
                isClick = true;
           }

           MessageBoxManager.Instance.Close(messageBoxName);
        }
        
    }
}
