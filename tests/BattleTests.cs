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

	[Fact]
	public void RewardGradesByTurnsAndAddsTheBonuses()
	{
		LoadTables();
		// Config: perfect within 5 turns (+50%), big 8, small 12, danger after; all kill +30%;
		// straight flush +20% each
		Assert.Equal(new[] { 0, 0, 1, 2, 3, 3 }, Array.ConvertAll(new[] { 1, 5, 6, 12, 13, 200 }, ResultWinScript.GetWinGrade));

		BattleStatus Status = new BattleStatus();
		Status.CompleteTurn = 9;
		Assert.Equal(100u, ResultWinScript.GetReward(100, Status, false));
		Status.NutsCount[1] = 2;
		Assert.Equal(140u, ResultWinScript.GetReward(100, Status, false));
		Status.CompleteTurn = 5;
		Assert.Equal(220u, ResultWinScript.GetReward(100, Status, true));
	}
}
