/*
 * Stand-in for the ad network's SDK behind Core.Ads: every ad is loaded at once, shows at once and
 * is reported watched to the end; each one shown is recorded and printed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdNetwork
{
    public class AdProvider
    {
        public static readonly List<string> s_shown = new List<string>();

        /// <summary>A full-screen ad covers the game (its placement).</summary>
        public event Action<string> onAdShowing;

        /// <summary>The full-screen ad has gone (its placement, whether it was watched to the end).</summary>
        public event Action<string, bool> onAdClosed;

        private bool m_bannerShown;
        private bool m_interstitialLoaded;

        public void loadBanner()
        {
            if (!m_bannerShown)
                Show("banner");
            m_bannerShown = true;
        }

        public void destroyBanner()
        {
            m_bannerShown = false;
        }

        public void loadInterstitial()
        {
            m_interstitialLoaded = true;
        }

        public bool isInterstitialReady()
        {
            return m_interstitialLoaded;
        }

        public bool isRewardedVideoReady()
        {
            return true;
        }

        public void showInterstitial(string placement)
        {
            m_interstitialLoaded = false;
            ShowFullScreen("interstitial " + placement, placement);
        }

        public void showRewardedVideo(string placement)
        {
            ShowFullScreen("rewarded video " + placement, placement);
        }

        private void ShowFullScreen(string ad, string placement)
        {
            onAdShowing?.Invoke(placement);
            Show(ad);
            onAdClosed?.Invoke(placement, true);
        }

        private static void Show(string ad)
        {
            s_shown.Add(ad);
            Debug.Log("Ad shown: " + ad);
        }
    }
}
