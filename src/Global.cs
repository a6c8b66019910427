using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// What every scene shares: the player, the tables, where the player is in the game, and the
/// sounds and loading screen that outlive a scene change.
/// </summary>
public static class Global
{
	/// <summary>
	/// How the game came into the scene now loading.
	/// </summary>
	public enum WholeGameState
	{
		NewToMap = 0,
		MapToMission,
		ResumeMission,
		MissionToMap,
		MissionToBattle,
		BattleToMission
	}

	// PlayerPrefs keys of the save.
	public const string SAVE_PLAYER = "sango_PlayerData";
	public const string SAVE_REALM = "sango_Realm";
	public const string SAVE_MISSION = "sango_MissionID";
	public const string SAVE_NODE = "sango_NodeIndex";

	public static PlayerData g_PlayerData = new PlayerData();
	public static MainGameController g_MainGameController;
	public static GameState g_GameState = GameState.StartUp;
	public static BackGameState g_BackState = BackGameState.Other;
	public static WholeGameState g_WholeGameState = WholeGameState.NewToMap;
	// The loading screen carried over a scene change (DontDestroyOnLoad), null when none.
	public static GameObject g_LoadScene;

	// Where the player is: realm, mission, the node stood on and the node selected, the game fought.
	public static RealmType g_RealmType = RealmType.Ng;
	public static uint g_MissionID = 1;
	// The mission just finished for the first time (0 = none), for the map's unlock animation.
	public static uint g_MissionFirstComplete = 0;
	public static uint g_NodeIndex = 0;
	public static uint g_SelectedNodeIndex = 0;
	public static uint g_GameID = 0;
	public static bool g_MissionComplete = false;
	public static bool g_CampExist = false;
	public static UIPanelManager.SHOW_MODE g_MissionPlayerAnimation = UIPanelManager.SHOW_MODE.BringInForward;

	// The tutorial showing (Max = none) and those waiting for it to close.
	public static TutorialIndex g_TutorialID = TutorialIndex.Max;
	public static List<TutorialIndex> g_PendingTutorial = new List<TutorialIndex>();

	// Made by LoadSettings, after the config its class reads.
	public static BattleStatus g_BattleStatus;

	public static float g_BGMVolume = 1.0f;
	public static AudioSource g_CurrentBGM;
	public static AudioSource g_SoundButtonGeneral;
	public static AudioSource g_SoundClick1;
	public static AudioSource g_SoundClick3;
	public static AudioSource g_SoundClick4;

	// The last battle's finishing blow, for the win result (effect: 0-9, the kill-blow table).
	public static uint g_KillBlowDamage = 0;
	public static bool g_KillBlowOverkill = false;
	public static byte g_KillBlowEffect = 0;

	// The tables; see LoadSettings for their files.
	public static List<SangokuCharacter> g_SettingsChar = new List<SangokuCharacter>();
	public static List<SangokuCharacterTexture> g_SettingsCharTexture = new List<SangokuCharacterTexture>();
	public static List<SettingWeapon> g_SettingWeapon = new List<SettingWeapon>();
	public static List<SettingArmor> g_SettingArmor = new List<SettingArmor>();
	public static List<SettingTactic> g_SettingTactic = new List<SettingTactic>();
	public static List<SettingTutorial> g_SettingTutorial = new List<SettingTutorial>();
	public static Dictionary<uint, SettingMission>[] g_SettingMission = new Dictionary<uint, SettingMission>[3];
	public static Dictionary<uint, SettingGame> g_SettingGame = new Dictionary<uint, SettingGame>();
	public static Dictionary<string, SettingConfig> g_SettingConfig = new Dictionary<string, SettingConfig>();

	/// <summary>
	/// An asset of the language folder (Resources/English/path), null when missing.
	/// </summary>
	public static dynamic LoadLanguage(string path)
	{
		return Resources.Load("English/" + path);
	}

	public static dynamic LoadLanguage(string path, Type type)
	{
		return Resources.Load("English/" + path, type);
	}

	/// <summary>
	/// An asset of the common folder (Resources/Common/path), null when missing.
	/// </summary>
	public static dynamic LoadCommon(string path)
	{
		return Resources.Load("Common/" + path);
	}

	/// <summary>
	/// Reads every table (Resources/English/Data/*.txt), then makes g_BattleStatus, whose class
	/// reads the config when first used.
	/// </summary>
	public static void LoadSettings()
	{
		g_SettingConfig = Settings.ReadConfig("Data/Config");
		g_SettingsChar = Settings.ReadChar("Data/Character");
		g_SettingsCharTexture = Settings.ReadCharTexture("Data/CharacterTexture");
		g_SettingWeapon = Settings.ReadWeapon("Data/Weapon");
		g_SettingArmor = Settings.ReadArmor("Data/Armor");
		g_SettingTactic = Settings.ReadTactic("Data/Tactic");
		g_SettingTutorial = Settings.ReadTutorial("Data/Tutorial");
		g_SettingMission = Settings.ReadMission("Data/Mission");
		g_SettingGame = Settings.ReadGame("Data/Game");
		g_BattleStatus = new BattleStatus();
	}

	/// <summary>
	/// Blocks or frees the player's taps through the UI manager of the scene (if it has one).
	/// </summary>
	public static void SetBlockInput(bool Block)
	{
		if (UIManager.instance != null)
		{
			UIManager.instance.blockInput = Block;
		}
	}

	/// <summary>
	/// Saves the player and where the mission in progress stands.
	/// </summary>
	public static void SavePlayerData()
	{
		PlayerPrefs.SetString(SAVE_PLAYER, g_PlayerData.ToSaveString());
		PlayerPrefs.SetInt(SAVE_REALM, (int)g_RealmType);
		PlayerPrefs.SetInt(SAVE_MISSION, (int)g_MissionID);
		PlayerPrefs.SetInt(SAVE_NODE, (int)g_NodeIndex);
	}

	/// <summary>
	/// The saved player, or a new one when nothing is saved; a saved mission's realm, mission and
	/// node come back into g_RealmType, g_MissionID and g_NodeIndex.
	/// </summary>
	public static void LoadPlayerData()
	{
		string Save = PlayerPrefs.GetString(SAVE_PLAYER);
		if (string.IsNullOrEmpty(Save))
		{
			g_PlayerData = new PlayerData();
			return;
		}
		g_PlayerData = PlayerData.FromSaveString(Save);
		g_RealmType = (RealmType)PlayerPrefs.GetInt(SAVE_REALM);
		g_MissionID = (uint)PlayerPrefs.GetInt(SAVE_MISSION);
		g_NodeIndex = (uint)PlayerPrefs.GetInt(SAVE_NODE);
		g_SelectedNodeIndex = g_NodeIndex;
	}

	/// <summary>
	/// A weapon at a level: each level above 1 adds a tenth of the base damage of every hand
	/// (rounded down), so level 3 deals 120%. A copy with its own arrays.
	/// </summary>
	public static SettingWeapon CalculateWeaponDamage(SettingWeapon Weapon, uint Level)
	{
		SettingWeapon Result = new SettingWeapon(Weapon.Price);
		Result.Name = Weapon.Name;
		Result.TextureName = Weapon.TextureName;
		uint Steps = Level > 1 ? Level - 1 : 0;
		for (int i = 0; i < Weapon.Damage.Length; i++)
		{
			Result.Damage[i] = Weapon.Damage[i] + Weapon.Damage[i] * Steps / 10;
			Result.HitEffects[i] = Weapon.HitEffects[i];
		}
		return Result;
	}

	/// <summary>
	/// An armor at a level: each level above 1 adds a tenth of the base value (rounded down) to the
	/// absorb, cut and reflect slots; the "more damage taken" slots (9-16) and unlimited values
	/// (99999 or more) stay as they are. A copy with its own slot array.
	/// </summary>
	public static SettingArmor CalculateArmorEffect(SettingArmor Armor, uint Level)
	{
		SettingArmor Result = new SettingArmor(Armor.Price);
		Result.Name = Armor.Name;
		Result.TextureName = Armor.TextureName;
		uint Steps = Level > 1 ? Level - 1 : 0;
		for (int i = 0; i < Armor.EffectList.Length; i++)
		{
			ArmorEffect Effect = Armor.EffectList[i];
			bool Grows = Effect.Value < 99999 && (Effect.Type < ShieldEffect.EFNeg_ATK || Effect.Type > ShieldEffect.EFNeg_RNG);
			if (Grows)
			{
				Effect.Value += Effect.Value * Steps / 10;
			}
			Result.EffectList[i] = Effect;
		}
		return Result;
	}

	/// <summary>
	/// Whether a tutorial page shows in the TutorialNormal prefab (the battle pages, up to the
	/// tactic pages) or in TutorialOther (the map and mission pages, Select onwards).
	/// </summary>
	public static bool IsTutorialNormal(TutorialIndex Index)
	{
		return Index < TutorialIndex.Select;
	}

	/// <summary>
	/// Every mission of the realm finished (missions are numbered 1..count, bit 0 is always set).
	/// </summary>
	public static bool IsRealmFinished(RealmType Realm)
	{
		uint AllMissions = (uint)((1ul << (g_SettingMission[(int)Realm].Count + 1)) - 1);
		return g_PlayerData.IsMissionFinished((uint)Realm, AllMissions);
	}

	/// <summary>
	/// Whether the mission is the realm's last (its highest mission id).
	/// </summary>
	public static bool IsLastMission(RealmType Realm, uint MissionID)
	{
		uint LastID = 0;
		foreach (uint ID in g_SettingMission[(int)Realm].Keys)
		{
			LastID = Math.Max(LastID, ID);
		}
		return MissionID == LastID;
	}

	/// <summary>
	/// Lowercase hex MD5 of the text's UTF-8 bytes.
	/// </summary>
	public static string GetMD5Hash(string Input)
	{
		byte[] Hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Input));
		StringBuilder Result = new StringBuilder();
		foreach (byte b in Hash)
		{
			Result.Append(b.ToString("x2"));
		}
		return Result.ToString();
	}
}
