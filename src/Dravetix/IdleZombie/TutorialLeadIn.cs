//引导到角色身边
using System;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class TutorialLeadIn : MonoBehaviour, ITutorialTrigger
    {
        public TutorialCreateCharacter createCharacter;

        public Action TutorialCompleted { get; set; }

        /// <summary>
        /// Each check returns without calling TutorialCompleted when there is no creator, no
        /// spawned character yet or no NPCController under it.
        /// </summary>
        public void SetTrigger()
        {
            if (createCharacter == null)
                return;
            if (createCharacter.characterEntity == null)
                return;

            var npcController = createCharacter.characterEntity.GetComponentInChildren<NPCController>();
            if (npcController == null)
                return;
            // Uses the first InPaths entry of the first Door found, gives the NPC the completion
            // callback, then enables the controller.
            npcController.stairPos = FindObjectOfType<Door>().InPaths[0].pos;
            npcController.onGoInBuiding = TutorialCompleted;
            npcController.enabled = true;
        }
    }
}
