using UnityEngine;
using AlleTro;

/// <summary>
/// Starts and ends runs, and offers a dead player the revive (save me) with its countdown.
/// </summary>
public class GameController : MonoBehaviour
{
	public static GameController instace;

	public static GameController Instance
	{
		get { return instace; }
	}

	public bool noAds = false;
	public float resumeTime = 3.0f;
	[SerializeField]
	private float saveMeTime = 5.0f;
	[SerializeField]
	private int saveMeCost = 5;

	private float saveMeCountDown = 0;
	private bool saveMeCountDownPaused = false;

	void Awake()
	{
		instace = this;
		noAds = GameData.LoadNoAds();
	}

	void Update()
	{
		GameAttribute attribute = GameAttribute.gameAttribute;
		if (!attribute.isPlaying || attribute.life > 0)
		{
			return;
		}
		if (!GUIController.instance.IsPanelSaveMe())
		{
			attribute.Pause();
			saveMeCountDown = saveMeTime;
			saveMeCountDownPaused = false;
			GUIController.instance.OpenPanelSaveMe();
		}
		else if (!saveMeCountDownPaused)
		{
			saveMeCountDown -= Time.deltaTime;
			if (saveMeCountDown <= 0)
			{
				GUIController.instance.SaveMeOff();
				GUIController.instance.Home();
			}
		}
	}

	public bool IsPlaying()
	{
		return GameAttribute.gameAttribute.isPlaying;
	}

	public void StartPlaying()
	{
		GameAttribute attribute = GameAttribute.gameAttribute;
		attribute.isPlaying = true;
		attribute.pause = false;
		attribute.suspended = false;
		attribute.life = 1;
		attribute.bill = 0;
		attribute.distance = 0;
		attribute.saveMeCount = 0;
		attribute.nitroTime = 0;
		attribute.shield = attribute.fullMultiply = false;
		Bridge.logScreenGoogleAnalytics("Run", null);
	}

	/// <summary>
	/// Ends the run: the run's bills are banked and the high score kept. The race is counted, with
	/// an interstitial after RacesBetweenAds races, and the menu's ad timer starts again.
	/// </summary>
	public void EndPlaying()
	{
		GameAttribute attribute = GameAttribute.gameAttribute;
		if (!attribute.isPlaying)
		{
			return;
		}
		attribute.isPlaying = false;
		attribute.pause = false;
		GameData.SaveBill(GameData.LoadBill() + attribute.bill);
		attribute.bill = 0;
		if ((int)attribute.distance > GameData.LoadHighScore())
		{
			GameData.SaveHighScore((int)attribute.distance);
			GUIController.instance.SetHighScore(GameData.LoadHighScore());
		}
		GameData.SaveToDisk();
		AppEventHandler.UpdateAddRaces();
		AppEventHandler.ResetAdvertisingTimer();
		if (AppEventHandler.GetAddRaces() > AppEventHandler.RacesBetweenAds)
		{
			AppEventHandler.RasetAddRaces();
			AppEventHandler.Instance.ShowPromotion();
		}
	}

	/// <summary>The first revive of a run is free; each one after costs more.</summary>
	public int GetSaveMeCost()
	{
		return GameAttribute.gameAttribute.saveMeCount * saveMeCost;
	}

	public void SaveMe()
	{
		GameAttribute.gameAttribute.life = 1;
		GUIController.instance.Resume(resumeTime);
	}

	public void ResetSaveMe()
	{
		saveMeCountDownPaused = false;
	}

	public void PauseSaveMeCountDown()
	{
		saveMeCountDownPaused = true;
	}

	public bool IsDoingTutorial()
	{
		return GameData.LoadTutorial() && IsPlaying();
	}

	/// <summary>The nitro step is the tutorial's last.</summary>
	public void TutorialStepDone(string step, string gesture)
	{
		Bridge.logEventGoogleAnalytics("Tutorial", step, gesture, null);
		if (step == "nitro")
		{
			GameData.SaveTutorial(false);
			GameData.SaveToDisk();
		}
	}
}
