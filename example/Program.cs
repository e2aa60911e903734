// The start: plays the host's part (what Unity does for these scripts). It builds the scene's
// objects, runs frames and turns typed commands into taps, swipes and app events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Purchases;
using UnityEngine;

/// <summary>
/// Static helpers that create the scene and drive it. Tap and Shown search Engine.Objects, so Build
/// has to run before either of them can find anything.
/// </summary>
public static class Scene
{
	/// <summary>Creates the scene's objects with their components, as the game's scene holds them.</summary>
	public static void Build()
	{
		GameObject game = new GameObject("Game");
		game.AddComponent<GameAttribute>();
		game.AddComponent<GameController>();
		game.AddComponent<PatternSystem>();
		game.AddComponent<BossManager>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("Missions").AddComponent<Missions>();
		GameObject gui = new GameObject("GUI");
		gui.AddComponent<GUIController>();
		gui.AddComponent<GUICallbacks>();
		gui.AddComponent<ShopCharacter>();
		gui.AddComponent<UsePowerUpViewController>();
		GameObject app = new GameObject("AppEventHandler");
		app.AddComponent<OneAudienceUnity>();
		app.AddComponent<AppEventHandler>();
		SocialRewardController social = new GameObject("SocialReward").AddComponent<SocialRewardController>();
		// The field is non-public, so it is set by reflection. If the field were renamed, GetField
		// would return null and SetValue would throw NullReferenceException.
		typeof(SocialRewardController).GetField("rewardClaimedParticles", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(social, new GameObject("RewardClaimedParticles"));
		new GameObject("Carousel").AddComponent<CarouselPromotionsViewController>();
		GameObject track = new GameObject("Track");
		// The move command reads the _TexOffset vector from this renderer's material after one
		// frame.
		track.AddComponent<Renderer>().sharedMaterial = new Material { name = "Track" };
		track.AddComponent<TrackAnimator>();
	}

	/// <summary>A tap: the button (if named) is the current one while its handler runs. A hidden button can't be tapped.</summary>
	public static void Tap(string handler, string button = null)
	{
		// The button is looked up by name, and the first object with that name is used.
		GameObject pressed = button == null ? null : Engine.Objects.FirstOrDefault(o => o.name == button);
		if (button != null && pressed == null) throw new ArgumentException("no button " + button);
		// Shown checks every parent, so a button under an inactive panel is rejected even when the
		// button itself is active.
		if (pressed != null && !Shown(pressed)) throw new ArgumentException("button " + button + " is not shown");
		// An existing UIButton is reused, or one is added, so UIButton.current always points to a
		// component. It is null when no button is named.
		UIButton.current = pressed == null ? null : pressed.GetComponent<UIButton>() ?? pressed.AddComponent<UIButton>();
		// Only objects that are active themselves are searched; their parents are not checked.
		// LastOrDefault picks the last matching component in Engine.Objects order. So a Dialog
		// created later wins over GUICallbacks when both have a public method with that name.
		MonoBehaviour target = Engine.Objects.Where(o => o.activeSelf).SelectMany(o => new MonoBehaviour[] { o.GetComponent<GUICallbacks>(), o.GetComponent<SocialRewardController>(), o.GetComponent<Dialog>() })
			.LastOrDefault(c => c != null && c.GetType().GetMethod(handler) != null);
		// Invoke passes no arguments, so the handler must take no parameters. A handler that takes
		// parameters throws TargetParameterCountException.
		if (target == null) throw new ArgumentException("no handler " + handler);
		target.GetType().GetMethod(handler).Invoke(target, null);
	}

	/// <summary>Shown: the object and all its parents are active.</summary>
	public static bool Shown(GameObject o)
	{
		// Walks up the chain of parents to the root. One inactive ancestor, for example a closed
		// panel, is enough to return false.
		for (Transform t = o.transform; t != null; t = t.parent) if (!t.gameObject.activeSelf) return false;
		return true;
	}

	/// <summary>
	/// Runs Engine.Frame until the summed Time.deltaTime reaches seconds. A value of zero or less
	/// runs no frames. If deltaTime were 0.02, Frames(0.1f) would run about five frames, one more
	/// if the float sum falls just short.
	/// </summary>
	public static void Frames(float seconds)
	{
		for (float t = 0; t < seconds; t += Time.deltaTime) Engine.Frame();
	}
}

public static class Program
{
	/// <summary>
	/// Counts the Bridge.Calls entries already printed, so each screen command lists only the new
	/// ones.
	/// </summary>
	static int callsShown = 0;

	public static void Main(string[] args)
	{
		// The value is the next argument. A flag given as the last argument throws
		// IndexOutOfRangeException before the scene is built, and Enum.Parse throws on an unknown
		// platform name.
		int p = Array.IndexOf(args, "--platform");
		if (p >= 0) Application.platform = Enum.Parse<RuntimePlatform>(args[p + 1]);
		int l = Array.IndexOf(args, "--language");
		if (l >= 0) I2.Loc.LocalizationManager.CurrentLanguage = args[l + 1];
		Console.WriteLine("Platform " + Application.platform + ", saved game in " + Application.persistentDataPath);
		Scene.Build();
		// A short run of frames lets the scene settle before the first command is read.
		Scene.Frames(0.1f);
		Console.WriteLine("Commands: tap HANDLER [BUTTON], swipe GRID STEPS, yes, no, pause, resume, escape, signout, crash, bills N, wait SECONDS, move, screen, quit");
		while (!Application.isQuitting)
		{
			Console.Write("> ");
			string line = Console.ReadLine();
			// End of input ends the loop the same way quit does, so OnApplicationQuit is still
			// broadcast.
			if (line == null) break;
			// Echoes piped input so the transcript shows each command next to its output.
			if (Console.IsInputRedirected) Console.WriteLine(line);
			// Text after '#' is dropped and runs of spaces collapse. For example, "tap Play
			// PlayButton # go" becomes tap, Play, PlayButton.
			string[] w = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			try
			{
				if (!Run(w)) break;
			}
			catch (Exception e)
			{
				// Handlers called through reflection wrap their exceptions in
				// TargetInvocationException, so the inner message is shown. A failing command
				// never stops the loop.
				Console.WriteLine("! " + (e.InnerException ?? e).Message);
			}
		}
		Engine.Broadcast("OnApplicationQuit");
	}

	static bool Run(string[] w)
	{
		// A missing argument, such as "bills" with no number, throws IndexOutOfRangeException,
		// which Main catches and prints.
		switch (w[0])
		{
			case "tap": Scene.Tap(w[1], w.Length > 2 ? w[2] : null); break;
			case "swipe": GameObject.Find(w[1]).GetComponent<GUIGrid>().OnSwipe(int.Parse(w[2])); break;
			case "yes": case "no":
				// Only the last dialog FindObjectsOfType returns is answered. Answering closes it
				// and then raises its OnComplete.
				Dialog dialog = UnityEngine.Object.FindObjectsOfType<Dialog>().LastOrDefault();
				if (dialog == null) Console.WriteLine("no dialog open");
				else if (w[0] == "yes") dialog.OnClickAccept(); else dialog.OnClickCancel();
				break;
			case "pause": Engine.Broadcast("OnApplicationPause", true); break;
			case "resume": Engine.Broadcast("OnApplicationPause", false); break;
			case "escape": Input.ReleaseKey(KeyCode.Escape); break;
			case "signout": AlleTro.Bridge.DisconnectPlayer(); break;
			case "crash": GameAttribute.gameAttribute.Hit(); break;
			case "bills": GameAttribute.gameAttribute.PickUpBills(int.Parse(w[1])); break;
			// The invariant culture makes "0.5" parse the same under every system locale.
			case "wait": Scene.Frames(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
			case "move":
				Transform track = GameObject.Find("Track").transform;
				// The track moves one unit along z. One frame then passes so its components can
				// react before the offset is read.
				track.position = new Vector3(track.position.x, track.position.y, track.position.z + 1);
				Engine.Frame();
				Console.WriteLine("track offset " + (Vector3)track.GetComponent<Renderer>().material.GetVector("_TexOffset"));
				break;
			case "screen": PrintScreen(); break;
			case "quit": return false;
			// An unknown command returns early, so no frame passes.
			default: Console.WriteLine("unknown command " + w[0]); return true;
		}
		// Every other command is followed by exactly one frame.
		Engine.Frame();
		return true;
	}

	static void PrintScreen()
	{
		GUIController gui = GUIController.instance;
		GameAttribute run = GameAttribute.gameAttribute;
		PurchasesManager shop = PurchasesManager.Instance;
		// Lists the panel keys whose objects are active themselves, whatever their parents' state.
		Console.WriteLine("panels: " + string.Join(" ", gui.panels.Where(kv => kv.Value.activeSelf).Select(kv => kv.Key)));
		Console.WriteLine("coins " + GameData.LoadCoins() + ", bills " + GameData.LoadBill() + ", high score " + GameData.LoadHighScore()
			+ ", power-ups impulse " + GameData.LoadPowerUp("Impulse") + " shield " + GameData.LoadPowerUp("Shield") + " full multiply " + GameData.LoadPowerUp("FullMultiply"));
		Console.WriteLine("cars: " + Items(shop.Vehicles, GameData.LoadCurrentCar()) + " | skins: " + Items(shop.Characters, GameData.LoadCurrentSkin()));
		Console.WriteLine("packs: " + string.Join(" ", shop.Packs.Where(pk => !string.IsNullOrEmpty(pk.GameDataId) && GameData.IsPackUnlocked(pk.GameDataId)).Select(pk => pk.Id))
			+ (GameData.LoadNoAds() ? " noads" : "") + (GameData.LoadCoinsx2() ? " doublecoins" : "") + ", missions done: "
			+ string.Join(" ", Missions.instance.slots.Select(m => m.completed ? "yes" : "no")) + ", free box " + GameObject.Find("FreeBoxButton").GetComponent<UILabel>().text);
		Console.WriteLine("run: " + (run.isPlaying ? "playing" : "not playing") + (run.pause ? " paused" : "") + (run.suspended ? " suspended" : "")
			+ ", life " + run.life + ", distance " + (int)run.distance + ", bills " + run.bill + ", revives " + run.saveMeCount
			+ (run.nitroTime > 0 ? ", nitro" : "") + (run.shield ? ", shield" : "") + (run.fullMultiply ? ", full multiply" : "") + ", sound " + (GameData.LoadSound() ? "on" : "off")
			+ (SoundManager.Instance.paused ? " (paused)" : ""));
		// Lists objects that are shown up the whole parent chain and have a UIButton or a name
		// ending in Button or Spark.
		Console.WriteLine("shown: " + string.Join(" ", Engine.Objects.Where(o => Scene.Shown(o) && (o.GetComponent<UIButton>() != null || o.name.EndsWith("Button") || o.name.EndsWith("Spark"))).Select(o => o.name)));
		foreach (Dialog d in UnityEngine.Object.FindObjectsOfType<Dialog>())
			Console.WriteLine("dialog: [" + d.title + "] " + d.text + " (" + d.acceptText + (string.IsNullOrEmpty(d.cancelText) ? "" : " / " + d.cancelText) + ")");
		List<string> calls = AlleTro.Bridge.Calls;
		Console.WriteLine("stand-ins asked: " + string.Join("; ", calls.Skip(callsShown)) + (MobusiMediation.Shown.Count > 0 ? "; ads shown: " + string.Join(" ", MobusiMediation.Shown) : ""));
		// Remembers how many entries were printed, so the next call skips them.
		callsShown = calls.Count;
	}

	static string Items(PurchaseInfo[] items, int current)
	{
		// Puts * before the item at index current. A locked item gets "($)" when it costs real
		// money, otherwise its price and currency, for example "(500 Coins)".
		return string.Join(" ", items.Select((it, i) => (i == current ? "*" : "") + it.Id + (it.IsUnlocked ? "" : "(" + (it.Currency == CurrencyType.RealMoney ? "$" : it.Price + " " + it.Currency) + ")")));
	}
}
