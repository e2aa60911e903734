using UnityEngine;

/// <summary>
/// The state of the current run.
/// </summary>
public class GameAttribute : MonoBehaviour
{
	public static GameAttribute gameAttribute;

	public static GameAttribute Instance
	{
		get { return gameAttribute; }
	}

	public bool isPlaying = false;
	public bool pause = false;
	public bool suspended = false;
	public float life = 1;
	public int bill = 0;
	public float distance = 0;
	public int saveMeCount = 0;
	// The run's power-ups: nitro's seconds left, a shield that takes the next hit, bills doubled.
	public float nitroTime = 0;
	public bool shield = false;
	public bool fullMultiply = false;
	[SerializeField]
	private float speed = 10.0f;

	void Awake()
	{
		gameAttribute = this;
	}

	void Update()
	{
		if (isPlaying && !pause && life > 0)
		{
			distance += (nitroTime > 0 ? 2 : 1) * speed * Time.deltaTime;
			nitroTime -= Time.deltaTime;
		}
	}

	public void Pause()
	{
		pause = true;
	}

	/// <summary>An obstacle hits the player: a shield takes the hit, else the player dies.</summary>
	public void Hit()
	{
		if (shield) shield = false;
		else life = 0;
	}

	/// <summary>Bills picked up in the run, doubled while full multiply is on.</summary>
	public void PickUpBills(int amount)
	{
		bill += fullMultiply ? amount * 2 : amount;
	}
}
