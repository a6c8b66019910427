using UnityEngine;

/// <summary>
/// The coin shop (Prefabs/BuyCoin), opened by PM_ShowCoin over any level. Each of the three packs
/// shows the store's price and coin count (MobileBridge, pack 1-3) and starts a store purchase;
/// while the panel shows, the store's answer is polled, and only a success credits the pack that
/// the store reports as bought.
/// </summary>
public class BuyCoinPanel : GamePanelManagerBase
{
	public SpriteText		MoneyText;
	public SpriteText[]		PriceText;
	public SpriteText[]		CoinText;
	// Store ids of packs 1-3.
	public string[]			BundleIDs;
	// Shown from a purchase start until the store answers.
	public GameObject		WaitingObject;
	
	void Awake()
	{
		UIButton[] Buttons = myPanel.gameObject.GetComponentsInChildren<UIButton>();
		foreach(UIButton Button in Buttons)
		{
			Button.soundOnClick = Global.g_SoundButtonGeneral;
		}
	}
	
	void Update()
	{
		if(MobileBridge.IsBuySuccess())
		{
			// The store answers with the id it was asked for, lowered.
			string BoughtID = MobileBridge.BuySuccessBundleID();
			for(int i = 0; i < BundleIDs.Length; ++i)
			{
				if(BundleIDs[i].ToLower() == BoughtID)
				{
					Global.g_PlayerData.m_Money += MobileBridge.GetMoney((uint)(i+1));
					Global.SavePlayerData();
					mySceneManager.PanelTransit(PanelTransitions.PM_UpdateMoney);
				}
			}
			WaitingObject.active	= false;
		}
		else if(MobileBridge.IsBuyFailed() || MobileBridge.IsBuyCanceled())
		{
			WaitingObject.active	= false;
		}
	}
	
	public override void BringInForward()
	{
		UpdateMoney();
		for(int i = 0; i < PriceText.Length; ++i)
		{
			PriceText[i].Text	= MobileBridge.GetPriceString((uint)(i+1));
			CoinText[i].Text	= MobileBridge.GetMoney((uint)(i+1)) + string.Empty;
		}
		WaitingObject.active	= false;
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	
	public void UpdateMoney()
	{
		MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
	}
	
	public void Buy1Pressed()
	{
		Buy(0);
	}
	
	public void Buy2Pressed()
	{
		Buy(1);
	}
	
	public void Buy3Pressed()
	{
		Buy(2);
	}
	
	void Buy(int Pack)
	{
		WaitingObject.active	= true;
		MobileBridge.INAppBuy(BundleIDs[Pack]);
	}
	
	public void CloseButtonPressed()
	{
		myPanel.gameObject.SetActiveRecursively(false);
	}
}
