using UnityEngine;

/// <summary>
/// A character of the character table (Settings.ReadChar): the enemy a game names, or the
/// player's side, which battle builds empty and fills from the player's weapon and data.
/// </summary>
public class SangokuCharacter
{
	public string Name;
	public int NameLength;
	public uint TextureID;
	public string NameTexture;
	// Damage and hit effect of each hand, indexed by SangokuNuts (0 = no hand).
	public uint[] Damage;
	public HitEffect[] HitEffects;
	public uint ArmorID;
	public uint MaxHp;
	public uint Hp;
	public uint StartEx;
	public uint Skill1;
	public uint Skill2;
	public uint Skill3;
	// Two fixed cards of the character; 99 = none.
	public byte[] Card;

	public SangokuCharacter(string CharacterName)
	{
		Name = CharacterName;
		NameLength = CharacterName.Length;
		NameTexture = string.Empty;
		Damage = new uint[(int)SangokuNuts.MAX];
		HitEffects = new HitEffect[(int)SangokuNuts.MAX];
		Card = new byte[2] { 99, 99 };
	}
}

/// <summary>
/// A row of the character texture table: the icon names and the portrait's centre offset.
/// </summary>
public class SangokuCharacterTexture
{
	public string MainIcon;
	public string TopIcon;
	public string LeftIcon;
	public uint CenterX;
	public uint CenterY;

	public SangokuCharacterTexture(string Icon)
	{
		MainIcon = Icon;
		TopIcon = Icon;
		LeftIcon = Icon;
	}
}
