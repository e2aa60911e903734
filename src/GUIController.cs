/*
 * Builds every panel, together with the buttons and labels the callbacks look up, under its own
 * object in Awake, and keeps them in dictionaries keyed by name. Show switches screens by turning
 * on only the named screen and tab and turning off every other panel except Wait; Open and Close
 * toggle single overlays. Pause, Resume and Update run the resume countdown against
 * GameAttribute's pause flag and SoundManager. Home ends the run through GameController and
 * returns to Ini. Awake reads PurchasesManager counts, and Start reads ShopCharacter, GameData and
 * AppEventHandler, so these must be ready by then.
 */
using System.Collections.Generic;
using UnityEngine;
using Purchases;

/// <summary>
/// The panels of the game. One screen shows at a time (with its tab); the other panels open over
/// it. The buttons that the callbacks look up are built here.
/// </summary>
public class GUIController : MonoBehaviour
{
	public enum RewardType { Box }

	/// <summary>
	/// Set in Awake and null before that.
	/// </summary>
	public static GUIController instance;

	public static GUIController Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Only Ini starts active; Show keeps exactly one of these screens on.
	/// </summary>
	private static readonly string[] Screens = { "Ini", "Player", "Mission", "Shop", "Options", "Game" };
	/// <summary>
	/// Tabs start inactive, and Show pairs each one with a screen.
	/// </summary>
	private static readonly string[] Tabs = { "Skin", "Car", "Upgrades", "MissionGP", "MissionDaily", "MissionCollect", "Coins", "Bills", "BuyConsum", "BuyBox" };
	/// <summary>
	/// Overlays start inactive and open over the current screen without closing it.
	/// </summary>
	private static readonly string[] Overlays = { "News", "Reward", "RateMe", "BuyBoxInfo", "Wait", "Consumibles", "Pause", "SaveMe" };
	private static readonly string[] SocialNetworks = { "Facebook", "Twitter", "GooglePlus", "Weibo" };
	private static readonly string[] Sparks = { "ImpulseSpark", "ShieldSpark", "FullMultSpark" };
	// The pack each banner offers, in the order of bannersBtt.
	private static readonly string[] BannerPacks = { AppEventHandler.PackIniId, AppEventHandler.PackCarsId, AppEventHandler.PackStarterId };

	public GameObject[] buyMissionButtons;
	public GameObject[] buyCoinsButtons;
	public GameObject[] buyBillsButtons;
	public GameObject[] bannersBtt;
	public GameObject cameraScore;
	/// <summary>
	/// Keys are the names in Screens, Tabs and Overlays; each object is named "Panel" plus its key.
	/// </summary>
	public Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> socialButtons = new Dictionary<string, GameObject>();
	private Dictionary<string, UILabel> socialRewardLabels = new Dictionary<string, UILabel>();
	private Dictionary<string, GameObject> sparks = new Dictionary<string, GameObject>();
	private GameObject mailBtt;
	private UILabel soundLabel, freeBoxLabel, highScoreLabel;
	private float resumeCountDown = 0;
	/// <summary>
	/// True only between Resume and the end of its countdown; Pause clears it.
	/// </summary>
	private bool resuming = false;

	void Awake()
	{
		instance = this;
		foreach (string panel in Screens) panels[panel] = Create("Panel" + panel, transform, panel == "Ini");
		foreach (string panel in Tabs) panels[panel] = Create("Panel" + panel, transform, false);
		foreach (string panel in Overlays) panels[panel] = Create("Panel" + panel, transform, false);

		// Coin and bill buttons get one per pack, named with an index from 0, such as BuyCoins0
		// and BuyCoins1.
		buyMissionButtons = Buttons("BuyMission", 3, panels["MissionGP"].transform);
		buyCoinsButtons = Buttons("BuyCoins", PurchasesManager.Instance.CoinPacks.Length, panels["Coins"].transform);
		buyBillsButtons = Buttons("BuyBills", PurchasesManager.Instance.BuckPacks.Length, panels["Bills"].transform);
		// Three banners, matched index by index to BannerPacks. ShowBanner indexes BannerPacks
		// with the banner's index, so both must stay the same length.
		bannersBtt = Buttons("Banner", 3, panels["Ini"].transform);
		cameraScore = Create("CameraScore", transform, true);
		highScoreLabel = cameraScore.AddComponent<UILabel>();

		// The car's buy button sits one level below its grid, the skin's right under it.
		GameObject carGrid = Create("CarGrid", panels["Car"].transform, true);
		carGrid.AddComponent<GUIGrid>().count = PurchasesManager.Instance.Vehicles.Length;
		// BuyCarButton sits under CarInfo, which sits under CarGrid.
		Create("BuyCarButton", Create("CarInfo", carGrid.transform, true).transform, true).AddComponent<UIButton>();
		GameObject skinGrid = Create("SkinGrid", panels["Skin"].transform, true);
		skinGrid.AddComponent<GUIGrid>().count = PurchasesManager.Instance.Characters.Length;
		Create("BuySkinButton", skinGrid.transform, true).AddComponent<UIButton>();

		mailBtt = Create("MailButton", panels["Options"].transform, true);
		soundLabel = Create("SoundButton", panels["Options"].transform, true).AddComponent<UILabel>();
		freeBoxLabel = Create("FreeBoxButton", panels["Ini"].transform, true).AddComponent<UILabel>();
		// Sparks start hidden under BuyConsum; ImpulseSpark, ShieldSpark and FullMultSpark turn
		// them on.
		foreach (string spark in Sparks) sparks[spark] = Create(spark, panels["BuyConsum"].transform, false);
		foreach (string network in SocialNetworks)
		{
			// Each network button starts hidden and gets a sprite plus an active reward label as
			// its child.
			socialButtons[network] = Create(network + "Button", panels["Options"].transform, false);
			socialButtons[network].AddComponent<UISprite>();
			socialRewardLabels[network] = Create(network + "Reward", socialButtons[network].transform, true).AddComponent<UILabel>();
		}
	}

	void Start()
	{
		// Every finished transaction closes Wait, whether it succeeded or failed.
		AppEventHandler.Instance.OnTransactionFinished += succeeded => Close("Wait");
		UpdateSoundBtt();
		SetHighScore(GameData.LoadHighScore());
		FreeBox();
		ShowBanner();
	}

	// A suspended run holds the countdown until it comes back.
	void Update()
	{
		if (resuming && !GameAttribute.gameAttribute.suspended)
		{
			// Counts down only while the run is not suspended. Resume(3) with a deltaTime of 0.02
			// unpauses after about 150 such frames.
			resumeCountDown -= Time.deltaTime;
			if (resumeCountDown <= 0)
			{
				resuming = false;
				// Clearing pause lets GameAttribute.Update add distance again.
				GameAttribute.gameAttribute.pause = false;
				SoundManager.Instance.ResumeAllSounds();
			}
		}
	}

	private static GameObject Create(string name, Transform parent, bool active)
	{
		GameObject obj = new GameObject(name);
		// The parent is set before the active state, so Scene.Shown sees the object under its
		// panel.
		obj.transform.parent = parent;
		obj.SetActive(active);
		return obj;
	}

	private static GameObject[] Buttons(string name, int count, Transform parent)
	{
		GameObject[] buttons = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			buttons[i] = Create(name + i, parent, true);
			buttons[i].AddComponent<UIButton>();
		}
		return buttons;
	}

	#region Panels
	/// <summary>Shows a screen and its tab, closing the others and the panels over them but Wait.</summary>
	private void Show(string screen, string tab = null)
	{
		foreach (KeyValuePair<string, GameObject> panel in panels)
		{
			// Wait is left as it is, so a transaction's wait overlay survives screen changes. A
			// null tab matches no key. For example, Show("Shop","Coins") leaves only PanelShop,
			// PanelCoins and Wait as they should be, and turns off Pause and SaveMe.
			if (panel.Key != "Wait") panel.Value.SetActive(panel.Key == screen || panel.Key == tab);
		}
	}

	/// <summary>
	/// Open, Close and IsOpen throw KeyNotFoundException for a name not in panels.
	/// </summary>
	private void Open(string panel) { panels[panel].SetActive(true); }
	private void Close(string panel) { panels[panel].SetActive(false); }
	private bool IsOpen(string panel) { return panels[panel].activeSelf; }

	public void OpenPanelIni() { Show("Ini"); FreeBox(); ShowBanner(); }
	public void OpenPanelPlayer() { Show("Player", "Skin"); }
	public void OpenPanelSkin() { Show("Player", "Skin"); }
	public void OpenPanelCar() { Show("Player", "Car"); }
	public void OpenPanelOffers() { Show("Player", "Upgrades"); }
	public void OpenPanelMission() { Show("Mission", "MissionGP"); }
	public void OpenPanelMissionGP(bool animate) { Show("Mission", "MissionGP"); }
	public void OpenPanelMissionDaily() { Show("Mission", "MissionDaily"); }
	public void OpenPanelMissionCollect() { Show("Mission", "MissionCollect"); }
	public void OpenPanelCoins() { Show("Shop", "Coins"); }
	public void OpenPanelBills() { Show("Shop", "Bills"); }
	public void OpenPanelBuyConsum() { Show("Shop", "BuyConsum"); }
	public void OpenPanelBuyBox() { Show("Shop", "BuyBox"); }
	public void OpenPanelOptions() { Show("Options"); }

	public bool IsPanelIni() { return IsOpen("Ini"); }
	public bool IsPanelSkin() { return IsOpen("Skin"); }
	public bool IsPanelCar() { return IsOpen("Car"); }
	public bool IsPanelUpgrades() { return IsOpen("Upgrades"); }
	public bool IsPanelMissionGP() { return IsOpen("MissionGP"); }
	public bool IsPanelMissionDaily() { return IsOpen("MissionDaily"); }
	public bool IsPanelMissionCollect() { return IsOpen("MissionCollect"); }
	public bool IsPanelCoins() { return IsOpen("Coins"); }
	public bool IsPanelBills() { return IsOpen("Bills"); }
	public bool IsPanelBuyConsum() { return IsOpen("BuyConsum"); }
	public bool IsPanelBuyBox() { return IsOpen("BuyBox"); }

	public void OpenPanelNews() { Open("News"); }
	public bool IsPanelNews() { return IsOpen("News"); }

	/// <summary>The news are shown once a version: closing them records the new version.</summary>
	public void ClosePanelNews()
	{
		Close("News");
		AppEventHandler.UpdateToNewVersion();
	}

	public void OpenPanelReward(RewardType type) { Open("Reward"); }
	public bool IsPanelReward() { return IsOpen("Reward"); }
	public bool IsPanelRateMe() { return IsOpen("RateMe"); }
	public void OpenPanelBuyBoxInfo() { Open("BuyBoxInfo"); }
	public void ClosePanelBuyBoxInfo() { Close("BuyBoxInfo"); }
	public void OpenPanelWait() { Open("Wait"); }
	public void OpenPanelConsumibles() { Open("Consumibles"); }
	public void ClosePanelConsumibles() { Close("Consumibles"); }
	public bool IsPanelConsumibles() { return IsOpen("Consumibles"); }
	public bool IsPanelPause() { return IsOpen("Pause"); }
	public void OpenPanelSaveMe() { Open("SaveMe"); }
	public bool IsPanelSaveMe() { return IsOpen("SaveMe"); }
	public void SaveMeOff() { Close("SaveMe"); }
	#endregion

	#region Run
	public void Play()
	{
		// Show("Game") closes all overlays before the run starts.
		Show("Game");
		GameController.Instance.StartPlaying();
	}

	public void Pause()
	{
		GameAttribute.gameAttribute.Pause();
		SoundManager.Instance.PauseGameplaySounds();
		// Clearing resuming cancels a countdown already running, so a pause during the countdown
		// holds.
		resuming = false;
		Open("Pause");
	}

	/// <summary>Play goes on after a countdown of the given seconds.</summary>
	public void Resume(float time)
	{
		// Pause stays set here; Update clears it when the countdown ends.
		Close("Pause");
		resumeCountDown = time;
		resuming = true;
	}

	public bool IsResuming()
	{
		return resuming;
	}

	public void Home()
	{
		// EndPlaying banks the run's bills and high score before the menu is shown; OpenPanelIni
		// then refreshes the free box and banners.
		GameController.Instance.EndPlaying();
		cameraScore.SetActive(true);
		OpenPanelIni();
	}
	#endregion

	#region Buttons
	public void SetHighScore(int score) { highScoreLabel.text = score.ToString(); }
	public void UpdateSoundBtt() { soundLabel.text = GameData.LoadSound() ? "ON" : "OFF"; }
	public void EnableMailBtt() { mailBtt.SetActive(true); }
	public void DisableMailBtt() { mailBtt.SetActive(false); }
	public void ImpulseSpark() { sparks["ImpulseSpark"].SetActive(true); }
	public void ShieldSpark() { sparks["ShieldSpark"].SetActive(true); }
	public void FullMultSpark() { sparks["FullMultSpark"].SetActive(true); }

	/// <summary>The free box button shows FREE, or the local time of the next free box.</summary>
	public void FreeBox()
	{
		// Once the maximum of free boxes is reached, the reset time is shown instead of the next
		// box time, as local HH:mm. For example, 14:05 UTC shows 16:05 at UTC+2.
		freeBoxLabel.text = ShopCharacter.Instance.IsFreeBoxAvailable() ? "FREE" :
			(ShopCharacter.Instance.MaxFreeBoxes() ? ShopCharacter.Instance.GetNextFreeBoxResetTime() : ShopCharacter.Instance.GetNextFreeBoxTime()).ToLocalTime().ToString("HH:mm");
	}

	/// <summary>A banner shows while its pack is not owned.</summary>
	public void ShowBanner()
	{
		for (int i = 0; i < bannersBtt.Length; i++)
		{
			// Each BannerPacks id must match a pack in PurchasesManager.Packs.
			Pack pack = System.Array.Find(PurchasesManager.Instance.Packs, p => p.Id == BannerPacks[i]);
			// A consumable pack keeps its banner; any other pack's banner hides once GameData
			// records it unlocked.
			bannersBtt[i].SetActive(pack.IsConsumable || !GameData.IsPackUnlocked(pack.GameDataId));
		}
	}

	/// <summary>
	/// Returns the live dictionaries themselves, so changes made by callers show here.
	/// </summary>
	public Dictionary<string, GameObject> GetSocialButtons() { return socialButtons; }
	public Dictionary<string, UILabel> GetSocialRewardLabels() { return socialRewardLabels; }
	#endregion
}
