/*
 * Loads the player's level scene additively behind a loading box, then loads characters and floor
 * data. Once the tutorial stage is done, it also requests offline gold. On app pause it records
 * the leaving time; on return after more than five minutes it saves that time and schedules
 * another offline-gold request. Only the last loaded scene is remembered, and it is unloaded
 * before the next load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using System;
using Dravetix.Data;
using Dravetix.LocalServer;

namespace Dravetix.IdleZombie
{
	public class SceneSwitchController : MonoBehaviour
	{
		private string prevScene = null;
		private bool tutorialComplete;
		private static SceneSwitchController instance;
		public static SceneSwitchController Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<SceneSwitchController>();
				}
				return instance;
			}
		}

		private void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// Cleared on disable rather than on destroy; the accessor then searches the scene again.
		/// </summary>
		private void OnDisable()
		{
			instance = null;
		}

		private void Start()
		{
			MessageBoxManager.Instance.Open(ScreenStates.LoadingMessageBox, ScreenStates.DummyMsgboxArgs);


			LoadLevel(PlayerCharacter.Instance.PlayerMsg.LevelState.SceneName, null, true);
		}

		public void LoadLevel(string sceneName, System.Action loadCompleted = null, bool enterGame = false)
		{
			if (!string.IsNullOrEmpty(prevScene))
			{
				// The unload starts without waiting, and the new load runs alongside it.
				SceneManager.UnloadSceneAsync(prevScene);
			}

			StartCoroutine(LoadSceneAsync(sceneName, loadCompleted, enterGame));
		}

		IEnumerator LoadSceneAsync(string sceneName, System.Action loadCompleted = null, bool enterGame = false)
		{
			yield return new WaitForRealSeconds(1f);
			yield return Resources.UnloadUnusedAssets();
			System.GC.Collect();
			var handle = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			while (true)
			{
				if (handle.isDone)
				{
					// Recorded only once loading is done, so the next LoadLevel unloads this
					// scene.
					prevScene = sceneName;
					break;
				}

				yield return null;
			}
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			handle.allowSceneActivation = true;
			if (loadCompleted != null)
			{
				loadCompleted();
			}

			// Character and floor data load after the callback, and the loading box closes last.
			CharacterEntityController.Instance.LoadCharacter();
			ViewModelManager.Instance.GetViewModel<FloorViewModel>().LoadData();

			CheckTutorialComplete();

			// Offline gold is requested only on entering the game, and only after the tutorial
			// stage is done.
			if (enterGame && tutorialComplete)
			{
				ClientService.Instance.ServerService.GetOfflineGold();
			}

			MessageBoxManager.Instance.Close(ScreenStates.LoadingMessageBox, true, MessageBoxResult.Dummy);
		}

		IEnumerator LoadLevel(int level, int round)
		{
			// Polls for one unscaled second, then unloads the previous scene and waits for that to
			// finish before loading the level's scene.
			float time = Time.unscaledTime;
			while (true)
			{
				if (Time.unscaledTime - time > 1f)
				{
					break;
				}
				yield return null;
			}

			var op2 = SceneManager.UnloadSceneAsync(prevScene);
			while (true)
			{
				if (op2.isDone)
				{
					break;
				}
				yield return null;
			}

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			var imp = GameDataSet.Instance.GetLevelData(level, round);
			yield return StartCoroutine(LoadSceneAsync(imp.LevelSceneName));
		}

		bool appPause;
		DateTime lastExitTime;
		IEnumerator getOfflineTask;
		void OnApplicationPause(bool pause)
		{
			// Repeated notices of the same state are ignored; since appPause starts false, a
			// resume is handled only after a pause has stored lastExitTime.
			if (appPause == pause)
			{
				return;
			}
			if (pause)
			{
				//退出游戏
				lastExitTime = TimeUtility.Now();
				CancelGetOfflineTask();
				CloseOfflineMsg();
			}
			else
			{
				//回来之后的处理
				CloseOfflineMsg();
				CheckTutorialComplete();

				// For example, coming back after 299 seconds does nothing, while after 301 seconds
				// the exit time is saved and offline gold is requested.
				if (tutorialComplete && (TimeUtility.Now() - lastExitTime) > TimeSpan.FromSeconds(300))
				{
					InitOffline();
					DelayGetOffline();
				}
			}

			appPause = pause;
		}

		void CloseOfflineMsg()
		{
			if (MessageBoxManager.Instance && MessageBoxManager.Instance.CurrentOpenMSG == ScreenStates.OfflineIncomeMessageBox)
			{
				MessageBoxManager.Instance.CloseCurrentMessagebox(true, MessageBoxResult.Dummy);
			}
		}

		void DelayGetOffline()
		{
			// Cancels any earlier request, so only one is pending, 0.2 seconds out.
			CancelGetOfflineTask();
			getOfflineTask = TimeService.Instance.CreateScheduledAction(() =>
			{
				ClientService.Instance.ServerService.GetOfflineGold();
			}
			, 0.2f);
			TimeService.Instance.StartTask(getOfflineTask);
		}

		void CancelGetOfflineTask()
		{
			if (getOfflineTask != null)
			{
				TimeService.Instance.StopTask(getOfflineTask);
				getOfflineTask = null;
			}
		}

		void InitOffline()
		{
			//如果存在结算界面判定为已经结算
			if (ViewModelManager.Instance)
			{
				OfflineIncomeViewModel viewModel = ViewModelManager.Instance.GetViewModel<OfflineIncomeViewModel>();
				if (viewModel != null)
				{
					// Clears the menu and input-lock flags only when the menu is marked as
					// entered.
					if (viewModel.EnterOfflineMenu)
					{
						viewModel.EnterOfflineMenu = false;
						viewModel.LockInput = false;
					}
				}
			}
			ClientService.Instance.ServerService.SaveGoldSaveTime(lastExitTime);
		}

		void CheckTutorialComplete()
		{
			if (!tutorialComplete)
			{
				if (TutorialManager.Instance)
				{
					// Latches: once true, it is never checked again.
					tutorialComplete = TutorialManager.Instance.CheckConditionStageStateComplete(ConditionTutorialStage.row_4);
				}
			}
		}
	}
}
