/*
 * Grants the contents of a real-money pack and keeps its unlock flag in GameData. OnPackBought
 * adds the coins, bills and three power-up counts to the values loaded from GameData and can log
 * the price the bridge reports for Bundle; it then marks the pack unlocked. A non-consumable pack
 * whose GameDataId is already unlocked goes to the restore path instead, so buying it again grants
 * nothing. Restore and refund only set the flag and grant or take back nothing. Every path ends in
 * SetUnlocked, which saves to disk and has PurchasesManager rerun InitItems so cars and characters
 * recompute IsUnlocked.
 */
using UnityEngine;
using AlleTro;

namespace Purchases
{
	/// <summary>
	/// A real-money pack. Consumable packs give their contents each time they are bought; the others
	/// also unlock their GameDataId for good.
	/// </summary>
	[System.Serializable]
	public class Pack
	{
		[SerializeField]
		private string id;
		[SerializeField]
		private bool isConsumable;
		[SerializeField]
		private string gameDataId;
		[SerializeField]
		private int coins;
		[SerializeField]
		private int bucks;
		[SerializeField]
		private int impulses;
		[SerializeField]
		private int shields;
		[SerializeField]
		private int fullMultiplies;

		public string Id { get { return id; } }
		/// <summary>
		/// The store's product id is the bundle prefix from AppEventHandlerData followed directly
		/// by id, with no separator added.
		/// </summary>
		public string Bundle { get { return AppEventHandlerData.Instance.BundleIdPurchases + id; } }
		public bool IsConsumable { get { return isConsumable; } }
		public string GameDataId { get { return gameDataId; } }
		public int BucksAmount { get { return bucks; } }

		/// <summary>Grants the contents, except for a non-consumable pack already owned (a restore).</summary>
		public void OnPackBought(bool logAnalytics)
		{
			// A consumable pack skips this test, so it grants on every purchase; a non-consumable
			// one grants only while its flag is still unset.
			if (!isConsumable && GameData.IsPackUnlocked(gameDataId))
			{
				OnPackRestored();
				return;
			}
			GameData.SaveCoins(GameData.LoadCoins() + coins);
			GameData.SaveBill(GameData.LoadBill() + bucks);
			GameData.SavePowerUp("Impulse", GameData.LoadPowerUp("Impulse") + impulses);
			GameData.SavePowerUp("Shield", GameData.LoadPowerUp("Shield") + shields);
			GameData.SavePowerUp("FullMultiply", GameData.LoadPowerUp("FullMultiply") + fullMultiplies);
			if (logAnalytics)
			{
				ProductTemplate pt = Bridge.GetProductById(Bundle);
				Bridge.logRealMoneyPurchase(id, 1, "Packs", pt.GetPrice(), pt.GetCurrencyCode(), null);
			}
			SetUnlocked(true);
		}

		public void OnPackRestored()
		{
			SetUnlocked(true);
		}

		public void OnRefund()
		{
			SetUnlocked(false);
		}

		private void SetUnlocked(bool unlocked)
		{
			// A null or empty gameDataId skips only the flag; the save and the catalog refresh
			// still run.
			if (!string.IsNullOrEmpty(gameDataId))
			{
				GameData.SavePackUnlocked(gameDataId, unlocked);
			}
			GameData.SaveToDisk();
			PurchasesManager.Instance.InitItems();
		}
	}
}
