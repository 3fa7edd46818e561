/*
 * Bindable view model for a single reward entry. The data constructor copies the amount, resolves
 * item data from GameDataSet according to the item type, and picks the fly-animation target type.
 * Collecting a reward goes through CollectRewardEvent, whose listener turns the flag into a Stop
 * or Play action on CollectTrigger. The remaining properties are display settings that raise
 * change notifications when set.
 */
using Dravetix.Data;
using Dravetix.LocalServer;
using Dravetix.Utility;
using ICommand = Dravetix.DataBinding.ICommand;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    using DataBinding;

    public class RewardItemModel : BindableObject
    {
        /// <summary>
        /// When non-empty, this takes precedence over the item data's icon in IconName.
        /// </summary>
        internal string overidedIconName;
        Dravetix.Data.Reward nestData;
        UIItemFlyManager.TargetType targetType;

        private double amount;
        /// <summary>
        /// Not set by the constructors, so it stays 0 unless assigned from within the assembly. It
        /// is shown through ViewExternalAmount.
        /// </summary>
        internal double externalAmount;

        int targetLevel;
        string assetColor;

        string bgIconName;
        string detailIconName;

        Dravetix.Data.IRewardItemData itemData;
        string customDescription;

        string cutomeTag;
        bool gray;

        /// <summary>
        /// Falls back to the resolved item data's icon, and returns null when no item data was
        /// resolved.
        /// </summary>
        public string IconName
        {
            get
            {
                if (!string.IsNullOrEmpty(overidedIconName))
                {
                    return overidedIconName;
                }
                return itemData?.IconName;
            }
        }


        public ItemType ItemType => nestData?.ItemType ?? default(ItemType);
        public string ItemID => nestData?.ItemID;

        public double Amount => amount;
        /// <summary>
        /// The cast truncates toward zero: an amount of 2.9 reads as 2.
        /// </summary>
        public int IntAmount => (int)amount;

        public double ExternalAmount => externalAmount;
        public int ExternalIntAmount => (int)externalAmount;


        public string ViewExternalAmount
        {
            get
            {
                // With ShowInt the value is truncated to an int. Otherwise it is formatted by
                // GoldNumberJsonConverter.
                if(ShowInt)
                {
                    return ExternalIntAmount + "";
                }
                return GoldNumberJsonConverter.ConvertNumberToString(externalAmount, 1000);
            }
        }

        public bool ShowInt { get; set; }

        public Color AssetColor => PlayerCharacter.HexToColor(assetColor);

        public string AmountDesc => ((int)(amount)).ToString();

        /// <summary>
        /// Builds rich text that draws the item icon as an inline quad inside a fully transparent
        /// colour tag, then "+amount". For icon "coin" and amount 25.7 the text ends in "+25". It
        /// needs ItemData to be set.
        /// </summary>
        public string RewardDesc => string.Format("<color=\"#00000000\"><quad name={0} size=60 offsetx=0 offsety=-18 /></color>+{1}", itemData.IconName, AmountDesc);


        public string DetailIconName
        {
            get => detailIconName;
            set => SetProperty(ref detailIconName, value);
        }

        public IRewardItemData ItemData { get => itemData; private set => itemData = value; }
        public Dravetix.Data.Reward NestData => nestData;
        public UIItemFlyManager.TargetType TargetType => targetType;

        /// <summary>
        /// Its listener is added only by the data constructor, so a model built with the
        /// parameterless constructor reacts to nothing.
        /// </summary>
        private BooleanEvent collectRewardEvent = new BooleanEvent();
        public BooleanEvent CollectRewardEvent 
        { 
            get => collectRewardEvent;
            private set => collectRewardEvent = value;
        }

        private PlayableTrigger collectTrigger = new PlayableTrigger();
        public PlayableTrigger CollectTrigger
        {
            get => collectTrigger;
            private set => collectTrigger = value;
        }

        public string CustomDescription
        {
            get => customDescription;
            set => SetProperty(ref customDescription, value);
        }


        public string BgIconName
        {
            get => bgIconName;
            set => SetProperty(ref bgIconName, value);
        }

        public int TargetLevel
        {
            get => targetLevel;
            set => SetProperty(ref targetLevel, value);
        }

        public string CustomTag
        {
            get => cutomeTag;
            set => SetProperty(ref cutomeTag, value);
        }

        public string ItemName => Localization.Instance.Get(ItemData?.Name);

        public bool Gray
        {
            get => gray;
            set => SetProperty(ref gray, value);
        }

        public ICommand ShowDesc { get;set;}

        #region Ctors
        /// <summary>
        /// Leaves nestData and item data null: ItemType reads as its default, and ItemID and
        /// IconName read as null.
        /// </summary>
        public RewardItemModel() { }

        public RewardItemModel(Dravetix.Data.Reward data)
        {
            nestData = data;

          
            // The amount is copied once, so later changes to the Reward data are not reflected
            // here.
            amount = data.Amount;
         
            collectRewardEvent.AddListener(OnGetReward);

            switch (data.ItemType)
            {
                case ItemType.Currency:
                    {
                        var itemData = GameDataSet.Instance.GetCurrencyItemData( data.ItemID);
                        ItemData = itemData;
                        // Every currency other than Gold flies to the Diamond target.
                        if (itemData.CurrencyType == CurrencyType.Gold)
                        {
                            targetType = UIItemFlyManager.TargetType.Gold;
                        }
                        else
                        {
                            targetType = UIItemFlyManager.TargetType.Diamond;
                        }
                    }
                    break;
                case ItemType.Fragment:
                    {
                        var itemData = GameDataSet.Instance.GetFragmentItemData( data.ItemID);
                        ItemData = itemData;
                        targetType = UIItemFlyManager.TargetType.Item;
                    }
                    break;
                case ItemType.Heart:
                    {
                        var itemData = GameDataSet.Instance.GetHeartItemData( data.ItemID);
                        ItemData = itemData;
                        targetType = UIItemFlyManager.TargetType.Heart;
                    }
                    break;
                // Advertisement data is re-wrapped into an AdvertisementRewardItem, and targetType
                // keeps its default. Item types not listed leave ItemData null.
                case ItemType.Advertisement:
                    {
                        var itemData = GameDataSet.Instance.GetAdvertisementItemData(data.ItemID);
                        ItemData = new AdvertisementRewardItem()
                        {
                            Name = itemData.ItemName,
                            IconName = itemData.ItemIcon,
                            Description = itemData.Description
                        };
                    }
                    break;
            }
        }

        #endregion

        #region Functions
        /// <summary>
        /// Overrides the type chosen in the constructor. This is a plain assignment and raises no
        /// change notification.
        /// </summary>
        public void UpdateFlyTargetType(UIItemFlyManager.TargetType type)
        {
            targetType = type;
        }

        /// <summary>
        /// A true flag stops the collect playable, and false plays it.
        /// </summary>
        private void OnGetReward(bool flag)
        {
            if (flag)
            {
                CollectTrigger.Invoke(PlayableAction.Stop);
            }
            else
            {
                CollectTrigger.Invoke(PlayableAction.Play);
            }
        }
        #endregion
    }

}
