/*
 * Initializes Appodeal for interstitial, rewarded and non-skippable video with manual caching.
 * Rewarded-style shows walk rewardOrder and call the show function registered for each name until
 * one reports that it started. The caller's RewardReturn is stored in _rewardReturn and fired once
 * by the Appodeal close and finish listeners through appODealcallbackCall, which also clears the
 * on-screen flag and unmutes sound that a started show muted. A session count kept in SPlayerPrefs
 * and the number of interstitials shown decide whether interstitials are cached next to rewarded
 * video. A separate timer-driven interstitial loop polls with Invoke until EndUpAllCommercial
 * stops it.
 */
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using System.Collections.Generic;


public class CommercialController : Singleton<CommercialController>, IInterstitialAdListener, INonSkippableVideoAdListener,
    IRewardedVideoAdListener
{

    /// <summary>
    /// Network IDs set in the inspector; of all of them, only the Android AdColony zone IDs are
    /// read below, in OnAdAvailabilityChange.
    /// </summary>
    public string adMobAndroidSID = string.Empty;
    public string adMobIOSID = string.Empty;

    public string adMobAndroidBannerSID = string.Empty;
    public string adMobIOSBannerSID = string.Empty;

    public string adMobAndroidRewardSID = string.Empty;
    public string adMobIOSRewardSID = string.Empty;

    public string adColonyIOSAppVer = string.Empty;
    public string adColonyIOSAppID = string.Empty;
    public string adColonyIOSinterctID = string.Empty;
    public string adColonyIOSRewardID = string.Empty;

    public string adColonyAndroidAppVer = string.Empty;
    public string adColonyAndroidAppID = string.Empty;
    public string adColonyAndroidinterctID = string.Empty;
    public string adColonyAndroidRewardID = string.Empty;

    public string unityAdsAndroidID = string.Empty;
    public string unityAdsIOSID = string.Empty;

    public string kindleAdsAppID = string.Empty;

    public string supersonicRewardedID = string.Empty;

    void Awake()
    {
        // Base Singleton setup; the provider table that ShowRewardVideo looks up is filled in
        // AfterInitInstance, not here.
        InitInstance();

        string appKey = "YOUR_APPODEAL_APP_KEY";

        // Read once per launch. ShowRewardVideoAppOdeal stores this value plus one but never
        // updates the field, so the stored count grows by at most one per launch that attempts a
        // show (read 2, any number of shows stores 3).
        appodealSessions = SPlayerPrefs.GetInt("intrstSession", 0);

        Appodeal.disableNetwork("mopub");
        Appodeal.disableNetwork("inmobi");
        Appodeal.disableNetwork("startapp");
        Appodeal.disableNetwork("liverail");
        Appodeal.disableLocationPermissionCheck();

        // With auto caching off, nothing loads unless Appodeal.cache is called; Start makes the
        // first call and ShowRewardVideo re-caches after every attempt.
        Appodeal.setAutoCache(Appodeal.INTERSTITIAL, false);
        Appodeal.setAutoCache(Appodeal.REWARDED_VIDEO, false);
        Appodeal.setAutoCache(Appodeal.NON_SKIPPABLE_VIDEO, false);

        // This object listens for all three ad types, and their closed and finished handlers are
        // what deliver the reward result.
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setRewardedVideoCallbacks(this);
        Appodeal.setNonSkippableVideoCallbacks(this);

        Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO);
    }

    void Start()
    {
        CacheRewardVideo();
    }

    public delegate void RewardReturn(bool isWatched);
    /// <summary>
    /// Returns true only when the provider actually started a show; ShowRewardVideo stops at the
    /// first true.
    /// </summary>
    protected delegate bool OrderVideoCallBack(RewardReturn rewardReturn);


    #region AdColony
    /// <summary>
    /// Only Android zone IDs are compared, and the flags are only ever set to true. If both IDs are
    /// equal, the interstitial branch returns before the reward flag is set.
    /// </summary>
    public void OnAdAvailabilityChange(bool availability, string zoneId)
    {
        if (availability && zoneId == this.adColonyAndroidinterctID)
        {
            this.isAdColonyInterReady = true;
            UnityEngine.Debug.Log("AdColony: isAdColonyInterReady=" + this.isAdColonyInterReady);
            return;
        }

        if (availability && zoneId == this.adColonyAndroidRewardID)
        {
            this.isAdColonyRewardReady = true;
            UnityEngine.Debug.Log("AdColony: isAdColonyRewardReady=" + this.isAdColonyRewardReady);
            return;
        }
    }
    #endregion


    #region AdMob
    public void SuccessAdMobBanner()
    {
        UnityEngine.Debug.Log("SuccessAdMobBanner: OK");
    }

    public void FailedAdMobBanner(string str)
    {
        UnityEngine.Debug.Log("FailedAdMobBanner: " + str);
    }

    public void SuccessAdMobInterst()
    {
        UnityEngine.Debug.Log("SuccessAdMobInterst: OK");
    }

    private void FailedAdMobInterst(string str)
    {
        UnityEngine.Debug.Log("FailedAdMobInterst: " + str);
    }

    #endregion

    /// <summary>
    /// Forwards the result but, unlike appODealcallbackCall, neither clears _rewardReturn nor
    /// unmutes sound.
    /// </summary>
    private void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            UnityEngine.Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);
            if (_rewardReturn != null)
                _rewardReturn(true);
        }
        else
        {
            UnityEngine.Debug.LogWarning("V4VC FAILED!");
            if (_rewardReturn != null)
                _rewardReturn(false);
        }
    }

    /// <summary>
    /// Hides the inherited MonoBehaviour print, so every listener log in this class carries the
    /// APPODEAL prefix.
    /// </summary>
    private void print(string data)
    {
        UnityEngine.Debug.Log("APPODEAL: " + data);
    }

    /// <summary>
    /// Callback for the show in progress; null means no show is waiting for a result.
    /// </summary>
    protected RewardReturn _rewardReturn;

    /// <summary>
    /// Loaded callbacks minus show attempts, kept between 0 and 100; it lets
    /// ShowRewardVideoAppOdeal try a show even when no single type reports isLoaded.
    /// </summary>
    int appOdealLoadedCount = 0;

    /// <summary>
    /// Delivers the result once, then clears the callback so a later event from the same show is
    /// ignored. Example: if onRewardedVideoFinished (true) precedes onRewardedVideoClosed (false),
    /// the caller sees only true. The unmute pairs with the Mute in ShowRewardVideoAppOdeal, which
    /// happens only when a callback is stored.
    /// </summary>
    void appODealcallbackCall(bool isWatched)
    {
        if (_rewardReturn != null)
        {
            _rewardReturn(isWatched);
            _rewardReturn = null;

            isAppODealOnScreen = false;

            Singleton<SoundController>.Instance.UnMute();
        }
    }


    #region Interstitial callback handlers

    public void onInterstitialLoaded()
    {
        print("Interstitial loaded");
        appOdealLoadedCount++;
    }
    public void onInterstitialFailedToLoad()
    {
        print("Interstitial failed");
    }

    public void onInterstitialShown()
    {
        print("Interstitial opened");
    }
    /// <summary>
    /// An interstitial has no finish event, so closing it counts as watched.
    /// </summary>
    public void onInterstitialClosed()
    {
        print("Interstitial closed");
        appODealcallbackCall(true);
    }

    public void onInterstitialClicked()
    {
        print("Interstitial clicked");
    }

    #endregion


    #region RewardedVideo callback handlers

    public void onRewardedVideoLoaded()
    {
        print("RewardedVideo loaded");
        appOdealLoadedCount++;
    }
    public void onRewardedVideoFailedToLoad()
    {
        print("RewardedVideo failed");
    }

    public void onRewardedVideoShown()
    {
        print("RewardedVideo shown");
    }

    /// <summary>
    /// Reports false for a close; if the finish handler already ran, the callback is cleared and
    /// this does nothing.
    /// </summary>
    public void onRewardedVideoClosed()
    {
        print("RewardedVideo closed");
        appODealcallbackCall(false);

    }

    public void onRewardedVideoFinished(int amount, string name)
    {
        print("RewardedReward: " + amount + " " + name);
        appODealcallbackCall(true);
    }

    #endregion


    #region NonSkippableVideo callback handlers

    public void onNonSkippableVideoLoaded()
    {
        print("NonSkippableVideo loaded");
        appOdealLoadedCount++;
    }
    public void onNonSkippableVideoFailedToLoad()
    {
        print("NonSkippableVideo failed");
    }

    public void onNonSkippableVideoShown()
    {
        print("NonSkippableVideo shown");
    }

    /// <summary>
    /// Same pattern as the rewarded handlers: if onNonSkippableVideoFinished ran first, this false
    /// is dropped.
    /// </summary>
    public void onNonSkippableVideoClosed()
    {
        print("NonSkippableVideo closed");
        appODealcallbackCall(false);
    }
    public void onNonSkippableVideoFinished()
    {
        print("onNonSkippableVideoFinished");
        appODealcallbackCall(true);
    }
    #endregion

    /// <summary>
    /// Never assigned in this class, so it stays false; only isAppODealOnScreen is set.
    /// </summary>
    public bool isChartBostOnScreen { get; private set; }
    public bool isAppODealOnScreen { get; private set; }

    /// <summary>
    /// Interstitials actually shown during this launch; CacheRewardVideo uses it to limit
    /// interstitial caching.
    /// </summary>
    int appodealInterstCount = 0;
    int appodealSessions = 0;

    /// <summary>
    /// Interstitials are cached with rewarded video only while fewer than 5 sessions are stored and
    /// this launch has shown no more than rewardMode interstitials. Example: sessions 0 or 1 give
    /// rewardMode 1, so both types are cached until two interstitials have shown; sessions 2 to 4
    /// give 0, so both are cached only until the first; from 5 on, only rewarded video is cached.
    /// </summary>
    public void CacheRewardVideo()
    {

        var rewardMode = appodealSessions <= 1 ? 1 : 0;
        if (appodealInterstCount <= rewardMode && appodealSessions < 5)
        {
            Appodeal.cache(Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
            Debug.Log("CacheRewardVideo : cache interstitial");
        }
        else
        {
            Appodeal.cache(Appodeal.REWARDED_VIDEO);
            Debug.Log("CacheRewardVideo : cache rewarded only");
        }
    }

    /// <summary>
    /// Clears only the flag; a pending _rewardReturn and the muted sound stay until an Appodeal
    /// close or finish arrives.
    /// </summary>
    public void ForceRewardedClose()
    {
        isAppODealOnScreen = false;
    }

    /// <summary>
    /// Tries non-skippable, then rewarded, then interstitial, taking the first type Appodeal
    /// reports loaded; each attempt spends one from appOdealLoadedCount. The callback is stored before
    /// show so that a close or finish from that show finds it.
    /// </summary>
    bool ShowRewardVideoAppOdeal(RewardReturn rewardReturn = null)
    {
        var isShow = false;
        // Written on every call, but always as the value read in Awake plus one.
        SPlayerPrefs.SetInt("intrstSession", appodealSessions + 1);

        UnityEngine.Debug.Log("ShowRewardVideoAppOdeal");
        if (Appodeal.isLoaded(Appodeal.NON_SKIPPABLE_VIDEO))
        {
            appOdealLoadedCount = Mathf.Clamp(appOdealLoadedCount - 1, 0, 100);
            _rewardReturn = rewardReturn;
            isShow = Appodeal.show(Appodeal.NON_SKIPPABLE_VIDEO);
        }
        else if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            appOdealLoadedCount = Mathf.Clamp(appOdealLoadedCount - 1, 0, 100);
            _rewardReturn = rewardReturn;
            isShow = Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
        else if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
        {
            appOdealLoadedCount = Mathf.Clamp(appOdealLoadedCount - 1, 0, 100);
            _rewardReturn = rewardReturn;
            isShow = Appodeal.show(Appodeal.INTERSTITIAL);
            // Only interstitials that actually showed count toward the caching limit in
            // CacheRewardVideo.
            if (isShow)
                appodealInterstCount++;

        }
        else if (appOdealLoadedCount > 0)
        {
            // Fallback when the counter says something loaded but no type reports isLoaded; the
            // combined show is tried.
            appOdealLoadedCount = Mathf.Clamp(appOdealLoadedCount - 1, 0, 100);
            _rewardReturn = rewardReturn;
            isShow = Appodeal.show(Appodeal.INTERSTITIAL | Appodeal.NON_SKIPPABLE_VIDEO);
        }
        // The screen flag and the mute are set only for a started show with a callback waiting,
        // because only then will appODealcallbackCall reset them; a show that did not start keeps no callback.
        isAppODealOnScreen = false;
        if (isShow && _rewardReturn != null)
        {
            isAppODealOnScreen = true;
            Singleton<SoundController>.Instance.Mute();
        }
        else
            _rewardReturn = null;
        return isShow;

    }

    /// <summary>
    /// Returns false, so ShowRewardVideo moves on to the next name in rewardOrder.
    /// </summary>
    bool ShowRewardVideoChartBoost(RewardReturn rewardReturn = null)
    {
        return false;
    }

    bool ShowRewardVideoUnityAds(RewardReturn rewardReturn = null)
    {
        return false;
    }

    bool ShowRewardVideoSuperSonic(RewardReturn rewardReturn = null)
    {
        return false;
    }

    bool ShowRewardVideoAdColony(RewardReturn rewardReturn = null)
    {
        return false;
    }

    bool ShowRewardVideoAdMob(RewardReturn rewardReturn = null)
    {
        return false;
    }


    /// <summary>
    /// A null callback is replaced by DefaultRewardCallBack. Every name in rewardOrder needs an
    /// entry in rewardVideoorderCallBacks, otherwise the lookup throws. Caching is requested after
    /// every attempt, shown or not, so the next call has a chance to find a loaded ad.
    /// </summary>
    public bool ShowRewardVideo(RewardReturn rewardReturn = null)
    {
        if (rewardReturn == null)
            rewardReturn = DefaultRewardCallBack;

        var showReward = false;

        foreach (var provider in rewardOrder)
        {
            if (rewardVideoorderCallBacks[provider](rewardReturn))
            {
                showReward = true;
                break;
            }

        }
        CacheRewardVideo();

        if (!showReward)
            UnityEngine.Debug.Log("NoRewardVideoCached");
        else
            UnityEngine.Debug.Log("ShowRewardVideoCached");
        return showReward;
    }

    /// <summary>
    /// Provider names in the order they are tried; they must match the cases in AfterInitInstance.
    /// RoolRewardOrder rotates this array at run time.
    /// </summary>
    public string[] rewardOrder = { "appodeal", "chartboost", "admob", "unityads", "supesonic", "adcolony" };


    protected Dictionary<string, OrderVideoCallBack> rewardVideoorderCallBacks = new Dictionary<string, OrderVideoCallBack>();
    /// <summary>
    /// Maps each name in rewardOrder to its show function. Names missing from the switch get no
    /// entry, and a repeated name makes Add throw. Because entries are keyed by name, later
    /// rotations of rewardOrder still find them.
    /// </summary>
    public override void AfterInitInstance()
    {
        foreach (var provider in rewardOrder)
        {
            switch (provider)
            {
                case "appodeal":
                    {
                        rewardVideoorderCallBacks.Add(provider, ShowRewardVideoAppOdeal);
                        break;
                    }
                case "chartboost":
                    {
                        rewardVideoorderCallBacks.Add(provider, ShowRewardVideoChartBoost);
                        break;
                    }
                case "admob":
                    {
                        rewardVideoorderCallBacks.Add(provider, ShowRewardVideoAdMob);
                        break;
                    }
                case "unityads":
                    {
                        rewardVideoorderCallBacks.Add(provider, ShowRewardVideoUnityAds);
                        break;
                    }
                case "supesonic":
                    {
                        rewardVideoorderCallBacks.Add(provider, ShowRewardVideoSuperSonic);
                        break;
                    }
                case "adcolony":
                    {
                        rewardVideoorderCallBacks.Add(provider, ShowRewardVideoAdColony);
                        break;
                    }
            }
        }

    }

    /// <summary>
    /// isCharRewardLoaded and isAdMobRewardLoaded are never assigned in this class and stay false,
    /// so the answer comes from Appodeal alone; a loaded interstitial also counts as available.
    /// </summary>
    public bool IsRewardVideoAwailable()
    {
        return (isCharRewardLoaded || isAdMobRewardLoaded
            || Appodeal.isLoaded(Appodeal.REWARDED_VIDEO) || Appodeal.isLoaded(Appodeal.NON_SKIPPABLE_VIDEO) || Appodeal.isLoaded(Appodeal.INTERSTITIAL));
    }


    /// <summary>
    /// Rotates the order left by one and returns it as text. Example: appodeal, chartboost, admob
    /// and so on becomes chartboost, admob and so on, ending with appodeal. An empty array throws
    /// at the final assignment.
    /// </summary>
    public string RoolRewardOrder()
    {
        var list = new string[rewardOrder.Length];
        for (int i = 0; i < rewardOrder.Length - 1; i++)
        {
            list[i] = rewardOrder[i + 1];
        }
        list[rewardOrder.Length - 1] = rewardOrder[0];
        rewardOrder = list;

        var str = string.Empty;
        foreach (var provider in rewardOrder)
        {
            str += provider + "; \n";
        }
        UnityEngine.Debug.Log("debugOrder : " + str);
        return str;

    }
    #region ChartBoost & AdMob

    public void StartLoadInterstitial()
    {
        if (!isCommercialSkip && !isChartintersLoaded)
        {
        }
    }
    public void ShowBanner()
    {
        if (!isCommercialSkip)
        {
        }
    }

    private bool isChartintersLoaded;
    private bool isCommercialSkip = false;

    private bool isEndUpCommercial;

    private bool isAdMobRewardLoaded;

    private bool isCharRewardLoaded;

    /// <summary>
    /// Countdown in seconds before the loop may pick AdColony; ShowUpInterstitial resets it to
    /// delayInters.
    /// </summary>
    float timeInters = delayInters;

    private static float delayInters = 2.75f;
    private static float delayToShowAdColony = 3.5f;
    private static float repeatCheckInters = 0.05f;

    /// <summary>
    /// Stops the polling loop: TryToRunCommercial checks isEndUpCommercial before calling
    /// RunCommercial again.
    /// </summary>
    public void EndUpAllCommercial()
    {
        UnityEngine.Debug.Log("EndUpAllCommercial");
        isEndUpCommercial = true;
        HideBanner();
    }

    public void HideBanner()
    {
    }

    void RunChart()
    {
    }

    void RunAdMob()
    {
    }

    void RunAdColony()
    {
    }

    void RunAmazon()
    {
    }

    /// <summary>
    /// Runs every repeatCheckInters seconds through Invoke. Each call takes 0.05 off the countdown
    /// and floors it at 0, so 2.75 s reaches 0 after about 55 calls.
    /// </summary>
    void TryToRunCommercial()
    {
        timeInters -= repeatCheckInters;
        if (timeInters < 0)
            timeInters = 0;
        if (!isEndUpCommercial)
            RunCommercial();
    }

    /// <summary>
    /// Schedules the first ready source by method name after the remaining countdown, or otherwise
    /// reschedules TryToRunCommercial. The three locals are always false and isChartintersLoaded is
    /// never set in this class, so each pass reschedules the poll until EndUpAllCommercial. Invoke
    /// takes names as strings, so renaming those methods breaks this without a compile error.
    /// </summary>
    void RunCommercial()
    {
        var isAmazon = false;
        var isAdMob = false;
        var isAdColony = false;
        if (isAmazon)
        {
            UnityEngine.Debug.Log("RunAmazon");
            this.Invoke("RunAmazon", timeInters);
            return;
        }


        if (isChartintersLoaded)
        {
            UnityEngine.Debug.Log("RunChart");
            this.Invoke("RunChart", timeInters);
            return;
        }

        if (isAdMob)
        {
            UnityEngine.Debug.Log("RunAdMob");
            this.Invoke("RunAdMob", timeInters);
            return;
        }

        if (timeInters == 0 && canShowAdColony && isAdColony)
        {
            UnityEngine.Debug.Log("RunAdColony");
            this.Invoke("RunAdColony", timeInters);
            return;
        }



        this.Invoke("TryToRunCommercial", repeatCheckInters);
    }

    /// <summary>
    /// Restarts the loop: resets the countdown, blocks AdColony until AdcolonyAllowed runs 3.5 s
    /// later, and clears isEndUpCommercial so polling continues.
    /// </summary>
    public void ShowUpInterstitial()
    {
        UnityEngine.Debug.Log("ShowUpInterstitial");
        StartLoadInterstitial();
        if (!isCommercialSkip)
        {
            isEndUpCommercial = false;
            timeInters = delayInters;
            canShowAdColony = false;
            this.Invoke("AdcolonyAllowed", delayToShowAdColony);
            CancelInvoke("TryToRunCommercial");
            RunCommercial();
        }
    }

    private bool canShowAdColony = false;
    void AdcolonyAllowed()
    {
        canShowAdColony = true;
    }



    #endregion

    bool isAdColonyInterReady = false;
    bool isAdColonyRewardReady = false;
    /// <summary>
    /// Used when ShowRewardVideo gets no callback. It only logs the result, so callers that need the
    /// outcome must pass their own.
    /// </summary>
    public void DefaultRewardCallBack(bool isOk)
    {
        UnityEngine.Debug.Log("DefaultRewardCallBack : " + isOk);
    }
}
