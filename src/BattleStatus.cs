/*
 * Keeps per-battle tallies, one counter for each of four bonus hand kinds plus a completion turn,
 * alongside static tuning values read once from the settings config when the class is first used.
 * Percentage settings become fractions by multiplying by .01, so a setting of 25 gives 0.25. Reset
 * zeroes the same fields the constructor sets, so one instance can be reused for the next battle.
 */
using UnityEngine;

public class BattleStatus
{
    public const int BONUS_NUTS = 4;

    public static int[] g_WinType_Turn = {Global.g_SettingConfig["PerfectWinTurn"].IntValue,
                                          Global.g_SettingConfig["BigWinTurn"].IntValue, 
                                          Global.g_SettingConfig["SmallWinTurn"].IntValue, 
                                          Global.g_SettingConfig["DangerWinTurn"].IntValue};
    public static float g_Perfect_Factor = Global.g_SettingConfig["PerfectPercentage"].IntValue * .01f;
    public static float g_AllKill_Factor = Global.g_SettingConfig["AllKillPercentage"].IntValue * .01f;
    /// <summary>
    /// Four factors, matching BONUS_NUTS and the length of NutsCount.
    /// </summary>
    public static float[] g_Nuts_Factor = {Global.g_SettingConfig["4KindPercentage"].IntValue * .01f, 
                                           Global.g_SettingConfig["StraightFlushPercentage"].IntValue * .01f,
                                           Global.g_SettingConfig["RoyalPercentage"].IntValue * .01f,
                                           Global.g_SettingConfig["5KindPercentage"].IntValue * .01f};


    public int[] NutsCount;
    public int CompleteTurn;

    public BattleStatus()
    {
        NutsCount = new int[BONUS_NUTS];

        for (int i = 0; i < BONUS_NUTS; ++i)
        {
            NutsCount[i] = 0;
        }

        CompleteTurn = 0;
    }

    public void Reset()
    {
        for (int i = 0; i < BONUS_NUTS; ++i)
        {
            NutsCount[i] = 0;
        }

        CompleteTurn = 0;
    }
}
