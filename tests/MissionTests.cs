using System;
using UnityEngine;
using Xunit;

// The mission level on the engine stand-in. Ng mission 1: node 0 the camp (game 0), node 4 a chest
// (game 61: 300 money), nodes 1-3 and 5-6 soldiers, node 7 the boss; every road is open (bottom
// row 0-1-2-3, top row 4-5-6-7, columns 0-4, 1-5, 2-6, 3-7).
public class MissionTests
{
	static MissionPanel Enter(uint ChestGame)
	{
		Engine.Reset();
		Engine.LevelBuilder = null;
		Global.LoadSettings();
		Global.g_PlayerData = new PlayerData();
		Global.g_PlayerData.m_GameIDList[4] = ChestGame;
		Global.g_RealmType = RealmType.Ng;
		Global.g_MissionID = 1;
		Global.g_WholeGameState = Global.WholeGameState.MapToMission;
		Global.g_LoadScene = null;
		Global.g_TutorialID = TutorialIndex.Max;
		new GameObject("UIManager", typeof(UIManager));
		MissionManager Manager = new GameObject("MissionManager", typeof(MissionManager)).GetComponent<MissionManager>();
		Assert.True(Frames.RunUntil(() => Manager.m_PanelReady && !UIManager.instance.blockInput, 5));
		Assert.Empty(Engine.Errors);
		return UnityEngine.Object.FindObjectOfType(typeof(MissionPanel)) as MissionPanel;
	}



	static GameObject Part(MissionPanel Panel, string Path)
	{
		return Panel.transform.Find(Path).gameObject;
	}

	static void TapNode(MissionPanel Panel, int Node)
	{
		Assert.True(UIManager.Tap(Part(Panel, "Dummy" + Node + "/Node" + Node).GetComponent<UIButton>()));
	}

	// Selects the chest node, walks there on the second press and returns the treasure panel's text.
	static string TakeChest(MissionPanel Panel)
	{
		TapNode(Panel, 4);
		TapNode(Panel, 4);
		Assert.True(Frames.RunUntil(() => Part(Panel, "TreasurePanel").active && !UIManager.instance.blockInput, 10));
		Assert.Empty(Engine.Errors);
		return Part(Panel, "TreasurePanel/ItemName").GetComponent<SpriteText>().Text;
	}

	[Fact]
	public void EnterMissionSelectNodesAndTakeTheChest()
	{
		MissionPanel Panel = Enter(0);
		Assert.Equal("100/100", Part(Panel, "HPText").GetComponent<SpriteText>().Text);
		Assert.Equal("200", Part(Panel, "MoneyText").GetComponent<SpriteText>().Text);
		Assert.Equal("2", Part(Panel, "ReinforceText").GetComponent<SpriteText>().Text);
		Assert.Equal(TutorialIndex.Select, Global.g_TutorialID);
		Assert.True(Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Select));
		Assert.False(Part(Panel, "Dummy0/Node0").active);
		Assert.True(Part(Panel, "Dummy4/Enemy4").active);
		Assert.True(Part(Panel, "Camp").active);
		Assert.False(Part(Panel, "Status").active);

		// Node 2 touches no finished node: ringed, marked as no way there, and a second press stays.
		TapNode(Panel, 2);
		Assert.True(Part(Panel, "Dummy2/Ring2").active);
		Assert.True(Part(Panel, "NoFightMark").active);
		TapNode(Panel, 2);
		Engine.Run(1);
		Assert.Equal(0u, Global.g_NodeIndex);

		Assert.Equal("300兵粮", TakeChest(Panel));
		Assert.False(Part(Panel, "Dummy2/Ring2").active);
		Assert.Equal(500u, Global.g_PlayerData.m_Money);
		Assert.Equal(4u, Global.g_NodeIndex);
		Assert.True(Global.g_PlayerData.IsNodeFinished(4));
		Assert.True(Global.g_PlayerData.IsGameFinished(61));
		Assert.False(Part(Panel, "Dummy4/Enemy4").active);
		Assert.False(Part(Panel, "Camp").active);
		Assert.True(Part(Panel, "Status").active);
		UIManager.Tap(Part(Panel, "TreasurePanel/TreasureOK").GetComponent<UIButton>());
		Assert.False(Part(Panel, "TreasurePanel").active);
	}

	[Fact]
	public void ChestRewardIdGivesMoneyWeaponArmorOrTactic()
	{
		// 1000 + weapon, 2000 + armor, 3000 + tactic, 100000 + money.
		Assert.Equal("長槍", TakeChest(Enter(71)));
		Assert.Equal(1u | 1u << 2, Global.g_PlayerData.m_OwnedWeapon);
		Assert.Equal(200u, Global.g_PlayerData.m_Money);
		Assert.Equal("皮甲", TakeChest(Enter(65)));
		Assert.Equal(1u | 1u << 1, Global.g_PlayerData.m_OwnedArmor);
		Assert.Equal(1u, Global.g_PlayerData.m_OwnedWeapon);
		Assert.Equal("治療", TakeChest(Enter(67)));
		Assert.Equal(1u | 1u << 1, Global.g_PlayerData.m_OwnedTactic);
	}

	[Fact]
	public void ReinforceRefillsHpAndItsBar()
	{
		MissionPanel Panel = Enter(0);
		// Full HP draws the bar at its full size: 100 x 10, over 200 x 20 pixels of its texture.
		Global.g_PlayerData.m_HP = 40;
		Assert.True(UIManager.Tap(Panel.m_HealButton));
		Assert.True(Frames.RunUntil(() => !UIManager.instance.blockInput, 5));
		Assert.Equal("100/100", Part(Panel, "HPText").GetComponent<SpriteText>().Text);
		Assert.Equal("1", Part(Panel, "ReinforceText").GetComponent<SpriteText>().Text);
		Assert.Equal(100f, Panel.m_HPBar.width);
		Assert.Equal(200f, Panel.m_HPBar.pixelDimensions.x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PathCrossesOnlyFinishedNodesToTheFight()
	{
		MissionPanel Panel = Enter(0);
		PlayerData Player = Global.g_PlayerData;
		Assert.True(Panel.PathFinding(0, 4));
		Assert.True(Panel.PathFinding(0, 1));
		Assert.False(Panel.PathFinding(0, 5));
		Assert.False(Panel.PathFinding(0, 7));

		// With 4 and 5 passed, 6 is reached over 4 and 5 (not over the unfinished 1), and the
		// second press walks there one road at a time.
		Player.NodeFinished(4);
		Player.NodeFinished(5);
		Assert.True(Panel.PathFinding(0, 6));
		Assert.False(Panel.PathFinding(0, 7));
		TapNode(Panel, 6);
		Assert.True(Part(Panel, "EnemyMark").active);
		Global.g_SoundClick4 = Part(Panel, "SoundHeal").GetComponent<AudioSource>();
		TapNode(Panel, 6);
		Assert.True(Frames.RunUntil(() => Global.g_WholeGameState == Global.WholeGameState.MissionToBattle, 5));
		Assert.Equal(6u, Global.g_NodeIndex);
		Assert.Equal(6u, Global.g_GameID);
		Assert.True(Frames.RunUntil(() => Application.loadedLevel == 3, 5));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheTitleResumesASavedMissionWhereItWasLeft()
	{
		Play.Start();
		try
		{
			// Ng mission 1 left on the chest node 4 with a roaming enemy (saved as 300: game 18) on 5.
			Play.RestartOnNgMission1(new uint[] { 0, 2, 3, 4, 61, 300, 6, 62 }, 0x11, 4);
			// No camp in a mission under way; from node 4 the roaming enemy next to it is fought.
			Play.Commands("tap Start");
			Assert.StartsWith("level 2\ntexts: HPText=100/100, MoneyText=200, ReinforceText=0\nbuttons: Node1, Node2, Node3, Node4, Node5, Node6, Node7, Status,", Play.Screen());
			Play.Commands("tap Node5", "tap Node5", "wait 5");
			Assert.Equal(3, Application.loadedLevel);
			Assert.Equal(18u, Global.g_GameID);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}
}
