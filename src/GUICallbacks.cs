/*
 * Routes UI button clicks to the shop, game-flow, panel and purchase objects, each reached through
 * a static instance. Most handlers first check PatternSystem's loading-complete flag, so clicks
 * made before loading finishes do nothing. Buttons are told apart by comparing UIButton.current
 * with arrays held on GUIController, and the matching index picks the mission, pack or offer. When
 * the player cannot afford a save-me on mobile, the countdown is paused and a pack is offered in a
 * dialog whose callback either starts a store purchase or resets save-me. clicIniDB records the
 * time of a panel-opening click so that tab handlers run in the same frame are ignored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class GUICallbacks : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and returned by the Instance property too, so it is null until this component
	/// has awakened; the last one to awaken wins.
	/// </summary>
	public static GUICallbacks instance;
	
	/// <summary>
	/// True only on Android and iPhone players; it decides whether a save-me the player cannot
	/// afford offers a purchase or revives anyway.
	/// </summary>
	private bool isiOSorAndroid = false;

	/// <summary>
	/// Time.time of the last click that opened a main panel; ClicOnDownbarIni compares it with the
	/// current time.
	/// </summary>
	private float clicIniDB;

	void Awake() {
		instance = this;
		isiOSorAndroid = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public static GUICallbacks Instance {
		get {
			return instance;
		}
	}
	
	public void OnClickMMBuyCar() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// The grid is looked up on the button's parent first and then one level higher, so the
			// buy button may sit directly under the grid or inside one of its children; the grid's
			// focused element is what gets bought.
			GUIGrid gridcontent = UIButton.current.transform.parent.GetComponent<GUIGrid>();
			if(gridcontent == null) gridcontent = UIButton.current.transform.parent.parent.GetComponent<GUIGrid>();
			ShopCharacter.instance.BuyCar(gridcontent.GetFocusedElement());
				
		}
	}
	
	public void OnClickMMBuySkin() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// Unlike the car button, this lookup only tries the direct parent.
			ShopCharacter.instance.BuySkin(UIButton.current.transform.parent.GetComponent<GUIGrid>().GetFocusedElement());
		}
	}
	
	public void OnClickMMBuyMission() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// The mission index is the button's position in buyMissionButtons; a button that
			// matches none of the first three does nothing.
			if(UIButton.current.gameObject == GUIController.instance.buyMissionButtons[0].gameObject) ShopCharacter.instance.BuyMission(0);
			else if(UIButton.current.gameObject == GUIController.instance.buyMissionButtons[1].gameObject) ShopCharacter.instance.BuyMission(1);
			else if(UIButton.current.gameObject == GUIController.instance.buyMissionButtons[2].gameObject) ShopCharacter.instance.BuyMission(2);
		}
	}
	
	public void OnClickMMBuyBox() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// The reward panel opens only when BuyBox reports success.
			if (ShopCharacter.instance.BuyBox ()) {
				GUIController.instance.OpenPanelReward (GUIController.RewardType.Box);
			}
		}
	}
	
	public void OnClickMMOpenBoxInfo() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			GUIController.instance.OpenPanelBuyBoxInfo();
		}
	}
	
	public void OnClickMMCloseBoxInfo() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			GUIController.instance.ClosePanelBuyBoxInfo();
		}
	}
	
	public void OnClickMMCloseNews() {
		if(PatternSystem.instance.GetLoadingComplete()) GUIController.instance.ClosePanelNews();
	}
	
	public void OnClickMMBuyImpulse() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// One unit is bought and the spark effect plays straight after, without checking any
			// result from the purchase; the shield and multiplier handlers below follow the same
			// order.
			ShopCharacter.instance.BuyImpulse(1);
			GUIController.instance.ImpulseSpark();
		}
	}
	
	public void OnClickMMBuyShield() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			ShopCharacter.instance.BuyShield(1);
			GUIController.instance.ShieldSpark();
		}
	}

	public void OnClickMMBuyFullMultiply() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			ShopCharacter.instance.BuyFullMultiply(1);
			GUIController.instance.FullMultSpark();
		}
	}
	
	public void OnClickMMFreeBox() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// A free box is claimed when one is available; otherwise the paid box panel is opened
			// instead.
			if(ShopCharacter.instance.IsFreeBoxAvailable()) ShopCharacter.instance.FreeBox();
			else GUIController.instance.OpenPanelBuyBox();
		}
	}
	
	public void OnClickMMNoAds() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// The buying flag is raised before the store request, and the product id is the
			// BundleIdPurchases prefix with a fixed suffix appended.
			ShopCharacter.instance.buying = true;
			AlleTro.Bridge.buyProduct(AppEventHandlerData.Instance.BundleIdPurchases+"noads");
		}
	}

	/************************MENU PRINCIPAL****************/

	public void OnClickPlay() {
		// Play needs both loading done and the current player unlocked.
		if (PatternSystem.instance.GetLoadingComplete() && ShopCharacter.instance.IsCurrentPlayerUnlocked()) {
			// On the first launch of a new version the news panel opens instead of starting, so
			// the player has to press play again.
			if(AppEventHandler.FirstTimeNewVersion()) GUIController.instance.OpenPanelNews();
			else{
				GUIController.instance.cameraScore.SetActive(false);
				GUIController.instance.Play();
			}
		}		
	}

	public void OnClickSound() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// Flips the saved flag and writes it to disk, then reads it back to choose between
			// mute and unmute before refreshing the button.
			GameData.SaveSound(!GameData.LoadSound());
			GameData.SaveToDisk();
			if(GameData.LoadSound()) SoundManager.Instance.UnMute();
			else SoundManager.Instance.Mute();
			GUIController.instance.UpdateSoundBtt();
		}
	}

	public void OnClickOMLeaderboard() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// When not authenticated, a translated yes/no dialog is shown and its answer is
			// handled in OnDialogComplete.
			if(AppEventHandler.IsPlayerGameCenterAuthenticated()) AlleTro.Bridge.showLeaderboard(AppEventHandlerData.Instance.LeaderboardId);
			else{
				Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_44"), 
				                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_45"),
				                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"),
				                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51"));
				dialog.OnComplete += OnDialogComplete;
			}
		}
	}

	void OnDialogComplete(bool result) {
		// Declining does nothing; accepting stores the leaderboard flag and starts the game-center
		// manager.
		if(result) {
			GameData.SaveShowingLeaderboard(true);
			AlleTro.Bridge.initGameCenterManager();
		}
	}

	public void OnClickMail() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			string recipient = string.Empty;
			// The support recipient is picked from the configured account; any other account
			// leaves recipient at its initial value.
			switch (AppEventHandlerData.Instance.account) {
			case AppEventHandlerData.Account.AlleTro:
				recipient = "support@games-one.example";
				break;
			case AppEventHandlerData.Account.JalviTra:
				recipient = "support@games-two.example";
				break;
			case AppEventHandlerData.Account.Wellanor:
				recipient = "support@games-three.example";
				break;
			case AppEventHandlerData.Account.Dradarel:
				recipient = "support@games-four.example";
				break;
			default:
				break;
			}
            // The subject is a translated template with the game name formatted in, followed by a
            // platform tag and the bundle version.
            string titulo = string.Format(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_39"),AppEventHandlerData.Instance.GameName)+" (ANDROID - V"+AppEventHandlerData.Instance.BundleVersion+")";

			AlleTro.Bridge.sendMail(titulo, recipient);
		}
	}

	public void OnClickOMRestore() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// The wait panel is shown before the restore request is sent.
			GUIController.instance.OpenPanelWait();
			AlleTro.Bridge.restorePurchases();
		}
	}

	public void OnClickGPOpenConsumibles() {
		if(PatternSystem.instance.GetLoadingComplete()) GUIController.instance.OpenPanelConsumibles();
	}

	public void OnClickGPCloseConsumibles() {
		if(PatternSystem.instance.GetLoadingComplete()) GUIController.instance.ClosePanelConsumibles();
	}

	public void OnClickGPUseImpulse() {
		if(PatternSystem.Instance.GetLoadingComplete()) {
			UsePowerUpViewController.Instance.UseNitro();
		}
		
		// This check sits outside the loading check, so during the tutorial every tap reports the
		// nitro step.
		if (GameController.instace.IsDoingTutorial())
			GameController.instace.TutorialStepDone("nitro", "DoubleTap");
	}

	public void OnClickGPBuyImpulse() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			UsePowerUpViewController.Instance.BuyNitro();
		}
	}

	public void OnClickGPUseShield() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			UsePowerUpViewController.Instance.UseShield();
		}
	}

	public void OnClickGPBuyShield() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			UsePowerUpViewController.Instance.BuyShield();
		}
	}

	public void OnClickGPUseFullMultiply() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			UsePowerUpViewController.Instance.UseFullMultiply();
		}
	}
	
	public void OnClickGPBuyFullMultiply() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			UsePowerUpViewController.Instance.BuyFullMultiply();
		}
	}

	public void OnClickGPSuspend() {
		// Suspend only applies while playing with life left; it silences the global listener,
		// pauses gameplay sounds and the game, and marks the game suspended.
		if(PatternSystem.instance.GetLoadingComplete() && GameAttribute.gameAttribute.isPlaying && GameAttribute.gameAttribute.life > 0.0f) {
			AudioListener.volume = 0;
			SoundManager.Instance.PauseGameplaySounds();
			GameAttribute.gameAttribute.Pause();
			GameAttribute.gameAttribute.suspended = true;
			AlleTro.Bridge.logScreenGoogleAnalytics("Pause", null);
		}
	}

	public void OnClickGPResumeSuspend() {
		// Clears the suspended mark and then takes the normal resume path, which restores listener
		// volume.
		GameAttribute.gameAttribute.suspended = false;
		OnClickGPResume();
	}

	public void OnClickGPPause() {
		// Pause asks GameController whether play is running, while suspend reads
		// GameAttribute.isPlaying.
		if(PatternSystem.instance.GetLoadingComplete() && GameController.instace.IsPlaying() && GameAttribute.gameAttribute.life > 0) {
			GUIController.instance.Pause();
		}
	}
	
	public void OnClickGPResume() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			GUIController.instance.Resume(GameController.instace.resumeTime);
			// Setting volume back to 1 undoes the mute applied by suspend.
			AudioListener.volume = 1;
		}
	}

	
	public void OnClickGPSaveMe() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			
			//Comprobamos que tengamos suficiente para salvarnos y usamos primero los guardados y luego los que han ido cogiendo en partida
			if(GameData.LoadBill() + GameAttribute.gameAttribute.bill >= GameController.instace.GetSaveMeCost()) {
				// Stored bills are spent first. Example with cost 60: stored 80 leaves stored 20
				// and in-run bills untouched; stored 30 with 50 in-run saves stored as 0 and takes
				// the remaining 30 from the run, leaving 20.
				int bill = GameData.LoadBill();
				if(bill >= GameController.instace.GetSaveMeCost()) {
					bill -= GameController.instace.GetSaveMeCost();
					GameData.SaveBill(bill);
				}else {
					GameData.SaveBill(0);
					GameAttribute.gameAttribute.bill-= (GameController.instace.GetSaveMeCost() - bill);
				}

				// A cost of zero is a free revive. Both branches count the revive, so the price rises.
				if(GameController.instace.GetSaveMeCost() > 0) {
					AlleTro.Bridge.logEventGoogleAnalytics("SaveMe_"+(GameAttribute.Instance.saveMeCount+1), (BossManager.Instance.BossIsOnScene ? "Boss":"Level")+BossManager.Instance.GameLevel, "Bucks_"+GameController.Instance.GetSaveMeCost()+"_0_NR_0");
					// The logged balance is computed after the deduction above.
					AlleTro.Bridge.logEventGoogleAnalytics("BucksBalanceChange", "SaveMe-"+GameController.Instance.GetSaveMeCost(), (GameData.LoadBill()+GameAttribute.gameAttribute.bill).ToString(),null);
					GameAttribute.gameAttribute.saveMeCount++;
				}else {
					GameAttribute.gameAttribute.saveMeCount++;
					AlleTro.Bridge.logEventGoogleAnalytics("SaveMe_1_Free", (BossManager.Instance.BossIsOnScene ? "Boss":"Level")+BossManager.Instance.GameLevel, "Bucks_0_0_NR_0");
				}

				// The save-me UI closes, the player revives, and only then is the new balance
				// written to disk.
				GUIController.instance.SaveMeOff();
				
				GameController.instace.SaveMe();
				GameData.SaveToDisk();
			}else {
				// Off mobile, a player who cannot afford it still revives, with nothing spent.
				if(!isiOSorAndroid){
					GUIController.instance.SaveMeOff();
					GameController.instace.SaveMe();				
				}else{
					// Tags the upcoming purchase as coming from save-me.
					ShopCharacter.instance.CurrentAffiliation = "SaveMe";
					
					//Bucle que busca que pack de compra se ajusta mas a las necesidades del jugador
					GameController.instace.PauseSaveMeCountDown();
					
					// Example: cost 100 with 35 in total gives nutsToBuy 65; a 50 pack fails (85 <
					// 100) and a 100 pack passes.
					int totBill = GameData.LoadBill()+GameAttribute.gameAttribute.bill;
					int nutsToBuy = GameController.instace.GetSaveMeCost()-totBill;
					
					// The first pack that covers the shortfall is picked, which is the smallest one
					// only if BuckPacks is sorted by amount. If none covers it, no dialog opens and
					// the countdown stays paused.
					for (int i = 0; i < Purchases.PurchasesManager.Instance.BuckPacks.Length; i++) {
						if(totBill+Purchases.PurchasesManager.Instance.BuckPacks[i].BucksAmount >= GameController.instace.GetSaveMeCost()) {
							
							// With the store ready, an offer dialog shows the shortfall, the pack
							// size and its localized price.
							if(AlleTro.Bridge.IsStoreLoaded && AlleTro.Bridge.IsConnected) {
								Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_09"),
								                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_10")+nutsToBuy.ToString()+Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_11")+
								                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_12")+Purchases.PurchasesManager.Instance.BuckPacks[i].BucksAmount.ToString()+Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_13")+AlleTro.Bridge.getProductLocalizedPrice(Purchases.PurchasesManager.Instance.BuckPacks[i].Bundle)+Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_14"),
								                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"),
								                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02"));
			
								// The pack id is saved so OnBuyMoreCoinsDialogComplete can rebuild
								// the product id after the dialog closes.
								GameData.SavePackageToBuy(Purchases.PurchasesManager.Instance.BuckPacks[i].Id);
								dialog.OnComplete += OnBuyMoreCoinsDialogComplete;	
							}else {
								// Otherwise a store load is requested and a plain message is
								// shown, whose callback resets save-me.
								AlleTro.Bridge.loadStore();
								Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_19"),
								                              Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_20")+nutsToBuy.ToString()+Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_21")+Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_22"));
								dialog.OnComplete += OnCompleteMessage;
							}					
							// Stops at the first pack that covers the cost.
							break;
						}
					}
				}			
			}				
		}
	}
	
	public void OnClickGPSaveMeVideo() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			ShopCharacter.instance.FreeSaveMe();
		}
	}
	
	/// <summary>
	/// Not gated on loading; it logs the video revive and defers the revive to a coroutine.
	/// </summary>
	public void OnGPSaveMeVideoComplete() {
		AlleTro.Bridge.logEventGoogleAnalytics("SaveMe_"+(GameAttribute.Instance.saveMeCount+1), (BossManager.Instance.BossIsOnScene ? "Boss":"Level")+BossManager.Instance.GameLevel, "Video_0_0_NR_0");
		StartCoroutine(doSaveMe());
	}
	
	IEnumerator doSaveMe() {
		// Waits for the end of the current frame before closing the UI and reviving; ResetSaveMe
		// follows the revive.
		yield return new WaitForEndOfFrame();
		GUIController.instance.SaveMeOff();
		GameController.instace.SaveMe();
		GameController.instace.ResetSaveMe();
	}
	
	private void OnBuyMoreCoinsDialogComplete(bool result) {
		// Accepting raises the buying flag, records that the purchase came from save-me, and buys
		// the saved pack; declining resets save-me.
		if(result) {
			ShopCharacter.instance.buying = true;
			GameData.SaveBuyingNutsFromSaveMe(true);
			AlleTro.Bridge.buyProduct(AppEventHandlerData.Instance.BundleIdPurchases+GameData.LoadPackageToBuy());
		}else {
			GameController.instace.ResetSaveMe();
		}
	}
	
	/// <summary>
	/// The dialog result is ignored; save-me is always reset.
	/// </summary>
	private void OnCompleteMessage(bool result) {
		GameController.instace.ResetSaveMe();
	}
	
	/// <summary>
	/// Home and back run without the loading check.
	/// </summary>
	public void OnClickGPHome() {
		SoundManager.Instance.BackToHome();
		GUIController.instance.Home();
		IconPromotionsViewController.ChangeCrossPromotion();
	}

	public void OnClickGPBack() {
		GUIController.instance.cameraScore.SetActive(false);
		GUIController.instance.OpenPanelIni();
		GameController.instace.EndPlaying();
		IconPromotionsViewController.ChangeCrossPromotion();
	}

	public void OnClickGPShare() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// Distance is truncated to a whole number for the share text.
			int distIni = (int)GameAttribute.gameAttribute.distance;
			// Spaces are stripped from the game name before it is formatted into the message.
			AlleTro.Bridge.startShareIntent(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_67"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_68")+distIni+string.Format(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_69"),AppEventHandlerData.Instance.GameName.Replace(" ",string.Empty)));
		}
		
	}

	public void OnClickGPCoinsx2() {
		if(PatternSystem.instance.GetLoadingComplete())  {
			ShopCharacter.instance.buying = true;	
			AlleTro.Bridge.buyProduct(AppEventHandlerData.Instance.BundleIdPurchases+"doublecoins");
			}
	}

	public void OnClickPackCoins() {
		int index = 0;
		// Linear search for the pressed button; its index selects the matching entry in CoinPacks,
		// so the two arrays must stay in the same order. This handler has no loading check.
		while (index < GUIController.Instance.buyCoinsButtons.Length && UIButton.current.gameObject!=GUIController.Instance.buyCoinsButtons[index]) {
			index++;
		}
		// An index equal to the array length means no button matched, and nothing is bought.
		if (index < GUIController.Instance.buyCoinsButtons.Length) {
			ShopCharacter.instance.buying = true;
			ShopCharacter.Instance.CurrentAffiliation = "CurrencyPack";
			AlleTro.Bridge.buyProduct(Purchases.PurchasesManager.Instance.CoinPacks[index].Bundle);
		}
	}
	
	public void OnClickPackBills() {
		int index = 0;
		// Same search as for coin packs, with the index used in BuckPacks.
		while (index < GUIController.Instance.buyBillsButtons.Length && UIButton.current.gameObject!=GUIController.Instance.buyBillsButtons[index]) {
			index++;
		}
		if (index < GUIController.Instance.buyBillsButtons.Length) {
			ShopCharacter.instance.buying = true;
			ShopCharacter.Instance.CurrentAffiliation = "CurrencyPack";
			AlleTro.Bridge.buyProduct(Purchases.PurchasesManager.Instance.BuckPacks[index].Bundle);
		}
	}

	public void OnClickPack() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			// The buying flag is raised even when the pressed button matches none of the three
			// banners.
			ShopCharacter.instance.buying = true;
			
			if(UIButton.current.gameObject == GUIController.instance.bannersBtt[0])
				AlleTro.Bridge.buyProduct(AppEventHandlerData.Instance.BundleIdPurchases+"boostpackoffer");
			else if(UIButton.current.gameObject == GUIController.instance.bannersBtt[1])
				AlleTro.Bridge.buyProduct(AppEventHandlerData.Instance.BundleIdPurchases+"unlockalloffer");
			else if(UIButton.current.gameObject == GUIController.instance.bannersBtt[2])
				AlleTro.Bridge.buyProduct(AppEventHandlerData.Instance.BundleIdPurchases+"starterpackoffer");
		}
	}

	public void OnClickOpenIni() {
		if(PatternSystem.instance.GetLoadingComplete()) GUIController.instance.OpenPanelIni();
	}

	public void OnClickOpenPlayer() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			GUIController.instance.OpenPanelPlayer();
			// Stamps the click time so tab handlers fired in this same frame are rejected by
			// IsCorrectTouch.
			clicIniDB = Time.time;
		}
	}

	public void OnClickOpenPlayerSkin() {
		// Opens the skin tab only when the touch is valid and that tab is not already showing.
		if(IsCorrectTouch && !GUIController.instance.IsPanelSkin()) GUIController.instance.OpenPanelSkin();
	}

	public void OnClickOpenPlayerCar() {
		if(IsCorrectTouch && !GUIController.instance.IsPanelCar()) GUIController.instance.OpenPanelCar();
	}

	public void OnClickOpenPlayerUpgrades() {
		if(IsCorrectTouch && !GUIController.instance.IsPanelUpgrades()) GUIController.instance.OpenPanelOffers();
	}

	public void OnClickOpenMission() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			GUIController.instance.OpenPanelMission();
			clicIniDB = Time.time;
		}
	}

	public void OnClickOpenMissionGP() {
		// Opens the gameplay mission tab, passing true, unless it is already showing.
		if(IsCorrectTouch && !GUIController.instance.IsPanelMissionGP()) GUIController.instance.OpenPanelMissionGP(true);
	}

	public void OnClickOpenMissionDaily() {
		if(IsCorrectTouch && !GUIController.instance.IsPanelMissionDaily()) {
			GUIController.instance.OpenPanelMissionDaily();
		}
	}


	public void OnClickOpenMissionCollect() {
		if(IsCorrectTouch && !GUIController.instance.IsPanelMissionCollect()) GUIController.instance.OpenPanelMissionCollect();
	}

	public void OnClickOpenShop() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			GUIController.instance.OpenPanelCoins();
			clicIniDB = Time.time;
		}
	}

	public void OnClickOpenShopIni() {
		if(PatternSystem.instance.GetLoadingComplete()) {
			GUIController.instance.OpenPanelBuyConsum();			
			clicIniDB = Time.time;			
		}
	}

	public void OnClickOpenShopCoins() {
		if(IsCorrectTouch && !GUIController.instance.IsPanelCoins()){
			// Stamping here as well blocks other tab handlers that run in the same frame as this
			// click.
			clicIniDB = Time.time;
			GUIController.instance.OpenPanelCoins();
		}
	}

	public void OnClickOpenShopBills() {
		if(IsCorrectTouch && !GUIController.instance.IsPanelBills()){
			clicIniDB = Time.time;
			GUIController.Instance.OpenPanelBills();
		}
	}

	public void OnClickOpenShopConsum() {
		if(IsCorrectTouch && !GUIController.instance.IsPanelBuyConsum()) GUIController.instance.OpenPanelBuyConsum();
	}

	public void OnClickOpenShopBox() {
		if(IsCorrectTouch && !GUIController.instance.IsPanelBuyBox()) GUIController.instance.OpenPanelBuyBox();
	}

	public void OnClickOpenOptions() {
		if(PatternSystem.instance.GetLoadingComplete()) GUIController.instance.OpenPanelOptions();
	}

	/// <summary>
	/// Valid only when loading is complete and this frame did not also open a main panel.
	/// </summary>
	private bool IsCorrectTouch {
		get {return PatternSystem.instance.GetLoadingComplete() && !ClicOnDownbarIni();}
	}

	private bool ClicOnDownbarIni() {
		// Time.time stays constant within a frame, so this exact comparison is true only during
		// the frame of the stamping click. Example: a panel opens at 12.5; a tab handler in that
		// same frame sees 12.5 == 12.5 and is ignored, while a later frame has a different time
		// and passes.
		return (clicIniDB==Time.time);
	}
}
