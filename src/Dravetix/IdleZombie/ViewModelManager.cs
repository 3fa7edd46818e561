/*
 * Scene component that owns the view models and publishes them to the binding system. Awake sets
 * the static instance, initializes the screen and message-box managers, creates the fixed view
 * models plus any listed scene behaviours that implement IViewModel, and indexes them by ViewModel
 * name. Initialize then adds each one as a binding source, initializes it and indexes it by
 * runtime type for GetViewModel. OnDestroy releases them all and marks the instance released, so
 * the accessor stops searching the scene. A keyed store of numbers also feeds animated panel
 * counters.
 */
using Dravetix.DataBinding;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Dravetix.IdleZombie
{
    public class ViewModelManager : MonoBehaviour
    {
        public bool isMainMenu;
        public GameObject sceneCamera;
        /// <summary>
        /// True while the scene camera object is active in the hierarchy.
        /// </summary>
        public bool InMainScene => sceneCamera.activeInHierarchy;
        /// <summary>
        /// Filled in the editor by CollectBehaviourViewModel; Awake adds each entry to the
        /// registry.
        /// </summary>
        public List<BindableMonoBehaviour> behaviourViewModel;

        [Header("EventSystem")]
        public GameObject eventSystem;


        [Header("MainMenu Animator")]
        public Animator mainMenuAnimator;

        #region 面板上需要跳数字的动画
        /// <summary>
        /// Latest target value for each counter key; created in Awake.
        /// </summary>
        private Dictionary<string, double> numberAnimationDic;
        /// <summary>
        /// Invoked after every AddAnimationNumber call, but not after UpdateAnimationNumber.
        /// </summary>
        internal Action numberAnimationTrigger;
        /// <summary>
        /// Adds or overwrites the key, then fires the trigger.
        /// </summary>
        public void AddAnimationNumber(string key, double number)
        {
            if (numberAnimationDic.ContainsKey(key))
            {
                numberAnimationDic[key] = number;
            }
            else
            {
                numberAnimationDic.Add(key, number);
            }

            if (numberAnimationTrigger != null)
            {
                numberAnimationTrigger();
            }
        }


        /// <summary>
        /// Overwrites existing keys only; an unknown key is ignored and the trigger does not fire.
        /// </summary>
        public void UpdateAnimationNumber(string key, double number)
        {
            if (numberAnimationDic.ContainsKey(key))
            {
                numberAnimationDic[key] = number;
            }
        }

        /// <summary>
        /// Unknown keys read as 0.
        /// </summary>
        public double GetAnimationNumber(string key)
        {
            if(numberAnimationDic.ContainsKey(key))
            {
                return numberAnimationDic[key];
            }
            return 0;
        }

        #endregion
        /// <summary>
        /// Keyed by ViewModel name for the scene's set and by typeof(T).Name for runtime
        /// registrations.
        /// </summary>
        private Dictionary<string, IViewModel> viewModelDictionary;

        /// <summary>
        /// Keyed by runtime type; GetViewModel looks models up here.
        /// </summary>
        private Dictionary<System.Type, IViewModel> viewModelContainer;
        #region View Invoke Based On Specific Timing
        public void OnEnterMainScene()
        {

        }

        public void OnExitMainScene()
        {

        }
        #endregion
        private static ViewModelManager instance;
        /// <summary>
        /// After OnDestroy it returns null instead of searching; before Awake it falls back to a
        /// scene search.
        /// </summary>
        public static ViewModelManager Instance
        {
            get
            {
                if (instance == null)
                {
                    if (released)
                    {
                        return null;
                    }
                    instance = FindObjectOfType<ViewModelManager>();

                }
                return instance;
            }
        }

        static bool released;
        /// <summary>
        /// The screen and message-box managers are initialized before the view models, because
        /// view-model Initialize calls register state events with them.
        /// </summary>
        private void Awake()
        {
            instance = this;
            released = false;
            ScreenManagerEx.Instance.Initialize();
            MessageBoxManager.Instance.Initalize();
            numberAnimationDic = new Dictionary<string, double>();

            viewModelDictionary = new Dictionary<string, IViewModel>();
            viewModelContainer = new Dictionary<System.Type, IViewModel>();


            // Dictionary.Add throws on a duplicate name, so every ViewModel name here and among
            // the behaviours must be distinct.
            IViewModel vm = new MainMenuViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new RedPointViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new FloorViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new CharacterViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new FreeGoodsViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new DoubleIncomeViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new OfflineIncomeViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new DialogueViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new MapViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new GamePlayController();
            viewModelDictionary.Add(vm.ViewModel, vm);

            vm = new ItemUnlockDetailViewModel();
            viewModelDictionary.Add(vm.ViewModel, vm);

            foreach (var item in behaviourViewModel)
            {
                if (item is IViewModel viewmodel)
                {
                    viewModelDictionary.Add(viewmodel.ViewModel, viewmodel);
                }
            }
            // Runs after all models are collected, so every model becomes a binding source.
            Initialize();
        }

        private void OnDestroy()
        {
            Release();
            instance = null;
            released = true;
        }

        private void Initialize()
        {
            // Each model is added as a source before its own Initialize runs, and the type index
            // is filled in the same pass; two models of one runtime type would throw here.
            foreach (var item in viewModelDictionary)
            {
                BindingManager.Instance.AddSource(item.Value, item.Value.ViewModel);
                item.Value.Initialize();
                viewModelContainer.Add(item.Value.GetType(), item.Value);

            }
            // The missions' first state came before the view models: their red points show now.
            foreach (var mission in GameStateManager.Instance.AchievementMissionDictionary.Values)
            {
                mission.RefreshRedPointState();
            }
        }

        private void Release()
        {
            // Removes the sources and releases the models in dictionary order, then empties both
            // indexes.
            foreach (var item in viewModelDictionary)
            {
                BindingManager.Instance.RemoveSource(item.Value);
                item.Value.Release();
            }
            viewModelContainer.Clear();
            viewModelDictionary.Clear();
        }

        public void RegisterViewModel<T>(T vm) where T : IViewModel
        {
            // The name key comes from typeof(T), while the binding source uses vm.ViewModel;
            // Initialize runs before the model becomes a source, the opposite order to the scene
            // set.
            string key = typeof(T).Name;
            // For example, registering a second instance of a type already registered logs a
            // warning and keeps the first.
            if (viewModelDictionary.ContainsKey(key))
            {
                logger.Warn(key + " already registered");
                return;
            }

            vm.Initialize();

            BindingManager.Instance.AddSource(vm, vm.ViewModel);
            viewModelDictionary.Add(key, vm);
            viewModelContainer.Add(vm.GetType(), vm);
        }

        public void UnegisterViewModel<T>(T vm) where T : IViewModel
        {
            string key = typeof(T).Name;
            if (!viewModelDictionary.ContainsKey(key))
            {
                logger.Warn(key + " not valid");
                return;
            }
            // The passed vm is released, whatever instance is stored under the key.
            vm.Release();

            BindingManager.Instance.RemoveSource(vm);
            viewModelDictionary.Remove(key);

            viewModelContainer.Remove(vm.GetType());
        }

        public T GetViewModel<T>() where T : IViewModel
        {
            Type t = typeof(T);
            // Only an exact runtime-type match is found; a base or interface type returns default,
            // which is null for reference types.
            if (viewModelContainer.TryGetValue(t, out var vm))
            {
                return (T)vm;
            }

            return default(T);
        }

        /// <summary>
        /// Editor context-menu action that rebuilds the list from every root object of the active
        /// scene, including inactive children, keeping only IViewModel implementers.
        /// </summary>
        [ContextMenu("CollectBehaviourViewModel")]
        public void CollectBehaviourViewModel()
        {
            var scene = SceneManager.GetActiveScene();
            var gameObjects = scene.GetRootGameObjects();

            behaviourViewModel = new List<BindableMonoBehaviour>();
            foreach (var gameObject in gameObjects)
            {
                var bindables = gameObject.GetComponentsInChildren<BindableMonoBehaviour>(true);
                foreach (var bindale in bindables)
                {
                    if (bindale is IViewModel iviewModel)
                    {
                        behaviourViewModel.Add(bindale);
                    }
                }
            }
        }

        static readonly ILogger logger = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
