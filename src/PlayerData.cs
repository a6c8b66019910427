using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's progress: money, HP, what is owned and equipped, the missions and tutorials done,
/// and the mission in progress (its node games and the nodes passed). Global.SavePlayerData and
/// Global.LoadPlayerData keep it in PlayerPrefs through ToSaveString/FromSaveString.
/// </summary>
public class PlayerData
{
	// Weapons, armors and tactics are bits of a uint, so a table holds at most 32 of each.
	public const int ITEM_COUNT = 32;

	public uint m_Money = 200;
	public uint m_HP = 100;
	public uint m_HPMax = 100;
	public uint m_Ex = 0;
	public uint m_RecoveryCount = 0;
	// Price of the next HP raise in the shop.
	public uint m_HpCost = 100;
	public bool m_UnlockedShu = false;
	public bool m_UnlockedNgai = false;

	// Owned items are bits by table index: weapon 0, armor 0 (none) and tactic 0 (none) to start.
	public uint m_OwnedWeapon = 1;
	public uint m_OwnedArmor = 1;
	public uint m_OwnedTactic = 1;
	public uint m_EquippedWeapon = 0;
	public uint m_EquippedArmor = 0;
	public uint m_EquippedSkill = 0;
	// Level of each item (from 1) and the cap it may be upgraded to.
	public uint[] m_OwnedWeaponLevel = NewLevels(1);
	public uint[] m_OwnedArmorLevel = NewLevels(1);
	public uint[] m_MaxWeaponLevel = NewLevels(3);
	public uint[] m_MaxArmorLevel = NewLevels(3);

	// The mission in progress: each node's game (0 = take it from the mission) and the nodes passed.
	public uint[] m_GameIDList = new uint[8];
	public uint m_NodePassed = 0;
	// Per realm, bit n = mission n finished; bit 0 stands for "no prerequisite" and is always set.
	public uint[] m_MissionPassed = new uint[3] { 1, 1, 1 };
	// Per realm, bit n = every battle of mission n won in one run.
	public uint[] m_MissionAllClear = new uint[3];
	// Games done for good (treasures taken); game ids reach past 282, so a list, not a mask.
	public List<uint> m_FinishedGame = new List<uint>();
	// Bit n = tutorial page n shown.
	public ulong m_TutorialPassed = 0;

	static uint[] NewLevels(uint Level)
	{
		uint[] Levels = new uint[ITEM_COUNT];
		for (int i = 0; i < ITEM_COUNT; i++)
		{
			Levels[i] = Level;
		}
		return Levels;
	}

	public bool IsNodeFinished(uint NodeIndex)
	{
		return (m_NodePassed & (1u << (int)NodeIndex)) != 0;
	}

	public void NodeFinished(uint NodeIndex)
	{
		m_NodePassed |= 1u << (int)NodeIndex;
	}

	/// <summary>
	/// True when every bit of Mask is finished in the realm, so a mission's prerequisite mask or
	/// one mission's bit (1 << id) can be asked.
	/// </summary>
	public bool IsMissionFinished(uint Realm, uint Mask)
	{
		return (m_MissionPassed[Realm] & Mask) == Mask;
	}

	public void MissionFinished(uint Realm, uint MissionID)
	{
		m_MissionPassed[Realm] |= 1u << (int)MissionID;
	}

	public bool IsMissionAllClear(uint Realm, uint MissionID)
	{
		return (m_MissionAllClear[Realm] & (1u << (int)MissionID)) != 0;
	}

	public void MissionAllClear(uint Realm, uint MissionID)
	{
		m_MissionAllClear[Realm] |= 1u << (int)MissionID;
	}

	public bool IsGameFinished(uint GameID)
	{
		return m_FinishedGame.Contains(GameID);
	}

	public void GameFinished(uint GameID)
	{
		if (!m_FinishedGame.Contains(GameID))
		{
			m_FinishedGame.Add(GameID);
		}
	}

	/// <summary>
	/// Ends the mission in progress: the node games and passed nodes are wiped, so the next
	/// mission takes its games from the table and no saved mission is resumed.
	/// </summary>
	public void ClearGameRecord()
	{
		for (int i = 0; i < m_GameIDList.Length; i++)
		{
			m_GameIDList[i] = 0;
		}
		m_NodePassed = 0;
	}

	/// <summary>
	/// True while a mission is in progress (its node games are set).
	/// </summary>
	public bool IsMissionInProgress()
	{
		foreach (uint GameID in m_GameIDList)
		{
			if (GameID != 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsTutorialPassed(TutorialIndex Index)
	{
		return (m_TutorialPassed & (1ul << (int)Index)) != 0;
	}

	public void TutorialPassed(TutorialIndex Index)
	{
		m_TutorialPassed |= 1ul << (int)Index;
	}

	/// <summary>
	/// The save as "name=value" pairs split by ';', arrays as comma lists.
	/// </summary>
	public string ToSaveString()
	{
		string[] Pairs = {
			"Money=" + m_Money, "HP=" + m_HP, "HPMax=" + m_HPMax, "Ex=" + m_Ex,
			"RecoveryCount=" + m_RecoveryCount, "HpCost=" + m_HpCost,
			"UnlockedShu=" + m_UnlockedShu, "UnlockedNgai=" + m_UnlockedNgai,
			"OwnedWeapon=" + m_OwnedWeapon, "OwnedArmor=" + m_OwnedArmor, "OwnedTactic=" + m_OwnedTactic,
			"EquippedWeapon=" + m_EquippedWeapon, "EquippedArmor=" + m_EquippedArmor, "EquippedSkill=" + m_EquippedSkill,
			"OwnedWeaponLevel=" + string.Join(",", m_OwnedWeaponLevel), "OwnedArmorLevel=" + string.Join(",", m_OwnedArmorLevel),
			"MaxWeaponLevel=" + string.Join(",", m_MaxWeaponLevel), "MaxArmorLevel=" + string.Join(",", m_MaxArmorLevel),
			"GameIDList=" + string.Join(",", m_GameIDList), "NodePassed=" + m_NodePassed,
			"MissionPassed=" + string.Join(",", m_MissionPassed), "MissionAllClear=" + string.Join(",", m_MissionAllClear),
			"FinishedGame=" + string.Join(",", m_FinishedGame), "TutorialPassed=" + m_TutorialPassed
		};
		return string.Join(";", Pairs);
	}

	/// <summary>
	/// A player from a save string; names it lacks keep a new player's values.
	/// </summary>
	public static PlayerData FromSaveString(string Save)
	{
		PlayerData Data = new PlayerData();
		Dictionary<string, string> Values = new Dictionary<string, string>();
		foreach (string Pair in Save.Split(';'))
		{
			int Split = Pair.IndexOf('=');
			if (Split > 0)
			{
				Values[Pair.Substring(0, Split)] = Pair.Substring(Split + 1);
			}
		}
		Data.m_Money = ReadUInt(Values, "Money", Data.m_Money);
		Data.m_HP = ReadUInt(Values, "HP", Data.m_HP);
		Data.m_HPMax = ReadUInt(Values, "HPMax", Data.m_HPMax);
		Data.m_Ex = ReadUInt(Values, "Ex", Data.m_Ex);
		Data.m_RecoveryCount = ReadUInt(Values, "RecoveryCount", Data.m_RecoveryCount);
		Data.m_HpCost = ReadUInt(Values, "HpCost", Data.m_HpCost);
		Data.m_UnlockedShu = Values.ContainsKey("UnlockedShu") && bool.Parse(Values["UnlockedShu"]);
		Data.m_UnlockedNgai = Values.ContainsKey("UnlockedNgai") && bool.Parse(Values["UnlockedNgai"]);
		Data.m_OwnedWeapon = ReadUInt(Values, "OwnedWeapon", Data.m_OwnedWeapon);
		Data.m_OwnedArmor = ReadUInt(Values, "OwnedArmor", Data.m_OwnedArmor);
		Data.m_OwnedTactic = ReadUInt(Values, "OwnedTactic", Data.m_OwnedTactic);
		Data.m_EquippedWeapon = ReadUInt(Values, "EquippedWeapon", Data.m_EquippedWeapon);
		Data.m_EquippedArmor = ReadUInt(Values, "EquippedArmor", Data.m_EquippedArmor);
		Data.m_EquippedSkill = ReadUInt(Values, "EquippedSkill", Data.m_EquippedSkill);
		ReadArray(Values, "OwnedWeaponLevel", Data.m_OwnedWeaponLevel);
		ReadArray(Values, "OwnedArmorLevel", Data.m_OwnedArmorLevel);
		ReadArray(Values, "MaxWeaponLevel", Data.m_MaxWeaponLevel);
		ReadArray(Values, "MaxArmorLevel", Data.m_MaxArmorLevel);
		ReadArray(Values, "GameIDList", Data.m_GameIDList);
		Data.m_NodePassed = ReadUInt(Values, "NodePassed", Data.m_NodePassed);
		ReadArray(Values, "MissionPassed", Data.m_MissionPassed);
		ReadArray(Values, "MissionAllClear", Data.m_MissionAllClear);
		if (Values.ContainsKey("FinishedGame") && Values["FinishedGame"].Length > 0)
		{
			foreach (string GameID in Values["FinishedGame"].Split(','))
			{
				Data.m_FinishedGame.Add(uint.Parse(GameID));
			}
		}
		if (Values.ContainsKey("TutorialPassed"))
		{
			Data.m_TutorialPassed = ulong.Parse(Values["TutorialPassed"]);
		}
		return Data;
	}

	static uint ReadUInt(Dictionary<string, string> Values, string Name, uint Default)
	{
		return Values.ContainsKey(Name) ? uint.Parse(Values[Name]) : Default;
	}

	static void ReadArray(Dictionary<string, string> Values, string Name, uint[] Target)
	{
		if (Values.ContainsKey(Name) && Values[Name].Length > 0)
		{
			string[] Items = Values[Name].Split(',');
			for (int i = 0; i < Items.Length && i < Target.Length; i++)
			{
				Target[i] = uint.Parse(Items[i]);
			}
		}
	}
}
