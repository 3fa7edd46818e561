/*
 * Holds game-wide state that survives scene loads: the daily-reward and banner flags, level
 * results, the endless level id, the next scene name and a saved screen state. Instance returns
 * the cached manager, else one found in the scene, else a new GameObject with the component. Only
 * a newly created manager gets Init, which builds a fresh LevelData and the player, game-state and
 * bag instances. ResetManager clears those three and runs Init again. OnDisable drops the cached
 * reference, so the next Instance call searches again.
 */
using Dravetix.Data;
using Dravetix.Service;
using System;
using UnityEngine;

namespace Dravetix.IdleZombie
{
	public class GlobalManager : MonoBehaviour
    {

		public bool isPopDailyReward;// 是否PopDailyReward 
		public bool loadBannerAd;

		#region Prop

		[System.Serializable]
		public class LevelData
		{
			public bool isNeedOpen;
			public bool isSuccess;
			public int lastLevelID = -1;
		}

		public LevelData levelData;

		public string endlessLevelID;

		#endregion

		#region Singleton

		private static GlobalManager instance;
		public static GlobalManager Instance
		{
			get
			{
				if (instance != null)
				{
					return instance;
				}

				instance = FindObjectOfType<GlobalManager>();
                if (instance == null)
                {
                    instance = new GameObject("GlobalManager").AddComponent<GlobalManager>();
                    instance.Init();
                }

				return instance;
			}
		}


		#endregion

		#region AwakeOnce

		void Awake()
		{
			// 帧数设置60
			Application.targetFrameRate = 60;

			// Awake runs inside AddComponent, so this happens before Instance calls Init.
			DontDestroyOnLoad(gameObject);

			// The value is discarded; only the access to Instance matters here.
			var _adsManager = AdvertisementManager.Instance;   // 先注册
		}

		#endregion

		#region OnDisable

		void OnDisable()
		{
			instance = null;
		}

		#endregion


		#region 数据初始化
		public void Init()
		{
			levelData = new LevelData();

			PlayerCharacter.Instance.CreateInstance();

			GameStateManager.Instance.CreateInstance();

            BagManager.Instance.CreateInstance();
		}
		#endregion




		#region 重置数据

        public void ResetManager()
        {
			// Clears the same three instances Init creates before rebuilding them.
			PlayerCharacter.Instance.ClearInstance();

			GameStateManager.Instance.ClearInstance();

			BagManager.Instance.ClearInstance();

            Init();
        }
		#endregion

		internal string nextSceneName = string.Empty;

        public global::ScreenManagerEx.StateMemento StateMementtoSave = new global::ScreenManagerEx.StateMemento();


		public const string ReminderChannelId = "dravetix_channel1";
    }



}
