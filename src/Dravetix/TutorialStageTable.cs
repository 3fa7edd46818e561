/*
 * Asset type, created from the Dravetix menu, that bundles three TutorialManager configurations:
 * condition tutorials, system unlocks and tutorial hints.
 */
using Dravetix.IdleZombie;
using UnityEngine;

namespace Dravetix
{
    [CreateAssetMenu (fileName = "NewTutorialStageTable", menuName = "Dravetix/Tutorial Stage Table")]
    public class TutorialStageTable:ScriptableObject
    {
        public TutorialManager.ConditionTutorialConfig tutorialConfig;
    
        public TutorialManager.SystemUnlockConfig systemUnlockConfig;

        public TutorialManager.TutorialHintConfig tutorialHintConfig;
    }
}
