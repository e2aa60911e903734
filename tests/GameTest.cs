using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AlleTro;
using Purchases;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a new device: the engine's world, the stand-ins and the game's statics are
/// reset, and Start builds the game's scene as the example does.
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Debug.logging = false;
		Engine.Reset();
		Bridge.Reset();
		MobusiMediation.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
		Application.platform = RuntimePlatform.LinuxPlayer;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		I2.Loc.LocalizationManager.CurrentLanguage = null;
		UIButton.current = null;
		SetStatic(typeof(PurchasesManager), "instance", null);
		SetStatic(typeof(AppEventHandler), "listnersAddedBilling", false);
		SetStatic(typeof(AppEventHandler), "totalTime", 0f);
		SetStatic(typeof(AppEventHandler), "addRaces", 1);
	}

	static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>Builds the scene on the given platform and runs its first frame.</summary>
	protected void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		Application.platform = platform;
		Scene.Build();
		Engine.Frame();
	}

	protected static void Frames(int count = 1)
	{
		for (int i = 0; i < count; i++) Engine.Frame();
	}

	protected static void Tap(string handler, string button = null)
	{
		Scene.Tap(handler, button);
	}

	protected static Dialog[] Dialogs { get { return UnityEngine.Object.FindObjectsOfType<Dialog>(); } }
	protected static Dialog LastDialog { get { return Dialogs.LastOrDefault(); } }
	protected static GUIController Gui { get { return GUIController.instance; } }
	protected static PurchasesManager Shop { get { return PurchasesManager.Instance; } }
}
