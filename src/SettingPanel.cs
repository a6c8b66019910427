using UnityEngine;

/// <summary>
/// The options (Prefabs/Setting). Type says which level opened it, which decides the exits it
/// shows: back to the title from the map, back to the map from a mission, back to the mission or
/// the map from a battle.
/// </summary>
public class SettingPanel : GamePanelManagerBase
{
	public SettingType Type;
	public GameObject ToTitleButton;
	public GameObject ToMapButton;
	public GameObject ToMissionButton;

	public override void BringInForward()
	{
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		ToTitleButton.SetActiveRecursively(Type == SettingType.SettingMap);
		ToMapButton.SetActiveRecursively(Type == SettingType.SettingMission || Type == SettingType.SettingBattle);
		ToMissionButton.SetActiveRecursively(Type == SettingType.SettingBattle);
	}

	public void OnPressToTitle()
	{
		Close();
		// The title leads to the realm menu only from the boot state.
		Global.g_WholeGameState = Global.WholeGameState.NewToMap;
		(mySceneManager as MapManager).PlayBackToTitleAnimation();
	}

	public void OnPressToMap()
	{
		Close();
		// Like the lose panel's way back, leaving for the map ends the mission in progress.
		Global.g_PlayerData.ClearGameRecord();
		Global.SavePlayerData();
		Global.g_WholeGameState = Global.WholeGameState.MissionToMap;
		if (Type == SettingType.SettingMission)
			(mySceneManager as MissionManager).PlayBackToMapAnimation();
		else
			SendPanelTransit(PanelTransitions.PM_NormalToMap);
	}

	public void OnPressToMission()
	{
		Close();
		// Like the lose panel's Retry: the mission starts again.
		Global.g_PlayerData.ClearGameRecord();
		Global.g_WholeGameState = Global.WholeGameState.MapToMission;
		SendPanelTransit(PanelTransitions.PM_NormalToMission);
	}

	public void Close()
	{
		myPanel.gameObject.SetActiveRecursively(false);
	}
}
