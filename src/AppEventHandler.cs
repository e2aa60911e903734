/*
 * Wires the game's platform services into the Unity lifecycle: store products, game-service
 * sign-in and achievements, local notifications, analytics, and interstitial or rewarded ads.
 * Awake publishes the instance, registers sign-in and billing listeners on the LabCave bridge and
 * configures analytics, and Start loads notification texts and starts the first-ad flow. Store
 * setup runs as a chain of callbacks, OnBillingConnected then OnRetriveProductsFinised, which
 * raises checkPurchases so that Update reconciles owned products with saved flags on the next
 * frame. Purchase and consume callbacks grant items through PurchasesManager. The ad delegate
 * methods feed firstAdLoaded and the static totalTime timer that Update and ShowPromotion share.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using System.Collections.Generic;
using System;
using Purchases;
using System.Diagnostics;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LabCave = AlleTro;
/// <summary>
/// Acts as the mediation delegate, so the ad SDK calls OnMediationLoaded, OnShow, OnClose,
/// OnReward, OnClick and OnError on this component.
/// </summary>
public class AppEventHandler : MonoBehaviour, MobusiMediationDelegate
{
	/// <summary>
	/// Static copy of AppEventHandlerData.Instance, taken in Awake. The static FirstTimeNewVersion
	/// and UpdateToNewVersion read it, so an instance must have run Awake before they are called.
	/// </summary>
	private static AppEventHandlerData appData;
	/// <summary>
	/// Product suffixes. InitBilling and checkPendingPurchases put BundleIdPurchases in front of
	/// them. The switch in OnProcessingPurchasedProduct compares DoubleCoinsId and NoAdsId with the
	/// received identifier as written. PackShopCarsId and oldUnlockAllId hold the same text.
	/// </summary>
	public const string DoubleCoinsId = "doublecoins"; 
	public const string NoAdsId = "noads";
	public const string PackIniId = "boostpackoffer";
	public const string PackStarterId = "starterpackoffer";
	public const string PackSkinsId = "pack02";
	public const string PackCarsId = "unlockalloffer";
	public const string PackStarterShopId = "starterpack";
	public const string PackBoostId = "boostpack";
	public const string PackShopSkinsId = "unlockallskins";
	public const string PackShopCarsId = "unlockall";	
	/// <summary>
	/// These are registered with the store in InitBilling only, and nothing else here matches
	/// against them.
	/// </summary>
	private const string player3Id = "reddilo";
	private const string player4Id = "darkbrownovi";
	private const string oldUnlockAllId = "unlockall";

	/// <summary>
	/// Index-aligned with AchievementPoints. OnGameCenterAuth unlocks Achievements[i] when the
	/// saved high score reaches AchievementPoints[i], so both arrays need the same length. With a
	/// high score of 150000 the first three unlock (2500, 10000, 100000).
	/// </summary>
	public static readonly string[] Achievements = 
	{
		"achievement_slow_robber",
		"achievement_regular_robber",
		"achievement_fast_robber",
		"achievement_faster_robber",
		"achievement_the_fastest_robber"
	};

	public static readonly int [] AchievementPoints =
	{
		2500,
		10000,
		100000,
		1000000,
		2000000
	};

	public static int RacesBetweenAds = 2;
	/// <summary>
	/// Seconds of qualifying main-menu time that Update adds up in totalTime before it tries an
	/// interstitial.
	/// </summary>
	public float TimeBetweenAds = 30.0f;
	/// <summary>
	/// Static, so the countdown is shared by every instance. Update, ShowPromotion and
	/// ResetAdvertisingTimer set it back to 0.
	/// </summary>
	private static float totalTime = 0;
	/// <summary>
	/// Starts at 1. UpdateAddRaces adds one, RasetAddRaces returns it to 1, and GetAddRaces exposes
	/// it to callers.
	/// </summary>
	private static int addRaces = 1;

	/// <summary>
	/// True until the first ad closes. OnClose uses it to start game-service sign-in only on that
	/// first close.
	/// </summary>
	private bool firstAd = true;
	/// <summary>
	/// Set by OnMediationLoaded when an interstitial or video interstitial arrives; FirstAd polls
	/// it.
	/// </summary>
	private bool firstAdLoaded = false;

	/// <summary>
	/// Static guard that makes InitBilling register products and handlers only once while it stays
	/// set, even if another instance runs Awake later.
	/// </summary>
	private static bool listnersAddedBilling = false;

	/// <summary>
	/// Filled in Start with seven texts whose indexes match NotificationsTime. It stays null until
	/// Start runs, which is why OnApplicationPause checks it.
	/// </summary>
	private string[] NotificationsText;
	/// <summary>
	/// Notification delays in seconds. For example, 48 * 3600 = 172800 (two days), 5 * 24 * 3600 =
	/// 432000 (five days), and the last is 60 * 24 * 3600 = 5184000.
	/// </summary>
	private readonly int[] NotificationsTime = { (48 * 3600), (5 * 24 * 3600), (7 * 24 * 3600), (15 * 24 * 3600), 2074000, (30 * 24 * 3600), (60 * 24 * 3600) };
	private string FreeGiftText;

	/// <summary>
	/// Set in Awake. It is true only on iPhone and Android players, and it gates ads, notifications
	/// and the first-ad flow.
	/// </summary>
	private bool isiOSorAndroid = false;

	private const string admobPremiumAdUnit = "ca-app-pub-0000000000000000/0000000000";

	private bool firstAppLauch = false;

	private bool achievementsLoaded = false;

	/// <summary>
	/// Limit on sign-in attempts for players who never connected. InitAndroid tries while the saved
	/// count is below it, so saved counts 0, 1 and 2 try and 3 stops.
	/// </summary>
	private int maxConnectionAttemps = 3;
	private int playerConnectionAttemps = 0;

	/// <summary>
	/// Raised by OnRetriveProductsFinised and cleared in Update right after checkPendingPurchases,
	/// so the reconciliation runs from the next frame's Update.
	/// </summary>
	private bool checkPurchases = false;

	#region Events
	public delegate void ApplicationDidBecameActive();
	/// <summary>
	/// These events start with an empty delegate, so raising them with no subscribers does not
	/// throw.
	/// </summary>
	public event ApplicationDidBecameActive OnApplicationDidBecameActive = delegate {};
	
	public delegate void TransactionCompleteEventHandler(bool succeeded);
	public event TransactionCompleteEventHandler OnTransactionFinished = delegate {};

	public System.Action OnPlayerMadeAPurchase = delegate {};
	#endregion

	/// <summary>
	/// Set in Awake. If several instances exist, Instance returns the last one to wake.
	/// </summary>
	private static AppEventHandler instance;

	//GOOGLE ANALYTICS
	private GoogleAnalyticsV3 googleAnalytics;

	public static AppEventHandler Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// instance and appData are assigned before InitAndroid because it may call OnGameCenterAuth at
	/// once, and that reads appData.LeaderboardId. The analytics object is created inactive so its
	/// tracking code, product name, bundle id and version are set before Unity runs the component's
	/// Awake on activation.
	/// </summary>
	private void Awake ()
	{
        instance = this;
        appData = AppEventHandlerData.Instance;
        InitIOS();
        InitAndroid();        
		GameObject analyticsGameObject = new GameObject("AnalyticsObject");
		analyticsGameObject.SetActive(false);
		googleAnalytics = analyticsGameObject.AddComponent<GoogleAnalyticsV3>();
		googleAnalytics.IOSTrackingCode = googleAnalytics.androidTrackingCode = appData.AnalyticsTrackingCode;
		googleAnalytics.productName = appData.GameName;
		googleAnalytics.bundleIdentifier = appData.BundleId;
		googleAnalytics.bundleVersion = appData.BundleVersion;
		analyticsGameObject.SetActive(true);
		isiOSorAndroid = (Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android);

		// InitBilling reads PurchasesManager.Instance, so that manager must already exist when
		// this component wakes.
		InitBilling();
    }

    /// <summary>
    /// Registers an achievement bundle for every character and vehicle that has an AchievementId,
    /// then asks the bridge to load achievement states, which OnAchievementsLoaded receives. The
    /// check uses AchievementId, but the value registered and later looked up is AchievementBundle.
    /// </summary>
    void InitAchievements()
    {
        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
        {
            if (!string.IsNullOrEmpty(PurchasesManager.Instance.Characters[i].AchievementId))
            {
                LabCave.Bridge.RegisterAchievement(PurchasesManager.Instance.Characters[i].AchievementBundle);
            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
        {
            if (!string.IsNullOrEmpty(PurchasesManager.Instance.Vehicles[i].AchievementId))
            {
                LabCave.Bridge.RegisterAchievement(PurchasesManager.Instance.Vehicles[i].AchievementBundle);
            }
        }

        LabCave.Bridge.LoadAchievements();
        LabCave.Bridge.OnAchievementsLoaded += OnAchievementsLoaded;
        LabCave.Bridge.addEventListener(BridgeEvents.GAME_CENTER_ACHIEVEMENTS_LOADED);
    }

    /// <summary>
    /// Syncs unlocks in both directions for items not bought with real money. An item unlocked
    /// locally but not obtained remotely unlocks the achievement, and an achievement obtained
    /// remotely unlocks the item locally. Real-money items are left to checkPendingPurchases, and
    /// items whose bundle is missing from the list are skipped. The handler detaches itself at the
    /// end, and achievementsLoaded stops OnGameCenterAuth from starting another load.
    /// </summary>
    void OnAchievementsLoaded(List<AchievementInfo> achievementList)
    {
        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
        {
            if (PurchasesManager.Instance.Characters[i].Currency != CurrencyType.RealMoney)
            {
                AchievementInfo achievement = getAchievement(PurchasesManager.Instance.Characters[i].AchievementBundle, achievementList);
                if (achievement != null)
                {
                    if (PurchasesManager.Instance.Characters[i].IsUnlocked && !achievement.Obtained)
                    {
                        LabCave.Bridge.UnlockAchievement(achievement.Id);
                    } else
                    if (!PurchasesManager.Instance.Characters[i].IsUnlocked && achievement.Obtained)
                    {
                        PurchasesManager.Instance.UnlockCharacter(i, false, true);
                    }
                }
            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
        {
            if (PurchasesManager.Instance.Vehicles[i].Currency != CurrencyType.RealMoney)
            {
                AchievementInfo achievement = getAchievement(PurchasesManager.Instance.Vehicles[i].AchievementBundle, achievementList);
                if (achievement != null)
                {
                    if (PurchasesManager.Instance.Vehicles[i].IsUnlocked && !achievement.Obtained)
                    {
                        LabCave.Bridge.UnlockAchievement(achievement.Id);
                    } else
                    if (!PurchasesManager.Instance.Vehicles[i].IsUnlocked && achievement.Obtained)
                    {
                        PurchasesManager.Instance.UnlockVehicle(i, false, true);
                    }
                }
            }
        }

        achievementsLoaded = true;

        LabCave.Bridge.removeEventListener(BridgeEvents.GAME_CENTER_ACHIEVEMENTS_LOADED);
        LabCave.Bridge.OnAchievementsLoaded -= OnAchievementsLoaded;
    }

    /// <summary>
    /// Linear search by Id. List.Find returns null when no entry matches, and both callers test for
    /// that.
    /// </summary>
    AchievementInfo getAchievement(string id, List<AchievementInfo> achievementList)
    {
        return achievementList.Find(
            (AchievementInfo achievement) =>
            {
                return achievement.Id == id;
            });
    }

	void Start ()
	{
		MobusiMediation.InitWithAppId ("YOUR_MOBUSI_APP_ID",this);
		TranslationsManager translations = TranslationsManager.Instance;
		// Notification texts are read once here, in the same order as NotificationsTime.
		NotificationsText = new string[7];
		NotificationsText[0] = translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_01");
		NotificationsText[1] = translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_02");
		NotificationsText[2] = translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_03");
		NotificationsText[3] = translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_04");
		NotificationsText[4] = translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_05");
		NotificationsText[5] = translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_06");
		NotificationsText[6] = translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_07");

		string gift = "⛽";

		// FreeGiftText wraps the translated free-gift line with the gift symbol on both sides,
		// separated by spaces.
		FreeGiftText = gift + " " +  translations.GetTranslationWithFullId("NOTIFICACIONES/FREE_GIFT") + " " + gift;

		//GOOGLE ANALYTICS
		LabCave.Bridge.StartSessionGoogleAnalytics(googleAnalytics);
		// Mobile-only setup: the first-ad flow, sign-in for no-ads players, notification
		// permission, and clearing the notifications and badge left from the last session.
		if (isiOSorAndroid)
		{
			OneAudienceUnity oneAudienceSDK = GetComponent<OneAudienceUnity> ();
			oneAudienceSDK.init ("YOUR_ONEAUDIENCE_APP_KEY");
			// The first-ad flow runs only when LoadNoAds and LoadTutorial both return false. If a
			// promotions carousel is in the scene, the first callback gets whether it was shown
			// and starts FirstAd only when it was not. The second callback starts FirstAd and
			// game-service sign-in. Without a carousel, FirstAd starts at once.
			if(!GameData.LoadNoAds () && !GameData.LoadTutorial()){
				CarouselPromotionsViewController cv = UnityEngine.Object.FindObjectOfType<CarouselPromotionsViewController>();			
				if(cv != null){
					UnityEngine.Debug.Log("Carousel not Null");
					cv.ShowIfMustShowOnStart(shown => {
						UnityEngine.Debug.Log("Carousel before shown: " + shown);
						if(!shown){
							UnityEngine.Debug.Log("Carousel not shown");
							StartCoroutine(FirstAd());
						}
					},() => {
						UnityEngine.Debug.Log("Carousel Init Game Center");
						StartCoroutine(FirstAd());
						LabCave.Bridge.initGameCenterManager ();
					});
				}else{
					UnityEngine.Debug.Log("Carousel is Null");
					StartCoroutine(FirstAd());
				}
			}			
			// No-ads players skip the first ad, so OnClose never starts sign-in for them; it
			// starts here instead.
			if(isiOSorAndroid && GameData.LoadNoAds())LabCave.Bridge.initGameCenterManager ();
			// Clears the notifications scheduled at the last pause or quit and resets the icon
			// badge, so they do not fire while the app is open.
			LabCave.Bridge.RequestNotificationPermissions ();
			LabCave.Bridge.CancelAllLocalNotifications ();
			LabCave.Bridge.ApplicationIconBadgeNumber (0);
		}

		GameData.DisableFirstTimeUseBehaviourIfNecessary();
	}
		
	/// <summary>
	/// Polls once a second until OnMediationLoaded sets firstAdLoaded, then waits one more second.
	/// After that it starts the chain that waits for level loading and a closed news panel before
	/// ShowPromotion. If no interstitial ever loads, the coroutine keeps waiting.
	/// </summary>
	IEnumerator FirstAd ()
	{
		while (!firstAdLoaded) {
			UnityEngine.Debug.Log(">> Waiting one more second");
			yield return new WaitForSeconds (1f);
		}
		yield return new WaitForSeconds (1.0f);
		if (firstAdLoaded)DelayedGUIControllerMobusi ();
	}

	void InitIOS ()
	{
	}

	/// <summary>
	/// Runs on every platform despite its name. It subscribes the sign-in, score and disconnect
	/// handlers, then decides whether to start sign-in. If the bridge already reports a connected
	/// player, OnGameCenterAuth runs immediately.
	/// </summary>
	void InitAndroid ()
	{
        LabCave.Bridge.addEventListener(BridgeEvents.GAME_CENTER_PLAYER_AUTHENTICATED);
        LabCave.Bridge.addEventListener(BridgeEvents.GAME_CENTER_LEADERBOARD_SCORE_LOADED);
        LabCave.Bridge.addEventListener(BridgeEvents.PLAYER_DISCONNECTED);

        LabCave.Bridge.OnGameCenterAuth += OnGameCenterAuth;
		LabCave.Bridge.OnScoreLoaded += OnScoreLoaded;
		LabCave.Bridge.OnPlayerDisconnected += OnPlayerDisconnected;

		//iOS if connected
		if (LabCave.Bridge.IsPlayerConnected)
		{
			OnGameCenterAuth(true);
		}
		
		// Sign-in is tried when the player was connected before or the saved attempt count is
		// below maxConnectionAttemps, and each try saves count + 1. Example: a saved 2 tries and
		// saves 3. On the next launch 3 < 3 is false, so only a saved connection starts sign-in
		// again.
		int attemps = GameData.LoadPlayerConnectionAttemps();
		if (GameData.LoadPlayerConnected () || attemps < maxConnectionAttemps)
		{
			attemps++;
			GameData.SavePlayerConnectionAttemps(attemps);
			LabCave.Bridge.initGameCenterManager ();
		}
	}

	/// <summary>
	/// Registers every sellable product as BundleIdPurchases + suffix. That covers the fixed ids,
	/// real-money vehicles and characters with a ProductId, and every pack, coin pack and buck pack
	/// by Id. The purchase, consume and setup handlers are attached before loadStore is called.
	/// listnersAddedBilling makes any later call return at once.
	/// </summary>
	void InitBilling()
	{
		if (listnersAddedBilling)
			return;

		string idPrefix = AppEventHandlerData.Instance.BundleIdPurchases;

		LabCave.Bridge.addProduct(idPrefix + DoubleCoinsId);
		LabCave.Bridge.addProduct(idPrefix + NoAdsId);
		//Prizes
		LabCave.Bridge.addProduct(idPrefix + player3Id);
		LabCave.Bridge.addProduct(idPrefix + player4Id);
		LabCave.Bridge.addProduct(idPrefix + oldUnlockAllId);

		foreach (VehicleData v in PurchasesManager.Instance.Vehicles)
		{	   
			if (v.Currency == CurrencyType.RealMoney && !string.IsNullOrEmpty(v.ProductId))
			{
				LabCave.Bridge.addProduct(idPrefix + v.ProductId);
			}
		}
		foreach (CharacterData c in PurchasesManager.Instance.Characters)
		{		
			if (c.Currency == CurrencyType.RealMoney && !string.IsNullOrEmpty(c.ProductId))
			{
				LabCave.Bridge.addProduct(idPrefix + c.ProductId);
			}
		}

		foreach(Pack p in PurchasesManager.Instance.Packs ) {
			LabCave.Bridge.addProduct(idPrefix + p.Id);
		}
		foreach(Pack p in PurchasesManager.Instance.CoinPacks) {
			LabCave.Bridge.addProduct(idPrefix + p.Id);
		}
		foreach(Pack p in PurchasesManager.Instance.BuckPacks) {
			LabCave.Bridge.addProduct(idPrefix + p.Id);
		}
		LabCave.Bridge.addEventListener (BridgeEvents.ON_PRODUCT_PURCHASED);
		LabCave.Bridge.addEventListener (BridgeEvents.ON_PRODUCT_CONSUMED);
		LabCave.Bridge.OnProductConsumed += OnProductConsumed;

		LabCave.Bridge.addEventListener (BridgeEvents.ON_BILLING_SETUP_FINISHED);
		LabCave.Bridge.OnBillingConnected += OnBillingConnected;
		LabCave.Bridge.OnTransactionComplete += OnTransactionComplete;
		LabCave.Bridge.SubscribeInAppPurchases (); //In case of Facebook
		LabCave.Bridge.loadStore ();

		listnersAddedBilling = true;
	}

	/// <summary>
	/// Persists game data when the application quits.
	/// </summary>
	void OnApplicationQuit(){
		GameData.SaveToDisk ();
	}

	/// <summary>
	/// On pause it saves mission and game data, pauses sounds, schedules the timed notifications
	/// and a free-box reminder, and suspends a running game. On resume it resumes sounds, refreshes
	/// the free box, clears notifications and the badge, and resumes a suspended game. It raises
	/// OnApplicationDidBecameActive last, after that state is restored.
	/// </summary>
	void OnApplicationPause (bool paused)
	{
		if (paused)
		{
			GameData.SaveMissionsAttributes();
		
			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.PauseAllSounds();
			}

			GameData.SaveToDisk ();

			if (isiOSorAndroid && NotificationsText != null)
			{
				// One notification per delay. The loop bound is NotificationsTime.Length and it
				// indexes NotificationsText with the same i, so both arrays must keep matching
				// lengths.
				for(int i = 0; i < NotificationsTime.Length; i++)
				{
					LabCave.Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
				}

				// A free-box reminder is scheduled only while no free box is available right now.
				if (ShopCharacter.Instance != null && !ShopCharacter.Instance.IsFreeBoxAvailable())
				{
					// The tick difference from the current UTC time gives the time left. The int
					// cast on TotalSeconds drops fractions, so 600.9 s becomes 600.
					var timeDiferenceNextFreeBox = new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks);
					var timeDiferenceFreeBoxReset = new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks);
				
					int dateDiferenceTotalSecondsNextFreeBox = (int)timeDiferenceNextFreeBox.TotalSeconds;
					int dateDiferenceTotalSecondsFreeBoxReset = (int)timeDiferenceFreeBoxReset.TotalSeconds;

					// At the free-box maximum only the reset time matters; otherwise the earlier
					// of the two times wins. Example: next box in 600 s and reset in 3600 s gives
					// a reminder at 600 s.
					if (ShopCharacter.Instance.MaxFreeBoxes())
					{
						LabCave.Bridge.ScheduleNotification(dateDiferenceTotalSecondsFreeBoxReset, FreeGiftText, true, 1);
					}
					else
					{
						LabCave.Bridge.ScheduleNotification(dateDiferenceTotalSecondsNextFreeBox < dateDiferenceTotalSecondsFreeBoxReset ? dateDiferenceTotalSecondsNextFreeBox : dateDiferenceTotalSecondsFreeBoxReset, FreeGiftText, true, 1);
					}
				}
			}

			// Suspends the game when a game and GUI exist and the game is either unpaused or
			// mid-resume, so the resume branch can restore it through OnClickGPResumeSuspend.
			if (GameAttribute.gameAttribute != null && GUIController.instance != null && (!GameAttribute.gameAttribute.pause || GUIController.instance.IsResuming()))
			{	
				GUICallbacks.instance.OnClickGPSuspend();
			}
		} else
		{
			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.ResumeAllSounds();
			}

			if (GUIController.Instance != null)
			{
				GUIController.Instance.FreeBox();
			}

			if (isiOSorAndroid)
			{
				LabCave.Bridge.CancelAllLocalNotifications ();
				LabCave.Bridge.ApplicationIconBadgeNumber (0);
			}

			if (GameAttribute.gameAttribute != null && GameAttribute.gameAttribute.suspended)
			{
				GUICallbacks.instance.OnClickGPResumeSuspend();
			}

			OnApplicationDidBecameActive();
		}
	}

	void delayedShowPromotion ()
	{
		StartCoroutine (DelayedShowPromotion ());
	}

	/// <summary>
	/// Yields one frame at a time until a GUI controller exists and the news panel is closed, and
	/// only then shows the promotion.
	/// </summary>
	IEnumerator DelayedShowPromotion ()
	{
		while (GUIController.Instance == null || GUIController.Instance.IsPanelNews()) {
			yield return 0;
		}
        ShowPromotion();
    }

	/// <summary>
	/// Ad timer. Time accrues only on mobile, after level loading, outside the tutorial, while not
	/// playing, and on the start panel with no reward or news panel open. The rate-me panel pauses
	/// accrual but the check below still runs. Example: with TimeBetweenAds at 30 and 60 frames per
	/// second, about 1800 qualifying frames pass before an attempt.
	/// </summary>
	void Update ()
	{
		//mobusi
		if (isiOSorAndroid && PatternSystem.instance.GetLoadingComplete () && !GameData.LoadTutorial () && GameAttribute.gameAttribute != null && !GameAttribute.gameAttribute.isPlaying 
			&& GUIController.Instance != null && GUIController.instance.IsPanelIni () && !GUIController.instance.IsPanelReward() && !GUIController.instance.IsPanelNews ()) 
		{
			if(!GUIController.Instance.IsPanelRateMe()){
				totalTime = totalTime + Time.deltaTime;			
			}
			// Shows a ready interstitial or requests a new one. Either way totalTime resets, so
			// the next attempt waits another full TimeBetweenAds. This check reads
			// GameController's noAds flag rather than GameData.
			if (totalTime >= TimeBetweenAds && GUIController.instance.IsPanelIni () && GameController.Instance != null && !GameController.instace.noAds) 
			{
				if(MobusiMediation.isInterstitialReady()){
					LabCave.Bridge.logEventGoogleAnalytics("Ads", "Show Static","main-menu", null);
					MobusiMediation.ShowInterstitialWithZone("main-menu");
				}else{
					UnityEngine.Debug.Log("MOBUSIMEDIATION--> El interstitial no esta ready, fetcheando de nuevo");
					LabCave.Bridge.logEventGoogleAnalytics("NoAds","Interstitial", "main-menu_update",null);
					MobusiMediation.FetchInterstitialAd();
				}
				totalTime = 0;
			}
		}

		// The reconciliation runs from Update rather than inside the store callback, and clearing
		// the flag keeps it to one run per successful retrieval.
		if (checkPurchases)
		{
			checkPendingPurchases ();
			checkPurchases = false;
		}
		// The back key pauses the game unless the pause or consumables panel is open. Whenever a
		// GUI controller exists it also opens the quit dialog, whose result goes to
		// OnQuitDialogComplete.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (GUIController.Instance != null && !GUIController.instance.IsPanelPause() && !GUIController.instance.IsPanelConsumibles())
			{
				GUICallbacks.instance.OnClickGPPause();
			}
			if (GUIController.Instance != null)
			{
				Dialog dialogQuit = Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_48"),
				                                   Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_49"),
				                                   Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"),
				                                   Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51")
				                                   );
				dialogQuit.OnComplete += OnQuitDialogComplete;
			}
		}
	}

	/// <summary>
	/// Confirming the quit schedules the same notifications and free-box reminder as pausing, then
	/// calls Application.Quit. Declining does nothing.
	/// </summary>
	void OnQuitDialogComplete (bool result)
	{
		if (result)
		{
			if (isiOSorAndroid)
			{
				for(int i = 0; i < NotificationsTime.Length; i++)
				{
					LabCave.Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
				}
				if (ShopCharacter.Instance!=null && !ShopCharacter.Instance.IsFreeBoxAvailable())
				{
					var timeDiferenceNextFreeBox = new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks);
					var timeDiferenceFreeBoxReset = new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks);
					
					int dateDiferenceTotalSecondsNextFreeBox = (int)timeDiferenceNextFreeBox.TotalSeconds;
					int dateDiferenceTotalSecondsFreeBoxReset = (int)timeDiferenceFreeBoxReset.TotalSeconds;
					
					if (ShopCharacter.Instance.MaxFreeBoxes())
					{
						LabCave.Bridge.ScheduleNotification(dateDiferenceTotalSecondsFreeBoxReset, FreeGiftText, true, 1);
					}
					else
					{
						LabCave.Bridge.ScheduleNotification(dateDiferenceTotalSecondsNextFreeBox < dateDiferenceTotalSecondsFreeBoxReset ? dateDiferenceTotalSecondsNextFreeBox : dateDiferenceTotalSecondsFreeBoxReset, FreeGiftText, true, 1);
					}
				}
			}
			Application.Quit();
		}
	}

	void OnApplicationDidEnterBackground ()
	{
	}

	void OnApplicationWillResignActive ()
	{
	}

	void OnApplicationDidBecomeActive ()
	{
	}

	/// <summary>
	/// Reports the saved connected flag, not a live check. OnGameCenterAuth sets it to true and
	/// OnPlayerDisconnected sets it to false.
	/// </summary>
	public static bool IsPlayerGameCenterAuthenticated ()
	{
        return GameData.LoadPlayerConnected();
	}

	/// <summary>
	/// A failed sign-in changes nothing. A success saves the connected flag and opens the
	/// leaderboard if one was requested earlier. It also asks for the remote score, which
	/// OnScoreLoaded answers, and loads achievements on the first success only. It then unlocks
	/// every score achievement whose threshold the saved high score reaches, and repeats those
	/// unlocks on each success.
	/// </summary>
	public void OnGameCenterAuth (bool resultIsSucceeded)
	{
		if (!resultIsSucceeded)
		{
			return;
		}

        GameData.SavePlayerConnected(true);

        if (GameData.LoadShowingLeaderboard())
        {
            GameData.SaveShowingLeaderboard(false);   
            LabCave.Bridge.showLeaderboard (appData.LeaderboardId);
        }

		LabCave.Bridge.loadCurrentPlayerScore (appData.LeaderboardId);

		if (!achievementsLoaded)
		{
			InitAchievements();
		}

        for (int i = 0; i < AchievementPoints.Length; i++)
        {
            if (GameData.LoadHighScore() >= AchievementPoints[i])
            {
                LabCave.Bridge.UnlockAchievement(Achievements[i]);
            }
        }
    }

    /// <summary>
    /// Merges local and remote high scores so that both end at the larger one. Example: local 5000
    /// and remote 8000 makes local 8000 and updates the GUI, and the second test is then false.
    /// Local 9000 and remote 8000 reports 9000. A failed load changes nothing.
    /// </summary>
    public void OnScoreLoaded (bool resultIsSucceeded, int loadedScore)
	{
		if (resultIsSucceeded)
		{
            if (loadedScore > GameData.LoadHighScore())
            {
                GameData.SaveHighScore(loadedScore);
                GUIController.instance.SetHighScore(GameData.LoadHighScore());
            }

            if (GameData.LoadHighScore() > 0 && GameData.LoadHighScore() > loadedScore)
            {
                LabCave.Bridge.reportScore(GameData.LoadHighScore(), appData.LeaderboardId);
            }
        }
	}
	
	/// <summary>
	/// Only clears the saved flag, so the next launch falls back to the attempt counter in
	/// InitAndroid.
	/// </summary>
	private void OnPlayerDisconnected()
	{
        GameData.SavePlayerConnected(false);
    }
	
	/// <summary>
	/// On success the product is granted, a sound plays, and both OnTransactionFinished(true) and
	/// OnPlayerMadeAPurchase fire. On failure, a cancellation or an error equal to the
	/// setup-finished constant undoes a save-me purchase in progress. Billing-unavailable,
	/// already-owned and general errors each get a dialog whose close runs OnCompleteMessage. Then
	/// the shop's buying flag clears and OnTransactionFinished(false) fires.
	/// </summary>
	void OnTransactionComplete(string state, string productIdentifier, string error, bool isSuccess)
	{
		if (isSuccess) 
		{
			OnProcessingPurchasedProduct(productIdentifier);
			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.Play("BuyClick");
			}
			OnTransactionFinished (true);
			OnPlayerMadeAPurchase ();
		}
		else
		{
			if (error == BridgeEvents.ON_BILLING_SETUP_FINISHED || error == BridgeEvents.BILLINGHELPERR_USER_CANCELLED)
			{
				if (GameData.LoadBuyingNutsFromSaveMe())
				{
					GameData.SaveBuyingNutsFromSaveMe(false);
					GameController.instace.ResetSaveMe();
				}
			}
			
			if (error == BridgeEvents.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE)
			{
				Dialog dialog = Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
				                               Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
				dialog.OnComplete += OnCompleteMessage;
			}
			else 
				if (error == BridgeEvents.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED)
			{
				Dialog dialog = Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
				                               Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
				dialog.OnComplete += OnCompleteMessage;
			}
			else 
				if (error == BridgeEvents.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE ||
				    error == BridgeEvents.BILLING_RESPONSE_RESULT_DEVELOPER_ERROR || 
				    error == BridgeEvents.BILLING_RESPONSE_RESULT_ERROR || 
				    error == BridgeEvents.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED)
			{
				Dialog dialog = Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
				                               Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
				dialog.OnComplete += OnCompleteMessage;
			}

			if (ShopCharacter.Instance != null)
			{
				ShopCharacter.instance.buying = false;
			}

			OnTransactionFinished (false);
		}
	}

	/// <summary>
	/// Matches the full store identifier against vehicle ProductBundle first, then character
	/// ProductBundle, and returns at the first match after unlocking and selecting the item.
	/// Consumable packs, coin packs and buck packs are consumed here and granted later in
	/// OnProcessingConsumeProduct. Non-consumable packs are granted at once.
	/// </summary>
	private void OnProcessingPurchasedProduct(string packId)
	{
		for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
		{
			if (packId == PurchasesManager.Instance.Vehicles[i].ProductBundle)
			{
				PurchasesManager.Instance.UnlockVehicle (i, true, true);

				if (ShopCharacter.Instance != null)
				{
					ShopCharacter.Instance.SelectCar (i);
					ShopCharacter.instance.buying = false;
				}
				return;
			}
		}

		for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
		{
			if (packId == PurchasesManager.Instance.Characters[i].ProductBundle)
			{
				PurchasesManager.Instance.UnlockCharacter (i, true, true);

				if (ShopCharacter.Instance != null)
				{
					ShopCharacter.Instance.SelectSkin (i);
					ShopCharacter.instance.buying = false;
				}
				return;
			}
		}
		
		foreach(Pack p in PurchasesManager.Instance.Packs) {
			if(p.Bundle == packId) {
				if(p.IsConsumable) {
					LabCave.Bridge.Consume(packId);
				}else {
					p.OnPackBought(true);
					if (ShopCharacter.Instance != null)
					{
						ShopCharacter.Instance.buying = false;
					}
				}
			}

			if (GUIController.Instance != null)
			{
				GUIController.Instance.ShowBanner();
			}
		}
		foreach(Pack p in PurchasesManager.Instance.CoinPacks) {
			if(p.Bundle == packId) {
				LabCave.Bridge.Consume(packId);
			}
		}
		foreach(Pack p in PurchasesManager.Instance.BuckPacks) {
			if(p.Bundle == packId) {
				LabCave.Bridge.Consume(packId);
			}
		}

		// Compares packId with DoubleCoinsId and NoAdsId exactly as written, without the purchase
		// prefix.
		switch (packId) 
		{
			case DoubleCoinsId:
				PurchasesManager.Instance.BuyCoinsx2 ();
				if (ShopCharacter.Instance != null)
				{
					ShopCharacter.Instance.buying = false;
				}
			break;
			case NoAdsId:
				PurchasesManager.Instance.BuyNoAds ();
				if (ShopCharacter.Instance != null)
				{
					ShopCharacter.Instance.buying = false;
				}
			break;
		default:
			break;
		}

	}
	
	/// <summary>
	/// Handles failures the same way as OnTransactionComplete but raises no OnTransactionFinished
	/// event.
	/// </summary>
	public void OnProductConsumed(bool isSuccess, string productIdentifier, string error)
	{
		if (isSuccess)
		{
			OnProcessingConsumeProduct(productIdentifier);
		}
		else
		{
			if (error == BridgeEvents.ON_BILLING_SETUP_FINISHED || error == BridgeEvents.BILLINGHELPERR_USER_CANCELLED)
			{
				if (GameData.LoadBuyingNutsFromSaveMe())
				{
					GameData.SaveBuyingNutsFromSaveMe(false);
					GameController.instace.ResetSaveMe();
				}
			}

			if (error == BridgeEvents.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE)
			{
				Dialog dialog = Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
				                               Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
				dialog.OnComplete += OnCompleteMessage;
			}
			else 
				if (error == BridgeEvents.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED)
			{
				Dialog dialog = Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
				                               Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
				dialog.OnComplete += OnCompleteMessage;
			}
			else 
				if (error == BridgeEvents.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE ||
				    error == BridgeEvents.BILLING_RESPONSE_RESULT_DEVELOPER_ERROR || 
				    error == BridgeEvents.BILLING_RESPONSE_RESULT_ERROR || 
				    error == BridgeEvents.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED)
			{
				Dialog dialog = Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
				                               Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
				dialog.OnComplete += OnCompleteMessage;
			}

			if (ShopCharacter.Instance != null)
			{
				ShopCharacter.instance.buying = false;
			}
		}
	}

	/// <summary>
	/// Grants a consumed product. The packs loop runs fully, while a coin pack grants and returns.
	/// A buck pack bought from the save-me screen clears that flag. If the game is still playing
	/// with life at or below 0, it also calls DoSaveMe on the shop after 0.1 s.
	/// </summary>
	private static void OnProcessingConsumeProduct(string packId)
	{
		foreach(Pack p in PurchasesManager.Instance.Packs) {
			if(p.Bundle == packId) {
				p.OnPackBought(true);
				if (ShopCharacter.Instance != null)
				{
					ShopCharacter.instance.buying = false;
				}
				if (GUIController.Instance != null)
				{
					GUIController.Instance.ShowBanner();
				}
			}
		}

		foreach (Pack p in PurchasesManager.Instance.CoinPacks) {
			if (packId == p.Bundle) {
				p.OnPackBought(true);
				return;
			}
		}

		foreach (Pack p in PurchasesManager.Instance.BuckPacks) {
			if (packId == p.Bundle) {
				p.OnPackBought(true);

				if (GameData.LoadBuyingNutsFromSaveMe())
				{
					GameData.SaveBuyingNutsFromSaveMe(false);
					if (GameController.Instance != null && 
						GameController.instace.IsPlaying() && 
						GameAttribute.gameAttribute.life <= 0)
					{
						ShopCharacter.Instance.Invoke("DoSaveMe", 0.1f);
					}
				}
				return;
			}
		}

		//Other products NoAds, DoubleCoins
	}


    /// <summary>
    /// One-shot: it unsubscribes before anything else, so a second setup callback is ignored. On
    /// success it requests product details, which OnRetriveProductsFinised answers. A failed setup
    /// leaves purchases unreconciled for this session.
    /// </summary>
    private void OnBillingConnected(bool isSuccess)
    {
        LabCave.Bridge.OnBillingConnected -= OnBillingConnected;

        if (isSuccess)
        {
            LabCave.Bridge.addEventListener(BridgeEvents.ON_RETRIEVE_PRODUC_FINISHED);
            LabCave.Bridge.OnRetrieveProductFinished += OnRetriveProductsFinised;
            LabCave.Bridge.RetrieveProducDetails();
        }
    }

    /// <summary>
    /// Also one-shot. Success only raises checkPurchases for Update; failure shows a dialog.
    /// </summary>
    private void OnRetriveProductsFinised(bool isSuccess)
    {
        LabCave.Bridge.OnRetrieveProductFinished -= OnRetriveProductsFinised;
        if (isSuccess)
        {
			checkPurchases = true;
        }
        else
        {
            Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_42"),
                           Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_43"));
        }
    }

	/// <summary>
	/// Makes saved flags match store ownership in both directions. For double coins and no-ads,
	/// owned but not saved is bought, and saved but not owned is refunded. Owned vehicles and
	/// characters unlock. A real-money item that is unlocked locally, not owned and not unlocked
	/// from a box is refunded, so box unlocks survive. Packs are checked by p.Bundle without adding
	/// the prefix.
	/// </summary>
	private void checkPendingPurchases ()
	{
		string idPrefix = AppEventHandlerData.Instance.BundleIdPurchases;

		if (LabCave.Bridge.IsProductPurchased (idPrefix + DoubleCoinsId))
		{
			if (!GameData.LoadCoinsx2 ())
			{
				PurchasesManager.Instance.BuyCoinsx2 ();
			}
		} else 
			if (GameData.LoadCoinsx2 ())
		{
			PurchasesManager.Instance.RefundCoinsx2 ();
		}

		if (LabCave.Bridge.IsProductPurchased (idPrefix + NoAdsId))
		{
			if (!GameData.LoadNoAds ())
			{
				PurchasesManager.Instance.BuyNoAds ();
			}
		} else 
			if (GameData.LoadNoAds ())
		{
			PurchasesManager.Instance.RefundNoAds ();
		}
		
		for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
		{
			string productId = PurchasesManager.Instance.Vehicles[i].ProductId;
			if (!string.IsNullOrEmpty(productId) && LabCave.Bridge.IsProductPurchased (idPrefix + productId))
			{
				if (!GameData.LoadUnlockCar (i))
				{
					PurchasesManager.Instance.UnlockVehicle(i, false, false);
				}
			} else 
				if (PurchasesManager.Instance.Vehicles[i].Currency == CurrencyType.RealMoney &&
				    GameData.LoadUnlockCar (i) && 
				    !GameData.LoadUnlockCarBox (i))
				{
					PurchasesManager.Instance.RefundVehicle(i);
				}
		}
		for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
		{
			string productId = PurchasesManager.Instance.Characters[i].ProductId;
			if (!string.IsNullOrEmpty(productId) && LabCave.Bridge.IsProductPurchased (idPrefix + productId))
			{
				if (!GameData.LoadUnlockSkin (i)) 
				{
					PurchasesManager.Instance.UnlockCharacter (i, false, false);
				}
			} else 
				if (PurchasesManager.Instance.Characters[i].Currency == CurrencyType.RealMoney &&
				    GameData.LoadUnlockSkin (i) && 
				    !GameData.LoadUnlockSkinBox (i))
				{
					PurchasesManager.Instance.RefundCharacter (i);
				}
		}
		
		foreach (Pack p in PurchasesManager.Instance.Packs ) 
		{
			if(LabCave.Bridge.IsProductPurchased (p.Bundle)){
				// && binds tighter than ||, so the pack is handled when it is consumable, or when
				// it has a GameDataId that is not yet unlocked. Consumables are consumed so that
				// OnProductConsumed grants them; the others are restored.
				if(p.IsConsumable || !string.IsNullOrEmpty(p.GameDataId) && !GameData.IsPackUnlocked(p.GameDataId))
				{
					if(p.IsConsumable){
						LabCave.Bridge.Consume(p.Bundle);
					}else{
						p.OnPackRestored();
					}
				}

			}else{
				// A pack that is not owned but has a GameDataId marked unlocked is refunded.
				if (!string.IsNullOrEmpty(p.GameDataId) && GameData.IsPackUnlocked(p.GameDataId))
				{					
					p.OnRefund();
				}
			}
		}
		// Owned coin and buck packs are consumed, so their grant goes through OnProductConsumed.
		foreach (Pack p in PurchasesManager.Instance.CoinPacks) 
		{
			if(LabCave.Bridge.IsProductPurchased(p.Bundle))
			{
				LabCave.Bridge.Consume(p.Bundle);
			}
		}
		foreach (Pack p in PurchasesManager.Instance.BuckPacks ) 
		{
			if(LabCave.Bridge.IsProductPurchased(p.Bundle))
			{
				LabCave.Bridge.Consume(p.Bundle);
			}
		}
	}

	/// <summary>
	/// Closing a billing error dialog resets a save-me purchase that was in progress.
	/// </summary>
	private void OnCompleteMessage(bool result)
	{
		if (GameData.LoadBuyingNutsFromSaveMe())
		{
			GameData.SaveBuyingNutsFromSaveMe(false);
			GameController.instace.ResetSaveMe();
		}
	}

	/// <summary>
	/// Index lookups into PurchasesManager; an index outside the vehicle or character array throws.
	/// </summary>
	public static string GetPlayerId(int nplayer)
	{
		return PurchasesManager.Instance.Vehicles [nplayer].ProductBundle;
	}

	public static string GetSkinId(int nskin)
	{
		return PurchasesManager.Instance.Characters [nskin].ProductBundle;
	}

	public static int GetPlayerIndex(string playerId)
	{
		return PurchasesManager.Instance.GetVehicleIndex (playerId);
	}

	public static int GetSkinIndex(string skinId)
	{
		return PurchasesManager.Instance.GetCharacterIndex (skinId);
	}

	/// <summary>
	/// Restarts the main-menu ad countdown that Update accumulates.
	/// </summary>
	public static void ResetAdvertisingTimer()
	{
		totalTime = 0.0f;
	}

	public static void UpdateAddRaces()
	{
		addRaces++;
	}

	public static void RasetAddRaces()
	{
		addRaces = 1;
	}

	public static int GetAddRaces()
	{
		return addRaces;
	}

	/// <summary>
	/// Shows an interstitial, or requests one if none is ready, when on mobile, past the tutorial
	/// and without no-ads. It then resets totalTime so Update's countdown restarts.
	/// </summary>
	public void ShowPromotion ()
	{
		if (isiOSorAndroid && !GameData.LoadTutorial() && !GameData.LoadNoAds()) 
		{
			//Mobusi - Mediation
				if(MobusiMediation.isInterstitialReady()){
					LabCave.Bridge.logEventGoogleAnalytics("Ads", "Show Static","main-menu", null);
					MobusiMediation.ShowInterstitialWithZone("main-menu");
				}else{
					UnityEngine.Debug.Log("MOBUSIMEDIATION--> El interstitial no esta ready, fetcheando de nuevo");
					LabCave.Bridge.logEventGoogleAnalytics("NoAds","Interstitial", "main-menu_initial",null);
					MobusiMediation.FetchInterstitialAd();
				}
			totalTime = 0;
		}
	}

	/// <summary>
	/// Only interstitial-type loads release FirstAd; other loads are only logged.
	/// </summary>
	public void OnMediationLoaded (MobusiMediation.AdTypes adType )
	{
		UnityEngine.Debug.Log("MOBUSIMEDIATION-->home OnMediationLoaded "+ adType);
		if(adType == MobusiMediation.AdTypes.INTERSTITIAL || adType == MobusiMediation.AdTypes.VIDEOINTERSTITIAL){
			firstAdLoaded = true;
		}
	}
	/// <summary>
	/// Only rewarded-video errors reach the player, as a dialog; other ad errors are only logged.
	/// </summary>
	public void OnError (string description, MobusiMediation.AdTypes type, string zoneId)
	{
		UnityEngine.Debug.Log("MOBUSIMEDIATION-->"+zoneId+" OnError "+description + "Ad Type "+type);
		if((type == MobusiMediation.AdTypes.VIDEOREWARDED) ){
			Dialog dialog = Dialog.Create( Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"),
			                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
		}
	}
	public void OnClick (MobusiMediation.AdTypes adType, string provider, string zoneId)
	{
		UnityEngine.Debug.Log("MOBUSIMEDIATION-->"+zoneId+" OnClick Provider "+provider + " Ad Type "+adType);
	}
	/// <summary>
	/// Closing the first ad starts sign-in, and later closes skip it. On Android the mail button
	/// comes back one frame later through EnableMailBtt, which is started by name, so the string
	/// must match that method.
	/// </summary>
	public void OnClose (MobusiMediation.AdTypes adType, string provider, string zoneId)
	{
		UnityEngine.Debug.Log("MOBUSIMEDIATION-->"+zoneId+" OnClose Provider "+provider + " Ad Type "+adType);
		
		if(firstAd){
			LabCave.Bridge.initGameCenterManager ();
		}
		firstAd = false;
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.ResumeAllSounds();
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			StartCoroutine ("EnableMailBtt");
		}
	}
	/// <summary>
	/// Paired with OnClose: sounds pause while an ad shows and, on Android, the mail button stays
	/// disabled until OnClose re-enables it.
	/// </summary>
	public void OnShow (MobusiMediation.AdTypes adType, string provider, string zoneId)
	{
		UnityEngine.Debug.Log("MOBUSIMEDIATION-->"+zoneId+" OnShow Provider "+provider + " Ad Type "+adType);

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PauseAllSounds();
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			GUIController.instance.DisableMailBtt ();
		}
	}
	/// <summary>
	/// Waits 0.1 s before calling UseFreeBox on the shop.
	/// </summary>
	IEnumerator UseFreeBox()
	{
		yield return new WaitForSeconds(0.1f);
		ShopCharacter.instance.UseFreeBox();
	}
	/// <summary>
	/// The reward depends on the open panel. Save-me completes the save-me video, the start panel
	/// grants a free box after a short delay, and any other panel plays a sound and adds the shop's
	/// freeCoins.
	/// </summary>
	public void OnReward (MobusiMediation.AdTypes adType, string provider, string zoneId)
	{
		UnityEngine.Debug.Log("MOBUSIMEDIATION-->"+zoneId+" onReward Provider "+provider+ " Ad Type "+adType);
		UnityEngine.Debug.Log("MOBUSIMEDIATION-->IsPanelSaveMe-->"+GUIController.instance.IsPanelSaveMe());
		UnityEngine.Debug.Log("MOBUSIMEDIATION-->IsPanelINI-->"+GUIController.instance.IsPanelIni());
		if(GUIController.instance.IsPanelSaveMe()){
			UnityEngine.Debug.Log("MOBUSIMEDIATION-->IsPanelSaveMe");
			GUICallbacks.instance.OnGPSaveMeVideoComplete();
		}else if(GUIController.instance.IsPanelIni()){
			UnityEngine.Debug.Log("MOBUSIMEDIATION-->IsPanelIni");
			StartCoroutine(UseFreeBox());
		}else{
			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.Play("BuyClick");
			}

			ShopCharacter.instance.AddCoins(ShopCharacter.instance.freeCoins, "FreeCoins");
		}	
	}
    
	void DelayedGUIControllerMobusi ()
	{
		StartCoroutine (waitUntilGUIControllerMobusi ());
	}
	
	/// <summary>
	/// Part of the first-ad chain: it waits each frame until level patterns finish loading, then
	/// hands over to DelayedShowPromotion.
	/// </summary>
	IEnumerator waitUntilGUIControllerMobusi ()
	{
		while (!PatternSystem.Instance.GetLoadingComplete())
		{
			yield return null;
		}
		delayedShowPromotion();
	}

	void InterstitialAdDisplayListener (string state, string tag)
	{
	}
	
	void VideoAdDisplayListener (string state, string tag)
	{
	}

	void IncentivizedAdDisplayListener (string state, string tag)
	{
		if (state.Equals ("show")) {
		}
	}

	/// <summary>
	/// True when the stored bundle version is non-empty and differs from the running one, for
	/// example stored 1.2 with running 1.3. UpdateToNewVersion stores the running version, after
	/// which this returns false.
	/// </summary>
	public static bool FirstTimeNewVersion ()
	{
		return appData.BundleVersion != GameData.LoadBundleVersion () && GameData.LoadBundleVersion () != string.Empty;
	}

	public static void UpdateToNewVersion ()
	{
		GameData.SaveBundleVersion (appData.BundleVersion);
	}
    /// <summary>
    /// Waits one frame, then re-enables the mail button.
    /// </summary>
    IEnumerator EnableMailBtt()
    {
        yield return 0;
        GUIController.instance.EnableMailBtt();
    }
}
