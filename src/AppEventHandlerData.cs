/*
 * Holds the game's fixed identifiers and settings in one shared object, created on first use of
 * Instance. Its fields are public and writable, so a change made through Instance is seen by every
 * later reader.
 */
using UnityEngine;

public class AppEventHandlerData
{
	public enum Account { AlleTro, JalviTra, Wellanor, Dradarel }

	private static AppEventHandlerData instance;

	public static AppEventHandlerData Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AppEventHandlerData();
			}
			return instance;
		}
	}

	public string GameName = "Example Runner";
	public string BundleId = "com.example.runner";
	// Store ids are the plain product ids.
	public string BundleIdPurchases = string.Empty;
	public string BundleVersion = "1.2";
	public string LeaderboardId = "leaderboard_high_score";
	public string AnalyticsTrackingCode = "UA-00000000-1";
	public Account account = Account.AlleTro;
}
