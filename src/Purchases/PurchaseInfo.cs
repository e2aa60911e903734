/*
 * Base for shop items priced in coins, bills or real money. Unlock and Refund set the cached flag
 * first and then call the subclass hook with the same index, so IsUnlocked is already current
 * while the hook saves or logs. Init lets a subclass rebuild the flag from saved data.
 */
using UnityEngine;

namespace Purchases
{
	public enum CurrencyType { Coins, Bills, RealMoney }

	/// <summary>
	/// An item of the shop, paid in coins, bills or real money. The store knows it as ProductBundle.
	/// </summary>
	[System.Serializable]
	public abstract class PurchaseInfo
	{
		#region Fields
		[SerializeField]
		protected string id;
		[SerializeField]
		protected int price;
		[SerializeField]
		protected CurrencyType currency;
		[SerializeField]
		protected string productId;
		[SerializeField]
		protected string achievementId;
		/// <summary>
		/// This field has no SerializeField attribute and is not public, so JsonUtility never fills
		/// it; only Init, Unlock and Refund set it.
		/// </summary>
		protected bool isUnLocked;
		#endregion

		#region Properties
		public string Id { get { return id; } }
		public int Price { get { return price; } }
		public CurrencyType Currency { get { return currency; } }
		public string ProductId { get { return productId; } }
		public string ProductBundle { get { return AppEventHandlerData.Instance.BundleIdPurchases + productId; } }
		public string AchievementId { get { return achievementId; } }
		public string AchievementBundle { get { return AppEventHandlerData.Instance.BundleIdPurchases + achievementId; } }
		public bool IsUnlocked { get { return isUnLocked; } }
		#endregion

		public abstract void Init(int index);

		public void Unlock(int index, bool saveGameData, bool logAnalytics)
		{
			isUnLocked = true;
			unlock(index, saveGameData, logAnalytics);
		}

		public void Refund(int index)
		{
			isUnLocked = false;
			refund(index);
		}

		protected abstract void unlock(int index, bool saveGameData, bool logAnalytics);
		protected abstract void refund(int index);
	}
}
