/*
 * Exposes the player's data as a bindable singleton registered with BindingManager under
 * BindingName. CreateInstance builds a PlayerMessage, subscribes to it and to its heart, payment
 * and level sub-states, and hooks ClientService's push event. Each pushed buffer is deserialized
 * into that message, and its change events are relayed as property notifications along with the
 * derived view properties. While player data is locked, rises in gold, diamond and heart are held
 * back until unlocking notifies every property. Reserved advance gold is subtracted from the Gold
 * shown. Static helpers build reward strings, currency symbols and icon names, colors and ID
 * lists.
 */
namespace Dravetix.IdleZombie
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;
    using Dravetix.Data;
    using Dravetix.Utility;
    using Dravetix.LocalServer;
    using Dravetix.DataBinding;
    using Dravetix.GameEvent;
    using Lidgren.Network;

    public class PlayerCharacter : BindableObject
    {
        public const string BindingName = "PlayerInfo";

        /// <summary>
        /// When true, values that rise above the last notified ones are not passed on to bindings.
        /// </summary>
        private bool lockPlayerData = false;

        /// <summary>
        /// Last gold, diamond and heart values that were notified; compared with incoming values
        /// while locked.
        /// </summary>
        private double localGold;
        private long localDiamond;
        private long localHeart;

        private bool isInitPlayerMsg;
        private PlayerMessage playerMsg;

        private PlayableTrigger goldTrigger = new PlayableTrigger();
        public PlayableTrigger GoldTrigger
        {
            get { return goldTrigger; }
            set { SetProperty(ref goldTrigger, value); }
        }

        public Action OnGoldChanged;
        public string PlayerName
        {
            get
            {
                // When UserID equals Username, the name is prefixed with a fixed label.
                return playerMsg.UserID == playerMsg.Username ? "游客" + playerMsg.Username : playerMsg.Username;
                
            }
        }

        public string PlayerIcon
        {
            get
            {
                // An empty icon is reported as null, the same as a missing one.
                if(string.IsNullOrEmpty(playerMsg.UserIcon))
                    return null;
                return playerMsg.UserIcon;
            }
        }

        /// <summary>
        /// Example: server gold 1000 with 300 reserved through RegisterAdvance reads as 700.
        /// </summary>
        public long Gold => playerMsg.Gold - AdvanceGold;

        public long AdvanceGold { get; private set; }

        public string ViewGold
        {
            get
            {
                // Formats Gold, so reserved gold is not shown as spendable.
                return GoldNumberJsonConverter.ConvertNumberToString(Gold, 100000d);
            }
        }

        public long Diamond
        {
            get { return playerMsg.Diamond; }
        }

        public string ViewDiamond
        {
            get
            {
                // Up to 9999 diamonds are shown as plain digits; 10000 and above go through the
                // converter with 1000d as its second argument.
                if (playerMsg.Diamond <= 9999L)
                    return playerMsg.Diamond.ToString();
                else
                    return GoldNumberJsonConverter.ConvertNumberToString(playerMsg.Diamond, 1000d);
            }
        }

        public int HeartAmount => playerMsg.HeartState.Amount;

        /// <summary>
        /// Reads as amount over capacity, e.g. 3/5.
        /// </summary>
        public string ViewHeart => $"{HeartAmount}/{playerMsg.HeartState.Capacity}";

        public float BuildingComletion => playerMsg.LevelState.Completion / playerMsg.LevelState.TotalCompletion;
        /// <summary>
        /// P0 gives a whole percentage, so 0.456 shows as about 46 percent, with the sign placed by
        /// the current culture.
        /// </summary>
        public string CompletionDesc => string.Format($"{BuildingComletion:P0}");

        public PlayerMessage PlayerMsg => playerMsg;
        public ICommand BattlePath { get; set; }
        public ICommand OpenGMCommand { get; set; }

        public bool LockPlayerData
        {
            get { return lockPlayerData; }
        }

        #region Instance
        /// <summary>
        /// Private, so Instance is the only way to obtain the object.
        /// </summary>
        PlayerCharacter()
        {
        }
        public static PlayerCharacter Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// Cached in CreateInstance and cleared in ClearInstance; the push handler is hooked and
        /// unhooked through it.
        /// </summary>
        ClientService clientService;        
        /// <summary>
        /// Subscriptions are made before RegisterClientService, so the first pushed buffer already
        /// produces notifications. BattlePath opens a message box, and OpenGMCommand queues a
        /// GMToolsetEvent.
        /// </summary>
        public void CreateInstance()
        {
            clientService = ClientService.Instance;
            playerMsg = new PlayerMessage();
            BindingManager.Instance.AddSource(this, PlayerCharacter.BindingName);
            playerMsg.PropertyChanged += OnPlayerMsgPropertyChanged;
            playerMsg.HeartState.PropertyChanged += HeartState_PropertyChanged;
            playerMsg.PaymentState.PropertyChanged += PaymentState_PropertyChanged;
            playerMsg.LevelState.PropertyChanged += LevelState_PropertyChanged;

            RegisterClientService();

            BattlePath = new RelayCommand(
                () =>
                {
                    MessageBoxManager.Instance.Open(ScreenStates.BattlePathMessageBox, ScreenStates.DummyMsgboxArgs);
                });

            OpenGMCommand = new RelayCommand(() =>
                {
                    var ev = new GMToolsetEvent();
                    EventManager.Instance.QueueEvent(ev);
                });
        }

        public void ClearInstance()
        {
            // The lock is reset so a new session starts unlocked.
            lockPlayerData = false;
            playerMsg.PropertyChanged -= OnPlayerMsgPropertyChanged;
            playerMsg.HeartState.PropertyChanged -= HeartState_PropertyChanged;
            playerMsg.PaymentState.PropertyChanged -= PaymentState_PropertyChanged;
            playerMsg.LevelState.PropertyChanged -= LevelState_PropertyChanged;
            UnregisterClientService();
            BindingManager.Instance.RemoveSource(this);
            clientService = null;
        }

        /// <summary>
        /// Does nothing if the flag already has this value. Unlocking notifies every property so
        /// held-back rises appear.
        /// </summary>
        public void LockPlayerMessage(bool flag)
        {
            if (LockPlayerData == flag)
                return;
            lockPlayerData = flag;
            if (flag == false)
            {
                NotifyAllPropertiesChanged();
            }
        }
        void RegisterClientService()
        {
            if (clientService == null)
            {
                Debug.LogError("ClientService is null.");
                return;
            }
            clientService.PushPlayerDataEvent += OnPushPlayerDataEvent;
        }

        void UnregisterClientService()
        {
            if (clientService == null)
            {
                Debug.LogError("ClientService is null.");
                return;
            }
            clientService.PushPlayerDataEvent -= OnPushPlayerDataEvent;
        }

        void OnPushPlayerDataEvent(NetBuffer buffer)
        {
            playerMsg.Deserialize(buffer);
            // Marks that at least one push has been received.
            this.isInitPlayerMsg = true;
        }

        void OnPlayerMsgPropertyChanged(object obj, string property)
        {
            if (lockPlayerData)
            {
                // Locked example: with localGold 500, an incoming 800 returns without caching or
                // notifying, so 500 stays shown; an incoming 400 or 500 passes through. Other
                // properties are never held back.
                switch (property)
                {
                    case "Gold":
                    case "Diamond":
                        if (property == "Gold" && this.localGold < playerMsg.Gold)
                            return;
                        else if (property == "Diamond" && this.localDiamond < playerMsg.Diamond)
                            return;
                    break;
                    default:
                    break;
                }
            }

            // Only the named value is cached, so a held-back rise of the other stays held back.
            if (property == "Diamond")
                this.localDiamond = playerMsg.Diamond;
            if (property == "Gold")
                this.localGold = playerMsg.Gold;

            NotifyPropertyChanged(property);

            // Gold changes also refresh ViewGold and invoke OnGoldChanged; diamond changes refresh
            // ViewDiamond.
            switch (property)
            {
                case "Gold":
                    NotifyPropertyChanged("ViewGold");
                    this.GoldChangeFunc();
                    break;
                case "Diamond":
                    NotifyPropertyChanged("ViewDiamond");
                    break;
                default:
                    break;
            }
        }

        private void HeartState_PropertyChanged(object arg1, string arg2)
        {
            if (arg2 == "Amount")
            {
                // Heart uses the same hold-back rule as gold and diamond; capacity changes are
                // never held back.
                if(lockPlayerData && localHeart < playerMsg.HeartState.Amount)
                    return;
                localHeart = playerMsg.HeartState.Amount;
                NotifyPropertyChanged("HeartAmount");
                NotifyPropertyChanged("ViewHeart");
            }
            else if (arg2 == "Capacity")
            {
                NotifyPropertyChanged("ViewHeart");
            }
        }

        private void PaymentState_PropertyChanged(object arg1, string arg2)
        {
        }

        private void LevelState_PropertyChanged(object arg1, string arg2)
        {
            if(arg2 == "Completion")
            {
                NotifyPropertyChanged("BuildingComletion");
                NotifyPropertyChanged("CompletionDesc");
            }

            // On reaching six or more floors, creates the Catherine NPC through the first
            // CreateSaveNPC found in the scene. This is skipped if BagManager has no Catherine
            // model or its state is already Unlocked or beyond.
            if (arg2 == "FloorCount" && playerMsg.LevelState.FloorCount >= 6)
            {
                CharacterItemModel model;
                if (!BagManager.Instance.CharacterItemModels.TryGetValue("Catherine", out model))
                {
                    return;
                }
                if (model.State >= CharacterState.Unlocked)
                {
                    return;
                }

                CreateSaveNPC createSaveNPC = GameObject.FindObjectOfType<CreateSaveNPC>();
                if (createSaveNPC != null)
                {
                    createSaveNPC.CreateNPC("Catherine");
                }
            }
        }

        #endregion
        #region Advance

        /// <summary>
        /// Reserves gold by raising AdvanceGold, which lowers Gold without a server change.
        /// UnregisterAdvance must be called with the same amount to give it back.
        /// </summary>
        public void RegisterAdvance(long gold)
        {
            AdvanceGold += gold;
            NotifyPropertyChanged("ViewGold");
            NotifyPropertyChanged("Gold");
            GoldChangeFunc();
        }
        public void UnregisterAdvance(long gold)
        {
            AdvanceGold -= gold;
            NotifyPropertyChanged("ViewGold");
            NotifyPropertyChanged("Gold");
            GoldChangeFunc();
        }

        private void GoldChangeFunc()
        {
            if (OnGoldChanged != null)
                OnGoldChanged();
        }
        #endregion
        #region Nested

        class Nested
        {
            internal static readonly PlayerCharacter instance;
            static Nested() 
            {
                instance = new PlayerCharacter();
            }
        }
        #endregion

        #region ConverRewardString
        /// <summary>
        /// Only Currency rewards produce text. The format receives the icon name, the icon size and
        /// currency.Amount times reward.Amount, e.g. 10 times 3 gives 30. Every other type yields
        /// an empty string. A null format falls back to the localized reward format.
        /// </summary>
        public static string ConverRewardString(IAmountItemData reward, string format = null, int iconSize = 50)
        {
            if (reward == null)
                return "";
            if (format == null)
                format = global::Localization.Instance.Get(LocalizationConstants.RewardIconDecraceFormat);
            ItemType type = reward.ItemType;
            switch (type)
            {
                case ItemType.Currency:
                    {
                        CurrencyItemData currency = GameDataSet.Instance.GetCurrencyItemData(reward.ItemID);
                        string text = string.Format(format, currency.IconName, iconSize, currency.Amount * reward.Amount);
                        return text;
                    }
                case ItemType.Displayable:
                case ItemType.Hero:
                default:
                    return "";
            }
        }

        /// <summary>
        /// Concatenates each reward's string with no separator; null or empty input gives an empty
        /// string.
        /// </summary>
        public static string ConverRewardString(IList<IAmountItemData> rewards, string format = null, int iconSize = 50)
        {
            if (rewards == null || rewards.Count == 0)
                return "";
            StringBuilder stringBuilder = new StringBuilder();

            if(rewards != null)
            {
                foreach (var item in rewards)
                {
                    stringBuilder.Append(ConverRewardString(item, format, iconSize));
                }
            }    
            var result = stringBuilder.ToString();
            stringBuilder = null;
            return result;
        }

        #endregion
        public static string GetLocalizedCurrencySymbol()
        {
            // Language.ZH gives the fullwidth ￥ sign, every other language the dollar sign.
            return global::Localization.Instance.Language == Language.ZH ? "￥" : "$";
        }

        public static string CurrencyIconName(CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.Gold:
                    return "ICON_ZJM_JinBi";
                case CurrencyType.Diamond:
                    return "ICON_ZJM_ZuanShi";
                case CurrencyType.Heart:
                    return "Icon_hun";
                default:
                    // Any other currency type falls back to this icon name.
                    return "Icon_jinbi";
            }
       }

        public static Color HexToColor(string hex)
        {
            // Null, empty or unparsable input yields white.
            if (string.IsNullOrEmpty(hex))
                return Color.white;
            Color color;
            if (!ColorUtility.TryParseHtmlString(hex, out color))
                return Color.white;
            else
                return color;
        }

        public static void SplitLong(string combineLong, out List<long> splitLong)
        {
            if(string.IsNullOrEmpty(combineLong))
            {
                splitLong = new List<long>();
                return;
            }
            // Splits on underscores and parses each piece with long.Parse, so "3_15_7" gives 3,
            // 15, 7. A piece that is empty or not a number, as in "3__7", throws FormatException.
            splitLong = combineLong.Split('_').ToList().ConvertAll((string a) =>
            {
                return long.Parse(a);
            });
        }
    }
}
