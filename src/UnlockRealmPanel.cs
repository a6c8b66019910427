using UnityEngine;

/// <summary>
/// The offer to open a locked realm (Prefabs/UnlockShu, Prefabs/UnlockNgai) for Price money. Short
/// of the price, the coin shop opens instead; the realm stays locked.
/// </summary>
public class UnlockRealmPanel : GamePanelManagerBase
{
	public MapPanel MapPanel;
	public RealmType Realm;
	public uint Price;
	public SpriteText PriceText;

	/// <summary>
	/// Runs on every opening, so each opening starts fresh.
	/// </summary>
	public override void Reset()
	{
		PriceText.Text = Price + "";
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public void OnPressUnlock()
	{
		if (Global.g_PlayerData.m_Money < Price)
		{
			MapPanel.ShowCoin();
			return;
		}
		Global.g_PlayerData.m_Money -= Price;
		if (Realm == RealmType.Shu)
			Global.g_PlayerData.m_UnlockedShu = true;
		else
			Global.g_PlayerData.m_UnlockedNgai = true;
		Global.SavePlayerData();
		SendPanelTransit(PanelTransitions.PM_UpdateMoney);
		if (Realm == RealmType.Shu)
			MapPanel.ShuUnlocked();
		else
			MapPanel.NgaiUnlocked();
		OnPressClose();
	}

	public void OnPressClose()
	{
		myPanel.gameObject.SetActiveRecursively(false);
	}
}
