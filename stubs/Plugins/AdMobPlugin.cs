// Stand-in for the AdMob Android plug-in (AdMobPlugin): calls are accepted, no ad is shown.
public static class AdMobPlugin
{
	public static void init() { }
	public static void ShowAdMobBanner() { }
	public static void HideAdMobBanner() { }
}
