/*
 * Describes one purchasable character skin: it loads the skin texture from a Resources path on
 * demand, decides at Init whether the skin is unlocked, and saves unlock or refund through
 * GameData, logging the purchase to analytics when asked.
 */
using UnityEngine;
using Parse;
using AlleTro;

namespace Purchases
{
	[System.Serializable]
	public class CharacterData : PurchaseInfo
	{
		#region Fields
		[SerializeField]
		private string skinResourcesPath;
		private Texture skin;
		#endregion
		
		#region Properties 
		public Texture Skin{ 
			get{
				// If Resources.Load finds nothing, skin stays null and the load is tried again on
				// the next read of Skin.
				if(skin == null){
					skin = Resources.Load<Texture>(skinResourcesPath);
				}
				return skin;
			}
		}
		#endregion
		
		#region Init
		public override void Init (int index)
		{
			if(index == 0)
			{
				//This is the first skin. It's available at the first time
				GameData.SaveUnlockSkin(true, index);
				GameData.SaveToDisk();
			}
			// A skin is unlocked by its own flag, by either all-skins pack, or while the store holds it.
			isUnLocked = GameData.LoadUnlockSkin(index) ||
				GameData.IsPackUnlocked("AllSkins") ||
					GameData.IsPackUnlocked("AllSkinsShop") || Bridge.IsProductPurchased(ProductBundle);
		}
		#endregion
		
		#region Unlock/Refound
		protected override void unlock (int index, bool saveGameData, bool logAnalytics)
		{
			if(saveGameData){
				GameData.SaveUnlockSkin(true, index);
				GameData.SaveToDisk();
			}
			if(logAnalytics){
				if(currency == CurrencyType.RealMoney){
					ProductTemplate pt = Bridge.GetProductById(AppEventHandlerData.Instance.BundleIdPurchases + ProductId);
					// Event names use a one-based position, so index 2 logs as 3_Skin_ followed by
					// id; real-money purchases also send the store price and currency code of the
					// product found by bundle prefix plus ProductId.
					Bridge.logRealMoneyPurchase((index+1).ToString()+"_Skin_"+id,1,"Skins",pt.GetPrice(),pt.GetCurrencyCode(),null);
				}else{
					Bridge.logEventGoogleAnalytics("pur_"+(index+1)+"_Skin_"+id,price.ToString(),currency.ToString(),null);
				}
			}
		}
		
		protected override void refund (int index)
		{
			GameData.SaveUnlockSkin(false, index);
			GameData.SaveToDisk();
		}
		#endregion
	}
}
