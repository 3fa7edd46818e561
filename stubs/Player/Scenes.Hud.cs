// The Player's HUD in "MainMenu": the plainest texts and binders that show the view models, the
// settings box's view model and the language list.
using Dravetix.DataBinding;
using Dravetix.IdleZombie;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildHud()
        {
            var hud = new GameObject("HUD");
            hud.SetActive(false);
            hud.AddComponent<Canvas>();
            AddText(hud, "GoldText", t => t.AddComponent<LocalizeTextBinder>().path = "PlayerInfo.ViewGold");
            AddText(hud, "DiamondText", t => t.AddComponent<LocalizeTextBinder>().path = "PlayerInfo.ViewDiamond");
            AddText(hud, "FloorDescriptionText", t => t.AddComponent<LocalizeTextBinder>().path = "FloorViewModel.CurrentModel.Description");
            AddText(hud, "CompletionText", t =>
            {
                var binder = t.AddComponent<LocalizeTextBinder>();
                binder.path = "PlayerInfo.CompletionDesc";
                binder.formatKey = "HUD_Completion";
            });
            AddText(hud, "LoadingText", t =>
            {
                var loop = t.AddComponent<TextLoop>();
                loop.key = "HUD_Loading";
                loop.interval = 0.5f;
                loop.loopSuffixs = new[] { "", ".", "..", "..." };
            });

            var redPoint = new GameObject("BuildRedPoint");
            redPoint.transform.SetParent(hud.transform);
            var dot = new GameObject("BuildRedPointDot");
            dot.transform.SetParent(redPoint.transform);
            var number = AddText(redPoint, "BuildRedPointNumber", null);
            dot.SetActive(false);
            number.gameObject.SetActive(false);
            var binder = redPoint.AddComponent<RedPointBinder>();
            binder.path = "RedPointViewModel.PointValue";
            binder.acceptRedPoint = new[] { RedPointType.BuildFloor };
            binder.targets = new[] { dot, number.gameObject };
            binder.inverseTargets = new GameObject[0];
            binder.numberText = number;

            BuildSurvivorList(hud);

            var settings = Create<GameSettingViewModel>("GameSettingViewModel");
            AddText(settings.gameObject, "LanguageText", t => t.AddComponent<LocalizeTextBinder>().path = "GameSettingViewModel.LanguageName");
            var languages = Create<LanguageController>("LanguageController", c => c.languages = new[] { Language.English, Language.ZH });
            Activate(hud, languages.gameObject, settings.gameObject);
        }

        /// <summary>
        /// The survivors' names in a list two items high, with buttons that move its focus.
        /// </summary>
        private static void BuildSurvivorList(GameObject hud)
        {
            var binder = CreateList(hud, "SurvivorList", "CharacterViewModel.CharacterModels", "SurvivorItem", "Name", 150);
            var prev = new GameObject("SurvivorPrevButton").AddComponent<Button>();
            prev.transform.SetParent(binder.transform);
            var next = new GameObject("SurvivorNextButton").AddComponent<Button>();
            next.transform.SetParent(binder.transform);
            binder.prevBtn = prev;
            binder.nextBtn = next;
        }

        /// <summary>
        /// A list of texts 100 high in a viewport of that height, bound to the list at path: an
        /// item's text shows its itemPath.
        /// </summary>
        private static CustomDynamicBinder CreateList(GameObject parent, string name, string path, string itemName, string itemPath, float height)
        {
            var list = new GameObject(name, typeof(RectTransform));
            list.transform.SetParent(parent.transform);
            var viewport = new GameObject("Viewport", typeof(RectTransform)).GetComponent<RectTransform>();
            viewport.SetParent(list.transform);
            viewport.sizeDelta = new Vector2(300, height);
            var content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            content.SetParent(viewport);
            var scrollRect = list.AddComponent<ScrollRect>();
            scrollRect.viewport = viewport;
            scrollRect.content = content;

            var item = GameObject.CreatePrefab(itemName);
            item.AddComponent<RectTransform>();
            item.AddComponent<DataContext>();
            item.AddComponent<Text>();
            item.AddComponent<LocalizeTextBinder>().path = itemPath;

            var binder = list.AddComponent<CustomDynamicBinder>();
            binder.path = path;
            binder.focusPath = string.Empty;
            binder.itemPrefab = item;
            binder.itemSize = 100;
            return binder;
        }

        /// <summary>
        /// A Text on a new child of parent, with what init adds to it.
        /// </summary>
        private static Text AddText(GameObject parent, string name, System.Action<GameObject> init)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            var text = go.AddComponent<Text>();
            init?.Invoke(go);
            return text;
        }
    }
}
