/*
 * Contract for a tutorial step tied to UI: triggering with a completion callback, clicks and hand
 * placement, step type, validity, optional overrides for content and next step, and pointer bounds
 * checks.
 */
using Dravetix.Data;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dravetix.IdleZombie
{
    public interface ITutorialBinder
    {
        void OnTriggerTutorial(Action completed);
        void OnClick();
        void SetHandPosition(Transform hand);
        GuideStepType Step();
        bool ValidTutorialState();
        void OverrideShowContent(Action complete);

        bool IsOverrideContent();
        void OverrideNextStep(Action click);
        bool IsOverrideNextStep();
        bool IsCheckBound();
        bool InBound(PointerEventData eventData);
    }
}
