/*
 * Drives the character screen and the end-of-level evacuation. Initialize builds the list from
 * BagManager's character models sorted by OrderBy, creates the commands, subscribes to level-load,
 * unlock and level-state events, and registers a per-frame screen-position refresh under the
 * ViewModel key. Release must undo all of these. When Completion reaches TotalCompletion,
 * CheckEvacuate starts a one-time delayed sequence; the startEvacuate flag blocks it from starting
 * again until Level or Round changes.
 */
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using System.Linq;
using System.Collections;
using Dravetix.Service;

namespace Dravetix.IdleZombie
{
    /// <summary>
    /// 保存角色界面的一些属性
    /// </summary>
    public partial class CharacterViewModel : BindableObject, IViewModel
    {
        /// <summary>
        /// This string is also the key used with UpdateMono, so registering and unregistering must
        /// use the same value.
        /// </summary>
        public string ViewModel
        {
            get
            {
                return "CharacterViewModel";
            }
        }

        CharacterItemModel currentModel;
        ObservableList<CharacterItemModel> characterModels;
        /// <summary>
        /// True at start; StartEvacuate clears it and the evacuate news callback sets it back.
        /// </summary>
        bool showMask = true;
        /// <summary>
        /// Guard so that only one DelayEvacuate runs per level and round.
        /// </summary>
        bool startEvacuate = false;

        public ObservableList<CharacterItemModel> CharacterModels
        {
            get
            {
                return characterModels;
            }
        }

        public bool ShowMask
        {
            get
            {
                return showMask;
            }
            set
            {
                SetProperty(ref showMask, value);
            }
        }

        public ICommand CloseCommand { get; private set; }

        public ICommand EvacuateCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }

        public CharacterItemModel CurrentModel
        {
            get
            {
                return currentModel;
            }
            set
            {
                SetProperty(ref currentModel, value);
            }
        }

        public void Initialize()
        {
            LoadData();
            // Before popping the screen, each model's new flag is checked, so characters marked
            // new are reported to the server when the screen closes.
            CloseCommand = new RelayCommand(() =>
            {
                if (characterModels != null && characterModels.Count > 0)
                {
                    foreach (var characterModel in characterModels)
                    {
                        characterModel.CheckNewFlagCommand.Execute();
                    }
                }
                ScreenManagerEx.Instance.PopState();
            });
            EvacuateCommand = new RelayCommand(StartEvacuate);
            ExitCommand = new RelayCommand(Close);
            ClientService.Instance.ReplyLoadLevelEvent += Instance_ReplyLoadLevelEvent;
            ClientService.Instance.ReplyUnlockCharacterEvent += Instance_ReplyUnlockCharacterEvent;
            PlayerCharacter.Instance.PlayerMsg.LevelState.PropertyChanged += LevelState_PropertyChanged;
            // A zero interval makes the screen-position refresh run every LateUpdate.
            UpdateMono.RegisterLateUpdate(ViewModel, UpdateScreenPos, System.TimeSpan.Zero);
        }

        public void Close()
        {
            MessageBoxManager.Instance.CloseCurrentMessagebox(true, MessageBoxResult.Close);
        }

        public void Release()
        {
            ClientService.Instance.ReplyLoadLevelEvent -= Instance_ReplyLoadLevelEvent;
            ClientService.Instance.ReplyUnlockCharacterEvent -= Instance_ReplyUnlockCharacterEvent;
            PlayerCharacter.Instance.PlayerMsg.LevelState.PropertyChanged -= LevelState_PropertyChanged;
            UpdateMono.UnegisterLateUpdate(ViewModel);
        }

        /// <summary>
        /// The list holds the same model objects as BagManager, so the commands attached here stay
        /// on those shared models. Sorting is ascending, so OrderBy values 3, 1, 2 appear as 1, 2,
        /// 3.
        /// </summary>
        private void LoadData()
        {
            characterModels = new ObservableList<CharacterItemModel>();
            foreach (var item in BagManager.Instance.CharacterItemModels)
            {
                item.Value.CheckNewFlagCommand = new RelayCommand(() => { CheckNewFlag(item.Value); });
                item.Value.RefreshRedPoint();
                characterModels.Add(item.Value);
            }
            characterModels.Sort((a, b) => { return a.NestData.OrderBy.CompareTo(b.NestData.OrderBy); });
        }

        private void UpdateScreenPos()
        {
            foreach (var kvPair in BagManager.Instance.CharacterItemModels)
            {
                kvPair.Value.RefreshScreenPos();
            }
        }

        /// <summary>
        /// Acts only on success while the main menu is on top and no message box is open. The
        /// unlocked itemID must be in the list, because FirstOrDefault returns null otherwise.
        /// </summary>
        private void Instance_ReplyUnlockCharacterEvent(InventoryResult result, string itemID)
        {
            if (result != InventoryResult.Success)
                return;
            if (ScreenManagerEx.Instance.GetPeekStateName() != ScreenStates.MainMenu) return;
            if (!string.IsNullOrEmpty(MessageBoxManager.Instance.CurrentOpenMSG))
                return;
            CurrentModel = characterModels.FirstOrDefault(x => x.NestData.ItemID == itemID);
            if (CurrentModel.NestData.UseMsgBox)
                MessageBoxManager.Instance.Open(ScreenStates.NewMemberMessageBox, ScreenStates.DummyMsgboxArgs);
        }

        /// <summary>
        /// Sends the server request only while the model's NewFlag is set.
        /// </summary>
        private void CheckNewFlag(CharacterItemModel itemModel)
        {
            if (!itemModel.NewFlag)
                return;
            //更新数据
            ClientService.Instance.ServerService.CheckNewCharacter(itemModel.NestData.ItemID);
        }

        /// <summary>
        /// Hides the mask and the canvas while the helicopter animation plays; EvacuateSuccess is
        /// its completion callback.
        /// </summary>
        private void StartEvacuate()
        {
            AnalyticsManager.Instance.SendEvent(new melravan_game_Complete() { name = "1" });
            ShowMask = false;
            CharacterEntityController.Instance.StartEvacuate = true;
            HelicopterController_Anim.Instance.StartEvacuate(null, EvacuateSuccess);
            ScreenManagerEx.Instance.SetCanvasActive(false);
        }

        private void LevelState_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "Completion")
            {
                CheckEvacuate();
            }
            // A new level or round clears the guard so the next full completion can start
            // evacuation again.
            if (propertyName == "Level" || propertyName == "Round")
            {
                startEvacuate = false;
            }
        }

        public void CheckEvacuate()
        {
            if (startEvacuate)
            {
                return;
            }
            if (ScreenManagerEx.Instance.GetPeekStateName() != ScreenStates.MainMenu) return;
            if (!string.IsNullOrEmpty(MessageBoxManager.Instance.CurrentOpenMSG)) return;
            // The flag is set before the coroutine starts, so further Completion changes in the
            // meantime return at the first check.
            if (PlayerCharacter.Instance.PlayerMsg.LevelState.Completion >= PlayerCharacter.Instance.PlayerMsg.LevelState.TotalCompletion)
            {
                startEvacuate = true;
                TimeService.Instance.StartCoroutine(DelayEvacuate());
            }
        }

        /// <summary>
        /// The wait counts only frames with the main menu on top and no message box open. A box
        /// left open for 3 s partway through stretches the wait to about 4 s.
        /// </summary>
        IEnumerator DelayEvacuate()
        {
            yield return null;
            //等待1秒 并确保处于主界面且没有打开的消息框
            var duration = 1f;
            while (duration > 0)
            {
                yield return null;
                if (ScreenManagerEx.Instance.GetPeekStateName() != ScreenStates.MainMenu) continue;
                if (!string.IsNullOrEmpty(MessageBoxManager.Instance.CurrentOpenMSG)) continue;
                duration -= UnityEngine.Time.deltaTime;
            }
            var dialogueVM = ViewModelManager.Instance.GetViewModel<DialogueViewModel>();
            dialogueVM.OpenNewsMenu("Evacuate_1",
                () =>
                {
                    ShowMask = true;
                    MessageBoxManager.Instance.Open(ScreenStates.EvacuateMessageBox, ScreenStates.DummyMsgboxArgs);
                },null);
            //停止角色新的移动
            CharacterEntityController.Instance.PrepareEvacuate();
            CreateEnemy.Instance.ReleaseAllZombies();
        }

        /// <summary>
        /// Pushes the map screen and hides its close button until the scene load callback restores
        /// it. A level and round with no data are ignored.
        /// </summary>
        private void Instance_ReplyLoadLevelEvent(LevelResult result, int level, int round)
        {
            if (result != LevelResult.Success) return;
            var detail = GameDataSet.Instance.GetLevelData(level, round);
            if (detail == null)
            {
                return;
            }
            var mpVM = ViewModelManager.Instance.GetViewModel<MapViewModel>();
            ScreenManagerEx.Instance.PushState(ScreenStates.MapMenu);
            mpVM.ShowCloseBtn = false;
            SceneSwitchController.Instance.LoadLevel(detail.LevelSceneName, () =>
            {
                mpVM.ShowCloseBtn = true;
            },false);
            AnalyticsManager.Instance.SendEvent(new melravan_game_Complete() { name = "3" });
        }
    }
}
