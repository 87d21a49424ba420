// Stand-in for the game's ad plugin: no ad service is here. A video asked for is reported as watched at once.
using System;
using System.Collections.Generic;

namespace NSGame.AdsPlugin
{
    public enum VideoAdType
    {
        FreeAmmoVideo
    }

    public class AdsManager
    {
        public event Action<bool> OnRewardedVideoEnded = success => { };

        readonly HashSet<VideoAdType> usedFreeVideos = new HashSet<VideoAdType>();

        /// <summary>True until the free video of this type is used.</summary>
        public bool FreeVideoAvailable(VideoAdType type)
        {
            return !usedFreeVideos.Contains(type);
        }

        public void PurchaseFreeVideo(VideoAdType type)
        {
            usedFreeVideos.Add(type);
        }

        public void ShowVideoAds(int count)
        {
            OnRewardedVideoEnded(true);
        }
    }
}
