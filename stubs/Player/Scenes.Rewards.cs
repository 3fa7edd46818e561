// The Player's reward objects: the ads' and rewards' view models in "MainMenu" and the airdrop
// in the level scene.
using System.Collections.Generic;
using Dravetix.IdleZombie;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The ads' view model, the toasts, the mission red point, and the texts of the reward
        /// boxes and of the dialogue, each shown while its box or screen is open.
        /// </summary>
        private static void BuildRewards(ViewModelManager viewModels)
        {
            var ads = Create<AdvertisementViewModel>("AdvertisementViewModel");
            var rewards = new GameObject("Rewards");
            rewards.SetActive(false);
            rewards.AddComponent<Canvas>();

            var offline = AddView(rewards, ScreenStates.OfflineIncomeMessageBox, false);
            AddBoundText(offline, "OfflineGoldText", "OfflineIncomeViewModel.OfflineGold");
            AddBoundText(offline, "OfflineTimeText", "OfflineIncomeViewModel.OfflineTime");
            var doubleIncome = AddView(rewards, ScreenStates.DoubleIncomeMessageBox, false);
            AddBoundText(doubleIncome, "DoubleIncomeTimeText", "DoubleIncomeViewModel.ShortIncomeTime");
            AddBoundText(doubleIncome, "DoubleIncomeViewsText", "DoubleIncomeViewModel.AdvertisementItem.ViewCountDesc");
            var freeGoods = AddView(rewards, ScreenStates.FreeGoodsMessageBox, false);
            AddBoundText(freeGoods, "AirdropRewardText", "FreeGoodsViewModel.RewardNumber");
            AddBoundText(freeGoods, "AirdropDiamondText", "FreeGoodsViewModel.DiamondCostNum");
            var news = AddView(rewards, ScreenStates.NewsMenu, true);
            AddBoundText(news, "SpeakerText", "DialogueViewModel.CurrentItemModel.CurrentModel.Name");
            AddBoundText(news, "DialogueText", "DialogueViewModel.CurrentItemModel.DialogueContent");

            // The missions' red point: a dot and the number of finished missions.
            var redPoint = new GameObject("MissionRedPoint");
            redPoint.transform.SetParent(rewards.transform);
            var dot = new GameObject("MissionRedPointDot");
            dot.transform.SetParent(redPoint.transform);
            var number = AddText(redPoint, "MissionRedPointNumber", null);
            dot.SetActive(false);
            number.gameObject.SetActive(false);
            var binder = redPoint.AddComponent<RedPointBinder>();
            binder.path = "RedPointViewModel.PointValue";
            binder.acceptRedPoint = new[] { RedPointType.DailyMission, RedPointType.AchievementMission };
            binder.targets = new[] { dot, number.gameObject };
            binder.inverseTargets = new GameObject[0];
            binder.numberText = number;

            BuildToastList(rewards);
            Activate(ads.gameObject, rewards);
        }

        /// <summary>
        /// The toasts' texts, one for each toast shown (three at most).
        /// </summary>
        private static void BuildToastList(GameObject parent)
        {
            CreateList(parent, "ToastList", "ToastController.ItemList", "Toast", "ItemText", 300);
        }

        /// <summary>
        /// A view that shows its content while the message box of that name (or the screen state,
        /// if screen) is open.
        /// </summary>
        private static GameObject AddView(GameObject parent, string name, bool screen)
        {
            var view = new GameObject(name + "View");
            view.transform.SetParent(parent.transform);
            var content = new GameObject(name + "Content");
            content.transform.SetParent(view.transform);
            content.SetActive(false);
            var shown = view.AddComponent<ShownWhileOpen>();
            shown.boxName = name;
            shown.screenState = screen;
            shown.content = content;
            return content;
        }

        private static void AddBoundText(GameObject parent, string name, string path)
        {
            AddText(parent, name, t => t.AddComponent<LocalizeTextBinder>().path = path);
        }

        /// <summary>
        /// The airdrop: gift bags fall around the building, once two floors stand, from the
        /// prefab the spawner holds.
        /// </summary>
        private static void BuildLevelRewards(Dictionary<string, FloorEntity> floors, Door door)
        {
            var spawner = Create<CreateGiftBag>("CreateGiftBag", c =>
            {
                c.mushRoom = CreateGiftBagPrefab();
                c.mushRadius = 1;
                c.centerPoint = CreatePoint("AirdropCenter", c.transform, floors["Floor_Canteen"].position);
                c.minRadius = 8;
                c.maxRadius = 14;
                c.groundcheckHeight = 0.5f;
                c.horizonline = 10;
                c.createTime = 30;
                c.limitNumber = 3;
                c.minFloorCount = 2;
            });
            Activate(spawner.gameObject);
        }

        /// <summary>
        /// A gift bag: its body falls at 2 m/s² (GiftBag's own gravity), its animator lands it, and
        /// its box takes the clicks.
        /// </summary>
        private static GameObject CreateGiftBagPrefab()
        {
            var prefab = GameObject.CreatePrefab("GiftBag");
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<Animator>();
            prefab.AddComponent<BoxCollider>().size = Vector3.one;
            prefab.AddComponent<GiftBag>().dravetix = -2;
            return prefab;
        }

        /// <summary>
        /// Stand-in for a box's (or screen's) view: its content is shown while the box is open.
        /// </summary>
        private class ShownWhileOpen : MonoBehaviour
        {
            public string boxName;
            public bool screenState;
            public GameObject content;

            private void LateUpdate()
            {
                bool open = screenState ? ScreenManagerEx.Instance.GetPeekStateName() == boxName
                    : MessageBoxManager.Instance.MsgboxNameStack.Contains(boxName);
                if (content.activeSelf != open)
                {
                    content.SetActive(open);
                }
            }
        }
    }
}
