/*
 * Offers a one-time coin reward for visiting the game's social network pages. On Start it builds
 * the URLs and package ids of each network for the current account, fetches buttons and reward
 * labels from GUIController, then shows only unclaimed buttons, with separate layouts for
 * Simplified and Traditional Chinese that bring in Weibo. Clicking a button opens the network's
 * URL. When online, the claim is saved at once, and once the app becomes active again coins are
 * added and a thanks dialog appears whose completion plays a sound and shows particles.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using AlleTro;

public class SocialRewardController : MonoBehaviour {

	[SerializeField]
	private GameObject rewardClaimedParticles;
	/// <summary>
	/// Keyed by the same network names that index the button and label dictionaries; Weibo is
	/// always added, the other three only for an account matched in initSocialNetworkDictionary.
	/// </summary>
	private Dictionary<string, SocialNetworkInfo> socialNetworkDictionary;
	private Dictionary<string, UILabel> socialNetworkLabelRewards;
	private Dictionary<string, GameObject> socialNetworkButtons;
	[SerializeField]
	private int coinsReward = 200;
	private static string facebookPackageId = "com.facebook.katana";
	private static string twitterPackageId = "com.twitter.android";
	private static string googlePlusPackageId = "com.google.android.apps.plus";

	// Use this for initialization
	void Start () {
		// Particles stay hidden until a reward dialog completes.
		rewardClaimedParticles.SetActive(false);
		// Order matters: enableSocialNetworksButtons reads both the network dictionary and the
		// button references, so both must be filled first.
		initSocialNetworkDictionary ();
		getGuiObjectsReferences ();
		enableSocialNetworksButtons ();
	}

	private void enableSocialNetworksButtons(){
		// Registers for package-installed callbacks before any button setup, so answers to the
		// package checks made below can reach checkPackageInstalled.
		Bridge.addEventListener ("PACKAGE_INSTALLED");        
		Bridge.OnPackageInstalled += checkPackageInstalled;
		if (!CheckIfChinese ())
		{
			// Weibo is hidden outright for non-Chinese languages, even if its reward is unclaimed.
			socialNetworkButtons ["Weibo"].SetActive (false);
			foreach(string socialNetworkName in socialNetworkDictionary.Keys){
				if (socialNetworkName != "Weibo")
				{
					Debug.Log(socialNetworkName);
					// initGuiFor runs on every platform, but GooglePlus is hidden off Android
					// instead of being set up.
					if (socialNetworkName == "GooglePlus" && Application.platform != RuntimePlatform.Android)
					{
						socialNetworkButtons ["GooglePlus"].SetActive (false);
					}
					else
					{
						initGuiFor(socialNetworkName);
					}

				}
			}
		}
		else
		{
			SetChineseButtons ();
		}
	}

	/// <summary>
	/// True only for the two Chinese languages by their full names; the logged language code plays
	/// no part in the result.
	/// </summary>
	bool CheckIfChinese()
	{
		Debug.Log (LocalizationManager.CurrentLanguageCode);
		if (LocalizationManager.CurrentLanguage == "Chinese (Simplified)" || LocalizationManager.CurrentLanguage == "Chinese (Traditional)")
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	void SetChineseButtons()
	{
		// Android uses the Android layouts, every other platform the iOS ones.
		bool android = Application.platform == RuntimePlatform.Android;
		switch (LocalizationManager.CurrentLanguage)
		{
		case "Chinese (Simplified)":
			if (android) SetChineseSimpleAndroid (); else SetChineseSimpleIOS ();
			break;
		case "Chinese (Traditional)":
			if (android) SetChineseTraditionalAndroid (); else SetChineseTraditionalIOS ();
			break;
		default:
				break;
		}
	}

	/// <summary>
	/// Shows Weibo alone and moves it to the right edge: its left side sits 193 and its right side
	/// 45 pixels in from the right side of its anchor target, a 148-pixel wide button. Like the
	/// other Chinese layouts it sets no reward label and requests no package check.
	/// </summary>
	void SetChineseSimpleIOS()
	{
		Debug.Log ("SetCSIOS");
		GameObject weibo = socialNetworkButtons ["Weibo"];
		if (!GameData.IsSocialNetworkRewardClaimed ("Weibo"))
		{
			weibo.SetActive (true);
		}
		socialNetworkButtons ["GooglePlus"].SetActive (false);
		socialNetworkButtons ["Facebook"].SetActive (false);
		socialNetworkButtons ["Twitter"].SetActive (false);

		weibo.GetComponent<UISprite> ().leftAnchor.Set (1, -193f);
		weibo.GetComponent<UISprite> ().rightAnchor.Set (1, -45f);
	}

	/// <summary>
	/// Weibo keeps the same right-edge placement; GooglePlus is re-anchored to Weibo and stacked
	/// below it, its top 228 and bottom 423 pixels under Weibo's top edge, so it is 195 pixels
	/// tall.
	/// </summary>
	void SetChineseSimpleAndroid()
	{
		Debug.Log ("SetCSAndroid");
		GameObject weibo = socialNetworkButtons ["Weibo"];
		GameObject googleplus = socialNetworkButtons ["GooglePlus"];
		if (!GameData.IsSocialNetworkRewardClaimed ("Weibo"))
		{
			weibo.SetActive (true);
		}
		socialNetworkButtons ["Facebook"].SetActive (false);
		if (!GameData.IsSocialNetworkRewardClaimed ("GooglePlus"))
		{
			googleplus.SetActive (true);
		}
		socialNetworkButtons ["Twitter"].SetActive (false);

		weibo.GetComponent<UISprite> ().leftAnchor.Set (1, -193f);
		weibo.GetComponent<UISprite> ().rightAnchor.Set (1, -45f);

		googleplus.GetComponent<UISprite> ().topAnchor.target = weibo.transform;
		googleplus.GetComponent<UISprite> ().bottomAnchor.target = weibo.transform;
		googleplus.GetComponent<UISprite> ().leftAnchor.Set (1, -193f);
		googleplus.GetComponent<UISprite> ().rightAnchor.Set (1, -45f);
		googleplus.GetComponent<UISprite> ().topAnchor.Set(1,-228);
		googleplus.GetComponent<UISprite> ().bottomAnchor.Set (1, -423);

	}

	/// <summary>
	/// Same stacking as the Simplified Android layout, with Facebook below Weibo in place of
	/// GooglePlus.
	/// </summary>
	void SetChineseTraditionalIOS()
	{
		Debug.Log ("SetCTIOS");
		GameObject weibo = socialNetworkButtons ["Weibo"];
		GameObject fb = socialNetworkButtons ["Facebook"];
		if (!GameData.IsSocialNetworkRewardClaimed ("Weibo"))
		{
			weibo.SetActive (true);
		}
		socialNetworkButtons ["GooglePlus"].SetActive (false);
		if (!GameData.IsSocialNetworkRewardClaimed ("Facebook"))
		{
			fb.SetActive (true);
		}
		socialNetworkButtons ["Twitter"].SetActive (false);

		weibo.GetComponent<UISprite> ().leftAnchor.Set (1, -193f);
		weibo.GetComponent<UISprite> ().rightAnchor.Set (1, -45f);

		fb.GetComponent<UISprite> ().topAnchor.target = weibo.transform;
		fb.GetComponent<UISprite> ().bottomAnchor.target = weibo.transform;
		fb.GetComponent<UISprite> ().leftAnchor.Set (1, -193f);
		fb.GetComponent<UISprite> ().rightAnchor.Set (1, -45f);
		fb.GetComponent<UISprite> ().topAnchor.Set(1,-228);
		fb.GetComponent<UISprite> ().bottomAnchor.Set (1, -423);
	}

	/// <summary>
	/// Three-button stack: GooglePlus hangs below Weibo and Facebook below GooglePlus, each using
	/// the same 228 to 423 pixel offsets from the button above it.
	/// </summary>
	void SetChineseTraditionalAndroid()
	{
		GameObject weibo = socialNetworkButtons ["Weibo"];
		GameObject googleplus = socialNetworkButtons ["GooglePlus"];
		GameObject fb = socialNetworkButtons ["Facebook"];
		if (!GameData.IsSocialNetworkRewardClaimed ("Weibo"))
		{
			weibo.SetActive (true);
		}
		if (!GameData.IsSocialNetworkRewardClaimed ("GooglePlus"))
		{
			googleplus.SetActive (true);
		}
		if (!GameData.IsSocialNetworkRewardClaimed ("Facebook"))
		{
			fb.SetActive (true);
		}
		socialNetworkButtons ["Twitter"].SetActive (false);

		weibo.GetComponent<UISprite> ().leftAnchor.Set (1, -193f);
		weibo.GetComponent<UISprite> ().rightAnchor.Set (1, -45f);

		googleplus.GetComponent<UISprite> ().topAnchor.target = weibo.transform;
		googleplus.GetComponent<UISprite> ().bottomAnchor.target = weibo.transform;
		googleplus.GetComponent<UISprite> ().leftAnchor.Set (1, -193f);
		googleplus.GetComponent<UISprite> ().rightAnchor.Set (1, -45f);
		googleplus.GetComponent<UISprite> ().topAnchor.Set(1,-228);
		googleplus.GetComponent<UISprite> ().bottomAnchor.Set (1, -423);

		fb.GetComponent<UISprite> ().topAnchor.target = googleplus.transform;
		fb.GetComponent<UISprite> ().bottomAnchor.target = googleplus.transform;
		fb.GetComponent<UISprite> ().leftAnchor.Set (1, -193f);
		fb.GetComponent<UISprite> ().rightAnchor.Set (1, -45f);
		fb.GetComponent<UISprite> ().topAnchor.Set(1,-228);
		fb.GetComponent<UISprite> ().bottomAnchor.Set (1, -423);
	}

	/// <summary>
	/// Marks every network whose PackageId equals the reported id, but only when result is true; a
	/// false result leaves all entries unchanged.
	/// </summary>
	private void checkPackageInstalled(string packageId, bool result){
		foreach(string socialNetworkName in socialNetworkDictionary.Keys){
			if(socialNetworkDictionary[socialNetworkName].PackageId == packageId && result){
				socialNetworkDictionary[socialNetworkName].PackageIsInstalled();
			}
		}
	}

	/// <summary>
	/// Hides the button and saves the claim to disk at once, so a restart before the player returns
	/// still counts the network as claimed.
	/// </summary>
	private void disableButtonOf(string socialNetworkName){
		socialNetworkButtons [socialNetworkName].SetActive (false);
		GameData.SocialNetworkRewardClaimed (socialNetworkName, true);
		GameData.SaveToDisk ();
	}

	public void OnClickFacebookButton(){
		onClickSocialNetwork ("Facebook");
	}

	public void OnClickTwitterButton(){
		onClickSocialNetwork ("Twitter");
	}

	public void OnClickGoogleButton(){
		onClickSocialNetwork ("GooglePlus");
	}

	public void OnClickWeiboButton(){
		onClickSocialNetwork ("Weibo");
	}


	/// <summary>
	/// The URL is opened whatever the connection; only when online is the claim recorded and the
	/// return handler attached, so offline taps can be repeated and never pay out.
	/// </summary>
	private void onClickSocialNetwork(string socialNetworkName){
		Debug.Log (socialNetworkDictionary [socialNetworkName].Url);
		Bridge.openUrl(socialNetworkDictionary[socialNetworkName].Url);
		if (deviceHasInternetConnection) {
			disableButtonOf (socialNetworkName);
			// Hides particles from any earlier claim so they show again after this claim's dialog.
			rewardClaimedParticles.SetActive (false);
			AppEventHandler.Instance.OnApplicationDidBecameActive += onPlayerReturnedFromSocialNetwork;
		}
	}

	/// <summary>
	/// Runs on the first app activation after a claim.
	/// </summary>
	private void onPlayerReturnedFromSocialNetwork(){
		TranslationsManager tm = TranslationsManager.Instance;
		Dialog.Create (tm.GetTranslationWithFullId ("TEXTOS/SOCIAL_REWARD_TITLE"), 
		               tm.GetTranslationWithFullId ("TEXTOS/SOCIAL_REWARD_THANKS"), 
		               tm.GetTranslationWithFullId ("TEXTOS/SOCIAL_REWARD_CLAIM_BUTTON"), 
		               string.Empty).OnComplete+= onSocialRewardClaimed;
		
		// Unsubscribes itself so coins are paid once per claim, not on every later activation.
		AppEventHandler.Instance.OnApplicationDidBecameActive -= onPlayerReturnedFromSocialNetwork;
		// Coins are added here, before the dialog is answered.
		ShopCharacter.instance.AddCoins (coinsReward, "SocialReward");
	}

	/// <summary>
	/// Plays the sound and shows particles whatever dialogAccepted holds.
	/// </summary>
	private void onSocialRewardClaimed(bool dialogAccepted){
		SoundManager.Instance.Play("BuyClick");
		rewardClaimedParticles.SetActive (true);
	}

	bool deviceHasInternetConnection{
		// Any reachability other than NotReachable, carrier or local network, counts as connected;
		// the page itself is not tested.
		get{ return Application.internetReachability != NetworkReachability.NotReachable; }
	}
	
	private void getGuiObjectsReferences(){
		// Lookups into both dictionaries throw KeyNotFoundException for any network name they
		// lack.
		socialNetworkButtons = GUIController.instance.GetSocialButtons ();
		socialNetworkLabelRewards = GUIController.instance.GetSocialRewardLabels ();
	}
	
	/// <summary>
	/// For an unclaimed network, writes the reward amount into its label and asks the platform
	/// about its package; the button's visibility is the inverse of the saved claim.
	/// </summary>
	private void initGuiFor(string socialNetworkName){
		bool alreadyClaimed = GameData.IsSocialNetworkRewardClaimed (socialNetworkName);
		if (!alreadyClaimed) {
			socialNetworkLabelRewards [socialNetworkName].text = coinsReward.ToString ();
			Bridge.CheckIsPackageInstalled(socialNetworkDictionary[socialNetworkName].PackageName);       
		}
		socialNetworkButtons [socialNetworkName].SetActive (!alreadyClaimed);
	}
	
	/// <summary>
	/// Each entry gets a web address, the package id field, a package string and a scheme-style
	/// address, in that order; an account not listed in the switch leaves only the Weibo entry.
	/// </summary>
	private void initSocialNetworkDictionary(){
		socialNetworkDictionary = new Dictionary<string, SocialNetworkInfo> ();
		string url = string.Empty;
		switch(AppEventHandlerData.Instance.account){
		case AppEventHandlerData.Account.AlleTro:
			url = "fb://facewebmodal/f?href=https://www.facebook.com/ExampleStudioGames";
			socialNetworkDictionary.Add ("Facebook", new SocialNetworkInfo ("https://www.facebook.com/ExampleStudioGames",facebookPackageId, "com.facebook.katana", url));
			socialNetworkDictionary.Add ("Twitter", new SocialNetworkInfo ("https://twitter.com/examplestudio",twitterPackageId, "com.twitter.android", "twitter://user?user_id=100000001"));
			socialNetworkDictionary.Add ("GooglePlus", new SocialNetworkInfo ("https://plus.google.com/+ExampleStudioGames/posts", googlePlusPackageId, "com.google.android.apps.plus", "gplus://plus.google.com/+ExampleStudioGames/posts"));
			break;
		case AppEventHandlerData.Account.JalviTra:
			url = "fb://facewebmodal/f?href=https://www.facebook.com/ExamplePublisherOne";
			socialNetworkDictionary.Add ("Facebook", new SocialNetworkInfo ("https://www.facebook.com/ExamplePublisherOne", facebookPackageId, "com.facebook.katana", url));
			socialNetworkDictionary.Add ("Twitter", new SocialNetworkInfo ("https://twitter.com/ExamplePublisherOne", twitterPackageId, "com.twitter.android", "twitter://user?user_id=100000002"));
			socialNetworkDictionary.Add ("GooglePlus", new SocialNetworkInfo ("https://plus.google.com/100000000000000000002/posts", googlePlusPackageId , "com.google.android.apps.plus", "gplus://plus.google.com/100000000000000000002/posts"));
			break;
		case AppEventHandlerData.Account.Wellanor:
			url = "fb://facewebmodal/f?href=https://www.facebook.com/examplepublishertwo";
			socialNetworkDictionary.Add ("Facebook", new SocialNetworkInfo ("https://www.facebook.com/examplepublishertwo", facebookPackageId, "com.facebook.katana", url));
			socialNetworkDictionary.Add ("Twitter", new SocialNetworkInfo ("https://twitter.com/examplepublishertwo", twitterPackageId, "com.twitter.android", "twitter://user?user_id=100000003"));
			socialNetworkDictionary.Add ("GooglePlus", new SocialNetworkInfo ("https://plus.google.com/100000000000000000003/posts",googlePlusPackageId, "com.google.android.apps.plus", "gplus://plus.google.com/100000000000000000003/posts"));

			break;
		case AppEventHandlerData.Account.Dradarel:
			url = "fb://facewebmodal/f?href=https://www.facebook.com/ExamplePublisherThree";
			socialNetworkDictionary.Add ("Facebook", new SocialNetworkInfo ("https://www.facebook.com/ExamplePublisherThree",facebookPackageId, "com.facebook.katana", url));
			socialNetworkDictionary.Add ("Twitter", new SocialNetworkInfo ("https://twitter.com/ExamplePublisherThree",twitterPackageId, "com.twitter.android", "twitter://user?user_id=100000004"));
			socialNetworkDictionary.Add ("GooglePlus", new SocialNetworkInfo ("https://plus.google.com/100000000000000000004",googlePlusPackageId ,"com.google.android.apps.plus", "gplus://plus.google.com/100000000000000000004"));
			break;
		}
		// Added after the switch, so Weibo exists for every account.
		socialNetworkDictionary.Add ("Weibo", new SocialNetworkInfo ("http://www.weibo.com/p/1000000000000000/home?from=page_100505&mod=TAB&is_all=1#place",string.Empty,string.Empty, "http://www.weibo.com/p/1000000000000000/home?from=page_100505&mod=TAB&is_all=1#place"));
		
	}
}
