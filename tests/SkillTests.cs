using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SkillTests : IDisposable
{
	const BindingFlags Field = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
	static MainGameController C;
	static BattleManager Bm { get { return (BattleManager)C.mySceneManager; } }

	// The battle state is static: a test that starts a battle waits for the state a new one reaches.
	public void Dispose() { Global.g_GameState = GameState.StartUp; }

	// Shu mission 1, game 2: a soldier with 60 HP and no armor against the player's 100 HP and weapon 0
	// (pair 2, three of a kind 6, straight 8, flush 10); both sides hold tactic Skill; every tutorial seen.
	static void StartBattle(uint Skill)
	{
		Engine.Reset();
		Global.LoadSettings();
		Global.g_PlayerData = new PlayerData();
		Global.g_PlayerData.m_EquippedSkill = Skill;
		Global.g_SettingsChar[11].Skill1 = Skill;
		Global.g_RealmType = RealmType.Shu;
		Global.g_MissionID = 1;
		Global.g_GameID = 2;
		Global.g_NodeIndex = 1;
		Global.g_TutorialID = TutorialIndex.Max;
		Global.g_GameState = GameState.StartUp;
		for (int i = 0; i < (int)TutorialIndex.Max; i++)
		{
			Global.g_PlayerData.TutorialPassed((TutorialIndex)i);
		}
		new GameObject("UIManager", typeof(UIManager));
		new GameObject("BattleManager", typeof(BattleManager));
		RunUntil(() => Global.g_GameState == GameState.PlayerActionPhase, 20);
		C = Global.g_MainGameController;
	}

	static void RunUntil(Func<bool> Done, float Seconds)
	{
		Assert.True(Frames.RunUntil(Done, Seconds), Global.g_GameState + " " + string.Join("\n", Engine.Errors));
	}

	static T Get<T>(string Name) { return (T)typeof(MainGameController).GetField(Name, Field).GetValue(C); }
	static void Set(string Name, object Value) { typeof(MainGameController).GetField(Name, Field).SetValue(C, Value); }
	static object Call(string Name, params object[] Args) { return typeof(MainGameController).GetMethod(Name, Field).Invoke(C, Args); }
	static uint[] Effects(bool Player) { return Get<uint[]>(Player ? "m_PlayerEffect" : "m_EnemyEffect"); }
	static PlayerInfoPanelScript Panel(bool Player)
	{
		return (PlayerInfoPanelScript)Bm.GetPanelManager(Player ? GamePanels.BattlePlayerInfo : GamePanels.BattleEnemyInfo);
	}

	// The player taps the tactic; the enemy's runs as AIAction runs it.
	static void UseSkill(bool Player)
	{
		if (Player) Assert.True(UIManager.Tap(Panel(true).SkillButton));
		else C.StartCoroutine((IEnumerator)Call("SkillAnimation", false));
	}

	[Fact]
	public void ExButtonTurnsTheLeastUsefulCardIntoTheSuperJoker()
	{
		StartBattle(0);
		byte[][] Board = Get<byte[][]>("m_PlayCardPanel");
		byte[][] Hand = Get<byte[][]>("m_HandCard");
		uint[] Use = SangokuPokerCard.ExChooseCard(Board, Hand[0], C.m_PlayerCharacter.Damage, C.m_PlayerCharacter.HitEffects, false);
		int Least = Array.IndexOf(Use, Use.Min());
		Set("m_PlayerEx", 100u);
		Bm.PlayerAddEx(100);
		Bm.ShowEffectUpdate(true);
		Assert.True(UIManager.Tap(Panel(true).ExButton));
		Assert.Equal(53, Hand[0][Least]);
		Assert.Equal(0u, Get<uint>("m_PlayerEx"));
		Assert.True(Panel(true).StatusIcons[(int)PlayerStatus.ExUp].gameObject.active);

		// The Ex hold effect ended in its opening half second stays off.
		EffectManager Hold = Get<List<EffectManager>>("m_EffectManagers")[Get<List<HitEffect>>("m_EffectList").Count + 2];
		Hold.StopAnimationHold_1(2);
		Engine.Run(1);
		Assert.False(Hold.CharAnimationHold_1.EffectAnimations[2].gameObject.active);
		Assert.Empty(Engine.Errors);
	}

	// Tactics that set a countdown on their user's side (Own) or on the other side, used by the player
	// (once: a second tap does nothing) and then by the enemy. Redraw draws C S H D: the other side
	// waits a turn per club or spade.
	[Theory]
	[InlineData(2, true, 5, 3)]
	[InlineData(3, true, 6, 3)]
	[InlineData(4, true, 7, 2)]
	[InlineData(5, true, 13, 5)]
	[InlineData(6, false, 4, 1)]
	[InlineData(9, true, 8, 1)]
	[InlineData(11, true, 9, 1)]
	[InlineData(12, false, 12, 2)]
	[InlineData(13, true, 10, 5)]
	[InlineData(14, false, 14, 3)]
	public void TacticSetsItsCountdownOncePerBattle(uint Skill, bool Own, int Slot, uint Turns)
	{
		StartBattle(Skill);
		byte[] Drawn = { 13, 39, 26, 0 };
		Get<List<byte>>("m_WholeDeck").InsertRange(0, Drawn);
		UseSkill(true);
		Engine.Run(8);
		Assert.Equal(Turns, Effects(Own)[Slot]);
		Effects(Own)[Slot] = 0;
		UseSkill(true);
		Engine.Run(8);
		Assert.Equal(0u, Effects(Own)[Slot]);
		Get<List<byte>>("m_WholeDeck").InsertRange(0, Drawn);
		Set("m_PlayerEx", 100u);
		Bm.PlayerAddEx(100);
		Bm.ShowEffectUpdate(true);
		UseSkill(false);
		Engine.Run(8);
		Assert.Equal(Turns, Effects(!Own)[Slot]);
		// Only the shout empties the player's full Ex gauge
		Assert.Equal(Skill == 6 ? 0u : 100u, Get<uint>("m_PlayerEx"));
		Assert.Empty(Engine.Errors);
	}

	// Heal (1) and praying (7) discard the user's hand (the player holds S H S C, the enemy S H):
	// heal gives 10% of max HP a card; praying takes 20% of the other's HP a spade and gives 10% of
	// max HP a heart. Rest (15) doubles the user's next turn. Each ends the user's turn.
	[Theory]
	[InlineData(1, true, 40, 0, 0)]
	[InlineData(1, false, 20, 0, 0)]
	[InlineData(7, true, 10, 40, 0)]
	[InlineData(7, false, 10, 20, 0)]
	[InlineData(15, true, 0, 0, 1)]
	[InlineData(15, false, 0, 0, 1)]
	public void TacticEndsTheTurnWithItsHpChange(uint Skill, bool Player, uint HealPercent, uint DamagePercent, uint Profit)
	{
		StartBattle(Skill);
		SangokuCharacter User = Player ? C.m_PlayerCharacter : C.m_EnemyCharacter;
		SangokuCharacter Other = Player ? C.m_EnemyCharacter : C.m_PlayerCharacter;
		byte[] Hand = Get<byte[][]>("m_HandCard")[Player ? 0 : 1];
		byte[] Cards = { 39 + 3, 26 + 1, 39 + 5, 13 + 2 };
		for (int i = 0; i < 4; i++)
		{
			if (Hand[i] != 99) Hand[i] = Cards[i];
		}
		User.Hp = User.MaxHp / 2;
		uint OtherHp = Other.Hp;
		UseSkill(Player);
		RunUntil(() => Global.g_GameState == (Player ? GameState.EnemyDrawPhase : GameState.PlayerDrawPhase), 15);
		Assert.Equal(User.MaxHp / 2 + User.MaxHp * HealPercent / 100, User.Hp);
		Assert.Equal(OtherHp - OtherHp * DamagePercent / 100, Other.Hp);
		Assert.Equal(Profit, Effects(Player)[15]);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ChangeCardsTurnsTwoCentreCardsIntoSuperJokers(bool Player)
	{
		StartBattle(10);
		UseSkill(Player);
		Engine.Run(6);
		byte[][] Board = Get<byte[][]>("m_PlayCardPanel");
		int Jokers = 0;
		for (int i = 0; i < 9; i++)
		{
			if (Board[i / 3 + 1][i % 3 + 1] == 53) Jokers++;
		}
		Assert.Equal(2, Jokers);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MartialGodRevivesEachSideOnceAtHalfHp()
	{
		StartBattle(8);
		foreach (bool Player in new[] { true, false })
		{
			SangokuCharacter Fighter = Player ? C.m_PlayerCharacter : C.m_EnemyCharacter;
			Fighter.Hp = 0;
			Assert.True((bool)Call("IsMartialGod", Player));
			Assert.Equal(Fighter.MaxHp / 2, Fighter.Hp);
			Assert.Equal(5u, Effects(Player)[11]);
			Fighter.Hp = 0;
			Assert.False((bool)Call("IsMartialGod", Player));
		}
		Engine.Run(5);
		Assert.Empty(Engine.Errors);
	}

	// A flush (10) or a weak hand hit by the player: Ex up +30%, arrow 70%, combined x2 on a combo
	// only, rest x2; the enemy's chain stops plain hits and its iron guard the hands below a straight.
	[Theory]
	[InlineData(true, 0, 5, 1, 13)]
	[InlineData(true, 1, 5, 1, 7)]
	[InlineData(true, 9, 5, 1, 10)]
	[InlineData(true, 9, 5, 2, 24)]
	[InlineData(true, 15, 5, 1, 20)]
	[InlineData(false, 6, 5, 1, 0)]
	[InlineData(false, 7, 3, 1, 0)]
	[InlineData(false, 7, 4, 1, 8)]
	public void EffectsChangeAHit(bool OnAttacker, int Slot, int Hand, int Level, uint Damage)
	{
		StartBattle(0);
		Effects(OnAttacker)[Slot] = 1;
		EffectManager Target = Get<List<EffectManager>>("m_EffectManagers")[Get<List<HitEffect>>("m_EffectList").Count];
		uint Blocked;
		C.Attack(true, (SangokuNuts)Hand, C.m_PlayerCharacter.HitEffects, FieldPlace.Row2, new List<byte>(), Target, Level, 0, out Blocked);
		Assert.Equal(Damage, Get<uint>("m_PendingDamage"));
	}

	// A status from the enemy's hit shows its icon and counts down one step: thunder and arrow when
	// the player's turn ends, poison (5% of max HP) and chaos (the turn is skipped) at the player's draw.
	[Theory]
	[InlineData(HitEffect.Thunder, PlayerStatus.Thunder, 1)]
	[InlineData(HitEffect.Arrow, PlayerStatus.Arrow, 2)]
	[InlineData(HitEffect.Poison, PlayerStatus.Poison, 3)]
	[InlineData(HitEffect.Chaos, PlayerStatus.Chaos, 2)]
	public void StatusCountsDownWithItsIcon(HitEffect Hit, PlayerStatus Status, uint Turns)
	{
		StartBattle(0);
		C.HandleAttackEffect(false, Hit, 10, 1);
		Bm.ShowEffectUpdate(true);
		Transform Icon = Panel(true).StatusIcons[(int)Status];
		Assert.True(Icon.gameObject.active);
		Assert.Equal(Turns, Effects(true)[(int)Status]);
		uint Hp = 0;
		Bm.PassAction(true);
		RunUntil(() => { if (Effects(true)[(int)Status] < Turns) return true; Hp = C.m_PlayerCharacter.Hp; return false; }, 30);
		Assert.Equal(Turns - 1, Effects(true)[(int)Status]);
		Assert.Equal(Turns > 1, Icon.gameObject.active);
		Assert.Equal(Hit == HitEffect.Poison ? Hp - 5 : Hp, C.m_PlayerCharacter.Hp);
		Assert.Empty(Engine.Errors);
	}

	// With a lone card the enemy can only pass, so it redraws (12); it then plays from the new hand,
	// two jokers first, instead of the pass it chose before.
	[Fact]
	public void EnemyPlaysFromTheHandItRedrew()
	{
		StartBattle(12);
		byte[][] Board = Get<byte[][]>("m_PlayCardPanel");
		Get<byte[][]>("m_HandCard")[1][1] = 99;
		Get<List<byte>>("m_WholeDeck").InsertRange(0, new byte[] { 52, 52, 0, 1 });
		Global.g_GameState = GameState.EnemyActionPhase;
		RunUntil(() => Board.Sum(Row => Row.Count(Card => Card != 99)) == 11, 10);
		Assert.True(Get<bool>("m_EnemySkillUsed"));
	}

	// Armor 1 absorbs 20 of plain attacks (the charge, skill 13, goes through), armor 2 cuts them by
	// 20% but not arrows, armor 3 takes 50% more from fire, armor 4 reflects half of a hit while its
	// 30 last; each on its own copy of the table's row.
	[Fact]
	public void ArmorAbsorbsCutsReflectsAndRaisesItsWeakness()
	{
		Engine.Reset();
		Global.LoadSettings();
		object Controller = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(MainGameController));
		MethodInfo CalculateArmor = typeof(MainGameController).GetMethod("CalculateArmor", Field);
		Func<uint, HitEffect, SettingArmor, bool, FinalDamage> Hit = (Damage, Effect, Armor, Charged) =>
			(FinalDamage)CalculateArmor.Invoke(Controller, new object[] { Damage, Effect, Armor, Armor, Charged });

		// A 15 hit is held, the next 15 gets 10 through
		SettingArmor Leather = Global.CalculateArmorEffect(Global.g_SettingArmor[1], 1);
		Assert.Equal(15u, Hit(15, HitEffect.None, Leather, true).ReceiveDamage);
		FinalDamage Result = Hit(15, HitEffect.None, Leather, false);
		Assert.Equal(new uint[] { 0, 0, 2 }, new[] { Result.ReceiveDamage, Result.ReturnDamage, Result.ShieldBlock });
		Result = Hit(15, HitEffect.None, Leather, false);
		Assert.Equal(new uint[] { 10, 0, 1 }, new[] { Result.ReceiveDamage, Result.ReturnDamage, Result.ShieldBlock });
		Assert.Equal(20u, Global.g_SettingArmor[1].EffectList[0].Value);

		SettingArmor Iron = Global.CalculateArmorEffect(Global.g_SettingArmor[2], 1);
		Assert.Equal(40u, Hit(50, HitEffect.None, Iron, false).ReceiveDamage);
		Assert.Equal(50u, Hit(50, HitEffect.Arrow, Iron, false).ReceiveDamage);

		Assert.Equal(30u, Hit(20, HitEffect.Fire, Global.CalculateArmorEffect(Global.g_SettingArmor[3], 1), false).ReceiveDamage);

		SettingArmor Mirror = Global.CalculateArmorEffect(Global.g_SettingArmor[4], 1);
		Result = Hit(40, HitEffect.None, Mirror, false);
		Assert.Equal(new uint[] { 20, 20 }, new[] { Result.ReceiveDamage, Result.ReturnDamage });
		Result = Hit(40, HitEffect.None, Mirror, false);
		Assert.Equal(new uint[] { 30, 10 }, new[] { Result.ReceiveDamage, Result.ReturnDamage });
	}
}
