// Stand-in for the 91 SDK plug-in (Network_91Script): never logged in. Its Java activity
// (currentActivity) records every call in Engine.JavaCalls, so a "guestLogIn91" login request is
// recorded there and never succeeds.
using UnityEngine;

public static class Network_91Script
{
	public static AndroidJavaObject currentActivity = new AndroidJavaObject("currentActivity");

	public static void init_91Sdk() { }
	public static bool GetIsLogined() { return false; }
	public static bool isLogin() { return false; }
}
