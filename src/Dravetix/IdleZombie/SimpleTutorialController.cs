/*
 * Shows a tutorial hand beside a button until a condition stage is saved as complete. Start wires
 * the button and a heart listener only while the stage is pending. Each heart Amount change, and
 * each enable when checkOnEndble is set, re-evaluates CheckCondition. A click that passes the
 * check saves the stage and hides the hand. Subclasses can override CheckCondition and
 * RegisterCallBack.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravetix.Data;

namespace Dravetix.IdleZombie
{
    public class SimpleTutorialController : MonoBehaviour
    {
        public Button relateButton;
        public GameObject tutorialHand;
        [ULongEnum(typeof(ConditionTutorialStage))]
        public ulong tutorial;
        /// <summary>
        /// When set, every enable re-evaluates the hand's visibility, not just Start.
        /// </summary>
        public bool checkOnEndble;
        
        void OnEnable()
        {
            if(checkOnEndble)
            {
                tutorialHand.SetActive(CheckCondition());
            }
        }
        
        void Start ()
        {
            var complete = TutorialManager.Instance.CheckConditionStageStateComplete(tutorial);
            if(!complete)
            {
		        relateButton.onClick.AddListener(OnClickHandler);
                RegisterCallBack();
                tutorialHand.SetActive(!complete && CheckCondition());
            }
        }
        
        void OnDestroy()
        {
            // Runs the unsubscribe even when Start never subscribed because the stage was already
            // complete.
            PlayerCharacter.Instance.PlayerMsg.HeartState.PropertyChanged -= HeartState_PropertyChanged;
        }

        void OnClickHandler()
        {
            // A click is ignored while CheckCondition fails, so a subclass can require extra
            // conditions before the stage is saved.
            if (!CheckCondition())
                return;
            TutorialManager.Instance.SaveConditonTutorialState(tutorial);
            tutorialHand.SetActive(false);
        }

        protected virtual bool CheckCondition()
        {
            if (TutorialManager.Instance.CheckConditionStageStateComplete(tutorial))
                return false;
            return true;
        }

        protected virtual void RegisterCallBack()
        {
            PlayerCharacter.Instance.PlayerMsg.HeartState.PropertyChanged += HeartState_PropertyChanged;
            
        }


        void HeartState_PropertyChanged(object sender, string propertyName)
        {
            if(propertyName == "Amount")
            {
                tutorialHand.SetActive(CheckCondition());
            }
        }
    }

}
