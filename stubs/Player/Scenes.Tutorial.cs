// The Player's tutorial objects: the tutorial's panels with its stage tables (Resources/Tutorial),
// and the scene's tutorial scripts on the objects each stage points at.
using System;
using Dravetix;
using Dravetix.Data;
using Dravetix.IdleZombie;
using IdleZombie.Tutorial;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The stage tables in the order of the manager's list, each a file under Resources/Tutorial/.</summary>
        private static readonly string[] TutorialTables = { "FirstFloor", "SurvivorMenu", "Survivors", "CharacterAdd" };

        private static readonly JsonSerializerSettings TutorialJson = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter(), new StageConverter() },
        };

        /// <summary>
        /// TutorialManager on the tutorial's overlay (which takes the taps), with the circle mask,
        /// the hand, the input mask and the content panel, whose button moves the intro text on.
        /// </summary>
        private static TutorialManager CreateTutorialManager()
        {
            return Create<TutorialManager>("TutorialManager", c =>
            {
                c.tutorialConfigTables = Array.ConvertAll(TutorialTables, LoadTutorialTable);
                c.canvas = c.gameObject.AddComponent<Canvas>();
                c.gameObject.AddComponent<TutorialMaskImage>();
                c.circleMask = CreateChild("CircleMask", c.transform, false);
                c.circleMask.AddComponent<Image>();
                c.circleMaterial = new Material();
                c.rectMaterial = new Material();
                c.hand = CreateChild("TutorialHand", c.transform, false);
                c.hand.AddComponent<TapAtHand>();
                c.inputMask = CreateChild("InputMask", c.transform, false);
                var content = CreateChild("TutorialContent", c.transform, false, typeof(RectTransform));
                c.contentPanel = content.AddComponent<Animator>();
                c.layout = content.GetComponent<RectTransform>();
                content.AddComponent<Button>().onClick.AddListener(c.OnClick);
                c.contentText = AddText(content, "TutorialContentText", null);
            });
        }

        /// <summary>
        /// A stage table asset, its fields as the file holds them.
        /// </summary>
        private static TutorialStageTable LoadTutorialTable(string name)
        {
            var table = ScriptableObject.CreateInstance<TutorialStageTable>();
            table.name = name;
            JsonConvert.PopulateObject(Resources.Load<TextAsset>("Tutorial/" + name).text, table, TutorialJson);
            return table;
        }

        private static void BuildTutorial()
        {
            Activate(Create<IntroTutorialRegister>("FirstFloorTutorial", c =>
            {
                c.stage = (ulong)ConditionTutorialStage.FloorFullState;
                c.guideStepType = GuideStepType.Intro;
            }).gameObject);
            Activate(CreateSurvivorMenuUnlock(), CreateIntroScene());

            SceneManager.sceneLoaded -= AddLevelTutorial;
            SceneManager.sceneLoaded += AddLevelTutorial;
        }

        /// <summary>
        /// The survivors menu's button, hidden (its lock shown) until the first collect unlocks it;
        /// its unlock step slides it in and points at it.
        /// </summary>
        private static GameObject CreateSurvivorMenuUnlock()
        {
            var root = CreateChild("SurvivorMenuUnlock", null, false, typeof(RectTransform));
            var button = CreateChild("SurvivorMenuButton", root.transform, true).AddComponent<ContinuousButton>();
            button.path = "MainMenuViewModel.CharacterMenuCommand";
            button.holdMaxTime = 0.5f;
            button.continuousRange = new Vector2(0.3f, 0.1f);
            button.speedLerpTime = 1;
            var binder = root.AddComponent<SystemUnlockTutorialBinder>();
            binder.stage = (ulong)ConditionTutorialStage.row_4;
            binder.stepType = GuideStepType.SurvivorMenu;
            binder.unlockTarget = button.gameObject;
            binder.animationRoot = root.GetComponent<RectTransform>();
            binder.unlockDuration = 0.5f;
            binder.anchorPos = new[] { new Vector2(-200, 0), Vector2.zero };
            binder.posCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            binder.focusTarget = button.transform;
            binder.continuousButton = button;
            binder.maskSizeMax = new Vector3(300, 300, 0);
            binder.maskSizeMin = new Vector3(150, 150, 0);
            binder.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            binder.maskFadeDuration = 0.3f;
            binder.rectRadius = 20;
            var unlocker = root.AddComponent<SystemUnlocker>();
            unlocker.unlockMission = 1002;
            unlocker.inverse = true;
            unlocker.contents = new[] { CreateChild("SurvivorMenuLock", root.transform, true).transform };
            return root;
        }

        /// <summary>
        /// The survivors stage's cut-scene: the timeline whose camera target the dialogue follows,
        /// the character-add stage's scripts it shows at its end, and the camera's fly-over.
        /// </summary>
        private static GameObject CreateIntroScene()
        {
            var root = new GameObject("IntroScene");
            root.SetActive(false);
            var prefab = GameObject.CreatePrefab("BodyTimeline");
            prefab.AddComponent<PlayableDirector>();
            var follow = CreateChild("CameraFollow", prefab.transform, true);
            follow.AddComponent<CameraFollowTarget>();
            follow.transform.position = new Vector3(4, 4, -12);
            var timeline = root.AddComponent<TutorialTimeline>();
            timeline.timelinePrefab = prefab;
            timeline.duration = 3;
            timeline.disableObjects = new[] { CreateSurvivorArrival(root.transform) };
            var binder = root.AddComponent<TutorialAnimationIntroBinder>();
            binder.step = GuideStepType.IntroScene;
            binder.stage = (ulong)ConditionTutorialStage.Tutorial_Body;
            binder.duration = 2;
            binder.cameraAnimator = root.AddComponent<Animator>();
            return root;
        }

        /// <summary>
        /// The character-add stage's scripts, hidden until the cut-scene's end shows them: the
        /// stranger Anna, created outside at once, a standing zombie by her, and the lead-in
        /// on her spot, whose tap walks her to the door and in.
        /// </summary>
        private static GameObject CreateSurvivorArrival(Transform parent)
        {
            var stage = (ulong)ConditionTutorialStage.Tutorial_CharacterAdd;
            var root = CreateChild("SurvivorArrival", parent, false);
            var survivor = CreateChild("TutorialSurvivor", root.transform, true).AddComponent<TutorialCreateCharacter>();
            survivor.transform.position = new Vector3(-1, 0, -14);
            survivor.stage = stage;
            survivor.step = GuideStepType.SurvivorAppear;
            survivor.itemID = "Survivor_Anna";
            var zombie = CreateChild("TutorialZombie", root.transform, true).AddComponent<TutorialCreateZombie>();
            zombie.transform.position = new Vector3(2, 0, -16);
            zombie.stage = stage;
            zombie.step = GuideStepType.ZombieAppear;
            zombie.prefab = CreateZombie("StandingZombie", CreateEffect("Blood", 3), false, false);
            var leadIn = CreateChild("LeadInTutorial", root.transform, true);
            var item = leadIn.AddComponent<SceneClickHandlerTutorialItem>();
            item.stage = stage;
            item.stepType = GuideStepType.LeadIn;
            item.focusPoint = survivor.transform;
            item.useMask = true;
            item.size = new Vector2(300, 300);
            item.rectRadius = 20;
            item.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            item.maskFadeDuration = 0.3f;
            leadIn.AddComponent<TutorialLeadIn>().createCharacter = survivor;
            return root;
        }

        /// <summary>
        /// The level's tutorial items: the canteen to build, and its collect once the canteen's
        /// props show at level 1. And the character-add stage's scripts while the survivors' stage
        /// is complete and that one is not: its cut-scene, which shows them at its end, is skipped
        /// once its stage is saved, as after a restart past the survivors' hint.
        /// </summary>
        private static void AddLevelTutorial(Scene scene, LoadSceneMode mode)
        {
            var tutorial = TutorialManager.Instance;
            if (mode == LoadSceneMode.Additive && tutorial.CheckConditionStageStateComplete(ConditionTutorialStage.Tutorial_Body)
                && !tutorial.CheckConditionStageStateComplete(ConditionTutorialStage.Tutorial_CharacterAdd))
            {
                UnityEngine.Object.FindObjectOfType<TutorialTimeline>().disableObjects[0].SetActive(true);
            }
            var canteen = GameObject.Find("Floor_Canteen")?.GetComponent<FloorEntity>();
            var props = canteen?.GetComponent<BuildingActiveBinder>();
            if (props == null)
            {
                return;
            }
            CreateFloorTutorial<TutorialBaseFloor>("CanteenBuildTutorial", canteen.transform, canteen, GuideStepType.BaseFloor).floorEntity = canteen;
            CreateFloorTutorial<TutorialCollect>("CanteenCollectTutorial", props.gameObjects[0].transform, canteen, GuideStepType.Collect).floorEntity = canteen;
        }

        /// <summary>
        /// A step of the first floor's stage on a floor: the mask shrinks onto the floor, and a tap
        /// there goes to the trigger T.
        /// </summary>
        private static T CreateFloorTutorial<T>(string name, Transform parent, FloorEntity floor, GuideStepType step) where T : Component
        {
            var go = CreateChild(name, parent, false);
            var item = go.AddComponent<SceneClickHandlerTutorialItem>();
            item.stage = (ulong)ConditionTutorialStage.FloorFullState;
            item.stepType = step;
            item.focusPoint = floor.transform;
            item.useMask = true;
            item.size = new Vector2(300, 300);
            item.rectRadius = 20;
            item.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            item.maskFadeDuration = 0.3f;
            var trigger = go.AddComponent<T>();
            go.SetActive(true);
            return trigger;
        }

        private static GameObject CreateChild(string name, Transform parent, bool active, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.SetActive(active);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Stand-in for a tap where the tutorial's hand points: the overlay (TutorialManager) takes
        /// it at the hand's place on the screen.
        /// </summary>
        private class TapAtHand : MonoBehaviour, IPointerClickHandler
        {
            public void OnPointerClick(PointerEventData eventData)
            {
                var manager = TutorialManager.Instance;
                eventData.position = manager.TutorialCamera.WorldToScreenPoint(transform.position);
                manager.OnPointerClick(eventData);
            }
        }

        /// <summary>
        /// Reads a stage (a ulong of ConditionTutorialStage bits) from its name or its number.
        /// </summary>
        private class StageConverter : JsonConverter<ulong>
        {
            public override ulong ReadJson(JsonReader reader, Type objectType, ulong existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                return reader.Value is string name ? (ulong)Enum.Parse<ConditionTutorialStage>(name) : Convert.ToUInt64(reader.Value);
            }

            public override void WriteJson(JsonWriter writer, ulong value, JsonSerializer serializer)
            {
                writer.WriteValue(value);
            }
        }
    }
}
