/*
 * Keeps three priced mission slots, loads each slot's completed flag from GameData in Awake, and
 * saves again to disk when Complete marks one.
 */
using UnityEngine;
using I2.Loc;

/// <summary>
/// The three mission slots of the menu, and the texts of the game.
/// </summary>
public class Missions : MonoBehaviour
{
	[System.Serializable]
	public class Mission
	{
		public int price;
		public bool completed;
	}

	public static Missions instance;

	public Mission[] slots =
	{
		new Mission { price = 5 },
		new Mission { price = 10 },
		new Mission { price = 15 }
	};

	private LanguageSource languageSource = new LanguageSource();

	void Awake()
	{
		instance = this;
		for (int i = 0; i < slots.Length; i++)
		{
			// Flags are read by array index, so slot order must match the saved data.
			slots[i].completed = GameData.LoadMissionCompleted(i);
		}
	}

	public LanguageSource GetLanguageSource()
	{
		return languageSource;
	}

	public void Complete(int slot)
	{
		// A slot outside 0 to slots.Length - 1 throws here, before anything is saved.
		slots[slot].completed = true;
		GameData.SaveMissionsAttributes();
		GameData.SaveToDisk();
	}
}
