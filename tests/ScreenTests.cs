/*
 * Drives the game's screens through the GameTest helpers, checking the results after each step.
 * Each test starts the game, taps named click handlers, and then checks the open panels, the run
 * state on the shared GameAttribute, saved data, and the calls recorded by Bridge and
 * MobusiMediation. Open joins the keys of the active panels with spaces, in the order Gui.panels
 * enumerates them, so strings such as "Ini News" depend on that order. Several tests pass a
 * counted number of frames to step across timed states such as the resume countdown or the Wait
 * panel.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlleTro;
using UnityEngine;
using Xunit;

public class ScreenTests : GameTest
{
	static GameAttribute Run { get { return GameAttribute.gameAttribute; } }
	/// <summary>
	/// Only active panels are listed, so "Game SaveMe" means exactly those two are showing.
	/// </summary>
	static string Open { get { return string.Join(" ", Gui.panels.Where(p => p.Value.activeSelf).Select(p => p.Key)); } }

	/// <summary>
	/// Hits the running player and then passes one frame, so the checks that follow see the state
	/// after that frame; in these tests the save-me panel is open at that point.
	/// </summary>
	static void Die()
	{
		Run.Hit();
		Frames(1);
	}

	[Fact]
	public void PlayAndNews()
	{
		GameData.SaveBundleVersion("1.0");
		Start();
		// With car 1 and then skin 2 selected, a play tap leaves only Ini. With car 0 and skin 0
		// it opens News, and only after News is closed does the next tap start the run.
		GameData.SaveCurrentCar(1);
		Tap("OnClickPlay");
		GameData.SaveCurrentCar(0);
		GameData.SaveCurrentSkin(2);
		Tap("OnClickPlay");
		Assert.Equal("Ini", Open);
		GameData.SaveCurrentSkin(0);
		Tap("OnClickPlay");
		Assert.Equal("Ini News", Open);
		Tap("OnClickMMCloseNews");
		Tap("OnClickPlay");
		Assert.Equal("Game", Open);
		Assert.True(Run.isPlaying);
		// The score camera is off during a run, while returning home turns it back on, as
		// PauseAndSuspend checks.
		Assert.False(Gui.cameraScore.activeSelf);
	}

	[Fact]
	public void SoundToggle()
	{
		Start();
		UILabel button = GameObject.Find("SoundButton").GetComponent<UILabel>();
		Tap("OnClickSound");
		// Muting is persisted as the string "0" under the Sound key in PlayerPrefs.json.
		Assert.Contains("\"Sound\":\"0\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
		Assert.True(SoundManager.Instance.muted);
		Assert.Equal("OFF", button.text);
		Tap("OnClickSound");
		Assert.True(GameData.LoadSound());
		Assert.False(SoundManager.Instance.muted);
		Assert.Equal("ON", button.text);
	}

	[Fact]
	public void MailShareRestore()
	{
		Start();
		Tap("OnClickOMRestore");
		// Restore opens the Wait panel, and one frame later it is hidden again.
		Assert.True(Gui.panels["Wait"].activeSelf);
		Frames(1);
		Assert.False(Gui.panels["Wait"].activeSelf);
		Tap("OnClickMail");
		Assert.Contains("sendMail(Example Runner support (ANDROID - V1.2), support@games-one.example)", Bridge.Calls);
		Tap("OnClickPlay");
		// The share text shows 123 for a distance of 123.9, so the fraction is dropped rather than
		// rounded.
		Run.distance = 123.9f;
		Tap("OnClickGPShare");
		Assert.Contains("startShareIntent(Share, I ran 123 metres in #ExampleRunner! Can you beat me?)", Bridge.Calls);
	}

	[Fact]
	public void PauseAndSuspend()
	{
		Start();
		Tap("OnClickGPPause");
		Tap("OnClickPlay");
		// Right after Hit, with no frame passed, pause and suspend taps leave neither flag set and
		// no pause panel.
		Run.Hit();
		Tap("OnClickGPPause");
		Tap("OnClickGPSuspend");
		Assert.False(Run.pause || Run.suspended || Gui.IsPanelPause());
		Tap("OnClickGPSaveMe");
		Tap("OnClickGPPause");
		Assert.True(Run.pause && Gui.IsPanelPause());
		Tap("OnClickGPResume");
		// Resume hides the pause panel at once but leaves the game in its resuming state rather
		// than running.
		Assert.True(Gui.IsResuming() && !Gui.IsPanelPause());
		Tap("OnClickGPSuspend");
		Assert.True(Run.suspended && Run.pause);
		// Suspending silences the AudioListener, and resuming from suspend restores the volume to
		// 1.
		Assert.Equal(0, AudioListener.volume);
		Tap("OnClickGPResumeSuspend");
		Assert.True(!Run.suspended && Gui.IsResuming());
		Assert.Equal(1, AudioListener.volume);
		Tap("OnClickGPHome");
		Assert.True(Open == "Ini" && !Run.isPlaying && Gui.cameraScore.activeSelf);
		Tap("OnClickPlay");
		Tap("OnClickGPBack");
		Assert.True(Open == "Ini" && !Run.isPlaying);
	}

	[Fact]
	public void Revive()
	{
		Start(RuntimePlatform.Android);
		Tap("OnClickPlay");
		Die();
		Assert.True(Gui.IsPanelSaveMe() && Run.pause);
		Tap("OnClickGPSaveMe");
		// The first revive costs nothing, restores one life and counts one save-me.
		Assert.True(Run.life == 1 && Run.saveMeCount == 1 && !Gui.IsPanelSaveMe());
		Die();
		// The second revive goes through the rewarded video; the ad is recorded only after a
		// frame, and life is back to 1.
		Tap("OnClickGPSaveMeVideo");
		Frames(1);
		Assert.Contains("save-me", MobusiMediation.Shown);
		Assert.True(Run.life == 1 && !Gui.IsPanelSaveMe());
	}

	[Fact]
	public void MenuNavigation()
	{
		// The scene is built directly on a Linux player instead of going through Start.
		Application.platform = RuntimePlatform.LinuxPlayer;
		Scene.Build();
		Tap("OnClickOpenOptions");
		Assert.Equal("Ini", Open);
		Frames(1);
		// With no frame between these two taps the result is "Player Skin", whereas the loop below
		// passes a frame before each tap and reaches "Player Car".
		Tap("OnClickOpenPlayer");
		Tap("OnClickOpenPlayerCar");
		Assert.Equal("Player Skin", Open);
		// Each entry is the handler suffix, a colon, and the expected space-joined list of open
		// panels.
		foreach (string step in new[] { "PlayerCar:Player Car", "PlayerUpgrades:Player Upgrades", "PlayerSkin:Player Skin",
			"Mission:Mission MissionGP", "MissionDaily:Mission MissionDaily", "MissionCollect:Mission MissionCollect", "MissionGP:Mission MissionGP",
			"Shop:Shop Coins", "ShopBills:Shop Bills", "ShopConsum:Shop BuyConsum", "ShopBox:Shop BuyBox", "ShopCoins:Shop Coins",
			"ShopIni:Shop BuyConsum", "Options:Options", "Ini:Ini" })
		{
			Frames(1);
			Tap("OnClickOpen" + step.Split(':')[0]);
			Assert.Equal(step.Split(':')[1], Open);
		}
	}

	[Fact]
	public void DialogsAndTexts()
	{
		Start();
		Bridge.DisconnectPlayer();
		Frames(1);
		Tap("OnClickOMLeaderboard");
		Dialog d = LastDialog;
		// With the player signed out, the leaderboard button asks to sign in first.
		Assert.Equal(new[] { "Leaderboard", "Sign in to Game Center to see the leaderboard?", "Yes", "No" }, new[] { d.title, d.text, d.acceptText, d.cancelText });
		Tap("OnClickCancel");
		Assert.Empty(Dialogs);
		Assert.False(GameData.LoadShowingLeaderboard());
		Tap("OnClickOMLeaderboard");
		Tap("OnClickAccept");
		Assert.True(GameData.LoadShowingLeaderboard() && Bridge.IsPlayerConnected);
		// Every quoted id in the game's sources shaped as capitals, a slash, then capitals, digits
		// or underscores must have a non-empty translation; the matched text is the failure
		// message.
		string src = Path.Combine(AppContext.BaseDirectory, "../../../../src");
		string code = string.Concat(Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText));
		foreach (Match term in Regex.Matches(code, "\"([A-Z]+/[A-Z_0-9]+)\""))
			Assert.False(string.IsNullOrEmpty(TranslationsManager.Instance.GetTranslationWithFullId(term.Groups[1].Value)), term.Value);
	}

	[Fact]
	public void PanelsOpenTogether()
	{
		Start();
		Tap("OnClickMMOpenBoxInfo");
		Tap("OnClickOMRestore");
		// Restore adds Wait on top of the menu and the box info, so all three are open.
		Assert.Equal("Ini BuyBoxInfo Wait", Open);
		Tap("OnClickOpenShop");
		// Opening the shop replaces Ini and BuyBoxInfo but keeps Wait until a frame passes.
		Assert.Equal("Shop Coins Wait", Open);
		Frames(1);
		Tap("OnClickPlay");
		Tap("OnClickGPPause");
		Tap("OnClickGPOpenConsumibles");
		Assert.Equal("Game Consumibles Pause", Open);
		Tap("OnClickGPCloseConsumibles");
		Tap("OnClickGPResume");
		Die();
		Assert.Equal("Game SaveMe", Open);
		Tap("OnClickGPBack");
		Assert.Equal("Ini", Open);
	}

	[Fact]
	public void RunRules()
	{
		GameData.SaveTutorial(false);
		Start(RuntimePlatform.Android);
		Frames(150);
		foreach (string p in new[] { "Impulse", "Shield", "FullMultiply" }) GameData.SavePowerUp(p, 1);
		Tap("OnClickPlay");
		// A shield absorbs the hit, so life stays 1. Under FullMultiply the next 2 bills count
		// double, giving 2 + 4 = 6.
		Run.PickUpBills(2);
		Tap("OnClickGPUseShield");
		Run.Hit();
		Tap("OnClickGPUseFullMultiply");
		Run.PickUpBills(2);
		Assert.Equal((1f, 6), (Run.life, Run.bill));
		Tap("OnClickGPUseImpulse");
		Frames(50);
		// Fifty frames of impulse cover about 20 metres, checked to one decimal place.
		Assert.Equal(20, Run.distance, 1);
		Run.Hit();
		Assert.Equal(0, Run.life);
		Tap("OnClickGPHome");
		Tap("OnClickPlay");
		Run.PickUpBills(1);
		// The bill count starts again in a new run, and the multiplier does not carry over.
		Assert.Equal(1, Run.bill);
		Tap("OnClickGPPause");
		Tap("OnClickGPResume");
		Tap("OnClickGPSuspend");
		// After 200 frames the game is still paused and resuming, and exactly one ad has been
		// shown; going back shows a second.
		Frames(200);
		Assert.True(Run.pause && Gui.IsResuming());
		Assert.Single(MobusiMediation.Shown);
		Tap("OnClickGPBack");
		Assert.Equal(2, MobusiMediation.Shown.Count);
	}

	[Fact]
	public void ResumeCountdown()
	{
		Start();
		Tap("OnClickPlay");
		Tap("OnClickGPPause");
		Tap("OnClickGPResume");
		Frames(145);
		// Within 145 frames of the resume tap the countdown has not ended and no distance has been
		// run.
		Assert.True(Run.pause && Gui.IsResuming() && Run.distance == 0);
		Frames(10);
		Assert.False(Run.pause || Gui.IsResuming() || SoundManager.Instance.gameplayPaused);
		Assert.True(Run.distance > 0);
	}

	[Fact]
	public void RevivePriceRises()
	{
		Start();
		Tap("OnClickPlay");
		GameData.SaveBill(7);
		Run.PickUpBills(10);
		string bills = "";
		for (int i = 0; i < 4; i++)
		{
			Die();
			Tap("OnClickGPSaveMe");
			bills += GameData.LoadBill() + "/" + Run.bill + " ";
		}
		// free; 5 from the saved bills; 10 = the last 2 saved and 8 of the run's; 15 short: free off the phone
		Assert.Equal("7/10 2/10 0/2 0/2 ", bills);
		// The fourth revive still restores life without a dialog but does not raise saveMeCount,
		// which stays at three.
		Assert.Equal(3, Run.saveMeCount);
		Assert.True(Run.life == 1 && !Gui.IsPanelSaveMe());
		Assert.Empty(Dialogs);
	}

	[Fact]
	public void ShortOfBillsOnPhoneOffersSmallestPack()
	{
		Start(RuntimePlatform.Android);
		Tap("OnClickPlay");
		Run.PickUpBills(3);
		// Setting the count to 3 makes the price 15, so with 3 bills held the player is 12 short
		// and the 50-bucks pack is offered. At count 2 the price is 10 and the gap is 7, so the
		// 10-bucks pack is offered instead.
		Run.saveMeCount = 3;
		Die();
		Tap("OnClickGPSaveMe");
		Assert.Equal("Not enough bucks", LastDialog.title);
		Assert.Equal("You need 12 more bucks to keep running. Buy 50 bucks for $0.99?", LastDialog.text);
		Tap("OnClickCancel");
		Run.saveMeCount = 2;
		Tap("OnClickGPSaveMe");
		Assert.Contains("Buy 10 bucks", LastDialog.text);
		Tap("OnClickAccept");
		Assert.Contains("buyProduct(bucks10)", Bridge.Calls);
	}

	[Fact]
	public void StoreDownPausesReviveUntilMessageCloses()
	{
		Start(RuntimePlatform.Android);
		Tap("OnClickPlay");
		// Without a connection, a paid revive (count 1, price 5, no bills saved) shows the
		// store-unavailable message.
		Application.internetReachability = NetworkReachability.NotReachable;
		Run.saveMeCount = 1;
		Die();
		Tap("OnClickGPSaveMe");
		Assert.Equal("Store unavailable", LastDialog.title);
		Frames(300);
		// While that message is open the save-me panel stays and the run does not end, even after
		// 300 frames.
		Assert.True(Gui.IsPanelSaveMe() && Run.isPlaying);
		Tap("OnClickAccept");
		Frames(260);
		Assert.True(Open == "Ini" && !Run.isPlaying);
	}
}
