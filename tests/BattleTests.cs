using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BattleTests
{
	const BindingFlags Field = BindingFlags.Instance | BindingFlags.NonPublic;

	static void LoadTables()
	{
		Engine.Reset();
		Global.LoadSettings();
		Global.g_PlayerData = new PlayerData();
		Global.g_GameState = GameState.StartUp;
	}

	static T Get<T>(MainGameController Controller, string Name)
	{
		return (T)typeof(MainGameController).GetField(Name, Field).GetValue(Controller);
	}

	static void RunUntil(Func<bool> Done, float Seconds)
	{
		Assert.True(Frames.RunUntil(Done, Seconds), Global.g_GameState + " " + string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void PlayerTurnHitsWithEveryComboThenTheEnemyPlays()
	{
		LoadTables();
		// Mission 1 of Shu, game 2: a soldier with 60 HP, no armor and no tactic; the player holds
		// weapon 0 (pair 2, three of a kind 6) and has seen every tutorial.
		Global.g_RealmType = RealmType.Shu;
		Global.g_MissionID = 1;
		Global.g_GameID = 2;
		Global.g_NodeIndex = 1;
		Global.g_TutorialID = TutorialIndex.Max;
		for (int i = 0; i < (int)TutorialIndex.Max; i++)
		{
			Global.g_PlayerData.TutorialPassed((TutorialIndex)i);
		}
		new GameObject("UIManager", typeof(UIManager));
		new GameObject("BattleManager", typeof(BattleManager));

		RunUntil(() => Global.g_GameState == GameState.PlayerActionPhase, 20);
		MainGameController Controller = Global.g_MainGameController;
		byte[][] Board = Get<byte[][]>(Controller, "m_PlayCardPanel");
		byte[][] Hand = Get<byte[][]>(Controller, "m_HandCard");
		GameObject[][] HandCards = Get<GameObject[][]>(Controller, "m_HandCardPool");
		Assert.Equal(4, Array.FindAll(Hand[0], Card => Card != 99).Length);
		Assert.Equal(2, Array.FindAll(Hand[1], Card => Card != 99).Length);
		Assert.Equal(9, CountCards(Board));

		// Row 2 holds 3D 7D 9C and column 0 waits for (2,0) with 5D 5S . 8H 8C: 5H on (2,0) and 3C
		// on (2,4) make a pair of threes on the row and a full house on the column.
		Board[2][1] = 0; Board[2][2] = 4; Board[2][3] = 13 + 6;
		Board[0][0] = 2; Board[1][0] = 39 + 2; Board[3][0] = 26 + 5; Board[4][0] = 13 + 5;
		Hand[0][0] = 26 + 2; Hand[0][1] = 13 + 0;
		uint EnemyHp = Controller.m_EnemyCharacter.Hp;

		// The first card goes on an end whose other end is free; the second only on that other end
		DropTarget[] Targets = Controller.m_DropTargets;
		UIButton First = HandCards[0][0].GetComponent<UIButton>();
		UIButton Second = HandCards[0][1].GetComponent<UIButton>();
		Targets[11].HandleDrop(First);
		Assert.False(First.DropHandled);
		Targets[10].HandleDrop(First);
		Assert.True(First.DropHandled);
		Targets[4].HandleDrop(Second);
		Assert.False(Second.DropHandled);
		Targets[14].HandleDrop(Second);
		Assert.True(Second.DropHandled);
		Assert.Equal(26 + 2, Board[2][0]);
		Assert.Equal(99, Hand[0][0]);

		// Two hits, each raised by the two-combo ratio (20%): pair 2 -> 2, full house 12 -> 14
		RunUntil(() => Controller.m_EnemyCharacter.Hp != EnemyHp, 10);
		Assert.Equal(EnemyHp - 16, Controller.m_EnemyCharacter.Hp);

		// The enemy draws two, places two cards or passes, and the player's next turn comes
		RunUntil(() => Global.g_GameState == GameState.EnemyActionPhase, 20);
		Assert.Equal(4, Array.FindAll(Hand[1], Card => Card != 99).Length);
		RunUntil(() => Global.g_GameState == GameState.PlayerActionPhase, 30);
		Assert.Equal(3, Global.g_BattleStatus.CompleteTurn);
		Assert.Empty(Engine.Errors);
	}

	static int CountCards(byte[][] Board)
	{
		int Count = 0;
		foreach (byte[] Row in Board)
		{
			Count += Array.FindAll(Row, Card => Card != 99).Length;
		}
		return Count;
	}


	// From a new save to the battle on Ng mission 1's node 1 (a soldier, game 2: 100 points), past
	// the seven battle tutorial pages.
	static void EnterBattle()
	{
		Play.Commands("tap Start", "tap ButtonNg", "tap Flag", "tap ButtonStart", "tap Skip", "tap Close", "tap Node1", "tap Close", "tap Node1", "wait 5");
		Play.Commands("tap Close", "tap Close", "tap Close", "tap Close", "tap Close", "tap Close", "tap Close");
	}

	// Row 1 becomes 3D 7C JH between its free ends and the side's first two cards 3C and KS, so
	// that side's two cards on the row's ends make a pair of threes.
	static void DealAPair(int Side)
	{
		MainGameController Controller = Global.g_MainGameController;
		byte[][] Board = Get<byte[][]>(Controller, "m_PlayCardPanel");
		byte[][] Hand = Get<byte[][]>(Controller, "m_HandCard");
		Board[1][1] = 0; Board[1][2] = 13 + 4; Board[1][3] = 26 + 8;
		Hand[Side][0] = 13; Hand[Side][1] = 39 + 10;
	}

	[Fact]
	public void AWonBattleShowsTheRewardAndLeadsBackToTheMissionWithTheNodePassed()
	{
		Play.Start();
		try
		{
			EnterBattle();
			Global.g_MainGameController.m_EnemyCharacter.Hp = 1;
			DealAPair(0);
			Play.Commands("drag hand0 1,0", "drag hand1 1,4", "wait 10");
			// A perfect win (turn 1): 100 points +50%, the pair's 2 the kill blow.
			Assert.Contains("BasicPoint=100, Bonus=+50, Reward=150, Money=350, KillBlow=2", Play.Screen());

			Play.Commands("tap Next", "wait 5");
			string Shown = Play.Screen();
			Assert.StartsWith("level 2\n", Shown);
			Assert.Contains("MoneyText=350", Shown);
			Assert.True(Global.g_PlayerData.IsNodeFinished(1));
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	[Fact]
	public void ALostBattleRetriesTheMissionOrGoesBackToTheMapWithTheRecordClearedAndSaved()
	{
		Play.Start();
		try
		{
			EnterBattle();
			// The mission in progress is saved, as after a won battle.
			Global.SavePlayerData();
			for (int Loss = 0; Loss < 2; Loss++)
			{
				Global.g_MainGameController.m_PlayerCharacter.Hp = 1;
				DealAPair(1);
				Play.Commands("tap Pass", "wait 15");
				Assert.Contains("buttons: Pass, Info, Setting, Back, Retry, Continue", Play.Screen());
				if (Loss == 0)
				{
					// Retry: the mission starts again from the camp, input free.
					Play.Commands("tap Retry", "wait 5");
					Assert.Matches("^level 2\n(.*\n)?buttons: Node1, .* Camp,", Play.Screen());
					Play.Commands("tap Node1", "tap Node1", "wait 5");
				}
			}
			Play.Commands("tap Back", "wait 5");
			Assert.StartsWith("level 1\n", Play.Screen());
			Host.Start(Engine.PrefsPath);
			Assert.False(Global.g_PlayerData.IsMissionInProgress());
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}

	[Fact]
	public void BeatingTheBossClearsTheMissionAndTheMapOpensTheNextFlags()
	{
		Play.Start();
		try
		{
			// A saved Ng mission 1 with nodes 0-3 passed; the boss (game 62: 300 points) waits on 7.
			Play.RestartOnNgMission1(new uint[] { 0, 2, 3, 4, 61, 5, 6, 62 }, 0xF, 3);
			Play.Commands("tap Start", "tap Node7", "tap Node7", "wait 5");
			Global.g_MainGameController.m_EnemyCharacter.Hp = 1;
			DealAPair(0);
			Play.Commands("drag hand0 1,0", "drag hand1 1,4", "wait 10", "tap Next", "wait 5");
			Assert.Contains("ShareOK, ShareCancel", Play.Screen());

			// The share is declined; the realm map opens missions 2 and 3, also after a restart.
			Play.Commands("tap ShareCancel", "wait 10");
			string Shown = Play.Screen();
			Assert.StartsWith("level 1\n", Shown);
			Assert.Contains("Flag#1(mission 1), Flag#2(mission 2), Flag#3(mission 3)", Shown);
			Host.Start(Engine.PrefsPath);
			Play.Commands("tap Start", "tap ButtonNg");
			Assert.Contains("Flag#1(mission 1), Flag#2(mission 2), Flag#3(mission 3)", Play.Screen());
			Assert.Equal(650u, Global.g_PlayerData.m_Money);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			Play.End();
		}
	}
}
