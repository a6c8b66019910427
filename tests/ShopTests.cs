/*
 * Drives the camp's shop panels through scripted taps, then checks the player's money, stats and
 * save after each purchase. OpenCamp starts a play session, taps from the title through mission
 * 1's story to the camp, and then overwrites the balance. Shop finds the panel those taps opened.
 * Each test reads results from Global.g_PlayerData and the shown texts, reloads the save where
 * persistence matters, and ends the session in a finally block so a failed assertion leaves no
 * session running.
 */
using UnityEngine;
using Xunit;

// The camp's shop in the mission level (level 2), reached as a player reaches it.
public class ShopTests
{
	// Ng mission 1 from the map's flag, its story skipped; the camp node opens the info panel
	// (its two tutorials closed), and the player holds Money.
	static CharacterInfoPanel OpenCamp(uint Money)
	{
		Play.Start();
		Play.Commands("tap Start", "tap ButtonNg", "tap Flag", "tap ButtonStart", "tap Skip", "tap Close", "tap Camp", "tap Close", "tap Close");
		// Set only after the taps, so each test starts from exactly Money whatever the navigation
		// did to the balance.
		Global.g_PlayerData.m_Money = Money;
		return (CharacterInfoPanel)UnityEngine.Object.FindObjectOfType(typeof(CharacterInfoPanel));
	}

	static ShopPanel Shop() { return (ShopPanel)UnityEngine.Object.FindObjectOfType(typeof(ShopPanel)); }

	[Fact]
	public void BuyingATacticPaysEquipsAndSavesIt()
	{
		try
		{
			CharacterInfoPanel Info = OpenCamp(300);
			// Row 1 is tactic 1 (220): tapping selects it, Equip offers it, Buy takes it.
			Play.Commands("tap TacticShop", "tap ShopItem(Clone)#2", "tap Equip");
			ShopPanel Panel = Shop();
			Assert.Equal("220", Panel.BuyCost.Text);
			Play.Commands("tap BuyPanel/Buy");

			// 300 minus the 220 price leaves 80, the shop panel closes, and the info panel names
			// the bought tactic.
			Assert.Equal(80u, Global.g_PlayerData.m_Money);
			Assert.False(Panel.gameObject.active);
			Assert.Equal(Global.g_SettingTactic[1].m_Name, Info.TacticText.Text);
			// Reading the save back shows the purchase and the equip were stored, not just held in
			// memory.
			Global.LoadPlayerData();
			Assert.Equal(1u, Global.g_PlayerData.m_EquippedSkill);
			Assert.Equal(3u, Global.g_PlayerData.m_OwnedTactic);
			Assert.Equal(80u, Global.g_PlayerData.m_Money);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	[Fact]
	public void UpgradesCostMoreEachLevelAndStopAtTheCap()
	{
		try
		{
			OpenCamp(1000);
			// Weapon 1 (150) at level 1 of 3; the factor is 10% a level.
			Global.g_PlayerData.m_OwnedWeapon = 3;
			Global.g_PlayerData.m_EquippedWeapon = 1;
			Play.Commands("tap WeaponShop", "tap GoUpgrade");
			ShopPanel Panel = Shop();
			Assert.Equal("150", Panel.UpgradeCost.Text);
			Play.Commands("tap Upgrade/Upgrade");
			Assert.Equal(850u, Global.g_PlayerData.m_Money);
			// 150 plus 10% gives 165 for the next level, and 850 minus 165 then leaves 685.
			Assert.Equal("165", Panel.UpgradeCost.Text);
			Play.Commands("tap Upgrade/Upgrade");
			Assert.Equal(685u, Global.g_PlayerData.m_Money);
			Assert.Equal(3u, Global.g_PlayerData.m_OwnedWeaponLevel[1]);
			// At the cap the button is gone.
			Assert.False(Panel.transform.Find("Upgrade/Upgrade").gameObject.active);
			// A tap on the hidden button must change nothing, so the balance stays at 685.
			Play.Commands("tap Upgrade/Upgrade");
			Assert.Equal(685u, Global.g_PlayerData.m_Money);
			Global.LoadPlayerData();
			Assert.Equal(3u, Global.g_PlayerData.m_OwnedWeaponLevel[1]);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	[Fact]
	public void RecruitingRaisesMaxHpAndItsCostUpToTheCap()
	{
		try
		{
			CharacterInfoPanel Info = OpenCamp(1000);
			Play.Commands("tap RecruitShop", "tap Recruit");
			ShopPanel Panel = Shop();
			// The first recruit costs 100: 1000 leaves 900, max HP rises from 100 to 120 with
			// current HP following, and the next recruit shows 150.
			Assert.Equal(900u, Global.g_PlayerData.m_Money);
			Assert.Equal(120u, Global.g_PlayerData.m_HPMax);
			Assert.Equal(120u, Global.g_PlayerData.m_HP);
			Assert.Equal("150", Panel.Cost.Text);
			Assert.Equal("120/120", Info.HpText.Text);

			// Jumping max HP to 280 lets one 150 recruit reach 300, where the recruit button
			// hides.
			Global.g_PlayerData.m_HPMax = 280;
			Play.Commands("tap Recruit");
			Assert.Equal(750u, Global.g_PlayerData.m_Money);
			Assert.Equal(300u, Global.g_PlayerData.m_HPMax);
			Assert.False(Panel.transform.Find("ArmySet/Recruit").gameObject.active);
			Play.Commands("tap Recruit");
			Assert.Equal(750u, Global.g_PlayerData.m_Money);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	[Fact]
	public void TooLittleMoneyPromptsAndLeadsToTheCoinShop()
	{
		try
		{
			OpenCamp(50);
			Play.Commands("tap RecruitShop", "tap Recruit");
			ShopPanel Panel = Shop();
			// 50 is below the 100 recruit price, so nothing is spent, max HP stays 100 and the
			// prompt shows.
			Assert.Equal(50u, Global.g_PlayerData.m_Money);
			Assert.Equal(100u, Global.g_PlayerData.m_HPMax);
			Assert.True(Panel.SystemPanel.active);

			Play.Commands("tap SystemCoin");
			Assert.False(Panel.SystemPanel.active);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(BuyCoinPanel)));

			// Reopening the shop starts without the prompt.
			Play.Commands("tap CoinClose", "tap TacticShop");
			Assert.True(Panel.gameObject.active);
			Assert.False(Panel.SystemPanel.active);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	[Fact]
	public void CoinPackStartsAPurchaseAndCreditsOnlyAReportedSuccess()
	{
		try
		{
			OpenCamp(200);
			Play.Commands("tap InfoCoin");
			BuyCoinPanel Coin = (BuyCoinPanel)UnityEngine.Object.FindObjectOfType(typeof(BuyCoinPanel));
			Assert.Equal("4000", Coin.CoinText[0].Text);
			// The wait lets the purchase start, but the balance must not change until a billing
			// result is reported.
			Play.Commands("tap Buy1", "wait 1.5");
			Assert.Contains(Engine.JavaCalls, Call => Call.Contains("CheckOutGo"));
			Assert.Equal(200u, Global.g_PlayerData.m_Money);

			// A reported success adds the pack's 4000 to the 200, giving 4200.
			JavaVM.ReportBillingResult(1);
			Engine.Run(0.2f);
			Assert.Equal(4200u, Global.g_PlayerData.m_Money);
			// The level refreshes the shown balances
			Assert.Equal("4200", Coin.MoneyText.Text);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}
}
