/*
 * Treats a car as a PurchaseInfo whose save slot is its catalog index. Init saves car 0 as
 * unlocked. It then counts a car as unlocked when its slot is set, when either all-cars pack is
 * unlocked, or when the store reports its bundle bought. Refund clears only the slot, so those
 * other sources still unlock the car at the next Init.
 */
using UnityEngine;
using AlleTro;

namespace Purchases
{
	[System.Serializable]
	public class VehicleData : PurchaseInfo
	{
		public override void Init(int index)
		{
			// The first car is free.
			if (index == 0)
			{
				GameData.SaveUnlockCar(true, index);
				GameData.SaveToDisk();
			}
			isUnLocked = GameData.LoadUnlockCar(index) ||
				GameData.IsPackUnlocked("AllCars") ||
					GameData.IsPackUnlocked("AllCarsShop") ||
						Bridge.IsProductPurchased(ProductBundle);
		}

		protected override void unlock(int index, bool saveGameData, bool logAnalytics)
		{
			if (saveGameData)
			{
				GameData.SaveUnlockCar(true, index);
				GameData.SaveToDisk();
			}
			if (logAnalytics)
			{
				if (currency == CurrencyType.RealMoney)
				{
					ProductTemplate pt = Bridge.GetProductById(ProductBundle);
					// Logged names count cars from 1: index 2 with id "x" gives "3_Car_x".
					Bridge.logRealMoneyPurchase((index + 1).ToString() + "_Car_" + id, 1, "Cars", pt.GetPrice(), pt.GetCurrencyCode(), null);
				}
				else
				{
					Bridge.logEventGoogleAnalytics("pur_" + (index + 1) + "_Car_" + id, price.ToString(), currency.ToString(), null);
				}
			}
		}

		protected override void refund(int index)
		{
			GameData.SaveUnlockCar(false, index);
			GameData.SaveToDisk();
		}
	}
}
