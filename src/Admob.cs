/*
 * Runs Google Mobile Ads banner, interstitial and rewarded video ads, with a remove-ad choice
 * saved in PlayerPrefs. Start calls Init, which takes the android id pack, creates and requests
 * the banner and interstitial unless ads are removed, initializes the SDK, subscribes to rewarded
 * video events and requests the first video. SDK callbacks set load-failure flags, and the show
 * methods read them to decide whether to request again when nothing is loaded. Closing an ad
 * requests the next one, and callers learn outcomes through the two Action<bool> fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class Admob : Singleton<Admob>
{
    /// <summary>
    /// Per-platform id packs set in the inspector; Init copies only the android pack into m_AdsId.
    /// </summary>
    [SerializeField] private AdsFlatform m_AdsFlatform;
    /// <summary>
    /// Source of every ad unit id used by the load calls; it is null until Init runs, so every load
    /// needs Init first.
    /// </summary>
    AdsPack m_AdsId;    

    /// <summary>
    /// Counts ShowAds calls since the last interstitial was shown; both show paths reset it to zero
    /// when they show.
    /// </summary>
    int m_Count;
    BannerView m_BannerView;

    /// <summary>
    /// Replaced by a new instance on every LoadAds and null if ads were removed before Init; the
    /// show methods return before touching it in that case.
    /// </summary>
    InterstitialAd m_AdsView;
    RewardBasedVideoAd m_RewardBasedVideo;

    [SerializeField] protected string m_AppId;

    [SerializeField] AdPosition m_AdPosition = AdPosition.Bottom;
    [SerializeField] AdType m_AdType = AdType.SmartBanner;
    /// <summary>
    /// ShowAds tries an interstitial on every Nth call; with 3, the third call tries and the count
    /// restarts after a show.
    /// </summary>
    [SerializeField] int m_NumberToShow = 1;

    const string KEY_REMOVE_AD = "RemoveAd";

    /// <summary>
    /// Set by the interstitial load callbacks; only when true do the show methods start a new load,
    /// so a pending request is left alone.
    /// </summary>
    private bool m_IsAdLoadFailed = false;
    private bool m_IsRewardLoadFailed = false;

    /// <summary>
    /// Extra test device ids added to each request, but only while testMode is on.
    /// </summary>
    [HideInInspector]
    public List<string> deviceIds;
    public bool testMode;

    bool m_removeAd;

    /// <summary>
    /// Invoked with true when the SDK grants a reward and with false when an ad click takes the
    /// user out of the app; closing without a reward invokes nothing.
    /// </summary>
    public Action<bool> viewRewardResult;
    /// <summary>
    /// Invoked with true after an interstitial closes, once the next one has been requested.
    /// </summary>
    public Action<bool> viewInterstitialResult;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        m_AdsId = m_AdsFlatform.android;
        // With ads removed, no banner or interstitial is created this session; the rewarded video
        // below is set up either way.
        if (!IsRemoveAd())
        {
            StartCoroutine(LoadBanner());
            StartCoroutine(LoadAds());
        }

        MobileAds.SetiOSAppPauseOnBackground(true);

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(m_AppId);

        // Get singleton reward based video ad reference.
        this.m_RewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        this.m_RewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        this.m_RewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        this.m_RewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        this.m_RewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        this.m_RewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        this.m_RewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        this.m_RewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        this.m_RewardBasedVideo.LoadAd(this.RequestAd(), m_AdsId.videoRewardId);

    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        m_IsRewardLoadFailed = false;
        print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        m_IsRewardLoadFailed = true;
        print(
            "HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Requesting the next video on close keeps one loading for the following
        // ShowRewardBasedVideo call.
        this.m_RewardBasedVideo.LoadAd(this.RequestAd(), m_AdsId.videoRewardId);
        print("HandleRewardBasedVideoClosed event received");
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
        if (viewRewardResult != null)
        {
            viewRewardResult(true);
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
        if (viewRewardResult != null)
        {
            viewRewardResult(false);
        }
    }


    #region PUBLIC
    public bool IsRemoveAd()
    {
        return PlayerPrefs.GetInt(KEY_REMOVE_AD, 0) > 0;
    }

    /// <summary>
    /// Saves the flag and hides the banner; the banner and interstitial objects remain until
    /// OnDestroy, but later banner and interstitial shows return early.
    /// </summary>
    public void ActiveRemoveAd()
    {
        PlayerPrefs.SetInt(KEY_REMOVE_AD, 1);
        HideBanner();
    }

    public void ShowBanner()
    {
        if (IsRemoveAd())
            return;

        if (m_BannerView != null)
            m_BannerView.Show();
    }

    public void HideBanner()
    {
        if (m_BannerView != null)
            m_BannerView.Hide();
    }

    /// <summary>
    /// Does not check the remove-ad flag. When no video is loaded and no load has failed, a request
    /// is still pending, so the call does nothing and no result callback fires.
    /// </summary>
    public void ShowRewardBasedVideo()
    {
        if (this.m_RewardBasedVideo.IsLoaded())
        {
            this.m_RewardBasedVideo.Show();
        }
        else if (m_IsRewardLoadFailed)
        {
            this.m_RewardBasedVideo.LoadAd(this.RequestAd(), m_AdsId.videoRewardId);
        }
    }


    /// <summary>
    /// Shows the interstitial regardless of the counter and resets it; with nothing loaded it
    /// reloads only after a failed load.
    /// </summary>
    public void ForceShowAd()
    {
        if (IsRemoveAd())
            return;

        if (m_AdsView.IsLoaded())
        {
            m_Count = 0;
            m_AdsView.Show();
        }
        else if (m_IsAdLoadFailed)
        {
            StartCoroutine(LoadAds());
        }
    }

    /// <summary>
    /// With m_NumberToShow 3, calls one and two only count; call three shows a loaded interstitial
    /// and resets to 0. If none is loaded, the count stays at 3, so the next call tries again.
    /// </summary>
    public void ShowAds()
    {
        if (IsRemoveAd())
            return;

        m_Count++;
        if (m_Count >= m_NumberToShow)
        {
            if (m_AdsView.IsLoaded())
            {
                m_Count = 0;
                m_AdsView.Show();
            }
            else if (m_IsAdLoadFailed)
            {
                StartCoroutine(LoadAds());
            }
        }
    }
    #endregion PUBLIC

    #region BANNER

    /// <summary>
    /// Maps the inspector AdType to an SDK size; any unlisted value falls through to SmartBanner.
    /// </summary>
    AdSize GetAdSize()
    {
        switch (m_AdType)
        {
            case AdType.Banner:
                return AdSize.Banner;
            case AdType.IABBanner:
                return AdSize.IABBanner;
            case AdType.Leaderboard:
                return AdSize.Leaderboard;
            case AdType.MediumRectangle:
                return AdSize.MediumRectangle;
            default:
            case AdType.SmartBanner:
                return AdSize.SmartBanner;
        }
    }

    /// <summary>
    /// Creates the banner at m_AdPosition and sends its request; the yield only makes this a
    /// coroutine that ends on the next frame.
    /// </summary>
    IEnumerator LoadBanner()
    {
        m_BannerView = new BannerView(m_AdsId.bannerId, GetAdSize(), m_AdPosition);

        m_BannerView.LoadAd(RequestAd());
        yield return 0;
    }
    void HandleBannerLoaded(object sender, EventArgs args)
    {
        Debug.Log("Long Banner Loaded");
    }
    #endregion BANNER

    #region Video
    IEnumerator LoadAds()
    {
        // A new interstitial is made for every load; the previous one leaves its handlers and is
        // destroyed, so only the current one reports events.
        RemoveAdEvent();
        if (m_AdsView != null)
        {
            m_AdsView.Destroy();
        }
        m_AdsView = new InterstitialAd(m_AdsId.interstitialId);

        // Add Event Handlers         
        AddEvents();
        m_AdsView.LoadAd(RequestAd());
        yield return 0;
    }

    void AddEvents()
    {
        if (m_AdsView != null)
        {
            m_AdsView.OnAdLoaded += HandleInterstitialLoaded;
            m_AdsView.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            m_AdsView.OnAdClosed += HandleInterstitialClosed;
        }
    }

    void RemoveAdEvent()
    {
        if (m_AdsView != null)
        {
            m_AdsView.OnAdLoaded -= HandleInterstitialLoaded;
            m_AdsView.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
            m_AdsView.OnAdClosed -= HandleInterstitialClosed;
        }
    }
    #endregion

    void RemoveEvents()
    {
        RemoveAdEvent();
    }
    #region Video

    void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        m_IsAdLoadFailed = false;
        Debug.Log("HandleInterstitialLoaded event received.");

    }

    void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        m_IsAdLoadFailed = true;
        Debug.Log("HandleInterstitialFailedToLoad event received with message: " + args.Message);

    }

    void HandleInterstitialOpened(object sender, EventArgs args)
    {
        if (viewInterstitialResult != null)
        {
            viewInterstitialResult(false);
        }
    }

    /// <summary>
    /// The next interstitial is requested before the callback, so a caller that shows again at once
    /// finds a load under way.
    /// </summary>
    void HandleInterstitialClosed(object sender, EventArgs args)
    {
        StartCoroutine(LoadAds());

        Debug.Log("HandleInterstitialClosed event received");
        if (viewInterstitialResult != null)
        {
            viewInterstitialResult(true);
        }
    }
    #endregion
    /// <summary>
    /// In testMode the request names SIMULATOR and each deviceIds entry as test devices, so
    /// deviceIds must be non-null then; otherwise a plain request is built.
    /// </summary>
    AdRequest RequestAd()
    {
        AdRequest.Builder builder = new AdRequest.Builder();
        if (testMode)
        {
            builder.AddTestDevice("SIMULATOR");
            for (int i = 0; i < deviceIds.Count; i++)
            {
                Debug.Log("ID: " + deviceIds[i]);
                builder.AddTestDevice(deviceIds[i]);
            }
        }
        return builder.Build();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        RemoveEvents();

        if (m_BannerView != null)
        {
            m_BannerView.Destroy();
        }

        if (m_AdsView != null)
        {
            m_AdsView.Destroy();
        }
    }
}
