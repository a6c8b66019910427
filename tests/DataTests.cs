using UnityEngine;
using Xunit;

public class DataTests
{
	[Fact]
	public void EveryTableLoadsThroughGlobal()
	{
		Engine.Reset();
		Global.LoadSettings();

		// Character 1's damage row, by SangokuNuts: no hand does nothing, five of a kind the most.
		SangokuCharacter Character = Global.g_SettingsChar[1];
		Assert.Equal(11, Character.Damage.Length);
		Assert.Equal(0u, Character.Damage[(int)SangokuNuts.AIPass]);
		Assert.True(Character.Damage[(int)SangokuNuts.FiveKind] > Character.Damage[(int)SangokuNuts.OnePair]);
		Assert.True(Character.TextureID < Global.g_SettingsCharTexture.Count);

		// Each realm has missions, and every node game a mission names is in the game table.
		for (int Realm = 0; Realm < 3; Realm++)
		{
			Assert.NotEmpty(Global.g_SettingMission[Realm]);
			foreach (SettingMission Mission in Global.g_SettingMission[Realm].Values)
			{
				foreach (uint GameID in Mission.m_GameIDList)
				{
					Assert.True(GameID == 0 || Global.g_SettingGame.ContainsKey(GameID), "game " + GameID);
				}
			}
		}

		Assert.Equal(5, Global.g_SettingConfig["PerfectWinTurn"].IntValue);
		Assert.NotEmpty(Global.g_SettingWeapon);
		Assert.NotEmpty(Global.g_SettingArmor);
		Assert.Equal(16, Global.g_SettingTactic.Count);
		Assert.Equal((int)TutorialIndex.Max, Global.g_SettingTutorial.Count);
	}
}
