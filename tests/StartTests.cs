/*
 * Boots the game the way a player does and checks the title, the realm map and the unlocks that
 * depend on the save. The first test builds levels from level 0 against a throwaway prefs file and
 * counts the mission flags shown. The others run scripted tap sequences through Play and read the
 * screen summary from Play.Screen. Host.Start restarts from the saved prefs, which is how the
 * unlock test shows its changes persist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The start: level 0's GameBase boots to the map level, the title gives way to the realm map, and
// the save decides which mission flags a realm opens.
public class StartTests
{


	[Fact]
	public void BootShowsTheTitleThenTheRealmMapWithItsFlags()
	{
		// A new temp file means an empty save, so the defaults of 200 money and 100/100 HP are
		// what appear.
		Engine.PrefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		try
		{
			Engine.Reset();
			Engine.LevelBuilder = Host.BuildLevel;
			Engine.LoadLevel(0);
			MapManager Map = null;
			// The lambda stores the found MapManager in Map for the rest of the test, allowing up
			// to 5 seconds for its panel to be ready.
			Assert.True(Frames.RunUntil(() => (Map = UnityEngine.Object.FindObjectOfType(typeof(MapManager)) as MapManager) != null && Map.m_PanelReady, 5));
			TitlePanel Title = UnityEngine.Object.FindObjectOfType(typeof(TitlePanel)) as TitlePanel;
			MapPanel Panel = UnityEngine.Object.FindObjectOfType(typeof(MapPanel)) as MapPanel;
			Assert.True(UIManager.Tap(Title.transform.Find("Start").GetComponent<UIButton>()));
			Engine.Run(0.5f);
			Assert.False(Title.gameObject.active);
			Assert.Equal("200", Panel.m_MoneyText.Text);
			Assert.Equal("100/100", Panel.m_HPText.Text);

			Assert.True(UIManager.Tap(Panel.m_ButtonNg));
			Engine.Run(2.0f);
			List<uint> Shown = new List<uint>();
			// A flag counts only when its root and its flag object are both active, and a fresh
			// save opens mission 1 alone.
			foreach (GameObject Root in Engine.Roots)
			{
				MapFlag Flag = Root.GetComponent<MapFlag>();
				if (Flag != null && Root.active && Flag.Flag.gameObject.active)
				{
					Shown.Add(Flag.GetMissionID());
				}
			}
			Assert.Equal(new List<uint> { 1 }, Shown);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			// Clearing the static hooks keeps later tests from inheriting this test's prefs file
			// and level builder.
			File.Delete(Engine.PrefsPath);
			Engine.PrefsPath = null;
			Engine.LevelBuilder = null;
		}
	}

	[Fact]
	public void UnlockingARealmTakesThePriceOrOffersCoins()
	{
		Play.Start();
		try
		{
			// 200 money is short of Shu's 1000: the coin shop opens and Shu stays locked.
			Play.Commands("tap Start", "tap ButtonShu", "tap Unlock");
			Assert.Contains("CoinClose", Play.Screen());
			Assert.False(Global.g_PlayerData.m_UnlockedShu);

			// Saving and then restarting makes the new balance come from the save rather than from
			// memory.
			Global.g_PlayerData.m_Money = 1500;
			Global.SavePlayerData();
			Host.Start(Engine.PrefsPath);
			Play.Commands("tap Start", "tap ButtonShu", "tap Unlock");
			string Shown = Play.Screen();
			// 1500 minus Shu's 1000 leaves 500, and the second restart shows both the balance and
			// the unlock were saved while Ngai stays locked.
			Assert.Contains("MoneyText=500", Shown);
			Assert.DoesNotContain("ButtonLockShu", Shown);
			Host.Start(Engine.PrefsPath);
			Play.Commands("tap Start");
			Shown = Play.Screen();
			Assert.Contains("MoneyText=500", Shown);
			Assert.DoesNotContain("ButtonLockShu", Shown);
			Assert.Contains("ButtonLockNgai", Shown);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	[Fact]
	public void TheOptionsLeadFromABattleToItsMissionOrTheMapAndFromTheMapToTheTitle()
	{
		Play.Start();
		try
		{
			// All bits are set, so no tutorial panel interrupts the taps that follow.
			Global.g_PlayerData.m_TutorialPassed = ~0ul;
			Play.Commands("tap Start", "tap ButtonNg", "tap Flag", "tap ButtonStart", "tap Skip", "tap Node1", "tap Node1", "wait 5");
			Play.Commands("tap Setting", "tap ToMission", "wait 5");
			// The mission starts again from the camp, input free.
			string Shown = Play.Screen();
			Assert.StartsWith("level 2\n", Shown);
			Assert.Contains(" Camp,", Shown);

			Play.Commands("tap Node1", "tap Node1", "wait 5", "tap Setting", "tap ToMap", "wait 5");
			Shown = Play.Screen();
			Assert.StartsWith("level 1\n", Shown);
			Assert.Contains("buttons: ButtonOption, ButtonStatus, ButtonCoin, Flag(mission 1)", Shown);
			Assert.False(Global.g_LoadScene);

			Play.Commands("tap ButtonOption", "tap ToTitle", "wait 5");
			Assert.Contains("ButtonCoin, Start\n", Play.Screen());
			Play.Commands("tap Start");
			Assert.StartsWith("level 1\ntexts: HPText=100/100, MoneyText=200\nbuttons: ButtonNg, ButtonShu, ButtonNgai,", Play.Screen());
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}
}
