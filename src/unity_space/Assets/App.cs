/*
 * A single scene object sets up Google AdMob ads and Google Play billing, and exposes banner and
 * full-screen ad calls to the rest of the game. Start registers the ad unit IDs and hooks the load
 * events, so ShowInterstisials and ShowVideo only request a load; the matching Loaded handler then
 * displays the ad. Billing runs as a chain of one-shot callbacks: connecting, then retrieving
 * products on a successful setup, then requesting the "support_1000" purchase. The purchase result
 * is reported in a native dialog and in the log.
 */
using SA.Common.Pattern;
using System;
using UnityEngine;

public class App : MonoBehaviour {

    /// <summary>
    /// Static access point set in Awake; if several App objects wake, the last one to do so wins.
    /// </summary>
    public static App ins;

    public string gameName;
    public string marketUrl;
    public float version;

    /// <summary>
    /// Pairs a localized name with an icon, used here for the gold and exp entries.
    /// </summary>
    [System.Serializable]
    public class Specific {
        public JLang.Data name;
        public Sprite icon;
    }

    public Specific gold;

    public Specific exp;
    /////////////////////////////////////////////////////////////////////////////////////
    ///
    /// 광고
    ///
    ///////////////////////////////////////////////////////////////////////////////////// 
    public string bannerId;
    /// <summary>
    /// These IDs are read once in Start, so editing them later at runtime changes nothing.
    /// </summary>
    public string interstisialId;
    public string videoId;

    /// <summary>
    /// Static, so one banner is shared by every App instance and is created at most once while it
    /// stays non-null.
    /// </summary>
    public static GoogleMobileAdBanner googleBanner;

    void Awake()
    {
        ins = this;
    }

    void Start()
    {
        // 광고초기화
        AndroidAdMob.Client.Init(bannerId);
        // Loading and showing are split: these handlers call the Show method once the load event
        // fires.
        AndroidAdMob.Client.SetInterstisialsUnitID(interstisialId);
        Singleton<AndroidAdMobController>.Instance.SetRewardedVideoAdUnitID(videoId);
        AndroidAdMob.Client.OnInterstitialLoaded += OnInterstisialsLoaded;
        AndroidAdMob.Client.OnInterstitialOpened += OnInterstisialsOpen;

        Singleton<AndroidAdMobController>.Instance.OnRewardedVideoLoaded += HandleOnRewardedVideoLoaded;
        Singleton<AndroidAdMobController>.Instance.OnRewardedVideoAdClosed += HandleOnRewardedVideoAdClosed;


        // The handlers are attached before Connect so that the setup result cannot arrive before
        // anyone is listening.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.Client.Connect();
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    ///
    /// IAP
    /// 
    //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    private void OnBillingConnected(BillingResult result)
    {
        // Detached first so this handler runs once per subscription, even if setup reports again.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
        if (result.IsSuccess)
        {
            // Product retrieval is only started after a successful setup; a failed setup just
            // shows the response dialog below.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        }

        AndroidMessage.Create("Response??? ", result.Response + " " + result.Message);
        Debug.Log("Response: " + result + " " + result.Message);
    }

    private void OnRetrieveProductsFinised(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
        if (result.IsSuccess)
        {

            AndroidMessage.Create("Success", "Billing init complete inventory contains: " + AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count + " products");
            Debug.Log("Billing init complete inventory contains: " + AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count + " products");
            foreach (GoogleProductTemplate tpl in AndroidInAppPurchaseManager.Client.Inventory.Products)
            {
                Debug.Log(tpl.Title);
            }
        }
        else
        {
            AndroidMessage.Create("Connection Response", result.Response + " " + result.Message);
        }
        Debug.Log("Connection Response: " + result.Response + " " + result.Message);

        // This runs after every retrieval result, success or failure, and requests the purchase of
        // this SKU.
        AndroidInAppPurchaseManager.Client.Purchase("support_1000");
    }

    private void OnProductPurchased(BillingResult result)
    {
        if (result.IsSuccess)
        {
            // On success the dialog shows the SKU and the raw purchase JSON returned by the store.
            AndroidMessage.Create("Product Purchased", result.Purchase.SKU + "\n Full Response: " + result.Purchase.OriginalJson);
        }
        else
        {
            AndroidMessage.Create("Product Purchase Failed", result.Response + " " + result.Message);
        }
        Debug.Log("Purchased Response: " + result.Response + " " + result.Message);
    }




    //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    ///
    /// 광고
    /// 
    //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    public void ToggleBanner(bool _isOn)
    {
        if (_isOn)
        {

            // The banner is created lazily on the first request to turn it on; later requests only
            // show the existing one.
            if (googleBanner != null)
            {
                googleBanner.Show();
            }

            else
            {
                Debug.Log("UnityJ : make banner!");
                googleBanner = AndroidAdMob.Client.CreateAdBanner(TextAnchor.UpperRight, GADBannerSize.BANNER);
            }
        }

        else if (googleBanner != null)
        {
            // Turning the banner off before it was ever created does nothing.
            googleBanner.Hide();
        }

    }

    public void ShowFullScreenAd(float _interstisialWeight, float _videoWeight)
    {
        // The weights are probabilities on one draw in [0,1]. For example, with 0.3 and 0.2 a draw
        // below 0.3 shows an interstitial, a draw from 0.3 to below 0.5 shows a video, and any
        // other draw shows nothing. A total of 1 or more can still miss only on a draw of exactly
        // 1.
        float totalWeight = _interstisialWeight + _videoWeight;

        float rand = UnityEngine.Random.Range(0f, 1f);

        if (rand < _interstisialWeight)
        {
            print("interstial ad show!");
            ShowInterstisials();
        }
        else if (rand < totalWeight)
        {
            print("video ad show!");
            ShowVideo();
        }
        else
            print("no ad");
    }

    public void ShowInterstisials()
    {
        // This only starts a load; OnInterstisialsLoaded, hooked in Start, displays the ad when it
        // is ready.
        AndroidAdMob.Client.LoadInterstitialAd();
    }

    public void ShowVideo()
    {
        AndroidAdMob.Client.LoadRewardedVideo();
    }

    private void OnInterstisialsLoaded()
    {
        // Fires for each loaded interstitial, so every load request ends in the ad being shown.
        AndroidAdMob.Client.ShowInterstitialAd();
    }

    private void OnInterstisialsOpen()
    {
    }

    private void HandleOnRewardedVideoLoaded()
    {
        // Shows the rewarded video as soon as a load requested by ShowVideo completes.
        AndroidAdMob.Client.ShowRewardedVideo();
    }

    private void HandleOnRewardedVideoAdClosed()
    {
    }

}
