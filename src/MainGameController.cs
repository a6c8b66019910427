/*
 * Runs one card battle: it resets the board, deals cards with animated coroutines and plays the
 * player's draw phase, which ticks status effects down, applies poison damage, draws cards and
 * queues tutorials. Card values live in byte grids that use 99 for an empty slot. The card
 * GameObjects showing those values are taken from the front of m_SangokuCardPool and tracked in
 * m_PublicCardPool or m_HandCardPool until Reset parks them and returns them to the pool. The
 * expected order is Reset, then DistributeCard, whose animation moves on to the PM_PlayerDrawCard
 * transition. Update starts the enemy AI while the game state is EnemyActionPhase.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class MainGameController : GamePanelManagerBase
{
	// Card pools
	public SpriteManager m_CardSpriteManager;
	
	// Drop Area manager
	public CardDragController m_CardDragController;
	
	// Movable mask
	public GameObject	MovableMask1, MovableMask2;
	
	// Drop area
	public DropTarget[] m_DropTargets;
	/// <summary>
	/// Indexed as row*5+column over the 5x5 panel; DistributeAnimation uses 5 + 5*i + 1 + j for
	/// cell [i+1][j+1].
	/// </summary>
	private Vector2[] m_DropPositions;
	public DropTarget[] m_PlayerDropTargets;
	/// <summary>
	/// The player's four hand slots, which MoveObjectToCenter addresses as target indices 25 to 28.
	/// </summary>
	private Vector2[] m_PlayerCardPositions;
	public DropTarget[] m_EnemyDropTargets;
	/// <summary>
	/// The enemy's four hand slots, which MoveObjectToCenter addresses as target indices 29 to 32.
	/// </summary>
	private Vector2[] m_EnemyCardPositions;
	
	// Card z axis
	private float m_CardZ = 0f;
	
	// Play card panel mask
	public PlayCardMask	m_PlayCardMask;
	
	// Card managing lists
	private List<GameObject> m_SangokuCardPool;
	/// <summary>
	/// Holds the card object shown in each m_PlayCardPanel cell, so that Reset can hand every
	/// non-null object back to m_SangokuCardPool.
	/// </summary>
	private GameObject[][] m_PublicCardPool; 	// serve as clean up
	private GameObject[][] m_HandCardPool; 		// serve as clean up
	/// <summary>
	/// Card ids in draw order; every draw takes index 0 and removes it.
	/// </summary>
	private List<byte> m_WholeDeck;
	private byte[][] m_PlayCardPanel;			// 99 is empty
	/// <summary>
	/// Row 0 is the player's hand and row 1 the enemy's, with four slots each.
	/// </summary>
	private byte[][] m_HandCard; 				// 99 is empty

	private System.Random m_Random;
	/// <summary>
	/// The Time.time before which Update will not start AIAction again.
	/// </summary>
	private float m_Timer;
	
	// Data
	public SangokuCharacter m_PlayerCharacter, m_EnemyCharacter;
	
	// Player effect armor data
	private SettingArmor m_PlayerArmor;
	
	// Enemy effect armor data
	private SettingArmor m_EnemyArmor;
	
	// Armor effect variable
	private uint[] m_PlayerEffect, m_EnemyEffect;
	
	// PM Status
	private bool m_PlayerPassed, m_EnemyPassed;
	/// <summary>
	/// Ex values start from each character's StartEx; the draw phase checks m_PlayerEx &gt;= 100
	/// for the Musou tutorial.
	/// </summary>
	private uint m_PlayerEx, m_EnemyEx;
	
	private bool m_PlayerSkillUsed, m_EnemySkillUsed;
	private EffectAnimationManager m_PlayerSkillManager; // For display only
	private EffectAnimationManager m_EnemySkillManager; // For display only
	
	// Sound
	public AudioSource SoundBattle;
	
	// Constants - effect
	private uint POISON_TURN = Convert.ToUInt32(Global.g_SettingConfig["PoisonTurn"].IntValue);
	/// <summary>
	/// A percentage of max HP per poison tick: MaxHp 500 with a setting of 10 gives RoundToInt(50)
	/// = 50 damage.
	/// </summary>
	private uint POISON_DAMAGE = Convert.ToUInt32(Global.g_SettingConfig["PoisonDamage"].IntValue);
	private uint CHAINED_TURN = 3;
	private uint CHAOS_TURN = Convert.ToUInt32(Global.g_SettingConfig["ChaosTurn"].IntValue);
	private uint IRON_TURN = 2;
	private uint THUNDER_TURN = Convert.ToUInt32(Global.g_SettingConfig["ThunderTurn"].IntValue);
	private uint ARROW_TURN = Convert.ToUInt32(Global.g_SettingConfig["ArrowTurn"].IntValue);
	private uint ARROW_EFFECT = Convert.ToUInt32(Global.g_SettingConfig["ArrowPercentage"].IntValue);
	
	// Constants - skill effect value
	private uint DAMAGE_PER_CARD = 20;
	private uint STONE_EFFECT = Convert.ToUInt32(Global.g_SettingConfig["StoneEffect"].IntValue);
	private uint SHOUT_TURN = 1;
	private uint SNAKE_TURN = 1;
	private uint COMBINED_TURN = 1;
	private uint CHARGE_TURN = 5;
	private uint GOD_TURN = 5;
	private uint STEAL_TURN = 5;
	private uint FOODLESS_TURN = 3;

	// Constants - combo ratio
	private float COMBO2_RATIO = Global.g_SettingConfig["2ComboPercentage"].IntValue * 0.01f + 1.0f;
	/// <summary>
	/// Percentage settings become multipliers: a setting of 20 gives 0.2 + 1.0 = 1.2.
	/// </summary>
	private float COMBO3_RATIO = Global.g_SettingConfig["3ComboPercentage"].IntValue * 0.01f + 1.0f;
	private float COMBO4_RATIO = Global.g_SettingConfig["4ComboPercentage"].IntValue * 0.01f + 1.0f;
	private float COMBO5_RATIO = Global.g_SettingConfig["5ComboPercentage"].IntValue * 0.01f + 1.0f;
	private uint EXGain1Hit = Convert.ToUInt32(Global.g_SettingConfig["EXGain1Hit"].IntValue);
	private uint EXGain2Hit = Convert.ToUInt32(Global.g_SettingConfig["EXGain2Hit"].IntValue);
	private uint EXGain3Hit = Convert.ToUInt32(Global.g_SettingConfig["EXGain3Hit"].IntValue);
	private uint EXGain4Hit = Convert.ToUInt32(Global.g_SettingConfig["EXGain4Hit"].IntValue);
	private uint EXGain5Hit = Convert.ToUInt32(Global.g_SettingConfig["EXGain5Hit"].IntValue);
	/// <summary>
	/// A fraction, not a multiplier: a setting of 10 gives 0.1 with no 1.0 added.
	/// </summary>
	private float HEAL_PER_CARD = Global.g_SettingConfig["HealPerCardPercentage"].IntValue * 0.01f;
	private uint PROFIT_TURN = 2;
	private uint PW_UP_TURN = Convert.ToUInt32(Global.g_SettingConfig["PwUpTurn"].IntValue);
	private float PW_UP_PER_CARD = Global.g_SettingConfig["PwUpPerCardPercentage"].IntValue * 0.01f;
	
	// Helper
	private SettingArmor m_PlayerArmorDefault;
	private SettingArmor m_EnemyArmorDefault;
	/// <summary>
	/// Reset to 0 each time the player enters the play-card phase.
	/// </summary>
	private int m_CardActionCount = 0;
	private GameObject m_MovingCard = null;
	/// <summary>
	/// Set to 1 by Reset and passed to SetTurnText after dealing.
	/// </summary>
	private uint m_Turn;
	private List<HitEffect> m_EffectList;
	private List<EffectManager> m_EffectManagers;
	private BattlePanelScript m_BattlePanelScript;
	private uint m_PendingDamage;
	private uint m_PendingReturnDamage;
	private HitEffect[] m_EmptyHitEffect;
	
	// Tutorial helper
	private bool t_AttackGameEnd = false;
	private uint t_SpadeCount, t_HeartCount, t_ClubCount, t_DiamondCount;
	private uint t_ArmorStartPercentage;
	private uint t_ArmorEndPercentage;
	
	void Awake()
	{
		// Publishes this instance through Global before any Start runs.
		Global.g_MainGameController = this;
		
        SoundBattle.ignoreListenerVolume = true;
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Polled every frame; the timer keeps AIAction from being started on every frame of the
		// enemy phase.
		if(Global.g_GameState == GameState.EnemyActionPhase)
		{
			if(Time.time > m_Timer)
			{
				// Pushes the next allowed start 60 seconds ahead, so AIAction is started again
				// only if the phase lasts that long.
				m_Timer = Time.time + 60.0f;
	        	StartCoroutine(AIAction());
			}
		}
	}
	
	/// <summary>
	/// Shows the panel and starts a fresh battle; passing false means the stored HP is scaled by
	/// the game's m_InitHP.
	/// </summary>
	public override void BringInForward()
	{
        myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		Reset(false);
	}
	
	/// <summary>
	/// Restores every grid, character, armor and effect value to its starting state, rebuilds and
	/// shuffles the deck, and places any cards the characters already hold. Input stays blocked
	/// until the draw phase unblocks it.
	/// </summary>
	public void Reset(bool IsContinue)
	{
        Global.SetBlockInput(true);
		m_CardDragController.Reset();
		
		// PlayCardPanel
		for(int i = 0; i < 5; i++)
		{
			for(int j = 0; j < 5; j++)
			{
				// 99 marks an empty cell across every grid.
				m_PlayCardPanel[i][j] = 99;
				if(m_PublicCardPool[i][j] != null)
				{
					// Parks the object off-screen before returning it to the free pool, then
					// clears its slot so the object is not returned twice.
					m_PublicCardPool[i][j].transform.position = new Vector3(1020, -320, m_CardZ);
					m_SangokuCardPool.Add(m_PublicCardPool[i][j]);
					m_PublicCardPool[i][j] = null;
				}
			}
		}
		
		// Player's hand
		for(int i = 0; i < 2; i++)
		{
			for(int j = 0; j < 4; j++)
			{
				m_HandCard[i][j] = 99;
				if(m_HandCardPool[i][j] != null)
				{
					m_HandCardPool[i][j].transform.position = new Vector3(1020, -320, m_CardZ);
					m_SangokuCardPool.Add(m_HandCardPool[i][j]);
					m_HandCardPool[i][j] = null;
				}
			}
		}
		
		// Player data
		m_PlayerCharacter.Hp = Global.g_PlayerData.m_HP;
		m_PlayerCharacter.StartEx = Global.g_PlayerData.m_Ex;
		if(IsContinue == false)
		{
			// Applies only to a new battle: HP 800 with m_InitHP 50 becomes 400. A continued
			// battle keeps the stored HP as it is.
			m_PlayerCharacter.Hp = Convert.ToUInt32(Mathf.RoundToInt(m_PlayerCharacter.Hp * Global.g_SettingGame[Global.g_GameID].m_InitHP * 0.01f));
		}
		
		m_PlayerPassed = false;
		m_PlayerEx = m_PlayerCharacter.StartEx;
		m_PlayerSkillUsed = false;
		if(m_PlayerSkillManager != null)
		{
			m_PlayerSkillManager.gameObject.SetActiveRecursively(false);
		}
		
		// Enemy data
		m_EnemyCharacter.Hp = Convert.ToUInt32(Mathf.RoundToInt(m_EnemyCharacter.MaxHp * Global.g_SettingGame[Global.g_GameID].m_InitEnemyHP * 0.01f));
		m_EnemyPassed = false;
		m_EnemyEx = m_EnemyCharacter.StartEx;
		m_EnemySkillUsed = false;
		if(m_EnemySkillManager != null)
		{
			m_EnemySkillManager.gameObject.SetActiveRecursively(false);
		}
		
		// Armor data
		m_PlayerArmor = Global.CalculateArmorEffect(Global.g_SettingArmor[Convert.ToInt32(Global.g_PlayerData.m_EquippedArmor)], Global.g_PlayerData.m_OwnedArmorLevel[Global.g_PlayerData.m_EquippedArmor]);
		// Each armor field gets its own CalculateArmorEffect call rather than sharing one result.
		m_PlayerArmorDefault = Global.CalculateArmorEffect(Global.g_SettingArmor[Convert.ToInt32(Global.g_PlayerData.m_EquippedArmor)], Global.g_PlayerData.m_OwnedArmorLevel[Global.g_PlayerData.m_EquippedArmor]);
		for(int i = 0 ; i < 4 ; i ++)
		{
			// Copies Type and Value for four entries one by one; both enemy armor objects must
			// already hold at least four EffectList entries.
			m_EnemyArmor.EffectList[i].Type = Global.g_SettingArmor[Convert.ToInt32(m_EnemyCharacter.ArmorID)].EffectList[i].Type;
			m_EnemyArmor.EffectList[i].Value = Global.g_SettingArmor[Convert.ToInt32(m_EnemyCharacter.ArmorID)].EffectList[i].Value;
			
			m_EnemyArmorDefault.EffectList[i].Type = Global.g_SettingArmor[Convert.ToInt32(m_EnemyCharacter.ArmorID)].EffectList[i].Type;
			m_EnemyArmorDefault.EffectList[i].Value = Global.g_SettingArmor[Convert.ToInt32(m_EnemyCharacter.ArmorID)].EffectList[i].Value;
		}
		
		// Effect Status
		for(int i = 0 ; i < 16 ; i ++)
		{
			// Clears 16 slots; these arrays are indexed by both the Skill and PlayerStatus casts,
			// so both enums must fit in 16.
			m_PlayerEffect[i] = 0;
			m_EnemyEffect[i] = 0;
		}
		Global.g_BattleStatus.Reset();
		
		Global.g_BattleStatus.CompleteTurn = 1;
		m_Turn = 1;
		
		// Generate whole deck
		m_WholeDeck.Clear();
		// Adds ids 0 to 52, and the next line adds 52 a second time, for 54 entries in all.
		for(byte i = 0; i < 53; i++)
		{
			m_WholeDeck.Add(i);
		}
		m_WholeDeck.Add(52);
		
		// Shuffle
		ShuffleWholeDeck();
		
		// Init. player's hand card
		for(int i = 0; i < 2; i++)
		{
			// A card id of 99 means the character holds no card in this slot.
			if(m_PlayerCharacter.Card[i] != 99)
			{
				GameObject GameCard = m_SangokuCardPool[0];
				m_SangokuCardPool.RemoveAt(0);
				m_HandCard[0][i] = m_PlayerCharacter.Card[i];
				m_HandCardPool[0][i] = GameCard;
				// Removes the held card from the deck so it cannot be drawn again; List.Remove
				// drops only the first match, so if 52 is held one copy stays in the deck.
				m_WholeDeck.Remove(m_PlayerCharacter.Card[i]);
				GameCard.GetComponent<CardGenerator>().GenerateCard(m_HandCard[0][i]);
				GameCard.GetComponent<CardGenerator>().IsDraggable = true;
				// Places the card at the player's hand slot (target index 25 + i) without
				// animation.
				MoveObjectToCenter(GameCard, 25 + i);
			}
		}
		
		// Init. enemy's hand card
		for(int i = 0; i < 2; i++)
		{
			if(m_EnemyCharacter.Card[i] != 99)
			{
				GameObject GameCard = m_SangokuCardPool[0];
				m_SangokuCardPool.RemoveAt(0);
				m_HandCard[1][i] = m_EnemyCharacter.Card[i];
				m_HandCardPool[1][i] = GameCard;
				m_WholeDeck.Remove(m_EnemyCharacter.Card[i]);
				GameCard.GetComponent<CardGenerator>().GenerateCard(m_HandCard[1][i]);
				GameCard.GetComponent<CardGenerator>().IsDraggable = false;
				// Enemy cards are not draggable and go to target slots 29 + i.
				MoveObjectToCenter(GameCard, 29 + i);
			}
		}
		
		// Init. button state
		m_BattlePanelScript.Reset();
		m_BattlePanelScript.SetPlayerTurn(true);
		MovableMask1.active = false;
		MovableMask2.active = false;
		m_PlayCardMask.RemoveMask();
		
		// Data setup
		(mySceneManager as BattleManager).SetUpPlayerData(m_PlayerCharacter, m_EnemyCharacter);
	}
	
	public void ShuffleWholeDeck()
	{
		// Random.Next excludes its upper bound, so the shuffle makes 54 to 100 swaps.
		int ShuffleNumber = m_Random.Next(54, 101);
		int DeckCount = m_WholeDeck.Count;
    	for(int i = 0; i < ShuffleNumber; i++) 
		{
			int SwapIndex = m_Random.Next(0, DeckCount);
			// i % DeckCount wraps the walking index back to the start once it passes the end;
			// DeckCount is read once, so the deck must not change size during the shuffle.
			byte Card = m_WholeDeck[i % DeckCount];
			m_WholeDeck[i % DeckCount] = m_WholeDeck[SwapIndex];
			m_WholeDeck[SwapIndex] = Card;
		}
	}
	
	/// <summary>
	/// Indices 0 to 24 are panel cells, 25 to 28 the player's hand and 29 to 32 the enemy's hand.
	/// Any other index leaves the position unchanged, but MoveCardToBack is still called.
	/// </summary>
	public void MoveObjectToCenter(GameObject GameCard, int TargetIndex)
	{
		if(TargetIndex >= 0 && TargetIndex <= 24)
		{
			GameCard.transform.position = new Vector3(m_DropPositions[TargetIndex].x, m_DropPositions[TargetIndex].y, -100.0f);
		}
		else if(TargetIndex >= 25 && TargetIndex <= 28)
		{
			GameCard.transform.position = new Vector3(m_PlayerCardPositions[TargetIndex - 25].x, m_PlayerCardPositions[TargetIndex - 25].y, -100.0f);
		}
		else if(TargetIndex >= 29 && TargetIndex <= 32)
		{
			GameCard.transform.position = new Vector3(m_EnemyCardPositions[TargetIndex - 29].x, m_EnemyCardPositions[TargetIndex - 29].y, -100.0f);
		}
		GameCard.GetComponent<CardGenerator>().MoveCardToBack();
	}
	
	private void DistributeCardAnimation(GameObject GameCard, Vector2 TargetPosition)
	{
		// Turns the card 180 degrees about Y before the transition moves it.
		GameCard.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		UIPanel Card = GameCard.GetComponent<UIPanel>();
		// Sets the transition's second animation parameter to the target slot, at depth m_CardZ.
		Card.GetTransition("Bring In Forward").animParams[1].vec2 = new Vector3(TargetPosition.x, TargetPosition.y, m_CardZ);
		Card.StartTransition("Bring In Forward");
	}
	
	public void DistributeCard()
	{
		// Battle music plays at 70% of the global BGM volume and is registered as the current BGM.
		SoundBattle.volume = 0.7f * Global.g_BGMVolume;
		Global.g_CurrentBGM = SoundBattle;
        SoundBattle.Play();
		
		StartCoroutine(DistributeAnimation());
	}
	
	/// <summary>
	/// Fills only the centre 3x3 of the panel (rows and columns 1 to 3), leaving the outer ring
	/// empty. It then deals only into empty hand slots, so cards placed by Reset stay, with 0.3 s
	/// pauses between groups. The pool and the deck must hold at least 9 cards plus the number of
	/// empty hand slots.
	/// </summary>
	IEnumerator DistributeAnimation()
	{
        Global.SetBlockInput(true);
		
		// Play card panel
		for(uint i = 0; i < 3; i ++)
		{
			for(uint j = 0; j < 3; j ++)
			{
				GameObject GameCard = m_SangokuCardPool[0];
				m_SangokuCardPool.RemoveAt(0);
				m_PlayCardPanel[i + 1][j + 1] = m_WholeDeck[0];
				m_PublicCardPool[i + 1][j + 1] = GameCard;
				m_WholeDeck.RemoveAt(0);
				GameCard.GetComponent<CardGenerator>().GenerateCard(m_PlayCardPanel[i + 1][j + 1]);
				GameCard.GetComponent<CardGenerator>().IsDraggable = false;
				// For example, i=0 and j=0 give 5+0+1+0 = 6, the position of cell [1][1].
				DistributeCardAnimation(GameCard, m_DropPositions[5 + 5*i + 1 + j]);
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		// Player's hand card
		for(uint i = 0; i < 2; i ++)
		{
			// Only the first two hand slots are dealt at the start.
			if(m_HandCard[0][i] == 99)
			{
				GameObject GameCard = m_SangokuCardPool[0];
				m_SangokuCardPool.RemoveAt(0);
				m_HandCard[0][i] = m_WholeDeck[0];
				m_HandCardPool[0][i] = GameCard;
				m_WholeDeck.RemoveAt(0);
				GameCard.GetComponent<CardGenerator>().GenerateCard(m_HandCard[0][i]);
				GameCard.GetComponent<CardGenerator>().IsDraggable = true;
				DistributeCardAnimation(GameCard, m_PlayerCardPositions[i]);
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		// Enemy's hand card
		for(uint i = 0; i < 2; i ++)
		{
			if(m_HandCard[1][i] == 99)
			{
				GameObject GameCard = m_SangokuCardPool[0];
				m_SangokuCardPool.RemoveAt(0);
				m_HandCard[1][i] = m_WholeDeck[0];
				m_HandCardPool[1][i] = GameCard;
				m_WholeDeck.RemoveAt(0);
				GameCard.GetComponent<CardGenerator>().GenerateCard(m_HandCard[1][i]);
				GameCard.GetComponent<CardGenerator>().IsDraggable = false;
				DistributeCardAnimation(GameCard, m_EnemyCardPositions[i]);
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		// Move to player's turn
		(mySceneManager as BattleManager).SetTurnText(m_Turn);
		mySceneManager.PanelTransit(PanelTransitions.PM_PlayerDrawCard);
	}
	
	public void PlayerDrawPhase()
	{
		StartCoroutine(PlayerDrawPhaseAnimation());
	}
	
	/// <summary>
	/// Counts down the player's timed effects, then applies poison. If the player survives, the
	/// coroutine either skips the draw under Chaos or DrawAndDismiss, or draws cards and opens the
	/// play phase with tutorial checks. Death leads to BattleEnd.
	/// </summary>
	IEnumerator PlayerDrawPhaseAnimation()
	{
		bool GameEnd = false;
		
		// Chained goes down once per player draw phase; when it reaches zero, effect animation 1
		// is hidden.
		if(m_PlayerEffect[(int)Skill.Chained] > 0)
		{
			m_PlayerEffect[(int)Skill.Chained] --;
			if(m_PlayerEffect[(int)Skill.Chained] == 0)
			{
				m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
			}
		}
		
		// When Iron runs out, animation 1 is hidden and animation 3 plays for one second.
		if(m_PlayerEffect[(int)Skill.Iron] > 0)
		{
			m_PlayerEffect[(int)Skill.Iron] --;
			if(m_PlayerEffect[(int)Skill.Iron] == 0)
			{
				m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
				m_PlayerSkillManager.PlayEA(3);
				m_PlayerSkillManager.EffectAnimations[3].Play();
				yield return new WaitForSeconds(1.0f);
				m_PlayerSkillManager.EffectAnimations[3].gameObject.SetActiveRecursively(false);
			}
		}
		
		// Poison
		if(m_PlayerEffect[(int)PlayerStatus.Poison] > 0)
		{
			m_PlayerEffect[(int)PlayerStatus.Poison] --;
			if(m_PlayerEffect[(int)PlayerStatus.Poison] == 0)
			{
				(mySceneManager as BattleManager).RemoveEffectIcon(true, PlayerStatus.Poison);
			}
			// For example, MaxHp 600 and POISON_DAMAGE 5 give RoundToInt(30) = 30.
			uint PoisonDamage = Convert.ToUInt32(Mathf.RoundToInt(m_PlayerCharacter.MaxHp * POISON_DAMAGE * 0.01f));
			// Comparing before subtracting keeps the unsigned HP from wrapping below zero; lethal
			// poison sets HP to 0 and flags the game as ended.
			if(PoisonDamage >= m_PlayerCharacter.Hp)
			{
				m_PlayerCharacter.Hp = 0;
				GameEnd = true;
			}
			else
			{
				m_PlayerCharacter.Hp -= PoisonDamage;
			}
			
			// Display EnemyAttack
			(mySceneManager as BattleManager).EnemyAttack(m_PlayerCharacter.Hp, PoisonDamage);
			
			// Ruin animation
			EffectManager TargetEM = m_EffectManagers[2];
			// Finds the first effect manager bound to Poison, falling back to index 2; setting i
			// to Count ends the loop.
			for(int i = 0 ; i < m_EffectList.Count; i ++)
			{
				if(m_EffectList[i] == HitEffect.Poison)
				{
					TargetEM = m_EffectManagers[i];
					i = m_EffectList.Count;
				}
			}
			TargetEM.CharAnimation.transform.position = new Vector3(-234.0f, TargetEM.CharAnimation.transform.position.y, TargetEM.CharAnimation.transform.position.z);
			TargetEM.CharAnimation.EffectAnimations[0].gameObject.SetActiveRecursively(true);
			TargetEM.CharAnimation.EffectAnimations[0].Play();
			(mySceneManager as BattleManager).PlayBeHitAnimation(true, HitEffect.Poison, 1);
			
			// Damage
			(mySceneManager as BattleManager).DisplayDamage(true);
			
			yield return new WaitForSeconds(2.0f);
			
			// Update HP
			(mySceneManager as BattleManager).DisplayHpUpdate(true);
			(mySceneManager as BattleManager).ShowEffectUpdate(true);
			
			yield return new WaitForSeconds(1.0f);
			
			// Stop effect
			TargetEM.CharAnimation.EffectAnimations[0].gameObject.SetActiveRecursively(false);
		}
		
		// wait End battle
		if(GameEnd)
		{
			// The battle goes on, after a 4 second wait, only when IsMartialGod(true) returns
			// true; otherwise GameEnd stays true.
			GameEnd = !IsMartialGod(true);
			if(GameEnd == false)
			{
				yield return new WaitForSeconds(4.0f);
			}
		}
		
		if(GameEnd == false)
		{
			// Either effect skips drawing and this turn's play phase and goes straight to
			// StartNewTurn.
			if(m_PlayerEffect[(int)PlayerStatus.Chaos] > 0 || m_PlayerEffect[(int)Skill.DrawAndDismiss] > 0)
			{
				// chaos
				if(m_PlayerEffect[(int)PlayerStatus.Chaos] > 0)
				{
					m_PlayerEffect[(int)PlayerStatus.Chaos] --;
					if(m_PlayerEffect[(int)PlayerStatus.Chaos] == 0)
					{
						(mySceneManager as BattleManager).RemoveEffectIcon(true, PlayerStatus.Chaos);
					}
					(mySceneManager as BattleManager).ShowEffectUpdate(true);
				}
				
				// snake
				if(m_PlayerEffect[(int)Skill.DrawAndDismiss] > 0)
				{
					// The animation index is count*2-2: with a count of 2, index 2 is hidden, the
					// count drops to 1 and index 0 is shown; with a count of 1, index 0 is hidden
					// and nothing replaces it.
					m_EnemySkillManager.EffectAnimations[m_PlayerEffect[(int)Skill.DrawAndDismiss] * 2 - 2].gameObject.SetActiveRecursively(false);
					m_PlayerEffect[(int)Skill.DrawAndDismiss] --;
					if(m_PlayerEffect[(int)Skill.DrawAndDismiss] > 0)
					{
						m_EnemySkillManager.EffectAnimations[m_PlayerEffect[(int)Skill.DrawAndDismiss] * 2 - 2].gameObject.SetActiveRecursively(true);
						m_EnemySkillManager.PlayEA(m_PlayerEffect[(int)Skill.DrawAndDismiss] * 2 - 2);
					}
				}
				
				// Start new turn
				yield return StartCoroutine(StartNewTurn(true));
			}
			else
			{
				// Distribute card
				uint DrawNumber;
				// Draws 2 cards, or 4 after a pass; Foodless then takes one away, giving 1 or 3.
				if(m_PlayerPassed == false)
				{
					DrawNumber = 2;
				}
				else
				{
					DrawNumber = 4;
				}
				
				// pass
				if(m_PlayerEffect[(int)Skill.Foodless] > 0)
				{
					DrawNumber -= 1;
					m_PlayerEffect[(int)Skill.Foodless] --;
					if(m_PlayerEffect[(int)Skill.Foodless] == 0)
					{
						(mySceneManager as BattleManager).SkillButtonEffectStop(false);
					}
				}
				
				for(uint i = 0; i < DrawNumber; i ++)
				{
					// Fills only the first empty slot and then sets j to 4 to stop, so each outer
					// pass draws at most one card; with a full hand the draw is skipped.
					for(int j = 0 ; j < 4 ; j ++)
					{
						if(m_HandCard[0][j] == 99)
						{
							GameObject GameCard = m_SangokuCardPool[0];
							m_SangokuCardPool.RemoveAt(0);
							m_HandCard[0][j] = m_WholeDeck[0];
							m_HandCardPool[0][j] = GameCard;
							m_WholeDeck.RemoveAt(0);
							GameCard.GetComponent<CardGenerator>().GenerateCard(m_HandCard[0][j]);
							GameCard.GetComponent<CardGenerator>().IsDraggable = true;
							DistributeCardAnimation(GameCard, m_PlayerCardPositions[j]);
							yield return new WaitForSeconds(0.1f);
							j = 4;
						}
					}
				}
				
				yield return new WaitForSeconds(0.3f);
				
				// Move to player's turn
				m_PlayerPassed = false;
				// Per-turn play state is cleared before the PM_PlayerPlayCard transition.
				m_CardActionCount = 0;
				(mySceneManager as BattleManager).SetPassButtonState(true);
				m_MovingCard = null;
				mySceneManager.PanelTransit(PanelTransitions.PM_PlayerPlayCard);
				
				// 1st tutorial
				if(Global.g_PlayerData.IsTutorialPassed(TutorialIndex.BattleBasic1) == false)
				{
					// The first battle tutorial shows now and queues the rest of the basic set
					// behind it.
					Global.g_TutorialID = TutorialIndex.BattleBasic1;
					Global.g_PendingTutorial.Add(TutorialIndex.BattleBasic2);
					Global.g_PendingTutorial.Add(TutorialIndex.BattleBasic3);
					Global.g_PendingTutorial.Add(TutorialIndex.Pattern1);
					Global.g_PendingTutorial.Add(TutorialIndex.Pattern2);
					Global.g_PendingTutorial.Add(TutorialIndex.Pattern3);
					Global.g_PendingTutorial.Add(TutorialIndex.Joker);
					Global.g_PlayerData.TutorialPassed(TutorialIndex.BattleBasic1);
					mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
				}
				
				// Musou tutorial
				if(m_PlayerEx >= 100 && Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Musou) == false)
				{
					// g_TutorialID equal to Max means no tutorial is showing, so this one opens
					// now; otherwise it waits in the queue.
					if(Global.g_TutorialID == TutorialIndex.Max)
					{
						Global.g_TutorialID = TutorialIndex.Musou;
						Global.g_PlayerData.TutorialPassed(TutorialIndex.Musou);
						mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
					}
					else
					{
						Global.g_PendingTutorial.Add(TutorialIndex.Musou);
					}
				}
				
				// Pass Tutorial
				CardNuts AIResult = SangokuPokerCard.AI(m_PlayCardPanel, m_HandCard[0], m_PlayerCharacter.Damage, m_PlayerCharacter.HitEffects, false);
				if(AIResult.Nuts == SangokuNuts.AIPass)
				{
					if(Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Pass) == false)
					{
						if(Global.g_TutorialID == TutorialIndex.Max)
						{
							Global.g_TutorialID = TutorialIndex.Pass;
							Global.g_PlayerData.TutorialPassed(TutorialIndex.Pass);
							mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
						}
						else
						{
							Global.g_PendingTutorial.Add(TutorialIndex.Pass);
						}
					}
                    (mySceneManager as BattleManager).ShowPassLight();
				}
				
				// Combo
				if(Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Combo) == false)
				{
					// Counts occupied cells in row 0 and column 0; exactly four in either one
					// triggers the combo tutorial.
					uint Row0Count = 0;
					uint Column0Count = 0;
					for(int i = 0 ; i < 5 ; i ++)
					{
						if(m_PlayCardPanel[0][i] != 99)
						{
							Row0Count ++;
						}
						if(m_PlayCardPanel[i][0] != 99)
						{
							Column0Count ++;
						}
					}
					if(Row0Count == 4 || Column0Count == 4)
					{
						if(Global.g_TutorialID == TutorialIndex.Max)
						{
							Global.g_TutorialID = TutorialIndex.Combo;
							Global.g_PendingTutorial.Add(TutorialIndex.Combo3);
							Global.g_PendingTutorial.Add(TutorialIndex.Combo4);
							Global.g_PlayerData.TutorialPassed(TutorialIndex.Combo);
							mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
						}
						else
						{
							Global.g_PendingTutorial.Add(TutorialIndex.Combo);
						}
					}
				}
				
				// Enemy skill tutorial
				if(m_EnemyCharacter.Skill1 > 0)
				{
					// Tutorials for skills start at AttackSkillEffect1: Skill1 = 3 maps to
					// AttackSkillEffect1 + 2.
					TutorialIndex TutorialSkill = TutorialIndex.AttackSkillEffect1 + Convert.ToInt32(m_EnemyCharacter.Skill1) - 1;
					if(Global.g_PlayerData.IsTutorialPassed(TutorialSkill) == false)
					{
						if(Global.g_TutorialID == TutorialIndex.Max)
						{
							Global.g_TutorialID = TutorialSkill;
							Global.g_PlayerData.TutorialPassed(TutorialSkill);
							mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
						}
						else
						{
							Global.g_PendingTutorial.Add(TutorialSkill);
						}
					}
				}
				
				// Elemental tutorial
				if(Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Info) == false)
				{
					bool HasElemental = false;
					// Stops at the first positive hit effect.
					for(int i = 0 ;i < m_EnemyCharacter.HitEffects.Length && HasElemental == false; i ++)
					{
						if(m_EnemyCharacter.HitEffects[i] > 0)
						{
							HasElemental = true;
						}
					}
					if(HasElemental)
					{
						if(Global.g_TutorialID == TutorialIndex.Max)
						{
							Global.g_TutorialID = TutorialIndex.Info;
							Global.g_PlayerData.TutorialPassed(TutorialIndex.Info);
							mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
						}
						else
						{
							Global.g_PendingTutorial.Add(TutorialIndex.Info);
						}
					}
				}
				
				// Input is unblocked only on this normal draw path; the Chaos and DrawAndDismiss
				// path leaves it to StartNewTurn.
				Global.SetBlockInput(false);
			}
		}
		else
		{
			// Show fail panel
			StartCoroutine(BattleEnd(0, 0));
		}
	}
	
	/// <summary>
	/// Starts the enemy's draw phase as a coroutine, mirroring PlayerDrawPhase.
	/// </summary>
	public void EnemyDrawPhase()
	{
		StartCoroutine(EnemyDrawPhaseAnimation());
	}
}
