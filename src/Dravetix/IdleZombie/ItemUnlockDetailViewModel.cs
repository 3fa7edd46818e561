/*
 * Shows an item's unlock detail box and closes it again. PopupItemDetail opens the box only when
 * the main menu is on top, no message box is open and no gameplay event is running. It then defers
 * to PopItemDetailSimple, which requires only that the tutorial be idle. Both return whether the
 * box opened.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using System;
using UnityEngine;

namespace Dravetix.IdleZombie
{
	public class ItemUnlockDetailViewModel : BindableObject, IViewModel
	{
		public string ViewModel { get => "ItemUnlockDetailViewModel"; }

		private IItemDetail itemDetail;
		public IItemDetail ItemDetail
		{
			get => itemDetail;
			set => SetProperty(ref itemDetail, value);
		}
		public ICommand ExitCommand { get; private set; }
		private bool exitDetailPanel;
		#region Func
		public void Initialize()
		{
			exitDetailPanel = true;
			ExitCommand = new RelayCommand(CloseDetail);
		}

		public void Release()
		{
		}

		public bool PopupItemDetail(IItemDetail item)
        {
			if (ScreenManagerEx.Instance.GetPeekStateName() != ScreenStates.MainMenu) return false;
			if (!string.IsNullOrEmpty(MessageBoxManager.Instance.CurrentOpenMSG)) return false;

			if (ViewModelManager.Instance.GetViewModel<GamePlayController>().IsDoingEvent())
            {
				return false;
            }

			return PopItemDetailSimple(item);
        }

		public bool PopItemDetailSimple(IItemDetail item)
		{
			if (!TutorialManager.Instance.IsTutorialIdle())
			{
				return false;
			}

			ItemDetail = item;
			MessageBoxManager.Instance.Open(ScreenStates.UnlockDetailMessageBox, ScreenStates.DummyMsgboxArgs);
			return true;
		}

		private void CloseDetail()
		{
			// The item gets its ExitDetail call before the bound detail is cleared and the box
			// closes.
			itemDetail.ExitDetail();
			ItemDetail = null;

			MessageBoxManager.Instance.CloseCurrentMessagebox(true, MessageBoxResult.No);
		}
		#endregion
	}
}
