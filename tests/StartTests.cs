using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The start: level 0's GameBase boots to the map level, the title gives way to the realm map, and
// the save decides which mission flags a realm opens.
public class StartTests
{

	// Mission ids of a realm's flags that a player may press.
	static List<uint> OpenFlags(RealmType Realm)
	{
		List<uint> Open = new List<uint>();
		foreach (SettingMission Mission in Global.g_SettingMission[(int)Realm].Values)
		{
			if (Global.g_PlayerData.IsMissionFinished((uint)Realm, Mission.m_PreMissionScore))
			{
				Open.Add(Mission.m_MissionID);
			}
		}
		return Open;
	}

	[Fact]
	public void BootShowsTheTitleThenTheRealmMapWithItsFlags()
	{
		Engine.PrefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		try
		{
			Engine.Reset();
			Engine.LevelBuilder = Host.BuildLevel;
			Engine.LoadLevel(0);
			MapManager Map = null;
			Assert.True(Frames.RunUntil(() => (Map = UnityEngine.Object.FindObjectOfType(typeof(MapManager)) as MapManager) != null && Map.m_PanelReady, 5));
			TitlePanel Title = UnityEngine.Object.FindObjectOfType(typeof(TitlePanel)) as TitlePanel;
			MapPanel Panel = UnityEngine.Object.FindObjectOfType(typeof(MapPanel)) as MapPanel;
			Assert.True(UIManager.Tap(Title.transform.Find("Start").GetComponent<UIButton>()));
			Engine.Run(0.5f);
			Assert.False(Title.gameObject.active);
			Assert.Equal("200", Panel.m_MoneyText.Text);
			Assert.Equal("100/100", Panel.m_HPText.Text);

			Assert.True(UIManager.Tap(Panel.m_ButtonNg));
			Engine.Run(2.0f);
			List<uint> Shown = new List<uint>();
			foreach (GameObject Root in Engine.Roots)
			{
				MapFlag Flag = Root.GetComponent<MapFlag>();
				if (Flag != null && Root.active && Flag.Flag.gameObject.active)
				{
					Shown.Add(Flag.GetMissionID());
				}
			}
			Assert.Equal(new List<uint> { 1 }, Shown);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			File.Delete(Engine.PrefsPath);
			Engine.PrefsPath = null;
			Engine.LevelBuilder = null;
		}
	}

	[Fact]
	public void ASaveOpensTheFlagsWhosePrerequisitesItFinished()
	{
		Engine.PrefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		try
		{
			Engine.Reset();
			Global.LoadSettings();
			Global.LoadPlayerData();
			Assert.Equal(new List<uint> { 1 }, OpenFlags(RealmType.Ng));
			Assert.Equal(new List<uint> { 1 }, OpenFlags(RealmType.Shu));

			Global.g_PlayerData.MissionFinished((uint)RealmType.Ng, 1);
			Global.SavePlayerData();
			Engine.Reset();
			Global.LoadPlayerData();
			Assert.Equal(new List<uint> { 1, 2, 3 }, OpenFlags(RealmType.Ng));
			Assert.Equal(new List<uint> { 1 }, OpenFlags(RealmType.Shu));
		}
		finally
		{
			File.Delete(Engine.PrefsPath);
			Engine.PrefsPath = null;
		}
	}
}
