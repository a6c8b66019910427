/*
 * Handles the lose screen's buttons. Back clears the game record, saves and returns to the map;
 * Retry clears the record and goes back to the mission without saving; Continue costs 1000 money
 * and refills HP, or, when money is short, opens the system panel, from which the coin screen can
 * be reached.
 */
using UnityEngine;

public class ResultLoseScript : GamePanelManagerBase
{

    public GameObject SystemPanel;

	void Start() 
    {
        
	}
	
	void Update() 
    {
	
	}

    public override void BringInForward()
    {
        myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        Reset();
    }

    private void Reset()
    {
        SystemPanel.SetActiveRecursively(false);
    }

    public void BackBtnPressed()
    {
        // Input is blocked before the save and transition back to the map.
        Global.SetBlockInput(true);
        Global.g_PlayerData.ClearGameRecord();
        Global.SavePlayerData();
        Global.g_WholeGameState = Global.WholeGameState.MissionToMap;
        mySceneManager.PanelTransit(PanelTransitions.PM_BackToMap);
    }

    public void RetryBtnPressed()
    {
        Global.g_PlayerData.ClearGameRecord();
        Global.g_WholeGameState = Global.WholeGameState.MapToMission;
        mySceneManager.PanelTransit(PanelTransitions.PM_BackToMission);
    }

    public void ContinueBtnPressed()
    {
        // Needs at least 1000 money. Example: 1500 becomes 500 and HP is set to its maximum before
        // retrying.
        if (Global.g_PlayerData.m_Money >= 1000)
        {
            Global.g_PlayerData.m_Money -= 1000;
            Global.g_PlayerData.m_HP = Global.g_PlayerData.m_HPMax;
            mySceneManager.PanelTransit(PanelTransitions.PM_LoseRetry);
        }
        else
        {
            SystemPanel.SetActiveRecursively(true);
        }
    }

    public void SystemButtonPressed()
    {
        SystemPanel.SetActiveRecursively(false);
    }

    public void SystemCoinPressed()
    {
        SystemPanel.SetActiveRecursively(false);
        mySceneManager.PanelTransit(PanelTransitions.PM_ShowCoin);
    }
}
