/*
 * Runs the airdrop reward box. When the box opens it loads the drop entry for the player's current
 * level and round, and its properties derive the diamond price and the reward from that entry and
 * the player's floors. Both claim commands send a claim request to the server, in free or diamond
 * mode, and close the box at once. The server's reply later either plays the fly effect and sends
 * an analytics event on success, or shows a localized toast for the failures it checks.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using Dravetix.Service;
using System;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class FreeGoodsViewModel : BindableObject, IViewModel
    {
		public string ViewModel { get => "FreeGoodsViewModel"; }

		private AirDropItemData currentDropData;
		private FloorData currentFloorData;

		public int DiamondCostNum{ get => currentDropData?.DiamondCost ?? 0; }

		public int RewardNumber
		{
			get
			{ 
				// Starts at 1, multiplies in each non-platform floor's airdrop scale at that
				// floor's level, then scales RewardCount by the product. Example: scales 1.5 and 2
				// with RewardCount 10 give 30, and a single scale of 1.25 gives 12. With no such
				// floors the reward equals RewardCount.
				float calculatedCoin = 1;
				foreach (var item in BagManager.Instance.FloorItemModels)
				{
					if (item.Value.FloorType == FloorType.Platform) continue;
					FloorData nestData = item.Value.NestData;
					int level = item.Value.Level;
					calculatedCoin *= nestData.AirdropScale.GetValue(level);
				}
				// Reads 0 until a drop entry has been loaded when the box opens; the product is
				// truncated toward zero.
				return (int)(calculatedCoin * (currentDropData?.RewardCount ?? 0));
			}
		}

		public ICommand CloseCommand { get; private set; }
		public ICommand FreeGetCommand { get; private set; }
		public ICommand CostDiamondCommand { get; private set; }

		BooleanEvent flyEvent = new BooleanEvent();
		public BooleanEvent FlyEvent
		{
			get => flyEvent;
			set => flyEvent = value;
		}

		#region Func
		public void Initialize()
		{
			CloseCommand = new RelayCommand(Close);
			FreeGetCommand = new RelayCommand(FreeGet);
			// The diamond command can execute only once a drop entry is loaded and the player
			// holds at least its diamond cost.
			CostDiamondCommand = new RelayCommand(CostDiamond, CheckCanAfford);

			ClientService.Instance.ReplyClaimAirdropRewardEvent += InstanceOnReplyClaimAirdropRewardEvent;
			MessageBoxManager.Instance.RegisterStateEvent(ScreenStates.FreeGoodsMessageBox, OnOpenMessageBox);
		}

		private void OnOpenMessageBox()
		{
			int level = PlayerCharacter.Instance.PlayerMsg.LevelState.Level;
			int round = PlayerCharacter.Instance.PlayerMsg.LevelState.Round;
			currentDropData = GameDataSet.Instance.GetAirDropData(level, round);
			// Notifies every property so that DiamondCostNum and RewardNumber re-read the new
			// entry.
			NotifyAllPropertiesChanged();
		}

		public void Release()
		{
			CloseCommand = null;
			FreeGetCommand = null;
			CostDiamondCommand = null;

			ClientService.Instance.ReplyClaimAirdropRewardEvent -= InstanceOnReplyClaimAirdropRewardEvent;
		}

		private bool CheckCanAfford()
		{
			if (currentDropData == null)
			{
				return false;
			}
			return PlayerCharacter.Instance.Diamond >= currentDropData.DiamondCost;
		}

		private void Close()
		{
			MessageBoxManager.Instance.CloseCurrentMessagebox(true, MessageBoxResult.No);
			// Listeners learn of every close through OnCloseMessageBox with true, including the
			// closes that follow both claims.
			OnCloseMessageBox?.Invoke(true);
		}

		internal Action<bool> OnCloseMessageBox;

		private void FreeGet()
		{
			// Needs a loaded drop entry; the result arrives through the reply event after the box
			// has closed.
			ClientService.Instance.ServerService.ClaimAirdropReward(currentDropData.Level, currentDropData.Round, OfflineRewardState.ExtractFree);
			inputLock = true;
			Close();
		}

		private void CostDiamond()
		{
			ClientService.Instance.ServerService.ClaimAirdropReward(currentDropData.Level, currentDropData.Round, OfflineRewardState.ExtractDiamonds);
			inputLock = true;
			Close();
		}

		bool inputLock = false;
		private void InstanceOnReplyClaimAirdropRewardEvent(InventoryResult result, int round, int level, OfflineRewardState state)
		{
			inputLock = false;
			if (result == InventoryResult.Success)
			{
				AnalyticsManager.Instance.SendEvent(new melravan_game_play { name = "airdrop", charactername = "empty"});
				FlyEvent.Invoke(true);
				return;
			}

			if (result == InventoryResult.NotEnoughResources)
			{
				ToastController.Instance.Show(Localization.Instance.Get(212));
				return;
			}
 
			if (result == InventoryResult.OverMaxCapacity)
			{
				ToastController.Instance.Show(Localization.Instance.Get(209));
				return;
			}

			if(result == InventoryResult.NotAvailable)
			{
				ToastController.Instance.Show(Localization.Instance.Get(209));
				return;
			}
		}
		#endregion

	}
}
