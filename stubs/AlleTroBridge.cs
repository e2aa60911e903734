// Stand-in for the AlleTro native bridge plug-in (store, Game Center, notifications, share, mail,
// analytics). Callbacks arrive at the next frame, as native callbacks do, and only for event names
// someone listens to. The store answers unpaid: only a test's own call marks a product bought.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class BridgeEvents
{
	public const string GAME_CENTER_PLAYER_AUTHENTICATED = "GAME_CENTER_PLAYER_AUTHENTICATED";
	public const string GAME_CENTER_LEADERBOARD_SCORE_LOADED = "GAME_CENTER_LEADERBOARD_SCORE_LOADED";
	public const string GAME_CENTER_ACHIEVEMENTS_LOADED = "GAME_CENTER_ACHIEVEMENTS_LOADED";
	public const string PLAYER_DISCONNECTED = "PLAYER_DISCONNECTED";
	public const string PACKAGE_INSTALLED = "PACKAGE_INSTALLED";
	public const string ON_PRODUCT_PURCHASED = "ON_PRODUCT_PURCHASED";
	public const string ON_PRODUCT_CONSUMED = "ON_PRODUCT_CONSUMED";
	public const string ON_BILLING_SETUP_FINISHED = "ON_BILLING_SETUP_FINISHED";
	public const string ON_RETRIEVE_PRODUC_FINISHED = "ON_RETRIEVE_PRODUC_FINISHED";
	public const string BILLINGHELPERR_USER_CANCELLED = "BILLINGHELPERR_USER_CANCELLED";
	public const string BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE";
	public const string BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED";
	public const string BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE";
	public const string BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR";
	public const string BILLING_RESPONSE_RESULT_ERROR = "BILLING_RESPONSE_RESULT_ERROR";
	public const string BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED";
}

public class AchievementInfo
{
	public string Id;
	public bool Obtained;
}

namespace AlleTro
{
	public class ProductTemplate
	{
		public string Id;
		double price = 0.99;
		public double GetPrice() { return price; }
		public string GetCurrencyCode() { return "USD"; }
	}

	public static class Bridge
	{
		public static event Action<bool> OnGameCenterAuth, OnBillingConnected, OnRetrieveProductFinished;
		public static event Action<bool, int> OnScoreLoaded;
		public static event Action OnPlayerDisconnected;
		public static event Action<List<AchievementInfo>> OnAchievementsLoaded;
		public static event Action<string, bool> OnPackageInstalled;
		public static event Action<string, string, string, bool> OnTransactionComplete;
		public static event Action<bool, string, string> OnProductConsumed;

		/// <summary>Every call kept, in order: notifications, share, mail, URLs, analytics, store.</summary>
		public static readonly List<string> Calls = new List<string>();
		/// <summary>Packages installed on the device; empty unless a test fills it.</summary>
		public static readonly HashSet<string> InstalledPackages = new HashSet<string>();
		static readonly HashSet<string> listening = new HashSet<string>();
		static readonly HashSet<string> products = new HashSet<string>();
		static readonly HashSet<string> bought = new HashSet<string>();
		static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		static readonly Dictionary<string, int> scores = new Dictionary<string, int>();

		public static bool IsPlayerConnected { get; private set; }
		public static bool IsStoreLoaded { get; private set; }
		public static bool IsConnected { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

		static void Log(string call)
		{
			Calls.Add(call);
			Debug.Log("Bridge." + call);
		}

		static void Send(string eventName, Action callback)
		{
			Engine.Later(() => { if (listening.Contains(eventName)) callback(); });
		}

		public static void addEventListener(string eventName) { listening.Add(eventName); }
		public static void removeEventListener(string eventName) { listening.Remove(eventName); }

		// Game Center
		public static void initGameCenterManager()
		{
			IsPlayerConnected = true;
			Send(BridgeEvents.GAME_CENTER_PLAYER_AUTHENTICATED, () => OnGameCenterAuth?.Invoke(true));
		}

		/// <summary>The player signs out of Game Center on the device.</summary>
		public static void DisconnectPlayer()
		{
			IsPlayerConnected = false;
			Send(BridgeEvents.PLAYER_DISCONNECTED, () => OnPlayerDisconnected?.Invoke());
		}

		public static void showLeaderboard(string leaderboardId) { Log("showLeaderboard(" + leaderboardId + ")"); }

		public static void reportScore(int score, string leaderboardId)
		{
			scores[leaderboardId] = score;
			Log("reportScore(" + score + ", " + leaderboardId + ")");
		}

		public static void loadCurrentPlayerScore(string leaderboardId)
		{
			int score;
			scores.TryGetValue(leaderboardId, out score);
			Send(BridgeEvents.GAME_CENTER_LEADERBOARD_SCORE_LOADED, () => OnScoreLoaded?.Invoke(true, score));
		}

		public static void RegisterAchievement(string id) { if (!achievements.ContainsKey(id)) achievements[id] = false; }

		public static void UnlockAchievement(string id)
		{
			achievements[id] = true;
			Log("UnlockAchievement(" + id + ")");
		}

		public static void LoadAchievements()
		{
			List<AchievementInfo> list = achievements.Select(a => new AchievementInfo { Id = a.Key, Obtained = a.Value }).ToList();
			Send(BridgeEvents.GAME_CENTER_ACHIEVEMENTS_LOADED, () => OnAchievementsLoaded?.Invoke(list));
		}

		// Store
		public static void addProduct(string productId) { products.Add(productId); }
		public static void SubscribeInAppPurchases() { }

		public static void loadStore()
		{
			Engine.Later(() => IsStoreLoaded = true);
			Send(BridgeEvents.ON_BILLING_SETUP_FINISHED, () => OnBillingConnected?.Invoke(true));
		}

		public static void RetrieveProducDetails() { Send(BridgeEvents.ON_RETRIEVE_PRODUC_FINISHED, () => OnRetrieveProductFinished?.Invoke(true)); }

		public static ProductTemplate GetProductById(string productId) { return products.Contains(productId) ? new ProductTemplate { Id = productId } : null; }

		public static string getProductLocalizedPrice(string productId) { return "$" + GetProductById(productId).GetPrice(); }

		public static bool IsProductPurchased(string productId) { return bought.Contains(productId); }

		/// <summary>For tests only: the store holds the product as bought by this player.</summary>
		public static void SetBoughtByTest(string productId) { bought.Add(productId); }

		public static void buyProduct(string productId)
		{
			Log("buyProduct(" + productId + ")");
			bool ok = bought.Contains(productId);
			Send(BridgeEvents.ON_PRODUCT_PURCHASED, () => OnTransactionComplete?.Invoke(ok ? "purchased" : "failed", productId, ok ? null : BridgeEvents.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE, ok));
		}

		public static void restorePurchases()
		{
			Log("restorePurchases()");
			if (bought.Count == 0) Send(BridgeEvents.ON_PRODUCT_PURCHASED, () => OnTransactionComplete?.Invoke("failed", string.Empty, BridgeEvents.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED, false));
			foreach (string productId in bought.ToArray()) Send(BridgeEvents.ON_PRODUCT_PURCHASED, () => OnTransactionComplete?.Invoke("restored", productId, null, true));
		}

		public static void Consume(string productId)
		{
			Log("Consume(" + productId + ")");
			bool ok = bought.Remove(productId);
			Send(BridgeEvents.ON_PRODUCT_CONSUMED, () => OnProductConsumed?.Invoke(ok, productId, ok ? null : BridgeEvents.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED));
		}

		// Device
		public static void CheckIsPackageInstalled(string packageId)
		{
			bool installed = InstalledPackages.Contains(packageId);
			Send(BridgeEvents.PACKAGE_INSTALLED, () => OnPackageInstalled?.Invoke(packageId, installed));
		}

		public static void RequestNotificationPermissions() { Log("RequestNotificationPermissions()"); }
		public static void CancelAllLocalNotifications() { Log("CancelAllLocalNotifications()"); }
		public static void ApplicationIconBadgeNumber(int number) { Log("ApplicationIconBadgeNumber(" + number + ")"); }
		public static void ScheduleNotification(int seconds, string text, bool sound, int badge) { Log("ScheduleNotification(" + seconds + ", " + text + ")"); }
		public static void sendMail(string subject, string recipient) { Log("sendMail(" + subject + ", " + recipient + ")"); }
		public static void startShareIntent(string title, string text) { Log("startShareIntent(" + title + ", " + text + ")"); }
		public static void openUrl(string url) { Log("openUrl(" + url + ")"); }

		// Analytics
		public static void StartSessionGoogleAnalytics(GoogleAnalyticsV3 tracker) { Log("StartSessionGoogleAnalytics(" + tracker.productName + ")"); }
		public static void logScreenGoogleAnalytics(string screen, string extra) { Log("logScreenGoogleAnalytics(" + screen + ")"); }
		public static void logEventGoogleAnalytics(string category, string action, string label, string value = null) { Log("logEventGoogleAnalytics(" + category + ", " + action + ", " + label + ")"); }

		public static void logRealMoneyPurchase(string item, int quantity, string category, double price, string currency, string extra)
		{
			Log("logRealMoneyPurchase(" + item + ", " + price + " " + currency + ")");
		}

		/// <summary>Host and tests: a new device, with nothing bought, signed in or listened to.</summary>
		public static void Reset()
		{
			OnGameCenterAuth = OnBillingConnected = OnRetrieveProductFinished = null;
			OnScoreLoaded = null; OnPlayerDisconnected = null; OnAchievementsLoaded = null;
			OnPackageInstalled = null; OnTransactionComplete = null; OnProductConsumed = null;
			Calls.Clear(); InstalledPackages.Clear(); listening.Clear(); products.Clear(); bought.Clear();
			achievements.Clear(); scores.Clear();
			IsPlayerConnected = IsStoreLoaded = false;
		}
	}
}
