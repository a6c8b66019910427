/*
 * Links the Tapjoy plugin to the game on Android. Awake connects, requests a display ad and names
 * this object as the callback handler. TapPointsLoaded stores the queried point balance. Once the
 * current scene's panel is ready, Update adds the points to the player's money, spends them
 * through the plugin, saves, refreshes the money display and clears the count.
 */
using UnityEngine;

public class TapJoyBase : MonoBehaviour 
{
	static public bool hideBanner = true;

	int TapPoints;

	GameBase m_GameBase;

	void Awake(){
		// Needs an object named GameManager carrying GameBase; otherwise Find returns null and
		// this line throws.
		m_GameBase = GameObject.Find ("GameManager").GetComponent<GameBase>();

		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJNI.AttachCurrentThread();
			TapjoyPlugin.SetCallbackHandler("TapJoyBase");
			TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY");
			TapjoyPlugin.GetDisplayAd();
			TapjoyPlugin.MoveDisplayAd(Screen.width/6,1000);
			//показать в методе DisplayAdLoaded
		}
	}
	
	void Start () 
    {        
	}
	
	void Update () 
    {
        if (m_GameBase.m_CurrentSceneManager != null && m_GameBase.m_CurrentSceneManager.m_PanelReady)
        {
            if (Application.platform == RuntimePlatform.Android && TapPoints > 0)
            {
                Global.g_PlayerData.m_Money += System.Convert.ToUInt32(TapPoints);
                TapjoyPlugin.SpendTapPoints(TapPoints);
                Global.SavePlayerData();
                m_GameBase.m_CurrentSceneManager.PanelTransit(PanelTransitions.PM_UpdateMoney);
                // Clearing the count stops the same balance from being credited again on the next
                // frame.
                TapPoints = 0;
            }
        }
	}
	
	public void TapPointsLoaded (string message) 
	{
		TapPoints = TapjoyPlugin.QueryTapPoints();
	}
	
	public void TapPointsLoadedError (string message) 
	{	
	}
	
	public void TapPointsSpent (string message) 
	{
	}
	
	public void TapPointsSpendError (string message) 
	{
	}
	
	public void TapPointsAwarded (string message) 
	{
	}
	
	public void TapPointsAwardError (string message) 
	{
	}
	
	public void CurrencyEarned (string message) 
	{
	}
	
	public void FeaturedAppLoaded (string message) 
	{ 
		TapjoyPlugin.ShowFeaturedAppFullScreenAd();
	}
	
	public void FeaturedAppError (string message) 
	{
	}
	
	public void DisplayAdLoaded (string message) 
	{
		// hideBanner starts true, so the loaded banner stays hidden unless it is set false.
		if (!hideBanner)
			TapjoyPlugin.ShowDisplayAd();
	}
	
	public void DisplayAdError (string message) 
	{
	}
	
	public void VideoReady (string message) 
	{
	}
	
	public void VideoError (string message) 
	{
	}
	
	public void VideoComplete (string message) 
	{
	}
	
	public void VirtualGoodsDownloadListener (string message) 
	{
	}
}
