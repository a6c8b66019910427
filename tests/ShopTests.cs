using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests
{
	// Records what the panels ask of their level.
	class RecordingScene : SceneManager
	{
		public List<PanelTransitions> Sent = new List<PanelTransitions>();
		public override void PanelTransit(PanelTransitions TransitionDetail) { Sent.Add(TransitionDetail); }
	}

	RecordingScene m_Scene;

	// A mission camp (shop open) on a fresh engine, tables and player; the info panel is shown.
	CharacterInfoPanel OpenInfo()
	{
		Engine.PrefsPath = Path.Combine(Path.GetTempPath(), "shoptest-" + Guid.NewGuid() + ".prefs");
		Engine.Reset();
		Global.LoadSettings();
		Global.g_PlayerData = new PlayerData();
		for (int i = 0; i < (int)TutorialIndex.Max; i++) Global.g_PlayerData.TutorialPassed((TutorialIndex)i);
		Global.g_TutorialID = TutorialIndex.Max;
		Global.g_RealmType = RealmType.Ng;
		Global.g_MissionID = 1;
		Global.g_SelectedNodeIndex = 8;
		Global.g_CampExist = true;
		new GameObject("Main Camera", typeof(Camera));
		m_Scene = new GameObject("Scene").AddComponent<RecordingScene>();
		GameObject InfoObject = (GameObject)UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/CharacterInfo"));
		CharacterInfoPanel Info = InfoObject.GetComponent<CharacterInfoPanel>();
		Info.mySceneManager = m_Scene;
		Info.Type = SettingType.SettingMission;
		Info.StartCoroutine(Info.InitPanel());
		Engine.Run(0.2f);
		Info.BringInForward();
		return Info;
	}

	static ShopPanel Shop() { return (ShopPanel)UnityEngine.Object.FindObjectOfType(typeof(ShopPanel)); }

	static bool Tap(ShopPanel Shop, string Path)
	{
		bool Done = UIManager.Tap(Shop.transform.Find(Path).GetComponent<UIButton>());
		Engine.Run(0.5f);
		return Done;
	}

	[Fact]
	public void BuyingATacticPaysEquipsAndSavesIt()
	{
		CharacterInfoPanel Info = OpenInfo();
		Global.g_PlayerData.m_Money = 300;
		Info.TacticButtonPressed();
		ShopPanel Panel = Shop();
		// Row 1 is tactic 1 (220): tapping selects it, Equip offers it, Buy takes it.
		Assert.True(UIManager.Tap(Panel.ShopItemList.GetItem(1).GetComponent<UIButton>()));
		Assert.True(Tap(Panel, "NonArmySet/BottomButtons/Equip"));
		Assert.Equal("220", Panel.BuyCost.Text);
		Assert.True(Tap(Panel, "BuyPanel/Buy"));

		Assert.Equal(80u, Global.g_PlayerData.m_Money);
		Assert.False(Panel.gameObject.active);
		Assert.Equal(Global.g_SettingTactic[1].m_Name, Info.TacticText.Text);
		Global.LoadPlayerData();
		Assert.Equal(1u, Global.g_PlayerData.m_EquippedSkill);
		Assert.Equal(3u, Global.g_PlayerData.m_OwnedTactic);
		Assert.Equal(80u, Global.g_PlayerData.m_Money);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void UpgradesCostMoreEachLevelAndStopAtTheCap()
	{
		CharacterInfoPanel Info = OpenInfo();
		// Weapon 1 (150) at level 1 of 3; the factor is 10% a level.
		Global.g_PlayerData.m_Money = 1000;
		Global.g_PlayerData.m_OwnedWeapon = 3;
		Global.g_PlayerData.m_EquippedWeapon = 1;
		Info.WeaponButtonPressed();
		ShopPanel Panel = Shop();
		Assert.True(Tap(Panel, "NonArmySet/BottomButtons/GoUpgrade"));
		Assert.Equal("150", Panel.UpgradeCost.Text);
		Assert.True(Tap(Panel, "Upgrade/Upgrade"));
		Assert.Equal(850u, Global.g_PlayerData.m_Money);
		Assert.Equal("165", Panel.UpgradeCost.Text);
		Assert.True(Tap(Panel, "Upgrade/Upgrade"));
		Assert.Equal(685u, Global.g_PlayerData.m_Money);
		Assert.Equal(3u, Global.g_PlayerData.m_OwnedWeaponLevel[1]);
		// At the cap the button is gone.
		Assert.False(Tap(Panel, "Upgrade/Upgrade"));
		Assert.Equal(685u, Global.g_PlayerData.m_Money);
		Global.LoadPlayerData();
		Assert.Equal(3u, Global.g_PlayerData.m_OwnedWeaponLevel[1]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RecruitingRaisesMaxHpAndItsCostUpToTheCap()
	{
		CharacterInfoPanel Info = OpenInfo();
		Global.g_PlayerData.m_Money = 1000;
		Info.RecruitButtonPressed();
		ShopPanel Panel = Shop();
		Assert.True(Tap(Panel, "ArmySet/Recruit"));
		Assert.Equal(900u, Global.g_PlayerData.m_Money);
		Assert.Equal(120u, Global.g_PlayerData.m_HPMax);
		Assert.Equal(120u, Global.g_PlayerData.m_HP);
		Assert.Equal("150", Panel.Cost.Text);
		Assert.Equal("120/120", Info.HpText.Text);

		Global.g_PlayerData.m_HPMax = 280;
		Assert.True(Tap(Panel, "ArmySet/Recruit"));
		Assert.Equal(750u, Global.g_PlayerData.m_Money);
		Assert.Equal(300u, Global.g_PlayerData.m_HPMax);
		Assert.False(Tap(Panel, "ArmySet/Recruit"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TooLittleMoneyPromptsAndLeadsToTheCoinShop()
	{
		CharacterInfoPanel Info = OpenInfo();
		Global.g_PlayerData.m_Money = 50;
		Info.RecruitButtonPressed();
		ShopPanel Panel = Shop();
		Assert.True(Tap(Panel, "ArmySet/Recruit"));
		Assert.Equal(50u, Global.g_PlayerData.m_Money);
		Assert.Equal(100u, Global.g_PlayerData.m_HPMax);
		Assert.True(Panel.SystemPanel.active);

		Assert.True(Tap(Panel, "SystemPanel/SystemCoin"));
		Assert.False(Panel.SystemPanel.active);
		Assert.Contains(PanelTransitions.PM_ShowCoin, m_Scene.Sent);

		// Reopening the shop starts without the prompt.
		Info.TacticButtonPressed();
		Assert.False(Panel.SystemPanel.active);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CoinPackStartsAPurchaseAndCreditsOnlyAReportedSuccess()
	{
		OpenInfo();
		GameObject CoinObject = (GameObject)UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/BuyCoin"));
		BuyCoinPanel Coin = CoinObject.GetComponent<BuyCoinPanel>();
		Coin.mySceneManager = m_Scene;
		Coin.BringInForward();
		Assert.Equal("4000", Coin.CoinText[0].Text);
		Assert.True(UIManager.Tap(Coin.transform.Find("Buy1").GetComponent<UIButton>()));
		Engine.Run(2f);
		Assert.Contains(Engine.JavaCalls, Call => Call.Contains("CheckOutGo"));
		Assert.Equal(200u, Global.g_PlayerData.m_Money);

		JavaVM.ReportBillingResult(1);
		Engine.Run(0.2f);
		Assert.Equal(4200u, Global.g_PlayerData.m_Money);
		Assert.Contains(PanelTransitions.PM_UpdateMoney, m_Scene.Sent);
		Assert.Empty(Engine.Errors);
	}
}
