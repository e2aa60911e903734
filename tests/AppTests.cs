using System;
using System.IO;
using System.Linq;
using AlleTro;
using UnityEngine;
using Xunit;

public class AppTests : GameTest
{
	const RuntimePlatform Android = RuntimePlatform.Android, IOS = RuntimePlatform.IPhonePlayer;
	static string Prefs => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
	/// <summary>
	/// Counts recorded calls by prefix, so "ScheduleNotification" counts every notification
	/// whatever its delay and text.
	/// </summary>
	static int Count(string call) => Bridge.Calls.Count(c => c.StartsWith(call));
	/// <summary>
	/// Broadcast reaches only awoken components on active objects whose OnApplicationPause takes
	/// exactly one argument, since the stub's Call matches parameter counts.
	/// </summary>
	static void AppPause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
	static GameObject Social(string name) => Gui.GetSocialButtons()[name];

	[Fact]
	public void AppStart()
	{
		GameData.SaveTutorial(false);
		Start(Android);
		GoogleAnalyticsV3 ga = UnityEngine.Object.FindObjectOfType<GoogleAnalyticsV3>();
		// Expects the tracker to be set up with the tracking code, product name and version,
		// joined here by spaces.
		Assert.Equal("UA-00000000-1 Example Runner 1.2", string.Join(" ", ga.androidTrackingCode, ga.productName, ga.bundleVersion));
		Assert.All(new[] { "noads", "reddilo", "darkbrownovi", "pack02", "coins1000", "bucks150" }, id => Assert.NotNull(Bridge.GetProductById(id)));
		// Start counts as the first connection attempt and connects the player.
		Assert.True(Bridge.IsPlayerConnected && GameData.LoadPlayerConnectionAttemps() == 1);
		// Only the sum is checked: for example, one permission request and one badge reset give 2.
		Assert.Equal(2, Count("RequestNotificationPermissions()") + Count("ApplicationIconBadgeNumber(0)"));
		// 150 frames are 3 seconds, and by then only the main-menu ad has been shown.
		Frames(150);
		Assert.Equal(new[] { "main-menu" }, MobusiMediation.Shown);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void SignInAtMostThreeTimesUnlessConnectedBefore(bool connected)
	{
		// After three earlier attempts, sign-in happens at start only for a player who was
		// connected before.
		GameData.SavePlayerConnectionAttemps(3);
		GameData.SavePlayerConnected(connected);
		Start();
		Assert.Equal(connected, Bridge.IsPlayerConnected);
	}

	[Theory, InlineData(Android, true, false), InlineData(Android, false, true), InlineData(RuntimePlatform.LinuxPlayer, false, false)]
	public void AdsOnPhoneOutsideTutorialWithoutNoAds(RuntimePlatform platform, bool tutorial, bool noAds)
	{
		GameData.SaveTutorial(tutorial);
		GameData.SaveNoAds(noAds);
		if (noAds) Bridge.SetBoughtByTest("noads");
		Start(platform);
		Frames(1600);
		Assert.Empty(MobusiMediation.Shown);
	}

	[Fact]
	public void GameCenter()
	{
		GameData.SavePlayerConnectionAttemps(3);
		GameData.SaveHighScore(10000);
		Start();
		// Tapping while signed out only asks first; accepting connects, and two frames let the
		// queued callbacks run.
		Tap("OnClickOMLeaderboard");
		Assert.False(GameData.LoadPlayerConnected());
		LastDialog.OnClickAccept();
		Frames(2);
		Assert.True(GameData.LoadPlayerConnected());
		Assert.Equal(1, Count("showLeaderboard(leaderboard_high_score)"));
		Assert.Equal(2, Count("UnlockAchievement(achievement_"));
		Assert.Contains("reportScore(10000, leaderboard_high_score)", Bridge.Calls);

		// These calls act as native callbacks from outside. The reported score reaches the camera
		// score label, yet an achievement reported after start leaves vehicle 2 locked, unlike in
		// AchievementSync.
		Bridge.reportScore(50000, "leaderboard_high_score");
		Bridge.UnlockAchievement("achievement_car_muscle");
		Bridge.initGameCenterManager();
		Frames(2);
		Assert.Equal("50000", Gui.cameraScore.GetComponent<UILabel>().text);
		Assert.False(Shop.Vehicles[2].IsUnlocked);
		Tap("OnClickOMLeaderboard");
		Assert.Equal(2, Count("showLeaderboard"));
		Bridge.DisconnectPlayer();
		Frames();
		Assert.False(GameData.LoadPlayerConnected());
	}

	[Fact]
	public void AchievementSync()
	{
		GameData.SaveUnlockSkin(true, 1);
		Bridge.UnlockAchievement("achievement_car_muscle");
		Start();
		Frames();
		Assert.Contains("UnlockAchievement(achievement_skin_clown)", Bridge.Calls);
		Assert.True(Shop.Vehicles[2].IsUnlocked && GameData.LoadUnlockCar(2));
	}

	[Fact]
	public void AppPauseAndResume()
	{
		bool active = false;
		Start(Android);
		AppEventHandler.Instance.OnApplicationDidBecameActive += () => active = true;
		Tap("OnClickPlay");
		// A free box due in 60 seconds is expected as a notification after 59 seconds; 172800
		// seconds is two days.
		GameData.SaveFreeBoxTime(DateTime.UtcNow.AddSeconds(60));
		// The prefs file is deleted, so finding it again proves the pause saved it.
		File.Delete(Prefs);
		AppPause(true);
		Assert.True(File.Exists(Prefs) && SoundManager.Instance.paused && GameAttribute.gameAttribute.suspended);
		Assert.Equal(8, Count("ScheduleNotification"));
		Assert.Equal(1, Count("ScheduleNotification(172800, The road"));
		Assert.Contains("ScheduleNotification(59, ⛽ Your free gift is waiting! ⛽)", Bridge.Calls);
		Bridge.Calls.Clear();
		AppPause(false);
		Assert.False(SoundManager.Instance.paused || GameAttribute.gameAttribute.suspended);
		Assert.True(Gui.IsResuming() && active);
		Assert.NotEqual("FREE", GameObject.Find("FreeBoxButton").GetComponent<UILabel>().text);
		Assert.Contains("CancelAllLocalNotifications()", Bridge.Calls);
		// Clearing the shop character's instance checks that pausing still suspends the run
		// without it.
		ShopCharacter.instance = null;
		AppPause(true);
		Assert.True(GameAttribute.gameAttribute.suspended);
	}

	[Fact]
	public void AppPauseOfAPausedRunAtMaxFreeBoxes()
	{
		Start(Android);
		Tap("OnClickPlay");
		Tap("OnClickGPPause");
		GameData.SaveFreeBoxes(3);
		AppPause(true);
		// reset is the number of seconds left until the next UTC midnight. The last call's delay
		// is read by splitting, so ScheduleNotification(3600, text) gives 3600, and it may be up
		// to two seconds below reset.
		double reset = (DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds;
		Assert.InRange(int.Parse(Bridge.Calls.Last().Split('(', ',')[1]), reset - 2, reset);
		AppPause(false);
		Assert.False(GameAttribute.gameAttribute.suspended || Gui.IsResuming());
	}

	[Fact]
	public void Quit()
	{
		Start(Android);
		Tap("OnClickPlay");
		// A released key is seen by GetKeyUp for one frame only; during a run it opens the pause
		// panel and a Quit dialog.
		Input.ReleaseKey(KeyCode.Escape);
		Frames();
		Assert.True(Gui.IsPanelPause() && LastDialog.title == "Quit");
		LastDialog.OnClickCancel();
		Input.ReleaseKey(KeyCode.Escape);
		Frames();
		// Cancelling schedules nothing; accepting raises the quit flag and schedules seven
		// notifications.
		Assert.False(Application.isQuitting || Count("ScheduleNotification") > 0);
		LastDialog.OnClickAccept();
		Assert.True(Application.isQuitting && Count("ScheduleNotification") == 7);
		File.Delete(Prefs);
		// The stub's Quit sends no OnApplicationQuit, so it is broadcast by hand to check that
		// prefs are written again.
		Engine.Broadcast("OnApplicationQuit");
		Assert.True(File.Exists(Prefs));
	}

	[Fact]
	public void MenuInterstitial()
	{
		GameData.SaveTutorial(false);
		Start(Android);
		// 1700 frames are 34 seconds, enough for two ads. The 3200 frames that follow, on the
		// mission and menu panels with RateMe open, add none.
		Frames(1700);
		Assert.Equal(2, MobusiMediation.Shown.Count);
		Tap("OnClickOpenMission");
		Frames(1600);
		Tap("OnClickOpenIni");
		Gui.panels["RateMe"].SetActive(true);
		Frames(1600);
		Assert.Equal(2, MobusiMediation.Shown.Count);
	}

	[Fact]
	public void SocialButtonsSetUp()
	{
		GameData.SocialNetworkRewardClaimed("Facebook", true);
		Start(Android);
		Assert.False(Social("Facebook").activeSelf || Social("Weibo").activeSelf);
		Assert.True(Social("Twitter").activeSelf && Social("GooglePlus").activeSelf);
		var labels = Gui.GetSocialRewardLabels();
		// Twitter's label shows the 200 reward, while the already claimed Facebook label is empty.
		Assert.Equal("200/", labels["Twitter"].text + "/" + labels["Facebook"].text);
	}

	[Theory, InlineData(IOS, false), InlineData(IOS, true), InlineData(Android, true)]
	public void SocialButtonsByPlatformAndLanguage(RuntimePlatform platform, bool chinese)
	{
		if (chinese) I2.Loc.LocalizationManager.CurrentLanguage = "Chinese (Simplified)";
		Start(platform);
		// GooglePlus shows only on Android, and Chinese swaps Twitter for Weibo.
		Assert.Equal(platform == Android, Social("GooglePlus").activeSelf);
		Assert.Equal(chinese, Social("Weibo").activeSelf);
		Assert.Equal(!chinese, Social("Twitter").activeSelf);
	}

	[Fact]
	public void SocialRewardClaim()
	{
		// With the Twitter app installed, the tap opens the app's own URL scheme instead of a web
		// page.
		Bridge.InstalledPackages.Add("com.twitter.android");
		Start(Android);
		Frames();
		Tap("OnClickTwitterButton");
		Assert.Contains("openUrl(twitter://user?user_id=100000001)", Bridge.Calls);
		Assert.True(!Social("Twitter").activeSelf && GameData.IsSocialNetworkRewardClaimed("Twitter"));
		// The 200 coins and the single thank-you dialog are expected only after two
		// pause-and-resume cycles.
		for (int i = 0; i < 2; i++) { AppPause(true); AppPause(false); }
		Assert.Equal(200, GameData.LoadCoins());
		Assert.Equal("Thank you!", Assert.Single(Dialogs).title);
		LastDialog.OnClickAccept();
		Assert.True(Engine.Objects.First(o => o.name == "RewardClaimedParticles").activeSelf);
	}

	[Fact]
	public void SocialClaimOfflineOnlyOpensTheWebPage()
	{
		// When offline, the tap opens the page but claims no reward and gives neither coins nor
		// dialogs.
		Application.internetReachability = NetworkReachability.NotReachable;
		Start(Android);
		Frames();
		Tap("OnClickFacebookButton");
		AppPause(true);
		AppPause(false);
		Assert.Contains("openUrl(https://www.facebook.com/ExampleStudioGames)", Bridge.Calls);
		Assert.True(Social("Facebook").activeSelf && !GameData.IsSocialNetworkRewardClaimed("Facebook"));
		Assert.Equal(0, GameData.LoadCoins() + Dialogs.Length);
	}
}
