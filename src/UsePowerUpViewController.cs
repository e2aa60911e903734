using UnityEngine;
using Purchases;

/// <summary>
/// The power-ups of a run: a stocked one is used, and more are bought with bills.
/// </summary>
public class UsePowerUpViewController : MonoBehaviour
{
	private static UsePowerUpViewController instance;

	public static UsePowerUpViewController Instance
	{
		get { return instance; }
	}

	[SerializeField]
	private int nitroPrice = 5;
	[SerializeField]
	private int shieldPrice = 5;
	[SerializeField]
	private int fullMultiplyPrice = 10;
	[SerializeField]
	private float nitroTime = 5.0f;

	void Awake()
	{
		instance = this;
	}

	public void UseNitro() { if (Use("Impulse")) GameAttribute.gameAttribute.nitroTime = nitroTime; }
	public void UseShield() { if (Use("Shield")) GameAttribute.gameAttribute.shield = true; }
	public void UseFullMultiply() { if (Use("FullMultiply")) GameAttribute.gameAttribute.fullMultiply = true; }
	public void BuyNitro() { Buy("Impulse", nitroPrice); }
	public void BuyShield() { Buy("Shield", shieldPrice); }
	public void BuyFullMultiply() { Buy("FullMultiply", fullMultiplyPrice); }

	/// <summary>Takes a stocked power-up for the run; false when none is stocked or no run plays.</summary>
	private bool Use(string powerUp)
	{
		int stock = GameData.LoadPowerUp(powerUp);
		if (stock > 0 && GameController.Instance.IsPlaying())
		{
			GameData.SavePowerUp(powerUp, stock - 1);
			SoundManager.Instance.Play(powerUp);
			return true;
		}
		return false;
	}

	/// <summary>Short of bills nothing is bought: the shop does not open over the run.</summary>
	private void Buy(string powerUp, int price)
	{
		if (GameData.LoadBill() >= price && ShopCharacter.Instance.Pay(price, CurrencyType.Bills))
		{
			GameData.SavePowerUp(powerUp, GameData.LoadPowerUp(powerUp) + 1);
			GameData.SaveToDisk();
		}
	}
}
