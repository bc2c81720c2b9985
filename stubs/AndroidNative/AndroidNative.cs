// Stand-in for Stan's Assets Android Native (AdMob and Google Play billing), headless: these services are not rebuilt.
// Ads record what was asked and answer load/show with their events on the next frame. Billing answers UNPAID: setup and
// product retrieval succeed with an empty inventory, a purchase fails unless a test's own TestSetPurchase(sku) call allowed it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;
		static Singleton() { PluginQueue.resetters.Add(() => instance = null); }
		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(instance.gameObject);
				}
				return instance;
			}
		}
	}
}

public enum GADBannerSize { BANNER }

public interface GoogleMobileAdBanner
{
	void Show();
	void Hide();
}

public interface GoogleMobileAdInterface
{
	void Init(string ad_unit_id);
	void SetInterstisialsUnitID(string ad_unit_id);
	GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size);
	void LoadInterstitialAd();
	void ShowInterstitialAd();
	void LoadRewardedVideo();
	void ShowRewardedVideo();
	event Action OnInterstitialLoaded;
	event Action OnInterstitialOpened;
}

public class AndroidAdBanner : GoogleMobileAdBanner
{
	public bool IsLoaded { get; internal set; }
	public bool IsOnScreen { get; internal set; }
	public bool ShowOnLoad = true;
	public void Show() { if (IsLoaded) IsOnScreen = true; else ShowOnLoad = true; }
	public void Hide() { if (IsLoaded) IsOnScreen = false; else ShowOnLoad = false; }
}

public class AndroidAdMob
{
	public static GoogleMobileAdInterface Client { get { return SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance; } }
}

public class AndroidAdMobController : SA.Common.Pattern.Singleton<AndroidAdMobController>, GoogleMobileAdInterface
{
	// What the game asked of the ad service, for a host or test to read.
	public string BannersUunitId, InterstisialUnitId, RewardedVideoAdUnitId;
	public readonly List<AndroidAdBanner> banners = new List<AndroidAdBanner>();
	public bool IsInterstitialLoaded, IsRewardedVideoLoaded;
	public int InterstitialLoads, InterstitialShows, RewardedVideoLoads, RewardedVideoShows;

	public bool IsInited { get; private set; }
	public event Action OnInterstitialLoaded, OnInterstitialOpened, OnInterstitialClosed;
	public event Action OnRewardedVideoLoaded, OnRewardedVideoAdOpened, OnRewardedVideoAdClosed;

	public void Init(string ad_unit_id) { if (IsInited) { Debug.LogWarning("AndroidAdMobController: Init called only once"); return; } IsInited = true; BannersUunitId = ad_unit_id; }
	public void SetInterstisialsUnitID(string ad_unit_id) { InterstisialUnitId = ad_unit_id; }
	public void SetRewardedVideoAdUnitID(string ad_unit_id) { RewardedVideoAdUnitId = ad_unit_id; }

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		if (!IsInited) { Debug.LogWarning("CreateAdBanner shoudl be called only after Init function. Call ignored"); return null; }
		var b = new AndroidAdBanner { };
		banners.Add(b);
		PluginQueue.Later(() => { b.IsLoaded = true; if (b.ShowOnLoad) b.IsOnScreen = true; });
		return b;
	}

	public void LoadInterstitialAd()
	{
		if (!IsInited) { Debug.LogWarning("LoadInterstitialAd shoudl be called only after Init function. Call ignored"); return; }
		InterstitialLoads++;
		PluginQueue.Later(() => { IsInterstitialLoaded = true; OnInterstitialLoaded?.Invoke(); });
	}

	public void ShowInterstitialAd()
	{
		if (!IsInterstitialLoaded) { Debug.LogWarning("ShowInterstitialAd: no interstitial loaded"); return; }
		IsInterstitialLoaded = false;
		InterstitialShows++;
		// In this code, Opened and Closed are raised one right after the other in one deferred
		// callback, and no ad is drawn. Code that waits for the close, here and in
		// ShowRewardedVideo, therefore goes on at once. On a device, AdMob reports the close only
		// when the user dismisses the ad.
		PluginQueue.Later(() => { OnInterstitialOpened?.Invoke(); OnInterstitialClosed?.Invoke(); });
	}

	public void LoadRewardedVideo()
	{
		RewardedVideoLoads++;
		PluginQueue.Later(() => { IsRewardedVideoLoaded = true; OnRewardedVideoLoaded?.Invoke(); });
	}

	public void ShowRewardedVideo()
	{
		if (!IsRewardedVideoLoaded) { Debug.LogWarning("ShowRewardedVideo: no rewarded video loaded"); return; }
		IsRewardedVideoLoaded = false;
		RewardedVideoShows++;
		PluginQueue.Later(() => { OnRewardedVideoAdOpened?.Invoke(); OnRewardedVideoAdClosed?.Invoke(); });
	}
}

public class GoogleProductTemplate
{
	public string Title = "";
}

public class GooglePurchaseTemplate
{
	public string SKU = "", OrderId = "", OriginalJson = "", Token = "";
}

public class AndroidInventory
{
	public readonly List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
	public readonly List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();
}

public class BillingResult
{
	public const int OK = 0, USER_CANCELED = 1, SERVICE_UNAVAILABLE = 2;
	public readonly int Response;
	public readonly string Message;
	public readonly GooglePurchaseTemplate Purchase;
	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null) { Response = response; Message = message; Purchase = purchase; }
	public bool IsSuccess { get { return Response == OK; } }
	public override string ToString() { return "BillingResult(" + Response + ": " + Message + ")"; }
}

public class AndroidInAppPurchaseManager : SA.Common.Pattern.Singleton<AndroidInAppPurchaseManager>
{
	public static event Action<BillingResult> ActionBillingSetupFinished, ActionRetrieveProducsFinished, ActionProductPurchased;
	public static AndroidInAppPurchaseManager Client { get { return Instance; } }

	public AndroidInventory Inventory { get; private set; } = new AndroidInventory();
	public bool IsConnected { get; private set; }
	readonly HashSet<string> paidByTest = new HashSet<string>();

	public void Connect() { Connect(null); } // the key then comes from the plug-in's settings asset
	public void Connect(string base64EncodedPublicKey)
	{
		// the key only identifies the app to Google Play; it proves no payment
		PluginQueue.Later(() => { IsConnected = true; ActionBillingSetupFinished?.Invoke(new BillingResult(BillingResult.OK, "Setup successful.")); });
	}

	public void RetrieveProducDetails()
	{
		PluginQueue.Later(() => ActionRetrieveProducsFinished?.Invoke(IsConnected
			? new BillingResult(BillingResult.OK, "Inventory refresh done.")
			: new BillingResult(BillingResult.SERVICE_UNAVAILABLE, "Billing service is not connected")));
	}

	public void Purchase(string SKU)
	{
		PluginQueue.Later(() =>
		{
			BillingResult r;
			if (!IsConnected) r = new BillingResult(BillingResult.SERVICE_UNAVAILABLE, "Billing service is not connected");
			else if (paidByTest.Remove(SKU))
			{
				var p = new GooglePurchaseTemplate { SKU = SKU, OrderId = "TEST." + Guid.NewGuid().ToString("N"), Token = Guid.NewGuid().ToString("N") };
				p.OriginalJson = "{\"orderId\":\"" + p.OrderId + "\",\"productId\":\"" + SKU + "\",\"purchaseState\":0,\"purchaseToken\":\"" + p.Token + "\"}";
				Inventory.Purchases.Add(p);
				r = new BillingResult(BillingResult.OK, "Success", p);
			}
			else r = new BillingResult(BillingResult.USER_CANCELED, "Purchase not paid");
			ActionProductPurchased?.Invoke(r);
		});
	}

	// For tests only: lets the next Purchase(sku) of this product come back paid. Nothing in the game calls it.
	public void TestSetPurchase(string SKU) { paidByTest.Add(SKU); }

	internal static void ResetAll() { ActionBillingSetupFinished = null; ActionRetrieveProducsFinished = null; ActionProductPurchased = null; }
}

public class AndroidMessage
{
	AndroidMessage(string title, string message) { }
	public static AndroidMessage Create(string title, string message)
	{
		// This code only logs the title and message and returns an object with no buttons or
		// events. Android Native shows a native Android dialog instead.
		Debug.Log(title + ": " + message);
		return new AndroidMessage(title, message);
	}
}
