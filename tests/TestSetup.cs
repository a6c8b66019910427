using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Frames
{
	// Runs frames until Done holds or the simulated seconds pass; says whether it holds.
	public static bool RunUntil(Func<bool> Done, float Seconds)
	{
		for (int i = 0; i < Seconds * 30 && !Done(); i++)
		{
			Engine.Step();
		}
		return Done();
	}
}

// A run of the program as a player makes it: the host's start on a new save file, then typed
// commands ("tap Start", "drag hand0 1,0", "wait 3").
static class Play
{
	public static void Start()
	{
		Host.Start(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
	}

	public static void Commands(params string[] Lines)
	{
		foreach (string Line in Lines)
		{
			Host.Run(Line);
		}
	}

	// What the host's screen command prints, as the player reads it.
	public static string Screen()
	{
		StringWriter Out = new StringWriter();
		TextWriter Console = System.Console.Out;
		System.Console.SetOut(Out);
		try { Host.Run("screen"); } finally { System.Console.SetOut(Console); }
		return Out.ToString();
	}

	// Restarts on a save of Ng mission 1 under way (its node games, the nodes passed, the node the
	// player stands on), every tutorial passed.
	public static void RestartOnNgMission1(uint[] GameIDList, uint NodePassed, uint NodeIndex)
	{
		Global.g_PlayerData.m_GameIDList = GameIDList;
		Global.g_PlayerData.m_NodePassed = NodePassed;
		Global.g_PlayerData.m_TutorialPassed = ~0ul;
		Global.g_RealmType = RealmType.Ng;
		Global.g_MissionID = 1;
		Global.g_NodeIndex = NodeIndex;
		Global.SavePlayerData();
		Host.Start(Engine.PrefsPath);
	}

	public static void End()
	{
		File.Delete(Engine.PrefsPath);
		Engine.PrefsPath = null;
		Engine.LevelBuilder = null;
	}
}
