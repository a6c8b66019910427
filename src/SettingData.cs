using UnityEngine;

/// <summary>
/// A weapon of the weapon table: the player's damage and hit effect for each hand (SangokuNuts).
/// </summary>
public class SettingWeapon
{
	public string Name;
	public string TextureName;
	public uint Price;
	public uint[] Damage;
	public HitEffect[] HitEffects;

	public SettingWeapon(uint WeaponPrice)
	{
		Name = string.Empty;
		TextureName = string.Empty;
		Price = WeaponPrice;
		Damage = new uint[(int)SangokuNuts.MAX];
		HitEffects = new HitEffect[(int)SangokuNuts.MAX];
	}
}

/// <summary>
/// One armor slot: what it does against which element, and how much (see ShieldEffect).
/// </summary>
public struct ArmorEffect
{
	public ShieldEffect Type;
	public uint Value;
}

/// <summary>
/// An armor of the armor table. A value type: battle copies it and wears its slot values down.
/// </summary>
public struct SettingArmor
{
	public string Name;
	public string TextureName;
	public uint Price;
	public ArmorEffect[] EffectList;

	public SettingArmor(uint ArmorPrice)
	{
		Name = string.Empty;
		TextureName = string.Empty;
		Price = ArmorPrice;
		EffectList = new ArmorEffect[4];
	}
}

/// <summary>
/// A tactic (skill) of the tactic table; its index in the list is its id.
/// </summary>
public class SettingTactic
{
	public uint m_TacticID;
	public string m_Name;
	public uint m_Price;
	public string m_Description;

	public SettingTactic(uint TacticID)
	{
		m_TacticID = TacticID;
		m_Name = string.Empty;
		m_Description = string.Empty;
	}
}

/// <summary>
/// A tutorial page; the table's row n is the page of TutorialIndex n.
/// </summary>
public class SettingTutorial
{
	public string ButtonTexture;
	public uint Button1X;
	public uint Button1Y;
	public uint Button2X;
	public uint Button2Y;
	public uint IconIndex;
	public uint IconX;
	public uint IconY;
	public uint SkillIndex;
	public uint StatusIndex;
	public string Title;
	public string Description;

	public SettingTutorial(uint Icon)
	{
		ButtonTexture = string.Empty;
		IconIndex = Icon;
		Title = string.Empty;
		Description = string.Empty;
	}
}

/// <summary>
/// A mission of a realm: its flag on the map, story, player character and its eight node games.
/// </summary>
public class SettingMission
{
	public RealmType m_RealmType;
	public uint m_MissionID;
	public string m_MissionName;
	public string m_MissionNameTexture;
	public Vector3 m_FlagPosition;
	public uint m_FlagStyle;
	public string m_StoryScriptName;
	public string m_MissionBackgroundTexture;
	public uint m_PlayerCharacterID;
	public uint m_RecoveryCount;
	// Game id of each node; 0 = an empty node.
	public uint[] m_GameIDList;
	// Which of the ten roads between the nodes exist.
	public bool[] m_RoadFlagList;
	// Bits of the missions of the realm that must be finished first (bit 0 is always set).
	public uint m_PreMissionScore;

	public SettingMission(uint MissionID)
	{
		m_MissionID = MissionID;
		m_MissionName = string.Empty;
		m_MissionNameTexture = string.Empty;
		m_FlagPosition = new Vector3(0, 0, 0);
		m_StoryScriptName = string.Empty;
		m_MissionBackgroundTexture = string.Empty;
		m_GameIDList = new uint[8];
		m_RoadFlagList = new bool[10];
	}
}

/// <summary>
/// A game: a node's enemy (or treasure) and the battle's starting values.
/// </summary>
public class SettingGame
{
	public uint m_GameID;
	public string m_BackgroundTexture;
	public string m_SkyTexture;
	public uint m_CharacterID;
	// 1000 + weapon, 2000 + armor, 3000 + tactic, 100000 + money.
	public uint m_RewardID;
	// Starting HP of each side in percent of its HP.
	public uint m_InitHP;
	public uint m_InitBuff;
	public uint m_InitEnemyHP;
	public uint m_InitEnemyBuff;
	public uint m_BasicPoint;
	public bool m_BossNode;
	public bool m_TreasureNode;

	public SettingGame(uint GameID)
	{
		m_GameID = GameID;
		m_BackgroundTexture = string.Empty;
		m_SkyTexture = string.Empty;
	}
}

/// <summary>
/// A value of the config table, read by name.
/// </summary>
public class SettingConfig
{
	public int IntValue;
	public string StringValue;

	public SettingConfig(string Value)
	{
		StringValue = Value;
	}
}

/// <summary>
/// What armor makes of a hit: damage taken, damage sent back, and 0 / 1 (blocked or broken) /
/// 2 (held) for the shield animation.
/// </summary>
public struct FinalDamage
{
	public uint ReceiveDamage;
	public uint ReturnDamage;
	public uint ShieldBlock;
}
