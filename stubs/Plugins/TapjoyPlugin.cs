// Stand-in for the Tapjoy Android plug-in (TapjoyPlugin): display ads and offers are accepted and
// nothing is shown; GetDisplayAd answers "DisplayAdLoaded" at once, as when an ad has loaded.
// Points: a test reports a balance with ReportTapPoints(n), which delivers "TapPointsLoaded" to
// the callback object (SetCallbackHandler's name, "TapJoyBase") as the plug-in does;
// GetTapPoints() answers the same way with the balance held; SpendTapPoints lowers it and answers
// "TapPointsSpent". currentActivity is the Java activity that takes billing calls (recorded in
// Engine.JavaCalls; see JavaVM.ReportBillingResult for an answer).
using System.Collections.Generic;
using UnityEngine;

public static class TapjoyPlugin
{
	public static AndroidJavaObject currentActivity = new AndroidJavaObject("currentActivity");
	public static readonly List<string> Requests = new List<string>();   // every call, by name
	static string s_Handler = "";
	static int s_Points;

	public static void ReportTapPoints(int points)
	{
		s_Points = points;
		Callback("TapPointsLoaded", points.ToString());
	}

	static void Callback(string method, string message)
	{
		GameObject handler = s_Handler.Length == 0 ? null : GameObject.Find(s_Handler);
		if (handler != null) handler.SendMessage(method, message);
	}

	public static void SetCallbackHandler(string handlerName) { s_Handler = handlerName; Requests.Add("SetCallbackHandler"); }
	public static void RequestTapjoyConnect(string appID, string secretKey) { Requests.Add("RequestTapjoyConnect"); }
	public static void GetTapPoints() { Requests.Add("GetTapPoints"); Callback("TapPointsLoaded", s_Points.ToString()); }
	public static int QueryTapPoints() { return s_Points; }
	public static void SpendTapPoints(int points)
	{
		Requests.Add("SpendTapPoints");
		s_Points -= points;
		Callback("TapPointsSpent", s_Points.ToString());
	}
	public static void ShowOffers() { Requests.Add("ShowOffers"); }
	public static void GetDisplayAd() { Requests.Add("GetDisplayAd"); Callback("DisplayAdLoaded", ""); }
	public static void ShowDisplayAd() { Requests.Add("ShowDisplayAd"); }
	public static void HideDisplayAd() { Requests.Add("HideDisplayAd"); }
	public static void MoveDisplayAd(int x, int y) { Requests.Add("MoveDisplayAd"); }
	public static void RefreshDisplayAd(bool enable) { Requests.Add("RefreshDisplayAd"); }
	public static void ShowFeaturedAppFullScreenAd() { Requests.Add("ShowFeaturedAppFullScreenAd"); }
}
