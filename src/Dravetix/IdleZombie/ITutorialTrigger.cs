/*
 * Tutorial trigger with a write-only completion callback and a method that fires it.
 */
using System;

namespace Dravetix.IdleZombie
{
    public interface ITutorialTrigger
    {
        Action TutorialCompleted { set; }

        void SetTrigger();
    }
}
