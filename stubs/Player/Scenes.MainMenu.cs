// The Player's "MainMenu" scene: the managers, view models and cameras of the main scene; the
// building itself is the level scene that SceneSwitchController loads over it.
using System;
using System.Collections.Generic;
using Dravetix.DataBinding;
using Dravetix.IdleZombie;
using Dravetix.LocalServer;
using Dravetix.MergeZoo;
using Dravetix.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildMainMenu()
        {
            var eventSystem = Create<EventSystem>("EventSystem");
            ScreenManagerEx.Instance.eventSystem = eventSystem;

            var sceneCamera = Create<Camera>("SceneCamera", c => c.gameObject.tag = "MainCamera");
            sceneCamera.transform.position = new Vector3(4, 6, -30);
            var uiCamera = Create<Camera>("UICamera", c => c.enabled = false);
            var focusCenter = new GameObject("FocusCenter");
            focusCenter.transform.position = new Vector3(4, 3, 0);
            var cameraController = Create<SceneCameraController>("SceneCameraController", c =>
            {
                c.sceneCamera = sceneCamera;
                c.focusCenter = focusCenter.transform;
                c.sizeRange = new Vector2(5, 20);
                c.distanceRange = new Vector2(10, 40);
                c.focusDistance = 30;
                c.freeDistance = true;
                c.graphicRaycaster = new GraphicRaycaster[0];
            });

            var flyManager = Create<UIItemFlyManager>("UIItemFlyManager", c => c.uiCamera = uiCamera);
            var popManager = Create<MergeRewardPopManager>("MergeRewardPopManager", c =>
            {
                c.popPrefab = CreateRewardPop();
                c.content = new GameObject("RewardPops").transform;
                c.mainCamera = sceneCamera;
                c.uiCamera = uiCamera;
            });

            var viewModels = Create<ViewModelManager>("ViewModelManager", c =>
            {
                c.isMainMenu = true;
                c.sceneCamera = sceneCamera.gameObject;
                c.eventSystem = eventSystem.gameObject;
                c.mainMenuAnimator = c.gameObject.AddComponent<Animator>();
                c.behaviourViewModel = new List<BindableMonoBehaviour>();
            });

            Activate(eventSystem.gameObject, sceneCamera.gameObject, uiCamera.gameObject, cameraController.gameObject,
                flyManager.gameObject, popManager.gameObject, CreateAudio(), viewModels.gameObject,
                Create<UpdateMono>("UpdateMono").gameObject,
                Create<TimeService>("TimeService").gameObject,
                Create<ToastController>("ToastController").gameObject,
                Create<SceneSwitchController>("SceneSwitchController").gameObject,
                CreateTools());
            BuildHud();
            BuildTutorial();
            BuildRewards(viewModels);
        }

        /// <summary>
        /// The "+N" that pops over the building when a reward is paid: an icon and a text, gone
        /// after its effect's lifetime.
        /// </summary>
        private static GameObject CreateRewardPop()
        {
            var prefab = GameObject.CreatePrefab("RewardPop");
            prefab.AddComponent<SpecialEffect>();
            new GameObject("Icon").transform.SetParent(prefab.transform);
            prefab.transform.GetChild(0).gameObject.AddComponent<Image>();
            new GameObject("Value").transform.SetParent(prefab.transform);
            prefab.transform.GetChild(1).gameObject.AddComponent<Text>();
            return prefab;
        }

        /// <summary>
        /// GameAudioManager with its background music and a source for each sound effect, named
        /// after its AudioName.
        /// </summary>
        private static GameObject CreateAudio()
        {
            var audio = Create<GameAudioManager>("GameAudioManager", c =>
            {
                var bgm = new GameObject("BGM").AddComponent<AudioSource>();
                bgm.clip = AudioClip.Create("BGM", 44100 * 60, 1, 44100, false);
                bgm.loop = true;
                c.loopBgmArray = new[] { bgm };
                var baseAudio = GameObject.CreatePrefab("BaseAudio");
                baseAudio.AddComponent<AudioSource>();
                c.baseAudioPrefab = baseAudio;
                c.maxSfxVolume = 1;
            });
            foreach (AudioName name in Enum.GetValues(typeof(AudioName)))
            {
                var effect = new GameObject(name.ToString());
                effect.transform.SetParent(audio.transform);
                effect.AddComponent<AudioSource>().clip = AudioClip.Create(name.ToString(), 44100, 1, 44100, false);
            }
            return audio.gameObject;
        }
    }
}
