/*
 * Reveals a building's objects once its floor reaches a level. Awake hides every object and
 * effect, disables the animators and subscribes CheckActive to the floor's OnLevelChanged event,
 * and OnDestroy removes that subscription. A notification at or above targetLevel turns the
 * objects on. With init true it may also discard the effects; with init false it shows the effects
 * and re-enables the animators.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class BuildingActiveBinder : MonoBehaviour
    {
        public FloorEntity floorEntity;
        public int targetLevel;
        public GameObject[] gameObjects;
        public GameObject[] effects;
        public Animator[] animators;

        /// <summary>
        /// When true, an init notification at or above targetLevel destroys the effects instead of
        /// leaving them hidden.
        /// </summary>
        public bool destoryEffects;
        void Awake()
        {
            foreach (var obj in gameObjects)
            {
                obj.SetActive(false);
            }
            foreach (var obj in effects)
            {
                obj.SetActive(false);
            }

            if (animators != null && animators.Length > 0)
            { 
                foreach(var animator in animators)
                {
                    animator.enabled = false;
                }
            }

            if (floorEntity != null)
            {
                // Without a floorEntity nothing is subscribed, so the objects set up in Awake stay
                // hidden.
                floorEntity.OnLevelChanged += CheckActive;
            }
        }

        private void OnDestroy()
        {
            if (floorEntity != null)
            {
                // Unsubscribing stops the floor from invoking CheckActive on this destroyed
                // component.
                floorEntity.OnLevelChanged -= CheckActive;
            }
        }

        void CheckActive(bool init)
        {
            // Below targetLevel nothing is changed, so objects already shown stay shown. With
            // targetLevel 3, levels 1 and 2 do nothing, and level 3 or higher shows the objects.
            if (floorEntity.CurLevel >= targetLevel)
            {
                foreach(var obj in gameObjects)
                {
                    obj.SetActive(true);
                }
                // With init true the effects are never shown and the animators stay disabled from
                // Awake. The effects are only either left hidden or destroyed.
                if (init)
                {
                    if (destoryEffects)
                    {
                        foreach (var obj in effects)
                        {
                            GameObject.Destroy(obj);
                        }
                        // Emptied after destroying so no destroyed objects are kept.
                        effects = new GameObject[0];
                    }
                }
                else
                {
                    foreach (var obj in effects)
                    {
                        obj.SetActive(true);
                    }
                    if (animators != null && animators.Length > 0)
                    {
                        foreach (var animator in animators)
                        {
                            animator.enabled = true;
                        }
                    }
                }
            }
        }
    }
}
