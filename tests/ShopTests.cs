/*
 * Covers purchases and rewards: cars, skins, missions, mystery and free boxes, power-ups, and ad
 * callbacks. The checks rely on coin, bill and item counts read back from GameData. The helpers
 * read state rather than change it, except Focus, which swipes a named GUIGrid to move its
 * selection before a buy tap. BoxWins counts the indices 0 to 3 whose box-unlock flag is saved and
 * whose skin or car is unlocked. GiftIn takes the first argument of each recorded "free gift"
 * call, which is the text between "(" and the first comma.
 */
using System;
using System.Linq;
using AlleTro;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	static readonly string[] PowerUps = { "Impulse", "Shield", "FullMultiply" };
	static void Focus(string grid, int steps) { GameObject.Find(grid).GetComponent<GUIGrid>().OnSwipe(steps); }
	static int[] Stock() { return PowerUps.Select(GameData.LoadPowerUp).ToArray(); }
	static bool[] Done() { return Missions.instance.slots.Select(m => m.completed).ToArray(); }
	static int BoxWins() { return Enumerable.Range(0, 4).Count(i => GameData.LoadUnlockSkinBox(i) && Shop.Characters[i].IsUnlocked || GameData.LoadUnlockCarBox(i) && Shop.Vehicles[i].IsUnlocked); }
	static GameObject Mail() { return Engine.Objects.First(o => o.name == "MailButton"); }
	static int[] GiftIn() { return Bridge.Calls.Where(c => c.Contains("free gift")).Select(c => int.Parse(c.Split('(', ',')[1])).ToArray(); }

	[Fact]
	public void BuyCarOrSkin()
	{
		Start();
		GameData.SaveCoins(1000);
		GameData.SaveBill(25);
		Focus("CarGrid", 1);
		Focus("SkinGrid", 2);
		Gui.OpenPanelCar();
		Tap("OnClickMMBuyCar", "BuyCarButton");
		Gui.OpenPanelSkin();
		Tap("OnClickMMBuySkin", "BuySkinButton");
		Assert.True(Shop.Vehicles[1].IsUnlocked && Shop.Characters[2].IsUnlocked);
		// The car and skin buys together spend all 1000 coins and 20 of the 25 bills, and both new
		// items become current.
		Assert.Equal((1, 2, 0, 5), (GameData.LoadCurrentCar(), GameData.LoadCurrentSkin(), GameData.LoadCoins(), GameData.LoadBill()));
	}

	[Fact]
	public void BuyCarOrSkinRules()
	{
		Start();
		// Skin 1 is unlocked beforehand, so the first buy tap selects it without opening a shop
		// panel.
		Shop.UnlockCharacter(1, false, true);
		Focus("SkinGrid", 1);
		Gui.OpenPanelSkin();
		Tap("OnClickMMBuySkin", "BuySkinButton");
		Focus("CarGrid", 1);
		Gui.OpenPanelCar();
		Tap("OnClickMMBuyCar", "BuyCarButton");
		Assert.True(Gui.IsPanelCoins());
		Focus("SkinGrid", 1);
		Gui.OpenPanelSkin();
		Tap("OnClickMMBuySkin", "BuySkinButton");
		Assert.True(Gui.IsPanelBills());
		Assert.Equal((0, 1), (GameData.LoadCurrentCar(), GameData.LoadCurrentSkin()));
		// A further buy tap while the bills panel is open throws ArgumentException.
		Assert.Throws<ArgumentException>(() => Tap("OnClickMMBuySkin", "BuySkinButton"));

		Bridge.SetBoughtByTest("reddilo");
		Focus("SkinGrid", 1);
		Gui.OpenPanelSkin();
		Tap("OnClickMMBuySkin", "BuySkinButton");
		// The bought-by-test purchase completes only after a frame, when the third swipe's skin 3
		// is unlocked and current.
		Frames();
		Assert.True(Shop.Characters[3].IsUnlocked);
		Assert.Equal(3, GameData.LoadCurrentSkin());
	}

	[Fact]
	public void BuyMission()
	{
		Start();
		GameData.SaveBill(12);
		Gui.OpenPanelMission();
		Tap("OnClickMMBuyMission", "BuyMission1");
		Assert.Equal(new[] { false, true, false }, Done());
		// Buying mission 1 costs 10 of the 12 bills.
		Assert.Equal((true, 2), (GameData.LoadMissionCompleted(1), GameData.LoadBill()));
	}

	[Fact]
	public void BuyMissionRules()
	{
		Start();
		GameData.SaveBill(12);
		Gui.OpenPanelCar();
		Tap("OnClickMMBuyMission", "BuyCarButton");
		Gui.OpenPanelMission();
		// Mission 2 costs more than the 12 bills held, so the bills panel opens.
		Tap("OnClickMMBuyMission", "BuyMission2");
		Assert.True(Gui.IsPanelBills());
		Gui.OpenPanelMission();
		Tap("OnClickMMBuyMission", "BuyMission0");
		// The second tap on an already completed mission charges nothing: 12 - 5 = 7.
		Tap("OnClickMMBuyMission", "BuyMission0");
		Assert.Equal(new[] { true, false, false }, Done());
		Assert.Equal(7, GameData.LoadBill());
	}

	[Fact]
	public void MysteryBox()
	{
		Start();
		GameData.SaveCoins(500);
		Tap("OnClickMMOpenBoxInfo");
		bool info = Gui.panels["BuyBoxInfo"].activeSelf;
		Tap("OnClickMMCloseBoxInfo");
		Assert.Equal((true, false), (info, Gui.panels["BuyBoxInfo"].activeSelf));
		Tap("OnClickMMBuyBox");
		Assert.True(Gui.IsPanelReward());
		// A box costs 500 coins and unlocks exactly one skin or car.
		Assert.Equal((0, 1), (GameData.LoadCoins(), BoxWins()));
	}

	[Fact]
	public void MysteryBoxRules()
	{
		Start();
		GameData.SaveCoins(499);
		Tap("OnClickMMBuyBox");
		Assert.True(Gui.IsPanelCoins());
		Assert.Equal((499, 0), (GameData.LoadCoins(), BoxWins()));

		for (int i = 0; i < 4; i++) { Shop.UnlockCharacter(i, false, true); Shop.UnlockVehicle(i, false, true); }
		GameData.SaveCoins(500);
		Tap("OnClickMMBuyBox");
		// With skins and cars 0 to 3 all unlocked, a box bought with 500 coins leaves 300 instead
		// of 0.
		Assert.Equal(300, GameData.LoadCoins());
	}

	[Fact]
	public void FreeBox()
	{
		Start();
		Tap("OnClickMMFreeBox");
		Assert.Contains("free-box", MobusiMediation.Shown);
		Frames(10);
		Assert.True(Gui.IsPanelReward());
		Assert.Equal((1, 1), (GameData.LoadFreeBoxes(), BoxWins()));
	}

	[Fact]
	public void FreeBoxRules()
	{
		Start(RuntimePlatform.Android);
		DateTime now = DateTime.UtcNow;
		GameData.SaveFreeBoxResetTime(now.AddHours(2));
		GameData.SaveFreeBoxTime(now.AddMinutes(10));
		Tap("OnClickMMFreeBox");
		// Before the saved box time has passed, the free-box button opens the buy panel.
		Assert.True(Gui.IsPanelBuyBox());
		Engine.Broadcast("OnApplicationPause", true);
		GameData.SaveFreeBoxes(3);
		GameData.SaveFreeBoxTime(now);
		Tap("OnClickMMFreeBox");
		Engine.Broadcast("OnApplicationPause", true);
		// With three free boxes already used, no ad is shown.
		Assert.DoesNotContain("free-box", MobusiMediation.Shown);
		// The scheduled gifts are in seconds: 10 minutes is 600 and 2 hours is 7200, minus the few
		// seconds the test has taken.
		Assert.InRange(GiftIn()[0], 590, 600);
		Assert.InRange(GiftIn()[1], 7190, 7200);

		GameData.SaveFreeBoxResetTime(now);
		Tap("OnClickMMFreeBox");
		Assert.Contains("free-box", MobusiMediation.Shown);
		Assert.Equal(0, GameData.LoadFreeBoxes());
		// Once the reset time has passed the count goes back to 0, and the next reset falls at the
		// next UTC midnight.
		Assert.Equal(DateTime.UtcNow.Date.AddDays(1), ShopCharacter.instance.GetNextFreeBoxResetTime());
	}

	[Fact]
	public void MenuPowerUps()
	{
		Start();
		GameData.SaveCoins(900);
		foreach (string p in PowerUps) Tap("OnClickMMBuy" + p);
		Assert.Equal(new[] { 1, 1, 1 }, Stock());
		// One of each power-up costs 700 of the 900 coins in total.
		Assert.Equal(200, GameData.LoadCoins());
		Assert.All(Engine.Objects.Where(o => o.name.EndsWith("Spark")), o => Assert.True(o.activeSelf));
	}

	[Fact]
	public void RunPowerUps()
	{
		Start();
		GameData.SaveBill(10);
		Tap("OnClickGPBuyImpulse");
		Tap("OnClickGPBuyShield");
		Tap("OnClickGPUseShield");
		// Two buys from the game panel spend all 10 bills. Using the shield before a run does not
		// consume it, and the tutorial flag ends up set.
		Assert.Equal((0, true), (GameData.LoadBill(), GameData.LoadTutorial()));
		Assert.Equal(new[] { 1, 1, 0 }, Stock());
		Tap("OnClickPlay");
		Tap("OnClickGPOpenConsumibles");
		Assert.True(Gui.IsPanelConsumibles());
		foreach (string p in PowerUps) Tap("OnClickGPUse" + p);
		// FullMultiply was never bought, so it stays at 0 after use.
		Assert.Equal(new[] { 0, 0, 0 }, Stock());
		Assert.Contains("logEventGoogleAnalytics(Tutorial, nitro, DoubleTap)", Bridge.Calls);
		Assert.False(GameData.LoadTutorial());
		Tap("OnClickGPCloseConsumibles");
		Assert.False(Gui.IsPanelConsumibles());
	}

	[Fact]
	public void AdCallbacks()
	{
		Start(RuntimePlatform.Android);
		AppEventHandler app = AppEventHandler.Instance;
		var video = MobusiMediation.AdTypes.VIDEOREWARDED;
		Tap("OnClickOpenOptions");
		app.OnShow(video, "p", "z");
		// The callbacks are invoked directly to walk through an ad's lifecycle: show, reward,
		// close, then error.
		Assert.True(SoundManager.Instance.paused);
		Assert.False(Mail().activeSelf);
		app.OnReward(video, "p", "z");
		// A video reward from the options screen grants 100 coins.
		Assert.Equal(100, GameData.LoadCoins());
		app.OnClose(video, "p", "z");
		Frames();
		Assert.False(SoundManager.Instance.paused);
		Assert.True(Mail().activeSelf);
		app.OnError("e", video, "z");
		Assert.Equal("Video unavailable", LastDialog.title);

		Tap("OnClickPlay");
		GameAttribute.gameAttribute.Hit();
		Frames();
		Tap("OnClickGPSaveMeVideo");
		Frames(2);
		Assert.False(Gui.IsPanelSaveMe());
		// A revive bought with a video restores life but grants no extra coins or free box.
		Assert.Equal((1f, 100, 0), (GameAttribute.gameAttribute.life, GameData.LoadCoins(), GameData.LoadFreeBoxes()));
	}
}
