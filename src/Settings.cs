/*
 * Turns raw data into settings in two ways. The Parse* readers pull fields from a byte buffer
 * through a shared ref cursor, so calls must follow the buffer's layout in order. The Read*
 * loaders fetch a text asset, split it through ReadCSV into semicolon rows, skip rows whose first
 * field is not an unsigned integer, and parse fixed column positions into setting objects. Lists
 * keep row order, and two of them start with a placeholder. Mission, game and config tables are
 * dictionaries where a repeated key keeps the later row.
 */
using UnityEngine;
using System.Collections.Generic;

using System.IO;
using System.Text;

public static class Settings
{
    /// <summary>
    /// Each Parse* method reads at cursor and moves cursor past what it read, so successive calls
    /// walk the buffer field by field; a cursor at or past the end throws IndexOutOfRangeException
    /// here.
    /// </summary>
    public static byte ParseByte(byte[] input, ref int cursor)
    {
        byte result = input[cursor];
        cursor++;
        return result;
    }

    public static bool ParseBool(byte[] input, ref int cursor)
    {
        // Convert.ToBoolean maps 0 to false and any nonzero byte to true, so a stored 2 also reads
        // as true.
        bool result = System.Convert.ToBoolean(input[cursor]);
        cursor++;
        return result;
    }

    public static ushort ParseUInt16(byte[] input, ref int cursor)
    {
        // BitConverter reads in the machine's byte order and throws if fewer than two bytes remain
        // after cursor.
        ushort result = System.BitConverter.ToUInt16(input, cursor);
        cursor += 2;
        return result;
    }

    public static uint ParseUInt32(byte[] input, ref int cursor)
    {
        uint result = System.BitConverter.ToUInt32(input, cursor);
        cursor += 4;
        return result;
    }

    public static ulong ParseUInt64(byte[] input, ref int cursor)
    {
        // The read comes before the += here, so when too few bytes remain the exception leaves
        // cursor where it was.
        ulong result = System.BitConverter.ToUInt64(input, cursor);
        cursor += 8;
        return result;
    }

    /// <summary>
    /// Reads one two-byte char. At the end of the buffer, or on a null char, it returns '\0'
    /// without advancing cursor, so a caller looping until '\0' stops at the terminator.
    /// </summary>
    public static char ParseChar(byte[] input, ref int cursor)
    {
        if (cursor >= input.Length)
        {
            Debug.Log("UnExpected - " + cursor);
            return '\0';
        }
        char result = System.BitConverter.ToChar(input, cursor);
        if (result == '\0')
        {
            Debug.Log("result == '\0'");
            return '\0';
        }
        cursor += 2;
        return result;
    }

    /// <summary>
    /// Scans from cursor to the first zero byte, decodes the bytes before it as UTF-8, then steps
    /// past the terminator; three bytes whose third is zero give a two-byte string and leave cursor
    /// at 3.
    /// </summary>
    public static string ParseString(byte[] input, ref int cursor)
    {
        string result = string.Empty;
        int start = cursor;
        // This is the low byte of the char '\0', which is 0 in either byte order.
        byte end = System.BitConverter.GetBytes('\0')[0];
        // The buffer must hold a zero byte at or after cursor; without one the index runs past the
        // end and throws IndexOutOfRangeException.
        while (input[cursor] != end)
        {
            cursor++;
        }
        result = System.Text.Encoding.UTF8.GetString(input, start, cursor - start);
        cursor++;
        return result;
    }
    /// <summary>
    /// Returns the whole asset text, or an empty string when the load yields null; the cast throws
    /// InvalidCastException if the loaded object is not a TextAsset.
    /// </summary>
    public static string ReadText(string Filename)
    {
        string result = string.Empty;
        TextAsset CSV = (TextAsset)Global.LoadLanguage(Filename, typeof(TextAsset));
        if (CSV != null)
            result = CSV.text;
        return result;
    }

    /// <summary>
    /// 讀取CSV檔
    /// </summary>
    /// <param name="CSVFile">檔案名稱和路徑(路徑:Resources/文字檔/~)</param>
    /// <returns>    // 以行为单位文本（所有内容）</returns>
    // 以行为单位文本（所有内容）
    private static string[][] ReadCSV(string CSVFile)
    {
        // Each line becomes one row of fields split on ';' with no quoting, so a field cannot
        // itself contain a semicolon. Rows may differ in length, and a missing asset gives an
        // empty array. A blank line becomes a single empty field, which the loaders' TryParse
        // check on field 0 then skips.
        List<string[]> result = new List<string[]>();
        TextAsset CSV = (TextAsset)Global.LoadLanguage(CSVFile, typeof(TextAsset));
        if (CSV != null)
        {
            StringReader reader = new StringReader(CSV.text);
            if (reader != null)
            {
                string line;

                // ReadLine returns null after the last line, which ends the loop, so a trailing
                // newline adds no extra row.
                do
                {
                    // 读取当前行（读取到换行符\n结束）
                    line = reader.ReadLine();
                    if (line != null)
                    {
                        string[] strlist = line.Split(new char[] { ';' });
                        if (strlist.Length > 0)
                            result.Add(strlist);
                    }
                }
                while (line != null && reader != null);

            }
        }
        return result.ToArray();
    }

    public static List<SangokuCharacter> ReadChar(string CSVFilePath)
    {
        List<SangokuCharacter> results = new List<SangokuCharacter>();
        // With this default first, the first valid row lands at index 1; entries go by position,
        // not by the parsed id.
        results.Add(new SangokuCharacter("1"));
        string[][] rows = ReadCSV(CSVFilePath);
        if (rows.Length > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                SangokuCharacter character = new SangokuCharacter("1");
                uint id;
                // id only filters rows: headers and blank lines fail TryParse and are skipped, and
                // the parsed value is not stored.
                if (!uint.TryParse(rows[i][0], out id)) continue;

                character.Name = rows[i][1];
                character.NameLength = rows[i][1].Length;
                character.TextureID = uint.Parse(rows[i][2]);
                character.NameTexture = rows[i][3];
                // Columns 4-14 hold the eleven Damage values and 15-25 the matching HitEffects. A
                // row needs 34 fields, or indexing throws. Non-numeric text in a parsed column
                // throws FormatException, which aborts the whole load.
                for (int j = 0; j < 11; j++)
                {
                    character.Damage[j] = uint.Parse(rows[i][4 + j]);
                    character.HitEffects[j] = (HitEffect)byte.Parse(rows[i][15 + j]);
                }

                character.ArmorID = uint.Parse(rows[i][26]);
                character.MaxHp = uint.Parse(rows[i][27]);
                character.StartEx = uint.Parse(rows[i][28]);
                character.Skill1 = uint.Parse(rows[i][29]);
                character.Skill2 = uint.Parse(rows[i][30]);
                character.Skill3 = uint.Parse(rows[i][31]);
                character.Card[0] = byte.Parse(rows[i][32]);
                character.Card[1] = byte.Parse(rows[i][33]);

                results.Add(character);
            }
        }
        return results;
    }

    public static List<SangokuCharacterTexture> ReadCharTexture(string CSVFilePath)
    {
        List<SangokuCharacterTexture> results = new List<SangokuCharacterTexture>();
        // As in ReadChar, this default shifts the first data row to index 1.
        results.Add(new SangokuCharacterTexture(string.Empty));
        string[][] rows = ReadCSV(CSVFilePath);
        if (rows.Length > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                SangokuCharacterTexture texture = new SangokuCharacterTexture(string.Empty);
                uint id;
                if (!uint.TryParse(rows[i][0], out id)) continue;

                texture.MainIcon = rows[i][1];
                texture.TopIcon = rows[i][2];
                texture.LeftIcon = rows[i][3];
                texture.CenterX = uint.Parse(rows[i][4]);
                texture.CenterY = uint.Parse(rows[i][5]);

                results.Add(texture);
            }
        }
        return results;
    }

    public static List<SettingWeapon> ReadWeapon(string CSVFilePath)
    {
        // No placeholder is added here, so the first valid row is at index 0.
        List<SettingWeapon> results = new List<SettingWeapon>();
        string[][] rows = ReadCSV(CSVFilePath);

        if (rows.Length > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                SettingWeapon weapon = new SettingWeapon(0);
                uint id;
                if (!uint.TryParse(rows[i][0], out id)) continue;
                weapon.Name = rows[i][1];
                weapon.TextureName = rows[i][2];

                weapon.Price = uint.Parse(rows[i][3]);
                // Same layout as characters: j=0 reads Damage from column 4 and HitEffects from
                // 15, and j=10 reads them from 14 and 25.
                for (int j = 0; j < 11; j++)
                {
                    weapon.Damage[j] = uint.Parse(rows[i][4 + j]);
                    weapon.HitEffects[j] = (HitEffect)byte.Parse(rows[i][15 + j]);
                }

                results.Add(weapon);
            }
        }
        return results;
    }

    public static List<SettingArmor> ReadArmor(string CSVFilePath)
    {
        List<SettingArmor> results = new List<SettingArmor>();
        string[][] rows = ReadCSV(CSVFilePath);

        if (rows.Length > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                SettingArmor armor = new SettingArmor(0);
                uint id;
                if (!uint.TryParse(rows[i][0], out id)) continue;
                armor.Name = rows[i][1];
                armor.TextureName = rows[i][2];
                armor.Price = uint.Parse(rows[i][3]);

                // Effects sit in column pairs: j=0 reads type and value from columns 4 and 5, and
                // j=3 from 10 and 11, so a row needs 12 fields.
                for (int j = 0; j < 4; j++)
                {
                    armor.EffectList[j].Type = (ShieldEffect)byte.Parse(rows[i][4 + j * 2]);
                    armor.EffectList[j].Value = uint.Parse(rows[i][5 + j * 2]);
                }

                results.Add(armor);
            }
        }
        return results;
    }

    public static List<SettingTactic> ReadTactic(string CSVFilePath)
    {
        List<SettingTactic> results = new List<SettingTactic>();
        string[][] rows = ReadCSV(CSVFilePath);

        if (rows.Length > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                SettingTactic tactic = new SettingTactic(0);
                uint id;
                if (!uint.TryParse(rows[i][0], out id)) continue;
                // The id already checked by TryParse is parsed again into the tactic, and the list
                // stays in row order.
                tactic.m_TacticID = uint.Parse(rows[i][0]);
                tactic.m_Name = rows[i][1];
                tactic.m_Price = uint.Parse(rows[i][2]);
                tactic.m_Description = rows[i][3];
                results.Add(tactic);
            }
        }
        return results;
    }

    public static List<SettingTutorial> ReadTutorial(string CSVFilePath)
    {
        List<SettingTutorial> results = new List<SettingTutorial>();
        string[][] rows = ReadCSV(CSVFilePath);

        if (rows.Length > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                SettingTutorial tutorial = new SettingTutorial(0);
                uint id;
                if (!uint.TryParse(rows[i][0], out id)) continue;
                tutorial.ButtonTexture = rows[i][1];
                tutorial.Button1X = uint.Parse(rows[i][2]);
                tutorial.Button1Y = uint.Parse(rows[i][3]);
                tutorial.Button2X = uint.Parse(rows[i][4]);
                tutorial.Button2Y = uint.Parse(rows[i][5]);
                tutorial.IconIndex = uint.Parse(rows[i][6]);
                tutorial.IconX = uint.Parse(rows[i][7]);
                tutorial.IconY = uint.Parse(rows[i][8]);
                tutorial.SkillIndex = uint.Parse(rows[i][9]);
                tutorial.StatusIndex = uint.Parse(rows[i][10]);
                tutorial.Title = rows[i][11];
                tutorial.Description = rows[i][12];

                results.Add(tutorial);
            }
        }
        return results;
    }

    public static Dictionary<uint, SettingMission>[] ReadMission(string CSVFilePath)
    {
        Dictionary<uint, SettingMission>[] results = new Dictionary<uint, SettingMission>[3];

        for (uint i = 0; i < 3; i++)
        {
            results[i] = new Dictionary<uint, SettingMission>();
        }

        string[][] rows = ReadCSV(CSVFilePath);
        if (rows.Length > 0)
        {
            uint currentID = 0;
            for (uint i = 0; i < rows.Length; i++)
            {
                if (uint.TryParse(rows[i][0], out currentID))
                {
                    SettingMission mission = new SettingMission(0);
                    string preMissionList = string.Empty;
                    // Realm is the first column mod 3, so 7 gives realm 1. The key below is the
                    // mission ID from column 1, so two rows with the same realm and mission ID
                    // keep only the later one.
                    mission.m_RealmType = (RealmType)((uint.Parse(rows[i][0])) % 3);
                    mission.m_MissionID = uint.Parse(rows[i][1]);
                    mission.m_MissionName = rows[i][2];
                    preMissionList = rows[i][3];
                    mission.m_MissionNameTexture = rows[i][4];
                    mission.m_FlagPosition.x = uint.Parse(rows[i][5]);
                    // Negating a uint widens it to a long first, so 5 becomes -5 in the float.
                    mission.m_FlagPosition.y = -uint.Parse(rows[i][6]);
                    mission.m_FlagPosition.z = uint.Parse(rows[i][7]);
                    mission.m_FlagStyle = uint.Parse(rows[i][8]);
                    mission.m_StoryScriptName = rows[i][9];
                    mission.m_MissionBackgroundTexture = rows[i][10];
                    mission.m_PlayerCharacterID = uint.Parse(rows[i][11]);
                    mission.m_RecoveryCount = uint.Parse(rows[i][12]);

                    // Columns 13-20 hold eight game IDs and 21-30 ten road flags, where any
                    // nonzero number means true, so a row needs 31 fields.
                    for (uint j = 0; j < 8; j++)
                    {
                        mission.m_GameIDList[j] = uint.Parse(rows[i][13 + j]);
                    }

                    for (uint j = 0; j < 10; j++)
                    {
                        mission.m_RoadFlagList[j] = (uint.Parse(rows[i][21 + j]) == 0) ? false : true;
                    }
                    // Each comma-separated number n in column 3 sets bit n, so "0,3" yields 1 | 8
                    // = 9. The column must hold at least one integer, because an empty value makes
                    // int.Parse throw.
                    string[] scoreArray = preMissionList.Split(',');
                    for (uint j = 0; j < scoreArray.Length; j++)
                    {
                        mission.m_PreMissionScore |= (uint)(1 << (int.Parse(scoreArray[j])));
                    }

                    results[(uint)mission.m_RealmType][mission.m_MissionID] = mission;
                }
            }
        }
        return results;
    }

    public static Dictionary<uint, SettingGame> ReadGame(string CSVFilePath)
    {
        Dictionary<uint, SettingGame> results = new Dictionary<uint, SettingGame>();

        string[][] rows = ReadCSV(CSVFilePath);
        uint currentID = 0;
        for (uint i = 0; i < rows.Length; i++)
        {
            // Rows are keyed by the game ID in column 0, and columns 10 and 11 become true for any
            // nonzero value.
            if (uint.TryParse(rows[i][0], out currentID))
            {
                SettingGame game = new SettingGame(0);
                game.m_GameID = uint.Parse(rows[i][0]);
                game.m_BackgroundTexture = rows[i][1];
                game.m_SkyTexture = rows[i][2];
                game.m_CharacterID = uint.Parse(rows[i][3]);
                game.m_RewardID = uint.Parse(rows[i][4]);
                game.m_InitHP = uint.Parse(rows[i][5]);
                game.m_InitBuff = uint.Parse(rows[i][6]);
                game.m_InitEnemyHP = uint.Parse(rows[i][7]);
                game.m_InitEnemyBuff = uint.Parse(rows[i][8]);
                game.m_BasicPoint = uint.Parse(rows[i][9]);
                game.m_BossNode = (uint.Parse(rows[i][10]) == 0) ? false : true;
                game.m_TreasureNode = (uint.Parse(rows[i][11]) == 0) ? false : true;

                results[game.m_GameID] = game;
            }
        }
        return results;
    }

    public static Dictionary<string, SettingConfig> ReadConfig(string CSVFilePath)
    {
        Dictionary<string, SettingConfig> results = new Dictionary<string, SettingConfig>();

        string[][] rows = ReadCSV(CSVFilePath);
        uint currentID = 0;
        for (uint i = 0; i < rows.Length; i++)
        {
            // Column 0 only has to be a uint to admit the row. The key is the name in column 1,
            // and column 2 parses as a signed int, so negative values load.
            if (uint.TryParse(rows[i][0], out currentID))
            {
                SettingConfig config = new SettingConfig(string.Empty);
                config.IntValue = int.Parse(rows[i][2]);
                config.StringValue = rows[i][3];

                results[rows[i][1]] = config;
            }
        }
        return results;
    }
}
