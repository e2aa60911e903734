// Stand-ins for the outside plug-ins the scripts call: MobusiMediation (ad mediation SDK),
// GoogleAnalyticsV3 (analytics tracker), OneAudienceUnity (audience SDK) and the cross-promotion
// view controllers. Ads "load" at the next frame; nothing is shown to a real player.
using System;
using System.Collections.Generic;
using UnityEngine;

public interface MobusiMediationDelegate
{
	void OnMediationLoaded(MobusiMediation.AdTypes adType);
	void OnError(string description, MobusiMediation.AdTypes type, string zoneId);
	void OnClick(MobusiMediation.AdTypes adType, string provider, string zoneId);
	void OnClose(MobusiMediation.AdTypes adType, string provider, string zoneId);
	void OnShow(MobusiMediation.AdTypes adType, string provider, string zoneId);
	void OnReward(MobusiMediation.AdTypes adType, string provider, string zoneId);
}

public static class MobusiMediation
{
	public enum AdTypes { INTERSTITIAL, VIDEOINTERSTITIAL, VIDEOREWARDED }

	const string Provider = "stand-in";
	static MobusiMediationDelegate listener;
	static bool interstitialReady;
	/// <summary>The zones of every ad shown, in order.</summary>
	public static readonly List<string> Shown = new List<string>();

	public static void InitWithAppId(string appId, MobusiMediationDelegate mediationDelegate)
	{
		listener = mediationDelegate;
		FetchInterstitialAd();
	}

	public static bool isInterstitialReady() { return interstitialReady; }

	public static void FetchInterstitialAd()
	{
		Engine.Later(() =>
		{
			interstitialReady = true;
			listener.OnMediationLoaded(AdTypes.INTERSTITIAL);
		});
	}

	public static void ShowInterstitialWithZone(string zoneId)
	{
		if (!interstitialReady) return;
		interstitialReady = false;
		Show(AdTypes.INTERSTITIAL, zoneId);
		FetchInterstitialAd();
	}

	public static void ShowRewardedVideoWithZone(string zoneId) { Show(AdTypes.VIDEOREWARDED, zoneId); }

	static void Show(AdTypes type, string zoneId)
	{
		Shown.Add(zoneId);
		Debug.Log("MobusiMediation shows " + type + " in " + zoneId);
		Engine.Later(() =>
		{
			listener.OnShow(type, Provider, zoneId);
			if (type == AdTypes.VIDEOREWARDED) listener.OnReward(type, Provider, zoneId);
			listener.OnClose(type, Provider, zoneId);
		});
	}

	/// <summary>Host and tests: no ad loaded or shown yet.</summary>
	public static void Reset()
	{
		listener = null;
		interstitialReady = false;
		Shown.Clear();
	}
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string androidTrackingCode, IOSTrackingCode, productName, bundleIdentifier, bundleVersion;

	void Awake()
	{
		Debug.Log("GoogleAnalyticsV3 tracks " + productName + " " + bundleVersion + " (" + bundleIdentifier + ") as " + androidTrackingCode);
	}
}

public class OneAudienceUnity : MonoBehaviour
{
	public string appKey;

	public void init(string appKey)
	{
		this.appKey = appKey;
		Debug.Log("OneAudienceUnity init");
	}
}

public class CarouselPromotionsViewController : MonoBehaviour
{
	/// <summary>There is nothing to promote, so the carousel reports it was not shown.</summary>
	public void ShowIfMustShowOnStart(Action<bool> onShown, Action onClosed)
	{
		onShown(false);
	}
}

public class IconPromotionsViewController : MonoBehaviour
{
	public static void ChangeCrossPromotion() { }
}
