/*
 * Wraps PlayerPrefs with one typed load and save pair for each saved value. Each pair uses either
 * a fixed key or a key built from a prefix plus an index or id. Booleans are stored as the ints 1
 * and 0, and times as UTC tick counts written as strings. Missing keys read as zero, false, an
 * empty string or the minimum time, except Sound and Tutorial, which read as on.
 */
using System;
using UnityEngine;

/// <summary>
/// The saved game, over PlayerPrefs. Nothing reaches the disk until SaveToDisk.
/// </summary>
public static class GameData
{
	/// <summary>
	/// Only a stored 1 reads true, so any other int, such as 2, reads false. The default is mapped
	/// to 1 or 0, so a missing key yields defaultValue.
	/// </summary>
	static bool LoadBool(string key, bool defaultValue = false) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1; }
	static void SaveBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	public static void SaveToDisk() { PlayerPrefs.Save(); }

	/// <summary>
	/// Sound and Tutorial are on for a new save.
	/// </summary>
	public static bool LoadSound() { return LoadBool("Sound", true); }
	public static void SaveSound(bool on) { SaveBool("Sound", on); }
	public static bool LoadTutorial() { return LoadBool("Tutorial", true); }
	public static void SaveTutorial(bool on) { SaveBool("Tutorial", on); }
	public static bool LoadNoAds() { return LoadBool("NoAds"); }
	public static void SaveNoAds(bool bought) { SaveBool("NoAds", bought); }
	public static bool LoadCoinsx2() { return LoadBool("Coinsx2"); }
	public static void SaveCoinsx2(bool bought) { SaveBool("Coinsx2", bought); }

	/// <summary>
	/// GetInt returns 0 for a missing key, so a new save starts with no score, bills or coins.
	/// </summary>
	public static int LoadHighScore() { return PlayerPrefs.GetInt("HighScore"); }
	public static void SaveHighScore(int score) { PlayerPrefs.SetInt("HighScore", score); }
	public static int LoadBill() { return PlayerPrefs.GetInt("Bill"); }
	public static void SaveBill(int bill) { PlayerPrefs.SetInt("Bill", bill); }
	public static int LoadCoins() { return PlayerPrefs.GetInt("Coins"); }
	public static void SaveCoins(int coins) { PlayerPrefs.SetInt("Coins", coins); }

	/// <summary>
	/// The index is appended to the prefix, so skin 3 uses UnlockSkin3. The Box variants use their
	/// own keys, such as UnlockSkinBox3.
	/// </summary>
	public static bool LoadUnlockSkin(int index) { return LoadBool("UnlockSkin" + index); }
	public static void SaveUnlockSkin(bool unlocked, int index) { SaveBool("UnlockSkin" + index, unlocked); }
	public static bool LoadUnlockSkinBox(int index) { return LoadBool("UnlockSkinBox" + index); }
	public static void SaveUnlockSkinBox(bool unlocked, int index) { SaveBool("UnlockSkinBox" + index, unlocked); }
	public static bool LoadUnlockCar(int index) { return LoadBool("UnlockCar" + index); }
	public static void SaveUnlockCar(bool unlocked, int index) { SaveBool("UnlockCar" + index, unlocked); }
	public static bool LoadUnlockCarBox(int index) { return LoadBool("UnlockCarBox" + index); }
	public static void SaveUnlockCarBox(bool unlocked, int index) { SaveBool("UnlockCarBox" + index, unlocked); }
	/// <summary>
	/// The key is "Pack" followed by the pack's GameDataId.
	/// </summary>
	public static bool IsPackUnlocked(string packId) { return LoadBool("Pack" + packId); }
	public static void SavePackUnlocked(string packId, bool unlocked) { SaveBool("Pack" + packId, unlocked); }

	public static bool IsSocialNetworkRewardClaimed(string socialNetwork) { return LoadBool("Social" + socialNetwork); }
	public static void SocialNetworkRewardClaimed(string socialNetwork, bool claimed) { SaveBool("Social" + socialNetwork, claimed); }

	public static bool LoadPlayerConnected() { return LoadBool("PlayerConnected"); }
	public static void SavePlayerConnected(bool connected) { SaveBool("PlayerConnected", connected); }
	public static int LoadPlayerConnectionAttemps() { return PlayerPrefs.GetInt("PlayerConnectionAttemps"); }
	public static void SavePlayerConnectionAttemps(int attemps) { PlayerPrefs.SetInt("PlayerConnectionAttemps", attemps); }
	public static bool LoadShowingLeaderboard() { return LoadBool("ShowingLeaderboard"); }
	public static void SaveShowingLeaderboard(bool showing) { SaveBool("ShowingLeaderboard", showing); }

	public static bool LoadBuyingNutsFromSaveMe() { return LoadBool("BuyingNutsFromSaveMe"); }
	public static void SaveBuyingNutsFromSaveMe(bool buying) { SaveBool("BuyingNutsFromSaveMe", buying); }
	public static string LoadPackageToBuy() { return PlayerPrefs.GetString("PackageToBuy"); }
	public static void SavePackageToBuy(string packId) { PlayerPrefs.SetString("PackageToBuy", packId); }
	public static string LoadBundleVersion() { return PlayerPrefs.GetString("BundleVersion"); }
	public static void SaveBundleVersion(string version) { PlayerPrefs.SetString("BundleVersion", version); }

	public static int LoadCurrentCar() { return PlayerPrefs.GetInt("CurrentCar"); }
	public static void SaveCurrentCar(int index) { PlayerPrefs.SetInt("CurrentCar", index); }
	public static int LoadCurrentSkin() { return PlayerPrefs.GetInt("CurrentSkin"); }
	public static void SaveCurrentSkin(int index) { PlayerPrefs.SetInt("CurrentSkin", index); }

	/// <summary>Stock of a power-up: "Impulse", "Shield" or "FullMultiply".</summary>
	public static int LoadPowerUp(string powerUp) { return PlayerPrefs.GetInt("PowerUp" + powerUp); }
	public static void SavePowerUp(string powerUp, int stock) { PlayerPrefs.SetInt("PowerUp" + powerUp, stock); }

	public static int LoadFreeBoxes() { return PlayerPrefs.GetInt("FreeBoxes"); }
	public static void SaveFreeBoxes(int opened) { PlayerPrefs.SetInt("FreeBoxes", opened); }
	/// <summary>
	/// A missing key parses "0" into the minimum DateTime, which is a time long past. Kind is set
	/// to Utc on load whatever kind was saved, so callers must save UTC times. A string that is not
	/// a number throws FormatException.
	/// </summary>
	public static DateTime LoadFreeBoxTime() { return new DateTime(long.Parse(PlayerPrefs.GetString("FreeBoxTime", "0")), DateTimeKind.Utc); }
	public static void SaveFreeBoxTime(DateTime time) { PlayerPrefs.SetString("FreeBoxTime", time.Ticks.ToString()); }
	public static DateTime LoadFreeBoxResetTime() { return new DateTime(long.Parse(PlayerPrefs.GetString("FreeBoxResetTime", "0")), DateTimeKind.Utc); }
	public static void SaveFreeBoxResetTime(DateTime time) { PlayerPrefs.SetString("FreeBoxResetTime", time.Ticks.ToString()); }

	/// <summary>
	/// Slot i is stored under "Mission" followed by i, as written by SaveMissionsAttributes.
	/// </summary>
	public static bool LoadMissionCompleted(int slot) { return LoadBool("Mission" + slot); }

	public static void SaveMissionsAttributes()
	{
		// Does nothing until Missions has an instance. It also leaves writing to disk to the
		// caller.
		if (Missions.instance == null) return;
		for (int i = 0; i < Missions.instance.slots.Length; i++)
		{
			SaveBool("Mission" + i, Missions.instance.slots[i].completed);
		}
	}

	/// <summary>
	/// The first launch of an install records its version, so that only a later version shows the
	/// news. A saved game that has already been played skips the tutorial.
	/// </summary>
	public static void DisableFirstTimeUseBehaviourIfNecessary()
	{
		// Only a save with no version recorded yet gets the current BundleVersion, so later
		// launches keep the older version to compare against for the news.
		if (LoadBundleVersion() == string.Empty)
		{
			SaveBundleVersion(AppEventHandlerData.Instance.BundleVersion);
		}
		// Any positive high score shows the game has been played, so the tutorial is turned off.
		if (LoadHighScore() > 0)
		{
			SaveTutorial(false);
		}
		// Writes to disk even when neither branch changed anything.
		SaveToDisk();
	}
}
