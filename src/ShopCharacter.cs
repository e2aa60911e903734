/*
 * Runs the scene's shop as a MonoBehaviour that Awake publishes as the static instance. Coin and
 * bill prices go through Pay, which checks the GameData balance and debits it. When the balance is
 * short, Pay opens the matching GUI panel and returns false. Real-money items go through PayFor,
 * which hands the bundle to the store and returns false, so BuyCar and BuySkin unlock nothing
 * themselves and leave that to the store's reply. Boxes draw a random locked skin or car, or give
 * coins when nothing is locked. Free boxes are capped per UTC day and spaced by a wait; FreeBox
 * only asks for a rewarded video, and UseFreeBox does the counting and opening.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Purchases;
using AlleTro;

/// <summary>
/// The shop: cars, skins, missions, boxes and power-ups, paid in coins, bills or real money.
/// </summary>
public class ShopCharacter : MonoBehaviour
{
	public static ShopCharacter instance;

	public static ShopCharacter Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// PayFor sets this and CurrentAffiliation just before a real-money request; nothing in this
	/// class resets them.
	/// </summary>
	public bool buying = false;
	public string CurrentAffiliation = string.Empty;
	public int freeCoins = 100;
	[SerializeField]
	private int boxPrice = 500;
	[SerializeField]
	private int boxCoins = 300;
	[SerializeField]
	private int impulsePrice = 200;
	[SerializeField]
	private int shieldPrice = 200;
	[SerializeField]
	private int fullMultiplyPrice = 300;
	[SerializeField]
	private int maxFreeBoxes = 3;
	[SerializeField]
	private float minutesBetweenFreeBoxes = 30;

	void Awake()
	{
		instance = this;
	}

	public void AddCoins(int coins, string source)
	{
		GameData.SaveCoins(GameData.LoadCoins() + coins);
		GameData.SaveToDisk();
		Bridge.logEventGoogleAnalytics("CoinsBalanceChange", source + "-" + coins, GameData.LoadCoins().ToString(), null);
	}

	/// <summary>Pays a price; when short, the coins or bills shop opens and nothing is paid.</summary>
	public bool Pay(int price, CurrencyType currency)
	{
		bool bills = currency == CurrencyType.Bills;
		int balance = bills ? GameData.LoadBill() : GameData.LoadCoins();
		// A balance equal to the price passes and leaves 0. For example, 400 coins against a price
		// of 500 opens the coins panel and returns false, and the balance stays unchanged.
		if (balance < price)
		{
			if (bills) GUIController.instance.OpenPanelBills();
			else GUIController.instance.OpenPanelCoins();
			return false;
		}
		if (bills) GameData.SaveBill(balance - price);
		else GameData.SaveCoins(balance - price);
		GameData.SaveToDisk();
		// The sound plays only after a successful debit.
		SoundManager.Instance.Play("BuyClick");
		return true;
	}

	/// <summary>Real money goes to the store; the item is unlocked when the store answers.</summary>
	private bool PayFor(PurchaseInfo item)
	{
		if (item.Currency != CurrencyType.RealMoney)
		{
			return Pay(item.Price, item.Currency);
		}
		buying = true;
		CurrentAffiliation = "Shop";
		Bridge.buyProduct(item.ProductBundle);
		// Here false means "not paid yet" rather than "failed": the caller returns without
		// unlocking.
		return false;
	}

	public void BuyCar(int index)
	{
		// An item that is already owned is only selected and not charged again.
		if (!PurchasesManager.Instance.Vehicles[index].IsUnlocked)
		{
			if (!PayFor(PurchasesManager.Instance.Vehicles[index])) return;
			PurchasesManager.Instance.UnlockVehicle(index, true, true);
		}
		// Selection happens only for an owned or just-paid car; a real-money purchase returned
		// earlier and is not selected here.
		SelectCar(index);
	}

	public void BuySkin(int index)
	{
		if (!PurchasesManager.Instance.Characters[index].IsUnlocked)
		{
			if (!PayFor(PurchasesManager.Instance.Characters[index])) return;
			PurchasesManager.Instance.UnlockCharacter(index, true, true);
		}
		SelectSkin(index);
	}

	public void SelectCar(int index)
	{
		GameData.SaveCurrentCar(index);
		GameData.SaveToDisk();
	}

	public void SelectSkin(int index)
	{
		GameData.SaveCurrentSkin(index);
		GameData.SaveToDisk();
	}

	public bool IsCurrentPlayerUnlocked()
	{
		// The saved current indices are used directly as array indices, so they must lie inside
		// both catalogs.
		return PurchasesManager.Instance.Vehicles[GameData.LoadCurrentCar()].IsUnlocked &&
			PurchasesManager.Instance.Characters[GameData.LoadCurrentSkin()].IsUnlocked;
	}

	public void BuyMission(int slot)
	{
		Missions.Mission mission = Missions.instance.slots[slot];
		// A completed mission is neither charged nor completed again; missions are always paid in
		// bills.
		if (!mission.completed && Pay(mission.price, CurrencyType.Bills))
		{
			Missions.instance.Complete(slot);
		}
	}

	public bool BuyBox()
	{
		if (!Pay(boxPrice, CurrencyType.Coins))
		{
			return false;
		}
		OpenBox();
		return true;
	}

	/// <summary>A box holds a locked skin or car, won for good, or else coins.</summary>
	private void OpenBox()
	{
		List<int> lockedSkins = new List<int>(), lockedCars = new List<int>();
		for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
			if (!PurchasesManager.Instance.Characters[i].IsUnlocked) lockedSkins.Add(i);
		for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
			if (!PurchasesManager.Instance.Vehicles[i].IsUnlocked) lockedCars.Add(i);

		// The integer Range excludes its upper bound, so every locked item is equally likely. With
		// 2 locked skins and 3 locked cars, prize is 0 to 4: 0 and 1 pick a skin, and 2 to 4 pick
		// car prize-2. With nothing locked, Range(0, 0) gives 0, both tests fail, and coins are
		// given instead.
		int prize = UnityEngine.Random.Range(0, lockedSkins.Count + lockedCars.Count);
		if (prize < lockedSkins.Count)
		{
			GameData.SaveUnlockSkinBox(true, lockedSkins[prize]);
			// The win is saved but not logged as a purchase, because logAnalytics is false and
			// saveGameData is true.
			PurchasesManager.Instance.UnlockCharacter(lockedSkins[prize], false, true);
		}
		else if (lockedCars.Count > 0)
		{
			GameData.SaveUnlockCarBox(true, lockedCars[prize - lockedSkins.Count]);
			PurchasesManager.Instance.UnlockVehicle(lockedCars[prize - lockedSkins.Count], false, true);
		}
		else
		{
			AddCoins(boxCoins, "Box");
		}
	}

	public void BuyImpulse(int amount) { BuyPowerUp("Impulse", impulsePrice, amount); }
	public void BuyShield(int amount) { BuyPowerUp("Shield", shieldPrice, amount); }
	public void BuyFullMultiply(int amount) { BuyPowerUp("FullMultiply", fullMultiplyPrice, amount); }

	private void BuyPowerUp(string powerUp, int price, int amount)
	{
		// The whole amount is charged at once or not at all: 3 impulses at 200 cost 600 coins.
		if (Pay(price * amount, CurrencyType.Coins))
		{
			GameData.SavePowerUp(powerUp, GameData.LoadPowerUp(powerUp) + amount);
			GameData.SaveToDisk();
		}
	}

	#region Free box
	/// <summary>The count of free boxes starts again each day at midnight (UTC).</summary>
	private void ResetFreeBoxesIfNewDay()
	{
		// The stored reset time is always a UTC midnight. Once it has passed, the count returns to
		// 0 and the next reset becomes the following midnight, even after several days away.
		if (DateTime.UtcNow >= GameData.LoadFreeBoxResetTime())
		{
			GameData.SaveFreeBoxes(0);
			GameData.SaveFreeBoxResetTime(DateTime.UtcNow.Date.AddDays(1));
			GameData.SaveToDisk();
		}
	}

	public bool MaxFreeBoxes()
	{
		ResetFreeBoxesIfNewDay();
		// Resetting first means the first check of a new day sees a count of 0.
		return GameData.LoadFreeBoxes() >= maxFreeBoxes;
	}

	public bool IsFreeBoxAvailable()
	{
		// Both the daily cap and the spacing wait must have passed.
		return !MaxFreeBoxes() && DateTime.UtcNow >= GameData.LoadFreeBoxTime();
	}

	public DateTime GetNextFreeBoxTime()
	{
		// This does no reset, so the stored time is returned even when it is already in the past.
		return GameData.LoadFreeBoxTime();
	}

	public DateTime GetNextFreeBoxResetTime()
	{
		ResetFreeBoxesIfNewDay();
		return GameData.LoadFreeBoxResetTime();
	}

	public void FreeBox()
	{
		MobusiMediation.ShowRewardedVideoWithZone("free-box");
	}

	public void UseFreeBox()
	{
		// Neither the cap nor the wait is checked here; the count rises and the wait restarts
		// whatever their current state.
		GameData.SaveFreeBoxes(GameData.LoadFreeBoxes() + 1);
		// The next box becomes available minutesBetweenFreeBoxes after now, for example 30 minutes
		// with the default value.
		GameData.SaveFreeBoxTime(DateTime.UtcNow.AddMinutes(minutesBetweenFreeBoxes));
		GameData.SaveToDisk();
		OpenBox();
		GUIController.instance.OpenPanelReward(GUIController.RewardType.Box);
		GUIController.instance.FreeBox();
	}
	#endregion

	public void FreeSaveMe()
	{
		MobusiMediation.ShowRewardedVideoWithZone("save-me");
	}

	/// <summary>Run by Invoke once bills bought from the revive screen have arrived.</summary>
	private void DoSaveMe()
	{
		GUICallbacks.instance.OnClickGPSaveMe();
	}
}
