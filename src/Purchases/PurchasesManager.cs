/*
 * Holds the shop catalog in a singleton that is built on first use. The first read of Instance
 * creates the object, overwrites its arrays from the "PurchasesManager" text asset with
 * JsonUtility, and runs InitItems. InitItems gives each character and vehicle its array index,
 * which VehicleData uses as the car's save slot, and Pack.SetUnlocked reruns it after every pack
 * change. Unlock and refund calls are routed to the item by that index. The Coins x2 and no-ads
 * flags go straight to GameData and are saved, and the index lookups give -1 for a bundle that
 * matches no item.
 */
using UnityEngine;

namespace Purchases
{
	/// <summary>
	/// The catalog of the shop, read from Resources/PurchasesManager.json.
	/// </summary>
	public class PurchasesManager
	{
		private static PurchasesManager instance;

		[SerializeField]
		private CharacterData[] characters;
		[SerializeField]
		private VehicleData[] vehicles;
		[SerializeField]
		private Pack[] packs;
		[SerializeField]
		private Pack[] coinPacks;
		[SerializeField]
		private Pack[] buckPacks;

		public static PurchasesManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PurchasesManager();
					// FromJsonOverwrite fills the serialized fields of this existing object, so
					// the asset is read once for each run of the program.
					JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("PurchasesManager").text, instance);
					instance.InitItems();
				}
				return instance;
			}
		}

		public CharacterData[] Characters { get { return characters; } }
		public VehicleData[] Vehicles { get { return vehicles; } }
		public Pack[] Packs { get { return packs; } }
		public Pack[] CoinPacks { get { return coinPacks; } }
		// Ordered by amount, smallest first.
		public Pack[] BuckPacks { get { return buckPacks; } }

		public void InitItems()
		{
			for (int i = 0; i < characters.Length; i++) characters[i].Init(i);
			for (int i = 0; i < vehicles.Length; i++) vehicles[i].Init(i);
		}

		/// <summary>
		/// This method takes logAnalytics before saveGameData, but Unlock takes them the other way
		/// round; keep that order when changing either signature.
		/// </summary>
		public void UnlockCharacter(int index, bool logAnalytics, bool saveGameData)
		{
			characters[index].Unlock(index, saveGameData, logAnalytics);
		}

		public void RefundCharacter(int index)
		{
			characters[index].Refund(index);
		}

		public void UnlockVehicle(int index, bool logAnalytics, bool saveGameData)
		{
			vehicles[index].Unlock(index, saveGameData, logAnalytics);
		}

		public void RefundVehicle(int index)
		{
			vehicles[index].Refund(index);
		}

		public void BuyCoinsx2()
		{
			GameData.SaveCoinsx2(true);
			GameData.SaveToDisk();
		}

		public void RefundCoinsx2()
		{
			GameData.SaveCoinsx2(false);
			GameData.SaveToDisk();
		}

		public void BuyNoAds()
		{
			SetNoAds(true);
		}

		public void RefundNoAds()
		{
			SetNoAds(false);
		}

		private void SetNoAds(bool noAds)
		{
			GameData.SaveNoAds(noAds);
			GameData.SaveToDisk();
			// When GameController.Instance is null, only the saved flag changes.
			if (GameController.Instance != null)
			{
				GameController.Instance.noAds = noAds;
			}
		}

		public int GetVehicleIndex(string bundle)
		{
			return System.Array.FindIndex(vehicles, v => v.ProductBundle == bundle);
		}

		public int GetCharacterIndex(string bundle)
		{
			return System.Array.FindIndex(characters, c => c.ProductBundle == bundle);
		}
	}
}
