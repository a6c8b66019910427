/*
 * Static bridge between game code and the mobile plugins: Facebook sharing, AdMob and Tapjoy ads
 * and offers, the Network_91Script SDK, and in-app purchases. Init must run first, because it
 * creates the Facebook plugin that every share call uses. Most state passes to plugin code through
 * PlayerPrefs keys. A request method writes a key, plugin code writes the outcome, and polling
 * getters read it back; several getters reset the key so each outcome is seen once. The
 * is91Network flag switches ads, prices and purchases between the 91 SDK path and the default
 * path.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MobileBridge
{
	/// <summary>
	/// Assigned only in Init, so share calls made before Init find it null.
	/// </summary>
	static FacebookPlugin facebookPlugin;
	/// <summary>
	/// When true, AdMob and Tapjoy banners are skipped, prices fall back to the second set of
	/// defaults, and purchases go through Network_91Script.
	/// </summary>
	public static bool is91Network = false;
	/// <summary>
	/// Set when INAppBuy had to start a guest login instead of buying; nothing in this class clears
	/// it.
	/// </summary>
	public static bool needLoginToBuyItem = false;
	public static bool needLoginToCheckItem = false;
	/// <summary>
	/// GetMacAddress returns this on Android until SetMacAddress replaces it. AndroidIMEI works the
	/// same way with SetIMEI.
	/// </summary>
	static string AndroidMacAddress = "FF-FF-FF-FF-FF-FF";
	static string AndroidIMEI = "000000000000000";
	
	
	/// <summary>
	/// Clears the stored news feed so GetNewsFeed returns empty until a share is requested, then
	/// initialises each SDK in turn.
	/// </summary>
	public static void Init ()
	{
		facebookPlugin = new FacebookPlugin ();
		facebookPlugin.Init("YOUR_FACEBOOK_APP_ID");
		PlayerPrefs.SetString ("sango_NewsFeed", string.Empty);
		// 91
		Network_91Script.init_91Sdk();		
		Network_91Script.GetIsLogined();
		
		// Admob
		AdMobPlugin.init();
	}
	
	
	public static void SetMacAddress (string MacAddress)
	{
		AndroidMacAddress = MacAddress;
	}
	
	public static void SetIMEI (string IMEI)
	{
		AndroidIMEI = IMEI;
	}

	public static string GetMacAddress ()
	{
		// iOS reads the value from PlayerPrefs and Android from the field set through
		// SetMacAddress. Every other platform gets a fixed all-F address.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return PlayerPrefs.GetString ("MacAddress");
		} else if (Application.platform == RuntimePlatform.Android) {
			return AndroidMacAddress;
		} else {
			return "FF-FF-FF-FF-FF-FF";
		}
	}

	public static string GetIMEI() {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			return PlayerPrefs.GetString("IMEIs");
		else if (Application.platform == RuntimePlatform.Android)
			return AndroidIMEI;
		else
			return "000000000000000";
	}
	
	
	static IEnumerator iPhoneBannerShow(){
		yield return 0;
		
	}
	public static void ShowADMob(){
		if (!is91Network) {
		AdMobPlugin.ShowAdMobBanner();
		}
	}

	public static void HideADMob(){
		if (!is91Network) {
		AdMobPlugin.HideAdMobBanner();
		}
	}
	
	
	// Ad banner
	
	public static void ShowADBannerUp ()
	{
		if (Application.platform == RuntimePlatform.Android) {
			if (!is91Network) {
				TapJoyBase.hideBanner = false;
				// Centres a 640-pixel-wide ad horizontally: on a 1080-wide screen x is (1080 -
				// 640) / 2 = 220. On a screen narrower than 640, x goes negative.
				TapjoyPlugin.MoveDisplayAd ((Screen.width - 640) / 2, 0);
				TapjoyPlugin.RefreshDisplayAd (true);
				TapjoyPlugin.GetDisplayAd ();
			}
		}
	}
	
	public static void ShowADBannerDown ()
	{
		if (Application.platform == RuntimePlatform.Android) {
			if (!is91Network) {
				TapJoyBase.hideBanner = false;
				// Same centring as ShowADBannerUp, but the ad's top edge sits 100 pixels above the
				// bottom of the screen.
				TapjoyPlugin.MoveDisplayAd ((Screen.width - 640) / 2, Screen.height - 100);
				TapjoyPlugin.RefreshDisplayAd (true);
				TapjoyPlugin.GetDisplayAd ();
			}
		}
	}

	public static void HideADBanner ()
	{
		if (Application.platform == RuntimePlatform.Android) {
			if (!is91Network) {
				// Sets the flag, stops refresh and hides the ad, the reverse of the show methods.
				TapJoyBase.hideBanner = true;
				TapjoyPlugin.RefreshDisplayAd (false);
				TapjoyPlugin.HideDisplayAd ();
			}
		}
	}

	
	public static void ShowOffers ()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			TapjoyPlugin.ShowOffers();
	}

	public static void RequestTapJoyPoint() {
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			TapjoyPlugin.GetTapPoints();
	}

	
	// fb
	
	public static void RequestFacebookShare (string Content, string icon) 
	{
	    string type_word = string.Empty;
	    string rank = string.Empty;
	    string verb = "擊倒";
	    string final_message = string.Empty;
	    
		// A damage above zero builds a detailed sentence from the kill-blow globals.
		// g_KillBlowEffect values 0 to 9 pick a phrase, and any other value leaves type_word
		// empty. Otherwise a short fixed sentence wraps Content.
		if (Global.g_KillBlowDamage > 0) {
			switch(Global.g_KillBlowEffect) {
				case 0: type_word="的"; break;
				case 1: type_word="利用箭雨"; break;
				case 2: type_word="利用火計"; break;
				case 3: type_word="利用瘟疫"; break;
				case 4: type_word="利用落石"; break;
				case 5: type_word="利用落雷"; break;
				case 6: type_word="利用水計"; break;
				case 7: type_word="利用伏兵"; break;
				case 8: type_word="利用籠絡"; break;
				case 9: type_word="利用破軍"; break;
			}
				
			// An overkill swaps in a stronger rank word and verb.
			if(Global.g_KillBlowOverkill) {
				rank = "超絕";
				verb = "大破";
			}
				
			final_message = "我" + type_word + "攻擊做成" + Global.g_KillBlowDamage.ToString() + "點的" + rank + "傷害，" + verb + "敵將「" + Content + "」。";
		}
		else {
			final_message = "我擊倒了「" + Content + "」。";
		}
	    
		
		
		// The result key is reset to 0 before posting so GetFacebookShareResult does not report an
		// earlier share. Icon and Content are stored even if the post below never happens.
		PlayerPrefs.SetInt("sango_FBShareResult", 0);
		PlayerPrefs.SetString("sango_NewsIcon", icon);
		PlayerPrefs.SetString("sango_NewsFeed", Content);
		 if (facebookPlugin.isLoggedIn())
		{
			// When Content equals "1", a generic message with a fixed icon is posted instead of
			// final_message.
			if(Content.CompareTo("1") == 0)
			{
				facebookPlugin.postMessageOnWallDialog(string.Empty, "images.example/facebook/sangoku/icon.png", "https://www.facebook.com/appcenter/sangopoker", "智將三國", "一起來當智將吧", "與朋友分享獲得更多將勵");
			}
			else
			{
				facebookPlugin.postMessageOnWallDialog(	string.Empty, "images.example/facebook/sangoku/" + icon + ".png", 
				"https://www.facebook.com/appcenter/sangopoker", "智將三國", 
				final_message
				, "與朋友分享獲得更多將勵");
			}
		}
		else
		{
			// When logged out, only a login is started; the caller must request the share again
			// afterwards.
			facebookPlugin.login();	
		}
	}
	
	public static int GetFacebookShareResult ()
	{
		int result = 0;
		// Read-and-clear: a second call returns 0 until something stores a new result.
		result = PlayerPrefs.GetInt ("sango_FBShareResult");
		PlayerPrefs.SetInt ("sango_FBShareResult", 0);
		
		return result;
	}
	
	public static string GetNewsFeed ()
	{
		string NewsFeed = string.Empty;
		
		NewsFeed = PlayerPrefs.GetString("sango_NewsFeed", string.Empty);
		
		return NewsFeed;
	}
	
	// IAP
	
	public static string GetPriceString (uint index)
	{
		string PlayerPrice = string.Empty;
		// Stored price strings take precedence, and the defaults differ by network. Any index
		// other than 1, 2 or 3 returns an empty string.
		if(!is91Network){
		if (index == 1)
			PlayerPrice = PlayerPrefs.GetString ("com.pellarel.sangopoker.price1", "0.99");
		else if (index == 2)
			PlayerPrice = PlayerPrefs.GetString ("com.pellarel.sangopoker.price2", "2.99");
		else if (index == 3)
			PlayerPrice = PlayerPrefs.GetString ("com.pellarel.sangopoker.price3", "4.99");}
		else{
		if (index == 1)
			PlayerPrice = PlayerPrefs.GetString ("com.pellarel.sangopoker.price1", "6");
		else if (index == 2)
			PlayerPrice = PlayerPrefs.GetString ("com.pellarel.sangopoker.price2", "18");
		else if (index == 3)
			PlayerPrice = PlayerPrefs.GetString ("com.pellarel.sangopoker.price3", "30");
		}
		return PlayerPrice;
	}
	
	public static uint GetMoney (uint index)
	{
		uint Money = 0;
		int tmp_size = 0;
		
		if (index == 1)
		{
			// Takes the first space-separated token of the stored name and parses it, so "15000
			// gold" gives 15000. A token that does not parse leaves tmp_size at 0, so Money is 0.
			// Indexes outside 1 to 3 also return 0.
			int.TryParse(PlayerPrefs.GetString("com.pellarel.sangopoker.name1", "4000").Split(new char[]{' '})[0], out tmp_size);			
			Money = System.Convert.ToUInt32(tmp_size);
		}
		else if (index == 2)
		{
			int.TryParse(PlayerPrefs.GetString("com.pellarel.sangopoker.name2", "15000").Split(new char[]{' '})[0], out tmp_size);			
			Money = System.Convert.ToUInt32(tmp_size);
		}
		else if (index == 3)
        {
			int.TryParse(PlayerPrefs.GetString("com.pellarel.sangopoker.name3", "30000").Split(new char[]{' '})[0], out tmp_size);			
			Money = System.Convert.ToUInt32(tmp_size);
		
        }
		
		return Money;
	}
	
	public static void INAppBuy(string BundleID)
	{
		// The bundle ID is lower-cased for storage and for the default checkout call, but passed
		// unchanged to the 91 BuyItem call.
		PlayerPrefs.SetString("sango_InAppBuy", BundleID.ToLower());
		
		if(is91Network)
        {
			if (Network_91Script.isLogin())
			{
				Network_91Script.currentActivity.Call("BuyItem", BundleID);	
			}
			else
			{
				Network_91Script.currentActivity.Call("guestLogIn91");
				// The purchase is not retried here; the flag records that a buy is waiting on
				// login.
				needLoginToBuyItem = true;
			}
		}
		else
			TapjoyPlugin.currentActivity.Call("CheckOutGo", BundleID.ToLower());
		
		// Written before any result arrives, so BuySuccessBundleID returns the last requested
		// item.
		PlayerPrefs.SetString("sango_InAppReturnResultString", BundleID.ToLower());
	}
	
	public static bool IsBuySuccess()
	{
		bool result = false;
		
		// Result code 1 means success and is cleared when read. IsBuyFailed treats 2 and 3 as
		// failure, and IsBuyCanceled treats anything above 3 as a cancel. Each clears the code on
		// a match, so only one of the three reports a given result, and 0 matches none.
		if(PlayerPrefs.GetInt("sango_InAppReturnResult") == 1)
		{
			PlayerPrefs.SetInt("sango_InAppReturnResult", 0);
			result = true;
		}
		
		return result;
	}
	
	// 失敗
	public static bool IsBuyFailed()
	{
		bool result = false;
		
		if(PlayerPrefs.GetInt("sango_InAppReturnResult") == 2 || PlayerPrefs.GetInt("sango_InAppReturnResult") == 3)
		{
			PlayerPrefs.SetInt("sango_InAppReturnResult", 0);
			result = true;
		}
		
		return result;
	}
	
	// 取消
	public static bool IsBuyCanceled()
	{
		bool result = false;
		
		if(PlayerPrefs.GetInt("sango_InAppReturnResult") > 3)
		{
			PlayerPrefs.SetInt("sango_InAppReturnResult", 0);
			result = true;
		}
		
		return result;
	}
	
	public static string BuySuccessBundleID()
	{
		string ItemID = string.Empty;
		
		ItemID = PlayerPrefs.GetString("sango_InAppReturnResultString");
		
		return ItemID;
	}
	
	
}
