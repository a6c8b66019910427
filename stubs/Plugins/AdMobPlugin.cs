// Stand-in for the AdMob Android plug-in (AdMobPlugin): calls are accepted and counted, no ad is
// shown.
public static class AdMobPlugin
{
	public static int Calls;

	public static void init() { Calls++; }
	public static void ShowAdMobBanner() { Calls++; }
	public static void HideAdMobBanner() { Calls++; }
}
