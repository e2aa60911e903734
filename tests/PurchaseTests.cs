/*
 * Checks the store side of the game: granting, restoring and refunding products, store callbacks
 * and failures, shop buttons, and the version and race counters on AppEventHandler. Products are
 * made owned with Bridge.SetBoughtByTest. Setting this before Start lets the first frames check
 * saved state against the store; setting it before buyProduct makes a purchase succeed. Non-public
 * store callbacks on AppEventHandler are reached by reflection through Call, and dialog titles are
 * compared with localized texts fetched by T.
 */
using System.Linq;
using System.Reflection;
using AlleTro;
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
	/// <summary>
	/// Reads a localized text by number: T(37) reads the term TEXTOS/TEXTO_37 from the source
	/// Missions holds, so titles are compared in the current language.
	/// </summary>
	static string T(int n) { return Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_" + n); }

	/// <summary>
	/// Marks the product owned first, so the following buyProduct ends in a successful purchase.
	/// </summary>
	static void Buy(string id)
	{
		Bridge.SetBoughtByTest(id);
		Bridge.buyProduct(id);
	}

	/// <summary>
	/// Reaches non-public instance methods of AppEventHandler by reflection to stand in for store
	/// callbacks; the arguments must match the method's parameters.
	/// </summary>
	static void Call(string method, params object[] args)
	{
		typeof(AppEventHandler).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(AppEventHandler.Instance, args);
	}

	/// <summary>
	/// Starts a run, sets how many revives are allowed, takes a hit, then runs one frame so the
	/// save-me state can follow.
	/// </summary>
	static void Die(int revives)
	{
		Tap("OnClickPlay");
		GameAttribute.gameAttribute.saveMeCount = revives;
		GameAttribute.gameAttribute.Hit();
		Frames();
	}

	[Fact]
	public void SkinData()
	{
		GameData.SaveUnlockSkin(true, 1);
		Start();
		Assert.True(Shop.Characters[0].IsUnlocked && Shop.Characters[1].IsUnlocked);
		Assert.False(Shop.Characters[2].IsUnlocked);
		// Unlocking saves the skin flag and logs each purchase; the asserts expect a Bills
		// analytics event and a real-money event for reddilo.
		Shop.UnlockCharacter(2, true, true);
		Shop.UnlockCharacter(3, true, true);
		Assert.True(GameData.LoadUnlockSkin(2));
		Assert.Contains("logEventGoogleAnalytics(pur_3_Skin_ninja, 20, Bills)", Bridge.Calls);
		Assert.Contains(Bridge.Calls, c => c.StartsWith("logRealMoneyPurchase(4_Skin_reddilo"));
		// Refunding character 2 locks it and clears its saved flag without touching character 3.
		Shop.RefundCharacter(2);
		Assert.False(Shop.Characters[2].IsUnlocked || GameData.LoadUnlockSkin(2));
		Assert.True(GameData.LoadUnlockSkin(3));
		Assert.All(Shop.Characters, c => Assert.NotNull(c.Skin));
	}

	[Fact]
	public void PurchaseResults()
	{
		Start();
		// All six purchases succeed before a single frame runs. That one frame is enough for
		// vehicle and skin 3 to become current, for 2000 coins to arrive and for the buying flag
		// to clear.
		foreach (string id in new[] { "darkbrownovi", "reddilo", "starterpackoffer", "boostpack", "doublecoins", "noads" }) Buy(id);
		ShopCharacter.instance.buying = true;
		Frames();
		Assert.True(Shop.Vehicles[3].IsUnlocked && Shop.Characters[3].IsUnlocked);
		Assert.Equal(3, GameData.LoadCurrentCar());
		Assert.Equal(3, GameData.LoadCurrentSkin());
		Assert.Equal(2000, GameData.LoadCoins());
		Assert.True(GameData.IsPackUnlocked("StarterOffer"));
		Assert.False(Gui.bannersBtt[2].activeSelf);
		Assert.Contains("Consume(boostpack)", Bridge.Calls);
		Assert.True(GameData.LoadCoinsx2() && GameData.LoadNoAds() && GameController.instace.noAds);
		Assert.False(ShopCharacter.instance.buying);

		// Each failure reason ends buying: ITEM_ALREADY_OWNED shows text 40, and the other four
		// show text 35.
		foreach (string e in new[] { "ITEM_ALREADY_OWNED", "ITEM_UNAVAILABLE", "DEVELOPER_ERROR", "ERROR", "ITEM_NOT_OWNED" })
		{
			ShopCharacter.instance.buying = true;
			Call("OnTransactionComplete", "failed", "noads", "BILLING_RESPONSE_RESULT_" + e, false);
			Assert.Equal(T(e == "ITEM_ALREADY_OWNED" ? 40 : 35), LastDialog.title);
			Assert.False(ShopCharacter.instance.buying);
		}

		// Buys bucks10 from the save-me screen with its countdown paused. After the dialog is
		// accepted, 260 frames (5.2 seconds) end the run.
		Die(1);
		GameController.instace.PauseSaveMeCountDown();
		GameData.SaveBuyingNutsFromSaveMe(true);
		Bridge.buyProduct("bucks10");
		Frames();
		LastDialog.OnClickAccept();
		Frames(260);
		Assert.False(GameController.instace.IsPlaying());
	}

	[Fact]
	public void ConsumeResults()
	{
		Start();
		AppEventHandler app = AppEventHandler.Instance;
		app.OnProductConsumed(true, "boostpackoffer", null);
		app.OnProductConsumed(true, "coins5000", null);
		Assert.Equal(3, GameData.LoadPowerUp("FullMultiply"));
		Assert.Equal(5000, GameData.LoadCoins());

		Die(2);
		GameData.SaveBuyingNutsFromSaveMe(true);
		// Consuming bucks10 during save-me first credits 10 bills. Within six frames they pay for
		// the revive, leaving life at 1 and no bills.
		app.OnProductConsumed(true, "bucks10", null);
		Assert.Equal(10, GameData.LoadBill());
		Frames(6);
		Assert.Equal(1, GameAttribute.gameAttribute.life);
		Assert.Equal(0, GameData.LoadBill());
	}

	[Fact]
	public void StoreConnectAndOwnedPurchasesCheck()
	{
		// Only the listed products are owned, while double coins and car 3 are saved locally only.
		// Within two frames the sync clears those two and grants pack02 and the consumables.
		foreach (string id in new[] { "noads", "reddilo", "pack02", "boostpack", "coins1000" }) Bridge.SetBoughtByTest(id);
		GameData.SaveCoinsx2(true);
		GameData.SaveUnlockCar(true, 3);
		Start();
		Frames(2);
		Assert.True(GameData.LoadNoAds());
		Assert.False(GameData.LoadCoinsx2());
		Assert.True(Shop.Characters[3].IsUnlocked);
		Assert.False(Shop.Vehicles[3].IsUnlocked || GameData.LoadUnlockCar(3));
		Assert.True(Shop.Characters[2].IsUnlocked); // pack02 restored
		Assert.Equal(3, GameData.LoadPowerUp("Shield"));
		Assert.Equal(1000, GameData.LoadCoins());

		// A failed product retrieval shows text 42.
		Call("OnRetriveProductsFinised", false);
		Assert.Equal(T(42), LastDialog.title);
	}

	[Fact]
	public void StoreButtons()
	{
		Start();
		// Each entry is handler:button:product; an empty button part means the tap is sent without
		// a button name.
		string[] taps = { "OnClickMMNoAds::noads", "OnClickGPCoinsx2::doublecoins", "OnClickPack:Banner0:boostpackoffer", "OnClickPack:Banner1:unlockalloffer",
			"OnClickPack:Banner2:starterpackoffer", "OnClickPackCoins:BuyCoins2:coins12000", "OnClickPackBills:BuyBills0:bucks10" };
		foreach (string[] t in taps.Select(s => s.Split(':')))
		{
			// Opens the coins or bills panel before tapping a button on it.
			if (t[1] == "BuyCoins2") Gui.OpenPanelCoins();
			if (t[1] == "BuyBills0") Gui.OpenPanelBills();
			ShopCharacter.instance.buying = false;
			Tap(t[0], t[1] == "" ? null : t[1]);
			Assert.True(ShopCharacter.instance.buying);
			Assert.Equal("buyProduct(" + t[2] + ")", Bridge.Calls.Last());
			// No product here is marked owned, so one frame later the purchase ends in the text 37
			// dialog, with buying cleared.
			Frames();
			Assert.Equal(T(37), LastDialog.title);
			Assert.False(ShopCharacter.instance.buying);
		}
		// Once bucks50 is owned, the same path credits 50 bills within two frames.
		Bridge.SetBoughtByTest("bucks50");
		Tap("OnClickPackBills", "BuyBills1");
		Frames(2);
		Assert.Equal(50, GameData.LoadBill());
	}

	[Fact]
	public void LookupsAndCounters()
	{
		Start();
		Assert.Equal("darkbrownovi", AppEventHandler.GetPlayerId(3));
		Assert.Equal("reddilo", AppEventHandler.GetSkinId(3));
		Assert.Equal(3, AppEventHandler.GetPlayerIndex("darkbrownovi"));
		Assert.Equal(3, AppEventHandler.GetSkinIndex("reddilo"));
		// 1.1 counts as an older saved version until UpdateToNewVersion stores the current one.
		GameData.SaveBundleVersion("1.1");
		Assert.True(AppEventHandler.FirstTimeNewVersion());
		AppEventHandler.UpdateToNewVersion();
		Assert.False(AppEventHandler.FirstTimeNewVersion());
		// addRaces starts at 1 after GameTest resets it, so two updates give 3, and RasetAddRaces
		// returns it to 1.
		AppEventHandler.UpdateAddRaces();
		AppEventHandler.UpdateAddRaces();
		Assert.Equal(3, AppEventHandler.GetAddRaces());
		AppEventHandler.RasetAddRaces();
		Assert.Equal(1, AppEventHandler.GetAddRaces());
	}

	[Fact]
	public void PackGrantRestoreAndRefund()
	{
		// The store owns the starter pack and both item 3 products, while AllSkins and skin 2
		// exist only locally. After the sync the local pack is dropped and character 1 stays
		// locked.
		foreach (string id in new[] { "starterpackoffer", "darkbrownovi", "reddilo" }) Bridge.SetBoughtByTest(id);
		GameData.SavePackUnlocked("AllSkins", true);
		GameData.SaveUnlockSkin(true, 2);
		Start();
		Frames(2);
		Assert.True(GameData.IsPackUnlocked("StarterOffer"));
		Assert.False(GameData.IsPackUnlocked("AllSkins") || Shop.Characters[1].IsUnlocked);
		Assert.True(Shop.Characters[2].IsUnlocked && Shop.Characters[3].IsUnlocked && Shop.Vehicles[3].IsUnlocked);
		// Restoring again grants no coins.
		Bridge.restorePurchases();
		Frames();
		Assert.Equal(0, GameData.LoadCoins());

		// unlockall unlocks every vehicle.
		Buy("unlockall");
		Frames();
		Assert.All(Shop.Vehicles, v => Assert.True(v.IsUnlocked));
	}

	[Fact]
	public void RefundSparesBoxWonItems()
	{
		// Items saved as won from a box stay unlocked even though the store owns neither product.
		GameData.SaveUnlockSkin(true, 3);
		GameData.SaveUnlockSkinBox(true, 3);
		GameData.SaveUnlockCar(true, 3);
		GameData.SaveUnlockCarBox(true, 3);
		Start();
		Frames(2);
		Assert.True(Shop.Characters[3].IsUnlocked && Shop.Vehicles[3].IsUnlocked);
	}

	[Fact]
	public void VersionCheck()
	{
		GameData.SaveHighScore(100);
		Start();
		Assert.Equal(AppEventHandlerData.Instance.BundleVersion, GameData.LoadBundleVersion());
		Assert.False(GameData.LoadTutorial());
		Tap("OnClickPlay");
		Assert.True(GameController.instace.IsPlaying());
		Tap("OnClickGPBack");
		// With an older saved version, Play opens the news panel instead of a run until that panel
		// is closed.
		GameData.SaveBundleVersion("1.1");
		Tap("OnClickPlay");
		Assert.True(Gui.IsPanelNews());
		Assert.False(GameController.instace.IsPlaying());
		Gui.ClosePanelNews();
		Tap("OnClickPlay");
		Assert.True(GameController.instace.IsPlaying());
	}
}
