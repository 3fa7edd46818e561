// Stand-in for the ads service: every video is available and plays to its end at once.
using System;
using UnityEngine;

namespace Dravetix.Service
{
    /// <summary>
    /// How an ad is shown.
    /// </summary>
    public enum AdsType
    {
        Nothing,
        Advertise,
        SwitchView,
        FloatCoin,
    }

    public enum AdsResult
    {
        Success,
        Failed,
    }

    public class AdvertisementManager
    {
        private static AdvertisementManager instance;
        public static AdvertisementManager Instance => instance ?? (instance = new AdvertisementManager());

        public bool IsRewardVideoAvailable(string adSceneID)
        {
            return true;
        }

        public bool IsFullScreenVideoAvailable(string adSceneID)
        {
            return true;
        }

        /// <summary>
        /// Plays the ad of that scene to its end at once: the callback has had Success when this
        /// returns.
        /// </summary>
        public void ShowImmediately(string adSceneID, AdsType adsType, Action<AdsResult> callback)
        {
            Debug.LogFormat("Ad {0} ({1}) played", adSceneID, adsType);
            callback?.Invoke(AdsResult.Success);
        }
    }
}
