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

	void Awake()
	{
		instance = this;
	}

	public void UseNitro() { Use("Impulse"); }
	public void UseShield() { Use("Shield"); }
	public void UseFullMultiply() { Use("FullMultiply"); }
	public void BuyNitro() { Buy("Impulse", nitroPrice); }
	public void BuyShield() { Buy("Shield", shieldPrice); }
	public void BuyFullMultiply() { Buy("FullMultiply", fullMultiplyPrice); }

	private void Use(string powerUp)
	{
		int stock = GameData.LoadPowerUp(powerUp);
		if (stock > 0 && GameController.Instance.IsPlaying())
		{
			GameData.SavePowerUp(powerUp, stock - 1);
			SoundManager.Instance.Play(powerUp);
		}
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
