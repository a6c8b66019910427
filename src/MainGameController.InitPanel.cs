/*
 * Builds the battle board as a Unity coroutine. It first records where cards snap onto each drop
 * target, then creates a pool of 33 card objects, one per frame. After that it allocates the 5x5
 * play grid and two 4-card hands, and derives player and enemy combat data from the global
 * settings tables. Finally it preloads one inactive effect object per distinct hit effect either
 * side can cause, adds fixed attack, block and power-up effects, and creates both skill managers.
 * Everything assigned after the card loop stays unset until the coroutine has run to its end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MainGameController : GamePanelManagerBase
{
	/// <summary>
	/// Coroutine InitPanel, so the card pool is built across several frames; fields set after the loop
	/// stay unset until it finishes.
	/// </summary>
	public IEnumerator InitPanel()
	{
		m_BattlePanelScript = (BattlePanelScript)((BattleManager)mySceneManager).GetPanelManager(GamePanels.BattleMain);

		// Snap points sit 20 units below each collider's centre, and the same offset is reused for
		// all three target groups.
		float dropOffsetY = -20;
		// Each snap point is index-aligned with its target and equals the target's world position
		// plus its BoxCollider centre. For example, a target at (100, 50) with collider centre (0,
		// 10) gives (100, 40).
		m_DropPositions = new Vector2[m_DropTargets.Length];

		for (int i = 0; i < m_DropTargets.Length; i++)
		{
			m_DropTargets[i].m_MainGameController = this;
			// Every target needs a BoxCollider, because the centre is read without a null check.
			BoxCollider boxCollider = m_DropTargets[i].GetComponent<BoxCollider>();
			m_DropPositions[i] = new Vector2(m_DropTargets[i].gameObject.transform.position.x + boxCollider.center.x,
				m_DropTargets[i].gameObject.transform.position.y + boxCollider.center.y + dropOffsetY);
		}

		m_PlayerCardPositions = new Vector2[m_PlayerDropTargets.Length];

		// Same computation for the player's targets, and again for the enemy's targets below.
		for (int i = 0; i < m_PlayerDropTargets.Length; i++)
		{
			m_PlayerDropTargets[i].m_MainGameController = this;
			BoxCollider boxCollider = m_PlayerDropTargets[i].GetComponent<BoxCollider>();
			m_PlayerCardPositions[i] = new Vector2(m_PlayerDropTargets[i].gameObject.transform.position.x + boxCollider.center.x,
				m_PlayerDropTargets[i].gameObject.transform.position.y + boxCollider.center.y + dropOffsetY);
		}

		m_EnemyCardPositions = new Vector2[m_EnemyDropTargets.Length];

		for (int i = 0; i < m_EnemyDropTargets.Length; i++)
		{
			m_EnemyDropTargets[i].m_MainGameController = this;
			BoxCollider boxCollider = m_EnemyDropTargets[i].GetComponent<BoxCollider>();
			m_EnemyCardPositions[i] = new Vector2(m_EnemyDropTargets[i].gameObject.transform.position.x + boxCollider.center.x,
				m_EnemyDropTargets[i].gameObject.transform.position.y + boxCollider.center.y + dropOffsetY);
		}

		// Must run before any masking, since PlayCardMask.Init caches the grid corner and cell
		// size that its positioning relies on.
		m_PlayCardMask.Init();

		m_SangokuCardPool = new List<GameObject>();

		GameObject cardPrefab = (GameObject)Global.LoadLanguage("Prefabs/CardObject");
		// Records the prefab's z position, which every pooled card is created at.
		m_CardZ = cardPrefab.transform.position.z;
		for(int i=0; i<33; i++)
		{
			GameObject card = (GameObject)Instantiate(cardPrefab);
			// Yielding an ordinary object suspends the coroutine until the next frame, so the 33
			// cards are spread over 33 frames.
			yield return card;
			card.GetComponent<CardGenerator>().Init(m_CardSpriteManager);

			m_SangokuCardPool.Add(card);
		}

		// The drag controller receives the pool only after all 33 cards exist and are initialised.
		m_CardDragController.SetDelegates(m_SangokuCardPool);

		m_WholeDeck = new List<byte>();

		// The board is indexed [row][column], with a byte per cell and a parallel array holding
		// that cell's card object.
		m_PlayCardPanel = new byte[5][];
		m_PublicCardPool = new GameObject[5][];
		
		for(int row=0; row<5; row++)
		{
			m_PlayCardPanel[row] = new byte[5];
			m_PublicCardPool[row] = new GameObject[5];
		}

		// Two hands of four slots each, again as parallel byte and object arrays.
		m_HandCard = new byte[2][];
		m_HandCardPool = new GameObject[2][];

		for(int hand=0; hand<2; hand ++)
		{
			m_HandCard[hand] = new byte[4];
			m_HandCardPool[hand] = new GameObject[4];
		}

		m_Random = new System.Random();

		m_PlayerCharacter = new SangokuCharacter(String.Empty);

		// The equipped weapon's base settings are scaled to its owned level. The player takes
		// damage and hit effects from the result, while max HP comes from saved player data.
		SettingWeapon weaponData = Global.CalculateWeaponDamage(Global.g_SettingWeapon[Convert.ToInt32(Global.g_PlayerData.m_EquippedWeapon)],
			Global.g_PlayerData.m_OwnedWeaponLevel[Global.g_PlayerData.m_EquippedWeapon]);

		m_PlayerCharacter.Damage = weaponData.Damage;
		m_PlayerCharacter.HitEffects = weaponData.HitEffects;
		m_PlayerCharacter.MaxHp = Global.g_PlayerData.m_HPMax;
		m_EnemyCharacter = Global.g_SettingsChar[Convert.ToInt32(Global.g_SettingGame[Global.g_GameID].m_CharacterID)];

		m_EnemyArmor = default(SettingArmor);
		m_EnemyArmor.EffectList = new ArmorEffect[4];
		m_EnemyArmorDefault = default(SettingArmor);
		m_EnemyArmorDefault.EffectList = new ArmorEffect[4];

		m_PlayerEffect = new uint[16];
		m_EnemyEffect = new uint[16];
	
		m_PlayerCharacter.Skill1 = Global.g_PlayerData.m_EquippedSkill;

		// Same length as the player's hit effects, with every entry None.
		m_EmptyHitEffect = new HitEffect[m_PlayerCharacter.HitEffects.Length];
		for(int i=0; i<m_EmptyHitEffect.Length; i++)
		{
			m_EmptyHitEffect[i] = HitEffect.None;
		}

		((BattleManager)mySceneManager).SetUpCharacter(Convert.ToInt32(Global.g_SettingMission[(int)Global.g_RealmType][Global.g_MissionID].m_PlayerCharacterID),
			Convert.ToInt32(Global.g_SettingGame[Global.g_GameID].m_CharacterID));

		// Collects the distinct non-zero hit effects of both sides from their first 11 slots,
		// player before enemy at each index, so both HitEffects arrays need at least 11 entries.
		// For example, player [Fire, None, …] and enemy [Fire, Poison, …] give [Fire, Poison].
		m_EffectList = new List<HitEffect>();
		for(int i=0; i<11; i++)
		{
			if((byte)m_PlayerCharacter.HitEffects[i] > 0 && !m_EffectList.Contains(m_PlayerCharacter.HitEffects[i]))
			{
				m_EffectList.Add(m_PlayerCharacter.HitEffects[i]);
			}

			if((byte)m_EnemyCharacter.HitEffects[i] > 0 && !m_EffectList.Contains(m_EnemyCharacter.HitEffects[i]))
			{
				m_EffectList.Add(m_EnemyCharacter.HitEffects[i]);
			}
		}

		// Each collected effect gets one object, which generates its card effects and is then
		// deactivated. An effect without a case below adds no manager, and the positions in
		// m_EffectList and m_EffectManagers then no longer match.
		m_EffectManagers = new List<EffectManager>();
		for(int i=0; i<m_EffectList.Count; i++)
		{
			switch(m_EffectList[i])
			{
			case HitEffect.Arrow:
				GameObject arrow = (GameObject)Instantiate(Global.LoadLanguage("Exports/Arrow"));
				m_EffectManagers.Add(arrow.GetComponent<EffectManager>());
				arrow.GetComponent<EffectManager>().GenerateCardEffects2();
				arrow.SetActiveRecursively(false);
				break;
			case HitEffect.Fire:
				GameObject fire = (GameObject)Instantiate(Global.LoadLanguage("Exports/Fire"));
				m_EffectManagers.Add(fire.GetComponent<EffectManager>());
				fire.GetComponent<EffectManager>().GenerateCardEffects2();
				fire.SetActiveRecursively(false);
				break;
			case HitEffect.Poison:
				GameObject poison = (GameObject)Instantiate(Global.LoadLanguage("Exports/Poison"));
				m_EffectManagers.Add(poison.GetComponent<EffectManager>());
				poison.GetComponent<EffectManager>().GenerateCardEffects2();
				poison.SetActiveRecursively(false);
				break;
			case HitEffect.Stone:
				GameObject stone = (GameObject)Instantiate(Global.LoadLanguage("Exports/Stone"));
				m_EffectManagers.Add(stone.GetComponent<EffectManager>());
				stone.GetComponent<EffectManager>().GenerateCardEffects2();
				stone.SetActiveRecursively(false);
				break;
			case HitEffect.Thunder:
				GameObject thunder = (GameObject)Instantiate(Global.LoadLanguage("Exports/Thunder"));
				m_EffectManagers.Add(thunder.GetComponent<EffectManager>());
				thunder.GetComponent<EffectManager>().GenerateCardEffects2();
				thunder.SetActiveRecursively(false);
				break;
			case HitEffect.Water:
				GameObject water = (GameObject)Instantiate(Global.LoadLanguage("Exports/Water"));
				m_EffectManagers.Add(water.GetComponent<EffectManager>());
				water.GetComponent<EffectManager>().GenerateCardEffects2();
				water.SetActiveRecursively(false);
				break;
			case HitEffect.Chaos:
				GameObject chaos = (GameObject)Instantiate(Global.LoadLanguage("Exports/Chaos"));
				m_EffectManagers.Add(chaos.GetComponent<EffectManager>());
				chaos.GetComponent<EffectManager>().GenerateCardEffects2();
				chaos.SetActiveRecursively(false);
				break;
			case HitEffect.LifeSteal:
				GameObject LifeSteal = (GameObject)Instantiate(Global.LoadLanguage("Exports/Money"));
				m_EffectManagers.Add(LifeSteal.GetComponent<EffectManager>());
				LifeSteal.GetComponent<EffectManager>().GenerateCardEffects2();
				LifeSteal.SetActiveRecursively(false);
				break;
			case HitEffect.Pierce:
				GameObject Pierce = (GameObject)Instantiate(Global.LoadLanguage("Exports/Brokes"));
				m_EffectManagers.Add(Pierce.GetComponent<EffectManager>());
				Pierce.GetComponent<EffectManager>().GenerateCardEffects2();
				Pierce.SetActiveRecursively(false);
				break;
			case HitEffect.Pwup:
				GameObject pwup = (GameObject)Instantiate(Global.LoadLanguage("Exports/Pwup"));
				m_EffectManagers.Add(pwup.GetComponent<EffectManager>());
				pwup.GetComponent<EffectManager>().GenerateCardEffects2();
				pwup.SetActiveRecursively(false);
				break;
			}
		}
	
		// Attack, Block and a second Pwup are always appended, so they fill the last three slots
		// of m_EffectManagers, and Pwup can appear twice.
		GameObject attack = (GameObject)Instantiate(Global.LoadLanguage("Exports/Attack"));
		m_EffectManagers.Add(attack.GetComponent<EffectManager>());
		attack.GetComponent<EffectManager>().GenerateCardEffects2();
		attack.SetActiveRecursively(false);

		GameObject block = (GameObject)Instantiate(Global.LoadLanguage("Exports/Block"));
		m_EffectManagers.Add(block.GetComponent<EffectManager>());
		block.GetComponent<EffectManager>().GenerateCardEffects2();
		block.SetActiveRecursively(false);

		GameObject pwup2 = (GameObject)Instantiate(Global.LoadLanguage("Exports/Pwup"));
		m_EffectManagers.Add(pwup2.GetComponent<EffectManager>());
		pwup2.GetComponent<EffectManager>().GenerateCardEffects2();
		pwup2.SetActiveRecursively(false);

		// Runs last, after both characters' Skill1 values are set, with true for the player and
		// false for the enemy.
		m_PlayerSkillManager = SetupSkill(true, m_PlayerCharacter.Skill1);
		m_EnemySkillManager = SetupSkill(false, m_EnemyCharacter.Skill1);
	}
}
