using System;
using UnityEngine;

/// <summary>
/// Victory screen: the win grade, the reward added to the player's money, the kill blow, and the
/// item panel when the battle's reward raises a weapon's or an armor's level cap. Its button goes
/// back to the mission.
/// </summary>
public class ResultWinScript : GamePanelManagerBase
{
    // One frame per grade: perfect, big, small, danger
    public PackedSprite WinType;
    public SpriteText BasicPointText;
    public SpriteText BonusText;
    public SpriteText RewardText;
    public SpriteText MoneyText;
    public SpriteText KillBlowText;

    public ResultItemScript ResultItem;

    public override void BringInForward()
    {
        myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        Reset();
    }

    /// <summary>
    /// Shows the result and gives the reward; the node of the battle counts as finished.
    /// </summary>
    public override void Reset()
    {
        SettingGame Game = Global.g_SettingGame[Global.g_GameID];
        bool AllKill = Global.g_KillBlowDamage > 0 && Global.g_KillBlowOverkill;
        uint Reward = GetReward(Game.m_BasicPoint, Global.g_BattleStatus, AllKill);

        WinType.PlayAnim(GetWinGrade(Global.g_BattleStatus.CompleteTurn));
        BasicPointText.Text = Game.m_BasicPoint.ToString();
        BonusText.Text = "+" + (Reward - Game.m_BasicPoint).ToString();
        RewardText.Text = Reward.ToString();

        KillBlowText.gameObject.active = Global.g_KillBlowDamage > 0;
        KillBlowText.Text = Global.g_KillBlowDamage.ToString();

        Global.g_PlayerData.m_Money += Reward;
        MoneyText.Text = Global.g_PlayerData.m_Money.ToString();
        Global.g_PlayerData.NodeFinished(Global.g_NodeIndex);

        // A reward of 1000 + n names weapon n, 2000 + n armor n: an owned one gets one more level
        ResultItem.gameObject.SetActiveRecursively(false);
        if (Game.m_RewardID > 1000 && Game.m_RewardID <= 3000)
        {
            bool IsWeapon = Game.m_RewardID <= 2000;
            uint ItemID = Game.m_RewardID - (IsWeapon ? 1000u : 2000u);
            uint Owned = IsWeapon ? Global.g_PlayerData.m_OwnedWeapon : Global.g_PlayerData.m_OwnedArmor;
            if ((Owned & (1u << (int)ItemID)) != 0)
            {
                uint[] MaxLevel = IsWeapon ? Global.g_PlayerData.m_MaxWeaponLevel : Global.g_PlayerData.m_MaxArmorLevel;
                ResultItem.SetUpData(IsWeapon, ItemID, MaxLevel[ItemID] + 1);
                ResultItem.gameObject.SetActiveRecursively(true);
                ResultItem.BringInForward();
            }
        }
        Global.SetBlockInput(false);
    }

    /// <summary>
    /// The win grade by the turns the battle took: 0 perfect, 1 big, 2 small, 3 danger (also past
    /// the last limit).
    /// </summary>
    public static int GetWinGrade(int CompleteTurn)
    {
        int Grade = 0;
        while (Grade < 3 && CompleteTurn > BattleStatus.g_WinType_Turn[Grade])
        {
            Grade++;
        }
        return Grade;
    }

    /// <summary>
    /// The game's basic point, raised by the perfect factor for a perfect win, the all-kill factor
    /// when the kill blow alone passed the enemy's max HP, and each bonus hand's factor per use.
    /// </summary>
    public static uint GetReward(uint BasicPoint, BattleStatus Status, bool AllKill)
    {
        float Factor = 1.0f;
        if (GetWinGrade(Status.CompleteTurn) == 0)
        {
            Factor += BattleStatus.g_Perfect_Factor;
        }
        if (AllKill)
        {
            Factor += BattleStatus.g_AllKill_Factor;
        }
        for (int i = 0; i < BattleStatus.BONUS_NUTS; i++)
        {
            Factor += Status.NutsCount[i] * BattleStatus.g_Nuts_Factor[i];
        }
        return Convert.ToUInt32(Mathf.RoundToInt(BasicPoint * Factor));
    }

    public void NextBtnPressed()
    {
        Global.SetBlockInput(true);
        Global.SavePlayerData();
        Global.g_WholeGameState = Global.WholeGameState.BattleToMission;
        mySceneManager.PanelTransit(PanelTransitions.PM_BackToMission);
    }
}
