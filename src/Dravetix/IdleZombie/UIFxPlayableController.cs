/*
 * Plays named UI particle effects. Awake registers this component as the singleton and maps each
 * ParticlePlayable by its GameObject name; Play moves an effect to a target's transform and sets
 * its sorting order before starting it, and Stop halts it. It also counts successful ad views
 * reported by ClientService.
 */
using System.Collections.Generic;
using Dravetix.LocalServer;
using Dravetix.Utility;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class UIFxPlayableController : MonoBehaviour
    {
        public ParticlePlayable[] particlePlayable;

        public Dravetix.Utility.UIFlyItemBinder binder;
        public Dravetix.Utility.UIFlyItemBinder subBinder;
        private Dictionary<string,ParticlePlayable> playableContainer;
        
        public GameObject doubleIncomeFx;
        public GameObject incomeStaticFx;

        public float fxDuration;     

        private bool doubleIncomeState;
        private bool enterDoubleIncome;
        
        private static UIFxPlayableController instance;
        
        // Singleton
        public static UIFxPlayableController Instance
        {
            // Falls back to searching the scene when Awake has not run yet; null is returned if
            // none is found.
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<UIFxPlayableController>();
                    if (!instance)
                    {
                        Debug.Log("Can not find UIItemFlyManager instance");
                    }
                }
                return instance;
            }
        }
        
        void Awake()
        {
            // Awake overwrites the instance, so the last component to wake wins.
            instance = this;

            playableContainer = new Dictionary<string, ParticlePlayable>();
            foreach (var playable in particlePlayable)
            {
                // Effects are looked up by GameObject name; Dictionary.Add throws on two effects
                // with the same name.
                playableContainer.Add(playable.gameObject.name, playable);
            }

            ClientService.Instance.ReplyViewAdEvent += Instance_ReplyViewAdEvent;
        }

        // Use this for initialization
        void Start()
        {
      
        }
        
        void OnDestroy()
        {
            ClientService.Instance.ReplyViewAdEvent -= Instance_ReplyViewAdEvent;
        }
        
        /// <summary>
        /// Counts only ViewAdResult.Success replies, from Awake onward.
        /// </summary>
        private int viewAdCount = 0;

        void Instance_ReplyViewAdEvent(ViewAdResult result, ViewAdReplyMessage message)
        {
            if (result != ViewAdResult.Success)
            {
                return;
            }

            viewAdCount++;
        }
        
        public void Play(string fxName, Transform target, int sortOrder)
        {
            // An unknown name is ignored without logging.
            if (!playableContainer.TryGetValue(fxName, out ParticlePlayable fx))
            {
                return;
            }

            fx.transform.position = target.position;
            // The target's local scale is copied, not its world scale.
            fx.transform.localScale = target.localScale;
            fx.transform.rotation = target.rotation;
        
            // Passing true includes renderers on inactive children, so they get the sort order
            // too.
            var renders = fx.GetComponentsInChildren<Renderer>(true);
            foreach (var render in renders)
            {
                render.sortingOrder = sortOrder;
            }

            fx.Play();
        }
        
        public void Stop(string fxName)
        {
            if (!playableContainer.TryGetValue(fxName, out ParticlePlayable fx))
            {
                return;
            }
            fx.Stop();
        }
    }
}
