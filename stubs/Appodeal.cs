// Stand-in for the Appodeal ad SDK (AppodealAds.Unity.Api, AppodealAds.Unity.Common): no ad network
// here. cache "loads" the asked types at once while hasFill is true (the network has ads to give)
// and calls their Loaded listeners, or FailedToLoad when it is false. show plays the first loaded of
// the asked types: Shown at once, then after adLength seconds of game time Finished and Closed
// (interstitial: Closed only); the shown type is no longer loaded. Every event is logged "[ads] ".
using System.Collections;
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded();
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoClosed();
        void onRewardedVideoFinished(int amount, string name);
    }

    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoClosed();
        void onNonSkippableVideoFinished();
    }
}

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;
        public const int NON_SKIPPABLE_VIDEO = 4;

        public static bool hasFill = true;

        private const float adLength = 3f;
        private static readonly int[] types = { INTERSTITIAL, REWARDED_VIDEO, NON_SKIPPABLE_VIDEO };

        private static int loaded;
        private static IInterstitialAdListener interstitialListener;
        private static IRewardedVideoAdListener rewardedListener;
        private static INonSkippableVideoAdListener nonSkippableListener;
        private static AdPlayer player;

        // Plays the ads in game time; made when the first ad is shown, hidden from the game.
        private class AdPlayer : MonoBehaviour
        {
            public IEnumerator Play(int type)
            {
                yield return new WaitForSeconds(adLength);
                if (type == REWARDED_VIDEO)
                {
                    Log("rewarded video finished");
                    // The stub always pays amount 1 named "reward", whereas the SDK passes the
                    // reward set up for the placement.
                    if (rewardedListener != null) rewardedListener.onRewardedVideoFinished(1, "reward");
                    Log("rewarded video closed");
                    if (rewardedListener != null) rewardedListener.onRewardedVideoClosed();
                }
                else if (type == NON_SKIPPABLE_VIDEO)
                {
                    Log("non-skippable video finished");
                    if (nonSkippableListener != null) nonSkippableListener.onNonSkippableVideoFinished();
                    Log("non-skippable video closed");
                    if (nonSkippableListener != null) nonSkippableListener.onNonSkippableVideoClosed();
                }
                else
                {
                    Log("interstitial closed");
                    if (interstitialListener != null) interstitialListener.onInterstitialClosed();
                }
            }
        }

        /// <summary>
        /// Only logged here, whereas the SDK stops using the named network.
        /// </summary>
        public static void disableNetwork(string network)
        {
            Log("network " + network + " disabled");
        }

        public static void disableLocationPermissionCheck()
        {
            Log("location permission check disabled");
        }

        /// <summary>
        /// Only logged here. With auto cache, the SDK reloads a type by itself after it is shown;
        /// in this stub a shown type stays unloaded until cache is called again.
        /// </summary>
        public static void setAutoCache(int adTypes, bool autoCache)
        {
            Log("auto cache " + Names(adTypes) + ": " + autoCache);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitialListener = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedListener = listener;
        }

        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener)
        {
            nonSkippableListener = listener;
        }

        /// <summary>
        /// Unlike the SDK, which needs appKey to reach its ad server, this stub ignores appKey and
        /// adTypes. It only clears the loaded set, so ads come only from cache.
        /// </summary>
        public static void initialize(string appKey, int adTypes)
        {
            loaded = 0;
            Log("initialized for " + Names(adTypes));
        }

        public static void cache(int adTypes)
        {
            foreach (int type in types)
            {
                if ((adTypes & type) == 0 || (loaded & type) != 0)
                    continue;

                if (hasFill)
                {
                    loaded |= type;
                    Log(Names(type) + " loaded");
                    if (type == INTERSTITIAL && interstitialListener != null) interstitialListener.onInterstitialLoaded();
                    if (type == REWARDED_VIDEO && rewardedListener != null) rewardedListener.onRewardedVideoLoaded();
                    if (type == NON_SKIPPABLE_VIDEO && nonSkippableListener != null) nonSkippableListener.onNonSkippableVideoLoaded();
                }
                else
                {
                    Log(Names(type) + " failed to load: no fill");
                    if (type == INTERSTITIAL && interstitialListener != null) interstitialListener.onInterstitialFailedToLoad();
                    if (type == REWARDED_VIDEO && rewardedListener != null) rewardedListener.onRewardedVideoFailedToLoad();
                    if (type == NON_SKIPPABLE_VIDEO && nonSkippableListener != null) nonSkippableListener.onNonSkippableVideoFailedToLoad();
                }
            }
        }

        public static bool isLoaded(int adType)
        {
            return (loaded & adType) != 0;
        }

        public static bool show(int adTypes)
        {
            foreach (int type in types)
            {
                if ((adTypes & type) == 0 || (loaded & type) == 0)
                    continue;

                loaded &= ~type;
                Log(Names(type) + " shown");
                if (type == INTERSTITIAL && interstitialListener != null) interstitialListener.onInterstitialShown();
                if (type == REWARDED_VIDEO && rewardedListener != null) rewardedListener.onRewardedVideoShown();
                if (type == NON_SKIPPABLE_VIDEO && nonSkippableListener != null) nonSkippableListener.onNonSkippableVideoShown();

                if (player == null)
                    player = new GameObject("AppodealPlayer").AddComponent<AdPlayer>();
                player.StartCoroutine(player.Play(type));
                return true;
            }
            Log("nothing loaded to show for " + Names(adTypes));
            return false;
        }

        private static string Names(int adTypes)
        {
            string names = string.Empty;
            if ((adTypes & INTERSTITIAL) != 0) names += "interstitial ";
            if ((adTypes & REWARDED_VIDEO) != 0) names += "rewarded video ";
            if ((adTypes & NON_SKIPPABLE_VIDEO) != 0) names += "non-skippable video ";
            return names.TrimEnd();
        }

        private static void Log(string text)
        {
            Debug.Log("[ads] " + text);
        }
    }
}
