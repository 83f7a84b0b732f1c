// Stands in for the Android ad SDK's Unity side (ZALDATO.GalriTraUtils). No real ads: calls are logged,
// a rewarded video is always ready, and watching it gives the reward at once.
using System;
using UnityEngine;

namespace ZALDATO
{
    public class GalriTraUtils : MonoBehaviour
    {
        public static GalriTraUtils THIS;

        public Action acVideoRewarded;

        public bool isVideoLoaded => true;

        // The first instance serves everyone and outlives scenes; later copies leave it be.
        void Awake()
        {
            if (THIS != null)
                return;
            THIS = this;
            DontDestroyOnLoad(gameObject);
        }

        public void ShowAdsInterstitial()
        {
            Debug.Log("[Ads] interstitial shown");
        }

        public void CallShowVideoReward(int placement)
        {
            Debug.Log("[Ads] rewarded video " + placement + " watched");
            acVideoRewarded?.Invoke();
        }
    }
}
