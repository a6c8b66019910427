/*
 * Plays the map level through one tutorial page and the pages queued behind it, closing each in
 * turn and checking which panel shows which title. Root finds a spawned panel by its clone name,
 * and Close taps that panel's Close button and then lets half a second run. The test builds the
 * level, waits for the map, seeds the tutorial globals and shows the page.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static GameObject Root(string Name)
	{
		// Spawned roots carry the "(Clone)" suffix. No match gives null, so a Close on a panel
		// that never came up throws.
		return Engine.Roots.FirstOrDefault(r => r.name == Name + "(Clone)");
	}

	static void Close(string Panel)
	{
		Assert.True(UIManager.Tap(Root(Panel).transform.Find("Close").GetComponent<UIButton>()));
		// The half second lets the next page or panel come up before the asserts read it.
		Engine.Run(0.5f);
	}

	[Fact]
	public void APageAndItsQueueShowInTurnThenTheGameGoesOn()
	{
		Engine.PrefsPath = null;
		Engine.Reset();
		Engine.LevelBuilder = Host.BuildLevel;
		Engine.LoadLevel(0);
		MapManager Map = null;
		// This allows up to 150 frames (5 s at 30 per second) for the map to exist and report its
		// panel ready.
		Assert.True(Frames.RunUntil(() => (Map = UnityEngine.Object.FindObjectOfType(typeof(MapManager)) as MapManager) != null && Map.m_PanelReady, 5));

		// A battle page with another battle page and a map page queued behind it, shown while the
		// level holds input blocked.
		Global.SetBlockInput(true);
		Global.g_TutorialID = TutorialIndex.BattleBasic1;
		Global.g_PendingTutorial.Add(TutorialIndex.BattleBasic2);
		Global.g_PendingTutorial.Add(TutorialIndex.Select);
		Map.PanelTransit(PanelTransitions.PM_ShowTutorial);
		Engine.Run(0.5f);
		TutorialNormalPanel Normal = Root("TutorialNormal").GetComponent<TutorialNormalPanel>();
		Assert.Equal(Global.g_SettingTutorial[(int)TutorialIndex.BattleBasic1].Title, Normal.m_Title.Text);

		Close("TutorialNormal");
		// The queued battle page reuses the same panel, with only its title changed.
		Assert.True(Normal.gameObject.active);
		Assert.Equal(Global.g_SettingTutorial[(int)TutorialIndex.BattleBasic2].Title, Normal.m_Title.Text);

		Close("TutorialNormal");
		Assert.False(Normal.gameObject.active);
		TutorialOtherPanel Other = Root("TutorialOther").GetComponent<TutorialOtherPanel>();
		Assert.True(Other.gameObject.active);
		Assert.Equal(Global.g_SettingTutorial[(int)TutorialIndex.Select].Title, Other.m_Title.Text);

		Close("TutorialOther");
		Assert.False(Other.gameObject.active);
		Assert.Equal(TutorialIndex.Max, Global.g_TutorialID);
		Assert.Empty(Global.g_PendingTutorial);
		// A page shown from the queue does not come back.
		Assert.True(Global.g_PlayerData.IsTutorialPassed(TutorialIndex.BattleBasic2));
		Assert.True(Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Select));
		Assert.Empty(Engine.Errors);
		// This clears the builder so later tests start without this level.
		Engine.LevelBuilder = null;
	}
}
