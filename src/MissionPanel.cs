/*
 * Runs the mission map screen: a state machine in Update checks m_MissionMenuState each frame,
 * waits for the current animation, fade or transition to stop, then moves on through entry,
 * movement, fight, treasure, heal, share and mission-clear phases. InitPanel must run first. It
 * builds eight GameNode entries from the saved game IDs, links neighbours from ten road flags,
 * stores effect offsets and picks the entry state from Global.g_WholeGameState. PathFinding marks
 * a backward chain of m_GoTo links toward a target node, and StartMoveAnimation walks that chain
 * one step per finished transition. Progress, node indices, input blocking and saving go through
 * Global and Global.g_PlayerData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the logic of selecting the next character and showing which character is selected.
/// </summary>
public class MissionPanel : GamePanelManagerBase
{
	/// <summary>
	/// Phases of the Update state machine. MoveWaiting and EnterGameAnimation have no case in
	/// Update, so the panel does nothing in them until a method such as StartMoveAnimation,
	/// ReinforceBtnPress or InitPanel sets another value.
	/// </summary>
	public enum MissionMenuState
	{
		MapToMissionAnimation = 0,
		BattleToMissionAnimation,
		MoveWaiting,
		MoveAnimation,
		FightAnimation,
		GetTreasureAnimation,
		OpenChestAnimation,
		EnterGameAnimation,
		RemoveCharacterAnimation,
		MissionClearAnimation,
		BackToMapAnimation,
		HealAnimation,
		HealAnimationOC,
		CampCarAnimation,
        BlackAppearAnimation,
        FacebookFeed
	}

	public GameObject		m_Background			= null;
	public SimpleSprite		m_HPBar					= null;
	public SpriteText		m_HPText				= null;
	public SpriteText		m_MoneyText				= null;
	public SpriteText		m_ReinforceText			= null;
	public GameObject		m_ObjMissionTitle		= null;
	/// <summary>
	/// Update polls these two entry sequences with IsPlaying before it lets the player act.
	/// </summary>
	public SequenceAnimation m_MapToMissionAnimation = null;
	public SequenceAnimation m_BattleToMissionAnimation = null;
	/// <summary>
	/// The FacebookFeed case plays this animation or m_AllKillAnimation, depending on IsAllClear,
	/// and MissionClearAnimation waits until neither reports playing.
	/// </summary>
	public SequenceAnimation m_KillBossAnimation	= null;
	public SequenceAnimation m_AllKillAnimation	 	= null;
	//Character selected state
	public GameObject		m_SelectedNameGroup		= null;
	/// <summary>
	/// ShowSelectedName turns on exactly one of these four backgrounds: red for an enemy and blue
	/// for the player, big when the name length is over 3.
	/// </summary>
	public GameObject		m_SelectedNameBGRedBig		= null;
	public GameObject		m_SelectedNameBGRedSmall		= null;
	public GameObject		m_SelectedNameBGBlueBig		= null;
	public GameObject		m_SelectedNameBGBlueSmall		= null;
	public GameObject		m_SelectedName			= null;
	public UIPanel			m_GetTreasureAnimation  = null;
	public UIPanel			m_CharacterAnimation	= null;
	public UIPanel			m_CharacterFightAnimation = null;
	/// <summary>
	/// Indexed by node index 0..7; StartMoveAnimation starts the entry for the node being attacked.
	/// </summary>
	public UIPanel[]		m_CharacterFightAnimationList = null;
	public UIPanel			m_CharacterAfterFightAnimation = null;
	/// <summary>
	/// These effects are placed by adding a stored local offset to a node's dummy world position,
	/// so each can be reused at any node.
	/// </summary>
	public Animation		m_SelectNodeEffect		= null;
	public Animation		m_SelectBossEffect		= null;
	public Animation		m_StartFightEffect		= null;
	public Animation		m_AfterFightEffect		= null;
	public GameObject		m_PlayerCharacter		= null;
	public GameObject		m_EnemyAnimation		= null;
	public GameObject		m_TreasureAnimation		= null;
	public GameObject		m_NoFightAnimation		= null;
	/// <summary>
	/// Eight node objects indexed by node index. InitPanel reads a GameNode from each one, so every
	/// entry must have one in its children.
	/// </summary>
	public GameObject[]	m_CharacterList			= null;
	public GameObject[]	m_RingList				= null;
	/// <summary>
	/// One anchor per node. Effect and overlay positions are the anchor's world position plus an
	/// offset captured in InitPanel.
	/// </summary>
	public GameObject[]	m_DummyList				= null;
	/// <summary>
	/// Anchors where the player icon is put back when returning from a battle, indexed by
	/// g_NodeIndex.
	/// </summary>
	public GameObject[]	m_AfterBattleDummyList	= null;
	/// <summary>
	/// Ten road objects, matched by index with the mission's m_RoadFlagList in RefreshRoad.
	/// </summary>
	public GameObject[] m_RoadList				= null;
	/// <summary>
	/// Markers hidden by InitPanel for nodes that have no fight.
	/// </summary>
	public GameObject[] m_PointList				= null;
	/// <summary>
	/// Moved to the boss node's anchor at z -22 in InitPanel; with several boss nodes the last one
	/// in index order keeps it.
	/// </summary>
	public GameObject		m_BossEffect			= null;
	public UIPanel			m_TreasurePanel			= null;
	public GameObject		m_TreasureWeapon		= null;
	public GameObject		m_TreasureTactic		= null;
	public SpriteText		m_TreasureName			= null;
	public Animation		m_OpenChestAnimation	= null;
	/// <summary>
	/// Played on the first move of a fresh mission, while g_CampExist is still true.
	/// </summary>
	public UIPanel			m_CampCar				= null;
	public Animation		m_HealAnimation			= null;
	public Animation		m_HealAnimationOC		= null;
	/// <summary>
	/// InitPanel shows only one of these two buttons, depending on the entry path; the first move
	/// from camp hides the camp button and shows the status button.
	/// </summary>
	public GameObject 		m_StatusButton			= null;
	public GameObject		m_CampButton			= null;

	//Button
	public UIButton			m_SettingButton			= null;
	public UIButton			m_InfoButton			= null;
	public UIButton			m_HealButton			= null;

	//Sound
	public AudioSource		SoundBattle				= null;
	public AudioSource		SoundHeal				= null;
	public AudioSource		SoundDefeat				= null;
	public AudioSource		SoundTreasure			= null;
	
    //BlackManAnimation
	public Animation        BlackManAppearAnimation             = null;
	public Animation        BlackManAfterFightAnimation            = null;

    //Social
    public GameObject       SharePanel  = null;


	/// <summary>
	/// Stays MoveWaiting until InitPanel chooses an entry state.
	/// </summary>
	private MissionMenuState	m_MissionMenuState		= MissionMenuState.MoveWaiting;
	/// <summary>
	/// Filled by InitPanel with the GameNode of each of the eight node objects, so index i here
	/// matches index i in every per-node array.
	/// </summary>
	private GameNode[]			m_NodeList				= null;
	/// <summary>
	/// Set by the settings lookup in InitPanel; if that lookup fails, InitPanel skips all node and
	/// panel setup.
	/// </summary>
	private SettingMission		m_SelectedMission		= null;
	private SettingGame			m_SelectedGame			= null;
	/// <summary>
	/// Set by PathFinding. StartMoveAnimation then moves m_StartNode one node along m_GoTo per
	/// step, while m_EndNode stays the target.
	/// </summary>
	private GameNode			m_StartNode				= null;
	private GameNode			m_EndNode				= null;
	/// <summary>
	/// These offsets are the local positions read in InitPanel before any object is moved, and they
	/// are added to node anchors later.
	/// </summary>
	private Vector3				m_SelectedNameGroupPosition	= new Vector3();
	private Vector3				m_EnemyAnimationPosition	= new Vector3();
	private Vector3				m_TreasureAnimationPosition	= new Vector3();
	private Vector3				m_NoFightAnimationPosition	= new Vector3();
	private Vector3				m_SelectNodeEffectPosition	= new Vector3();
	private Vector3				m_StartFightEffectPosition	= new Vector3();
	private Vector3				m_AfterFightEffectPosition	= new Vector3();
	private Vector3				m_OpenChestAnimationPosition = new Vector3();
    private Vector3             m_BlackAfterFightPosition = new Vector3();
	/// <summary>
	/// Full-size pixel dimensions and size of the HP bar, saved before the first shrink so later
	/// rescales start from full size.
	/// </summary>
	private Vector2				m_HpBarDefaultDimension = new Vector2();
	private Vector2				m_HpBarDefaultSize		= new Vector2();
	/// <summary>
	/// Created only when the mission is already cleared as InitPanel runs; the speech after the
	/// clear animation is played only when it exists.
	/// </summary>
	private GameObject 			m_AfterMissionStory 	= null;
	private GamePanelManagerBase m_AfterMissionPanel 	= null;
    /// <summary>
    /// Created at the end of InitPanel; the spawn roll in the BattleToMissionAnimation case uses
    /// it.
    /// </summary>
    private System.Random       m_Random                = null;
    /// <summary>
    /// Node where the last spawn happened; the BlackAppearAnimation case re-shows and retextures
    /// that node.
    /// </summary>
    private uint                m_BlackManIndex         = 0;

	/// <summary>
	/// Sets click sounds. The loop gives every child button the generic sound first, so the three
	/// assignments after it must come later or they would be overwritten.
	/// </summary>
	void Awake()
	{
		UIButton[] ButtonList = gameObject.GetComponentsInChildren<UIButton>();
		foreach(UIButton Button in ButtonList)
		{
			Button.soundOnClick = Global.g_SoundClick3;	
		}

        // With this set, the listener volume does not scale the battle music; InitPanel sets its
        // volume from g_BGMVolume.
        SoundBattle.ignoreListenerVolume = true;
		m_SettingButton.soundOnClick = Global.g_SoundButtonGeneral;
		m_InfoButton.soundOnClick = Global.g_SoundButtonGeneral;
		m_HealButton.soundOnClick = null;
	}
	
	/// <summary>
	/// Polled once per frame. Each case checks whether its animation has finished and, if so, does
	/// the follow-up work and sets the next state; cases whose animation is still running change
	/// nothing.
	/// </summary>
	void Update() 
	{
		//Animation states
		switch(m_MissionMenuState)
		{
		// Fresh entry from the map. The inner branch runs only after both the load scene's FadeOut
		// (or no load scene at all) and the entry sequence have stopped.
		case MissionMenuState.MapToMissionAnimation:
			//Start drawing mission life bar
			if (Global.g_LoadScene == null ||
				Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().IsPlaying() == false)
			{
				if (m_MapToMissionAnimation.IsPlaying() == false)
				{
					if (Global.g_LoadScene != null)
					{
                        Destroy(Global.g_LoadScene);
                    }
					
					Global.g_BackState = BackGameState.Mission;
					// With g_SelectedNodeIndex and g_NodeIndex both reset to 0 in InitPanel, this
					// shows the player's own name rather than an enemy overlay.
					RefreshSelectedRing(false);
					Global.SetBlockInput(false);
					
					//Tutorial
					if (!Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Select))
					{
						Global.g_TutorialID = TutorialIndex.Select;
						Global.g_PlayerData.TutorialPassed(TutorialIndex.Select);
						mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
					}
					
					m_MissionMenuState = MissionMenuState.MoveWaiting;
				}
			}
			break;
			
		// Return from a battle or resume. g_NodeIndex is the node that was fought, so the player
		// icon and effects are drawn there.
		case MissionMenuState.BattleToMissionAnimation:
			if (Global.g_LoadScene == null ||
				Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().IsPlaying() == false)
			{		
				if (Global.g_LoadScene != null)
				{
                    Destroy(Global.g_LoadScene);
                }
								
				Global.g_BackState = BackGameState.Mission;
				
				//Redraw the character face in BackBattle scene
				m_PlayerCharacter.transform.position = m_AfterBattleDummyList[Global.g_NodeIndex].transform.position;
				
                // Nodes whose ID is 282 or more get the alternate after-fight animation at the
                // same anchor; other nodes get the usual after-fight effect.
                if(Global.g_PlayerData.m_GameIDList[Global.g_NodeIndex] >= 282)
                {
                    BlackManAfterFightAnimation.transform.position = m_BlackAfterFightPosition + m_DummyList[Global.g_NodeIndex].transform.position;

                    BlackManAfterFightAnimation.Play();
                }
                else
                {
				    m_AfterFightEffect.transform.position = m_AfterFightEffectPosition + m_DummyList[Global.g_NodeIndex].transform.position;
				    
                    m_AfterFightEffect.Play();
                }
                
                // Plays the same transition mode StartMoveAnimation stored in
                // g_MissionPlayerAnimation when the fight began.
                m_CharacterAfterFightAnimation.StartTransition(Global.g_MissionPlayerAnimation);
				SoundDefeat.Play();
				
				// The node object is turned back on so its panel can play the bottom transition;
				// RemoveCharacterAnimation waits on that same transition when the mission is
				// cleared.
				m_CharacterList[Global.g_NodeIndex].SetActiveRecursively(true);
				m_CharacterList[Global.g_NodeIndex].GetComponentInChildren<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.ShowOnBottom);
				RefreshSelectedRing(false);

				if (IsMissionCleared() == false)
				{
					bool    BlackManAppeared = false;
					//Tutorial for reinforce
					if ((Global.g_PlayerData.m_HP*2 < Global.g_PlayerData.m_HPMax) &&
						(Global.g_PlayerData.m_RecoveryCount > 0) &&
						!Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Reinforce))
					{
						Global.g_TutorialID = TutorialIndex.Reinforce;
                        Global.g_PlayerData.TutorialPassed(TutorialIndex.Reinforce);
                        mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
                    }

                    // Default next state; a spawn below replaces it with BlackAppearAnimation.
                    m_MissionMenuState = MissionMenuState.MoveWaiting;

                    // The spawn roll runs only on BattleToMission, not on ResumeMission, and only
                    // at finished nodes 1..7 with a nonzero ID other than the one just fought;
                    // node 0 is never checked.
                    if (Global.g_WholeGameState == Global.WholeGameState.BattleToMission)
                    {
                        for (uint Index = 1; Index < 8; Index++)
                        {
                            if (Global.g_PlayerData.m_GameIDList[Index] > 0 &&
                                Global.g_PlayerData.IsNodeFinished(Index) &&
                                Global.g_NodeIndex != Index)
                            {
                                // Next(0, 1000) returns 0..999, so a threshold of 980 succeeds for
                                // 20 of 1000 values (2%), 960 for 40 (4%) and 920 for 80 (8%).
                                // Each qualifying node gets its own roll until one hits.
                                int SpawnThreshold = 980;
                                if (Global.g_RealmType == RealmType.Shu)
                                {
                                    SpawnThreshold = 960;
                                }
                                else if (Global.g_RealmType == RealmType.Ngai)
                                {
                                    SpawnThreshold = 920;
                                }
                                
                                if (m_Random.Next(0, 1000) >= SpawnThreshold)
                                {
                                    // Only x and y are taken from the node; the parent keeps its
                                    // own z.
                                    BlackManAppearAnimation.transform.parent.position = new Vector3(m_CharacterList[Index].transform.position.x,
                                                                                                    m_CharacterList[Index].transform.position.y,
                                                                                                    BlackManAppearAnimation.transform.parent.position.z);
                                    BlackManAppearAnimation.transform.parent.gameObject.SetActiveRecursively(true);
                                    BlackManAppearAnimation.Play();
                                    
                                    m_BlackManIndex = Index;
                                    // Next's upper bound is exclusive, so the new ID is 284..342
                                    // for Wei, 357..454 for Shu and 456..542 otherwise. Every
                                    // result is above 282, so lookups clamp it to 282 and
                                    // StartMoveAnimation subtracts 282 to get g_GameID, for
                                    // example 300 becomes 18.
                                    if (Global.g_RealmType == RealmType.Wei)
                                    {
                                        Global.g_PlayerData.m_GameIDList[Index] = 282 + Convert.ToUInt32(m_Random.Next(2, 61));
                                    }
                                    else if (Global.g_RealmType == RealmType.Shu)
                                    {
                                        Global.g_PlayerData.m_GameIDList[Index] = 282 + Convert.ToUInt32(m_Random.Next(75, 173));
                                    }
                                    else
                                    {
                                        Global.g_PlayerData.m_GameIDList[Index] = 282 + Convert.ToUInt32(m_Random.Next(174, 261));
                                    }
                                    // The GameNode gets the new ID too, so selecting and fighting
                                    // this node use the spawned ID.
                                    m_NodeList[Index].SetGameID(Global.g_PlayerData.m_GameIDList[Index]);
                                    
                                    // Clearing the node's passed bit makes the spawned enemy block
                                    // the path again. For Index 3 the mask is ~0b1000, and every
                                    // other bit is kept.
                                    Global.g_PlayerData.m_NodePassed &= ~(1u << (int)Index);
                                    
                                    m_MissionMenuState = MissionMenuState.BlackAppearAnimation;
                                    // Setting Index to 8 ends the for loop right after this spawn.
                                    // The state has already moved to BlackAppearAnimation, so the
                                    // MoveWaiting set above is overridden.
                                    Index = 8;
                                    BlackManAppeared = true;
                                }
                            }
                        }
                    }
                    
                    // After a spawn, input is left as it is here; the BlackAppearAnimation case
                    // unblocks it once the animation ends.
                    if (!BlackManAppeared)
                    {
						Global.SetBlockInput(false);
                    }
                    
					// Saves the node results and any spawn before the player moves on.
					Global.SavePlayerData();
				}
				else
				{
					//HP recovery for all weapon
					Global.g_PlayerData.m_HP = Global.g_PlayerData.m_HPMax;
					
					//Mission cleared
					if (Global.g_PlayerData.IsMissionFinished((uint)m_SelectedMission.m_RealmType, (uint)(1<<Convert.ToInt32(m_SelectedMission.m_MissionID))) == false)
					{
						Global.g_MissionFirstComplete	= Global.g_MissionID;
					}
					else if (Global.IsLastMission(Global.g_RealmType, Global.g_MissionID))
					{
						Global.g_MissionFirstComplete	= Global.g_MissionID;
					}
					
					Global.g_PlayerData.MissionFinished((uint)m_SelectedMission.m_RealmType, m_SelectedMission.m_MissionID);
					
					if (IsAllClear())
					{
						Global.g_PlayerData.MissionAllClear((uint)m_SelectedMission.m_RealmType, m_SelectedMission.m_MissionID);
					}
					
					// The clear sequence goes on only after the fought node's bottom transition,
					// started above, has ended.
					m_MissionMenuState = MissionMenuState.RemoveCharacterAnimation;
				}
            }
            break;
        // When the spawn animation stops, its object is hidden and the node is shown with the icon
        // built from character texture entry 105 plus the "m" suffix.
        case MissionMenuState.BlackAppearAnimation:
            if (BlackManAppearAnimation.isPlaying == false)
            {
                BlackManAppearAnimation.transform.parent.gameObject.SetActiveRecursively(false);
                m_CharacterList[m_BlackManIndex].SetActiveRecursively(true);
                ChangeTextureCommon(m_CharacterList[m_BlackManIndex], "Textures/SmallChar/" +
                               Global.g_SettingsCharTexture[105].MainIcon +
                               	"m");
                
                Global.SetBlockInput(false);
                m_MissionMenuState = MissionMenuState.MoveWaiting;
            }
			break;
		// Once the camp car leaves, StartMoveAnimation is called again; g_CampExist is now false,
		// so it takes the move branch.
		case MissionMenuState.CampCarAnimation:
			//Wait for car animation completed
			if (m_CampCar.IsTransitioning == false)
			{
				StartMoveAnimation();
			}
			break;
		// Each finished step starts the next one. When StartMoveAnimation returns false the walk
		// is over, and the player's name is shown at the selected node.
		case MissionMenuState.MoveAnimation:
			//Wait until move animation completed
			if (m_CharacterAnimation.IsTransitioning == false)
			{
				if (!StartMoveAnimation())
				{
					ShowSelectedName(m_SelectedMission.m_PlayerCharacterID, true);
				}
			}
			break;
			
		// When the attack transition ends, StartEnterGameAnimation hands over to the battle scene
		// and the panel goes idle in EnterGameAnimation.
		case MissionMenuState.FightAnimation:
			//Wait until move animation completed
			if (m_CharacterFightAnimation.IsTransitioning == false)
			{
				StartEnterGameAnimation();
			}
			break;

		// A missing treasure animation counts as finished, so a chest still opens without it.
		case MissionMenuState.GetTreasureAnimation:
			//Wait until GetTreasureAnimation
			if (m_GetTreasureAnimation == null || m_GetTreasureAnimation.IsTransitioning == false)
			{
				GetTreasure();
			}
			break;
		
		// ShowTreasure sets MoveWaiting and unblocks input, then the player's name is shown again.
		case MissionMenuState.OpenChestAnimation:
			//Wait until chest start openning
			if (m_OpenChestAnimation == null || m_OpenChestAnimation.isPlaying == false)
			{
				ShowTreasure();
				ShowSelectedName(m_SelectedMission.m_PlayerCharacterID, true);
			}
			break;
		
		// The share panel waits until the cleared node's own transition has ended.
		case MissionMenuState.RemoveCharacterAnimation:
			if (m_CharacterList[Global.g_NodeIndex].GetComponentInChildren<UIPanel>().IsTransitioning == false)
			{
				// The share panel comes first; FacebookFeed then goes on to the mission clear.
				SharePanel.SetActiveRecursively(true);
				Global.SetBlockInput(false);
				m_MissionMenuState = MissionMenuState.FacebookFeed;
			}
			break;
			
		// Polls the share result every frame. Any result of 1 or more, or Escape, moves on, and
		// only results of 100 or more are added as money: 150 adds 150, while 1..99 moves on with
		// no money.
		case MissionMenuState.FacebookFeed:
		    int result = MobileBridge.GetFacebookShareResult();
		    bool quitFacebook = false;
		    quitFacebook = Input.GetKeyDown(KeyCode.Escape);
		    if(result >= 1 || quitFacebook == true)
		    {
		        if(result >= 100)
		        {
		            Global.g_PlayerData.m_Money += Convert.ToUInt32(result);
		            mySceneManager.PanelTransit(PanelTransitions.PM_UpdateMoney);
		            
		        }
		        
		        //Go to the Mission Clear
                if (IsAllClear())
                {
                    m_AllKillAnimation.gameObject.SetActiveRecursively(true);
                    m_AllKillAnimation.Play();
                }
                else
                {
                    m_KillBossAnimation.gameObject.SetActiveRecursively(true);
                    m_KillBossAnimation.Play();
                }
                
                //To avoid loading savepoint data with Mission cleared
                Global.g_PlayerData.ClearGameRecord();
                // Saved right after the record is cleared, so the stored data no longer has the
                // mid-mission record.
                Global.SavePlayerData();

                m_MissionMenuState = MissionMenuState.MissionClearAnimation;
		    }
		    break;
		    
		// Both clear animations must stop; the one that was not played was turned off in
		// InitPanel.
		case MissionMenuState.MissionClearAnimation:
            if (m_AllKillAnimation.IsPlaying() == false &&
                m_KillBossAnimation.IsPlaying() == false)
			{
				// Fades the mission music toward volume 0 before leaving for the map.
				FadeAudio.Do(SoundBattle, EZAnimation.ANIM_MODE.To, 0.0f, EZAnimation.linear, 2.0f, 0.0f, null, null);

                // The speech script is the mission's story script name with "e" added, and it
                // plays only when InitPanel loaded the story object.
                if (m_AfterMissionStory != null)
                {
                    ((SpeechManager)m_AfterMissionPanel).SpeechPlay(Global.g_SettingMission[Convert.ToInt32(Global.g_RealmType)][Global.g_MissionID].m_StoryScriptName+"e");
                }

				m_MissionMenuState = MissionMenuState.BackToMapAnimation;				
			}
			break;
			
		// Waits for the load scene's FadeIn to stop, then asks MissionManager to go back to the
		// map. The state moves on only once g_LoadScene exists.
		case MissionMenuState.BackToMapAnimation:
			if (Global.g_LoadScene != null)
			{
				if (Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().IsPlaying() == false)
				{
					((MissionManager)mySceneManager).BackToMap();
					
					m_MissionMenuState = MissionMenuState.MoveWaiting;
				}
			}
			break;
			
		// The heal runs in two stages: this animation first, then HealAnimationOC, and only after
		// that is the HP bar redrawn.
		case MissionMenuState.HealAnimation:
			if (m_HealAnimation == null || m_HealAnimation.isPlaying == false)
			{
				//Show HealAnimationOC
				m_HealAnimation.gameObject.SetActiveRecursively(false);
				m_HealAnimationOC.gameObject.SetActiveRecursively(true);
				m_HealAnimationOC.Play();
				
				m_MissionMenuState = MissionMenuState.HealAnimationOC;
			}
			break;
			
		case MissionMenuState.HealAnimationOC:
			//Show HealAnimationOC
			if (m_HealAnimationOC == null || m_HealAnimationOC.isPlaying == false)
			{
				m_HealAnimationOC.gameObject.SetActiveRecursively(false);
				//HPBar can not have border
				float	percent = (float)Global.g_PlayerData.m_HP / Global.g_PlayerData.m_HPMax;
				m_HPBar.Setup(m_HpBarDefaultSize.x*percent, m_HpBarDefaultSize.y,
							  m_HPBar.lowerLeftPixel, new Vector2(m_HpBarDefaultDimension.x*percent, m_HpBarDefaultDimension.y));
				// ReinforceBtnPress already set HP to the maximum, so the text shows full HP here.
				m_HPText.Text = Global.g_PlayerData.m_HP.ToString() + "/" + Global.g_PlayerData.m_HPMax;
				
				Global.SetBlockInput(false);
				m_MissionMenuState = MissionMenuState.MoveWaiting;
			}
			break;
		}
	}
	
	/// <summary>
	/// Coroutine. Everything up to the single yield runs at once; the yield happens only when the
	/// mission is already cleared, after the story prefab is created. If the mission lookup fails,
	/// only m_Random is created.
	/// </summary>
	public IEnumerator InitPanel()
	{
		//Find player seleted mission
		if (Global.g_SettingMission[(int)Global.g_RealmType].TryGetValue(Global.g_MissionID, out m_SelectedMission))
		{
			m_NodeList = new GameNode[8];
			
			//Update mission node
			for (uint Index = 0; Index < 8; Index++)
			{
				// A saved ID of 0 means the slot was never filled, so it takes the mission's
				// default. Nonzero saved IDs, spawned ones included, are kept so a resume shows
				// the same nodes.
				if (Global.g_PlayerData.m_GameIDList[Index] == 0)
				{
					Global.g_PlayerData.m_GameIDList[Index] = m_SelectedMission.m_GameIDList[Index];
				}
				
				// Each GameNode is linked back to this panel and given its ID and index before any
				// path or selection code uses m_NodeList.
				m_NodeList[Index] = m_CharacterList[Index].GetComponentInChildren<GameNode>();
				m_NodeList[Index].m_MissionPanel = this;
				m_NodeList[Index].SetGameID(Global.g_PlayerData.m_GameIDList[Index]);
				m_NodeList[Index].SetNodeIndex(Index);
				
				uint ThisGameID = Global.g_PlayerData.m_GameIDList[Index];
                
                // IDs 282 and above share settings entry 282, so 300 is drawn with entry 282.
                if (ThisGameID >= 282)
                {
					ThisGameID = 282;
                }
                
				if (ThisGameID != 0)
				{
					SettingGame Game;
					if (Global.g_SettingGame.TryGetValue(ThisGameID, out Game))
					{
						//Draw character icons
						if (Global.g_PlayerData.IsGameFinished(Game.m_GameID) == false)
						{
							if (Game.m_TreasureNode == false)
							{
								ChangeTextureCommon(m_CharacterList[Index], "Textures/SmallChar/" +
								               Global.g_SettingsCharTexture[(int)Global.g_SettingsChar[(int)Game.m_CharacterID].TextureID].MainIcon + 
								               "m");
							}
							else
							{
								ChangeTextureCommon(m_CharacterList[Index], "Textures/SmallChar/chest");
							}
						}
						else
						{
							//Replace enemy with finished look
							//NodeFinished in every InitPanel
							if (Game.m_TreasureNode)
							{
								ChangeTextureCommon(m_CharacterList[Index], "Textures/SmallChar/chest_open");
							}
							
							Global.g_PlayerData.NodeFinished(Index);
						}
						
						if (Game.m_BossNode)
						{
							m_BossEffect.transform.position = new Vector3(m_DummyList[Index].transform.position.x, m_DummyList[Index].transform.position.y, -22);
						}
					}
					else
					{
						//NoFight node, Corss others
						m_PointList[Index].SetActiveRecursively(false);
						Global.g_PlayerData.NodeFinished(Index);
					}
				}
				else
				{
					//NoFight node, Corss others
					m_PointList[Index].SetActiveRecursively(false);
					Global.g_PlayerData.NodeFinished(Index);
				}
			}
			
			//Setup mission node
			//Player and enemy always have 2~3 neighbor
			for (uint Index = 0; Index < 10; Index++)
			{
				if (m_SelectedMission.m_RoadFlagList[Index])
				{
					switch (Index)
					{
					case 0:
						m_NodeList[0].m_NeighborNodeList.Add(m_NodeList[1], UIPanelManager.SHOW_MODE.ShowOnRight);
						m_NodeList[1].m_NeighborNodeList.Add(m_NodeList[0], UIPanelManager.SHOW_MODE.ShowOnLeft);
						break;
						
					case 1:
						m_NodeList[1].m_NeighborNodeList.Add(m_NodeList[2], UIPanelManager.SHOW_MODE.ShowOnRight);
						m_NodeList[2].m_NeighborNodeList.Add(m_NodeList[1], UIPanelManager.SHOW_MODE.ShowOnLeft);
						break;
						
					case 2:
						m_NodeList[2].m_NeighborNodeList.Add(m_NodeList[3], UIPanelManager.SHOW_MODE.ShowOnRight);
						m_NodeList[3].m_NeighborNodeList.Add(m_NodeList[2], UIPanelManager.SHOW_MODE.ShowOnLeft);
						break;
						
					case 3:
						m_NodeList[0].m_NeighborNodeList.Add(m_NodeList[4], UIPanelManager.SHOW_MODE.ShowOnTop);
						m_NodeList[4].m_NeighborNodeList.Add(m_NodeList[0], UIPanelManager.SHOW_MODE.ShowOnBottom);
						break;
						
					case 4:
						m_NodeList[1].m_NeighborNodeList.Add(m_NodeList[5], UIPanelManager.SHOW_MODE.ShowOnTop);
						m_NodeList[5].m_NeighborNodeList.Add(m_NodeList[1], UIPanelManager.SHOW_MODE.ShowOnBottom);
						break;
						
					case 5:
						m_NodeList[2].m_NeighborNodeList.Add(m_NodeList[6], UIPanelManager.SHOW_MODE.ShowOnTop);
						m_NodeList[6].m_NeighborNodeList.Add(m_NodeList[2], UIPanelManager.SHOW_MODE.ShowOnBottom);
						break;
						
					case 6:
						m_NodeList[3].m_NeighborNodeList.Add(m_NodeList[7], UIPanelManager.SHOW_MODE.ShowOnTop);
						m_NodeList[7].m_NeighborNodeList.Add(m_NodeList[3], UIPanelManager.SHOW_MODE.ShowOnBottom);
						break;
						
					case 7:
						m_NodeList[4].m_NeighborNodeList.Add(m_NodeList[5], UIPanelManager.SHOW_MODE.ShowOnRight);
						m_NodeList[5].m_NeighborNodeList.Add(m_NodeList[4], UIPanelManager.SHOW_MODE.ShowOnLeft);
						break;
						
					case 8:
						m_NodeList[5].m_NeighborNodeList.Add(m_NodeList[6], UIPanelManager.SHOW_MODE.ShowOnRight);
						m_NodeList[6].m_NeighborNodeList.Add(m_NodeList[5], UIPanelManager.SHOW_MODE.ShowOnLeft);
						break;
						
					case 9:
						m_NodeList[6].m_NeighborNodeList.Add(m_NodeList[7], UIPanelManager.SHOW_MODE.ShowOnRight);
						m_NodeList[7].m_NeighborNodeList.Add(m_NodeList[6], UIPanelManager.SHOW_MODE.ShowOnLeft);
						break;

					default:
						break;
					}
				}
			}
			
			//Load background
			ChangeTextureCommon(m_Background, "Textures/BattleMapBg/" + m_SelectedMission.m_MissionBackgroundTexture + "m");
			
			//Player character
			ChangeTextureCommon(m_PlayerCharacter, "Textures/SmallChar/" +
				Global.g_SettingsCharTexture[(int)Global.g_SettingsChar[(int)m_SelectedMission.m_PlayerCharacterID].TextureID].MainIcon+"m");
			
			//Load mission title : has different name based on language
			ChangeTextureLanguage(m_ObjMissionTitle, "Textures/MissionTitle/" + m_SelectedMission.m_MissionNameTexture);

			//Calculate animation position
			m_SelectedNameGroupPosition = m_SelectedNameGroup.transform.localPosition;
			// These must be read before anything is repositioned, because later placements add
			// them to node anchors. The chest offset comes from its parent, but it is applied to
			// the animation object itself.
			m_EnemyAnimationPosition = m_EnemyAnimation.transform.localPosition;
			m_TreasureAnimationPosition = m_TreasureAnimation.transform.localPosition;
			m_NoFightAnimationPosition = m_NoFightAnimation.transform.localPosition;
			m_SelectNodeEffectPosition = m_SelectNodeEffect.transform.localPosition;
			m_StartFightEffectPosition = m_StartFightEffect.transform.localPosition;
			m_AfterFightEffectPosition = m_AfterFightEffect.transform.localPosition;
			m_OpenChestAnimationPosition = m_OpenChestAnimation.transform.parent.localPosition;
			
            m_BlackAfterFightPosition = BlackManAfterFightAnimation.transform.localPosition;
            
			// Overlays start hidden, and the Update cases turn them on when their phase begins.
			m_KillBossAnimation.gameObject.SetActiveRecursively(false);
			m_AllKillAnimation.gameObject.SetActiveRecursively(false);
			m_TreasurePanel.gameObject.SetActiveRecursively(false);
			m_HealAnimation.gameObject.SetActiveRecursively(false);
            m_HealAnimationOC.gameObject.SetActiveRecursively(false);
            BlackManAppearAnimation.transform.parent.gameObject.SetActiveRecursively(false);
            SharePanel.SetActiveRecursively(false);
            
			// Name, roads and node visibility are drawn after node IDs are set and nodes are
			// marked finished above.
			HideSelectedName();
			
			RefreshRoad();
			RefreshEnemy();
			RefreshCharacter();
						
			switch(Global.g_WholeGameState)
			{
			// A fresh entry resets position, selection, experience, HP and the mission's recovery
			// count; the battle and resume branch keeps them.
			case Global.WholeGameState.MapToMission:
				Global.g_SelectedNodeIndex = 0;
				Global.g_NodeIndex = 0;
				Global.g_PlayerData.m_Ex = 0;
				//Recovery all weapon
				Global.g_PlayerData.m_HP = Global.g_PlayerData.m_HPMax;
				Global.g_PlayerData.m_RecoveryCount = m_SelectedMission.m_RecoveryCount;
				
				m_MissionMenuState = MissionMenuState.MapToMissionAnimation;
				if (Global.g_LoadScene)
				{
					Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().Play();
					MobileBridge.HideADBanner();
				}
				
				if (m_MapToMissionAnimation)
				{
					m_MapToMissionAnimation.Play();
				}
				
				// With g_BGMVolume 0.5 the music plays at 0.35.
				SoundBattle.volume = 0.7f*Global.g_BGMVolume;
				Global.g_CurrentBGM = SoundBattle;
				SoundBattle.Play();
				
				//Set status button invisible
				m_StatusButton.SetActiveRecursively(false);
				// g_CampExist is true only on a fresh entry, so the first move plays the camp car.
				Global.g_CampExist = true;
				break;
				
			case Global.WholeGameState.BattleToMission:
			// Resume uses the same return path as a battle, but Update's spawn roll runs only for
			// BattleToMission.
			case Global.WholeGameState.ResumeMission:
				//not bfore fight
				m_MissionMenuState = MissionMenuState.BattleToMissionAnimation;
				if (Global.g_LoadScene)
				{
					Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().Play();
					MobileBridge.HideADBanner();
				}
				
				if (m_BattleToMissionAnimation)
				{
					m_BattleToMissionAnimation.Play();
				}
				
				SoundBattle.volume = 0.7f*Global.g_BGMVolume;
				Global.g_CurrentBGM = SoundBattle;
				SoundBattle.Play();
				
				//Set camp button invisible
				m_CampButton.SetActiveRecursively(false);
				Global.g_CampExist = false;
				break;
			}
			// The default size and pixel dimensions are stored before the bar is shrunk, because the
			// heal update later rescales from them. For example, 30/120 HP gives 0.25 of the full width.
			m_HpBarDefaultDimension = m_HPBar.pixelDimensions;
			m_HpBarDefaultSize = new Vector2(m_HPBar.width, m_HPBar.height);
			float HPPercentage = (float)Global.g_PlayerData.m_HP / Global.g_PlayerData.m_HPMax;
			m_HPBar.Setup(m_HPBar.width*HPPercentage, m_HPBar.height,
			              m_HPBar.lowerLeftPixel, new Vector2(m_HPBar.pixelDimensions.x*HPPercentage, m_HPBar.pixelDimensions.y));
			// Money and recovery counts are shown as stored; the bar above uses the same HP ratio
			// as the text.
			m_HPText.Text = Global.g_PlayerData.m_HP.ToString() + "/" + Global.g_PlayerData.m_HPMax;
			m_MoneyText.Text = Global.g_PlayerData.m_Money.ToString();
			m_ReinforceText.Text = Global.g_PlayerData.m_RecoveryCount.ToString();
			
			//load or update.
			if (IsMissionCleared())
			{
				// Creates the story prefab, yields it once and keeps it inactive until the clear
				// sequence plays its speech.
				yield return m_AfterMissionStory = (GameObject)Instantiate(Global.LoadLanguage("Exports/CharacterTalk"));
				m_AfterMissionPanel = m_AfterMissionStory.GetComponentInChildren<GamePanelManagerBase>();
				m_AfterMissionPanel.mySceneManager = mySceneManager;
				m_AfterMissionStory.SetActiveRecursively(false);
			}
		}

        m_Random = new System.Random();
	}
	
	/// <summary>
	/// Refresh which road is ready
	/// </summary>
	private void RefreshRoad()
	{
		// A road is shown exactly when its flag is set, so m_RoadList needs at least ten entries.
		for (uint Index = 0; Index < 10; Index++)
		{
			m_RoadList[Index].SetActiveRecursively(m_SelectedMission.m_RoadFlagList[Index]);
		}
	}
	
	/// <summary>
	/// Refresh which enemy is finished
	/// </summary>
	private void RefreshEnemy()
	{
		// Finished nodes are hidden, which also removes defeated enemies and opened chests from
		// the map.
		for (uint Index = 0; Index < 8; Index++)
		{
			m_CharacterList[Index].active = !Global.g_PlayerData.IsNodeFinished(Index);
		}
	}
	
	private void RefreshCharacter()
	{
	}
	
	/// <summary>
	/// Change the given unity object to corrisponding common texture
	/// </summary>
	private void ChangeTextureCommon(GameObject TargetObject, string TextureName)
	{
		// Loads into the first material and, if the object has a SimpleSprite, calls Setup again
		// with that sprite's current width, height, lower-left pixel and pixel dimensions.
		TargetObject.renderer.materials[0].mainTexture = Global.LoadCommon(TextureName);
		SimpleSprite Sprite = TargetObject.GetComponentInChildren<SimpleSprite>();
				
		if (Sprite != null)
		{
			Sprite.Setup(Sprite.width, Sprite.height, Sprite.lowerLeftPixel, Sprite.pixelDimensions);
		}
	}
	
	/// <summary>
	/// Change the given unity object to corrisponding language texture
	/// </summary>
	private void ChangeTextureLanguage(GameObject TargetObject, string TextureName)
	{
		// Same as ChangeTextureCommon but loads through the language loader, for textures that
		// differ by language.
		TargetObject.renderer.materials[0].mainTexture = Global.LoadLanguage(TextureName);
		SimpleSprite Sprite = TargetObject.GetComponentInChildren<SimpleSprite>();
				
		if (Sprite != null)
		{
			Sprite.Setup(Sprite.width, Sprite.height, Sprite.lowerLeftPixel, Sprite.pixelDimensions);
		}
	}
	
	/// <summary>
	/// FadeOut and switch to battle scene
	/// </summary>
	private void StartEnterGameAnimation()
	{
		// Fades the music, hides the node overlays and asks MissionManager to enter battle, then
		// waits in EnterGameAnimation, which Update does not handle.
		FadeAudio.Do(SoundBattle, EZAnimation.ANIM_MODE.To, 0.0f, EZAnimation.linear, 2.0f, 0.0f, null, null);
		
		m_TreasureAnimation.SetActiveRecursively(false);
		m_EnemyAnimation.SetActiveRecursively(false);
		m_NoFightAnimation.SetActiveRecursively(false);
		
		//FadeAudio should be effective before switching level
		((MissionManager)mySceneManager).EnterBattle();
		
		m_MissionMenuState = MissionMenuState.EnterGameAnimation;
	}
	
	private void ShowSelectedName(uint CharacterID, bool PlayerCharacter)
	{
	    // Names longer than 3 use the big background: length 4 is big and 3 is small. The label is
	    // placed at the g_SelectedNodeIndex anchor, whichever character is named.
	    bool bigSize = Global.g_SettingsChar[(int)CharacterID].NameLength > 3;
	    
		m_SelectedNameBGRedBig.active			= PlayerCharacter == false && bigSize;
        m_SelectedNameBGRedSmall.active			= PlayerCharacter == false && bigSize == false;
		m_SelectedNameBGBlueBig.active			= PlayerCharacter && bigSize;
		m_SelectedNameBGBlueSmall.active		= PlayerCharacter && bigSize == false;
		m_SelectedName.active					= true;
				
		ChangeTextureLanguage(m_SelectedName, "Textures/SmallName/" + Global.g_SettingsChar[(int)CharacterID].NameTexture + "s");
		
		m_SelectedNameGroup.transform.position = m_SelectedNameGroupPosition + m_DummyList[Global.g_SelectedNodeIndex].transform.position;
		
		//Name animation needs to be reset.(UIPanel is not well defined now, use SequenceAnimation instead.)
		SequenceAnimation NameAnimation = m_SelectedNameGroup.GetComponent<SequenceAnimation>();
		
		if (NameAnimation != null)
		{
			NameAnimation.Play();
		}
	}
	
	/// <summary>
	/// Hides the label and all four backgrounds; the group object itself stays active.
	/// </summary>
	private void HideSelectedName()
	{
		m_SelectedNameBGRedSmall.active		= false;
		m_SelectedNameBGRedBig.active		= false;
		m_SelectedNameBGBlueSmall.active	= false;
		m_SelectedNameBGBlueBig.active		= false;
		m_SelectedName.active				= false;
	}
	
	/// <summary>
	/// Get Treasure
	/// </summary>
	private void GetTreasure()
	{
		// By now StartMoveAnimation has already moved m_StartNode onto the chest node, so that is
		// the node marked finished and hidden by RefreshEnemy.
		m_MissionMenuState = MissionMenuState.OpenChestAnimation;
		
		m_TreasureAnimation.SetActiveRecursively(false);
		m_EnemyAnimation.SetActiveRecursively(false);
		m_NoFightAnimation.SetActiveRecursively(false);
			
		//Show Chest Animation
		Global.g_PlayerData.NodeFinished(m_StartNode.GetNodeIndex());
		RefreshEnemy();
		m_OpenChestAnimation.transform.position = m_OpenChestAnimationPosition + m_DummyList[Global.g_SelectedNodeIndex].transform.position;
		m_OpenChestAnimation.gameObject.SetActiveRecursively(true);
		m_OpenChestAnimation.Play();
		
		SoundTreasure.Play();
	}
	
	/// <summary>
	/// Show Treasure
	/// </summary>
	private void ShowTreasure()
	{
		// Returns to MoveWaiting first, then grants the reward of m_StartNode's game (the chest
		// node) and marks that game finished.
		Global.SetBlockInput(false);
		m_MissionMenuState = MissionMenuState.MoveWaiting;
		
		m_OpenChestAnimation.gameObject.SetActiveRecursively(false);
		m_TreasurePanel.gameObject.SetActiveRecursively(true);
		uint RewardID = Global.g_SettingGame[m_StartNode.GetGameID()].m_RewardID;
		
		// Ranges are checked from high to low because every threshold also passes the ones below
		// it. 100250 gives 250 money, 3005 sets tactic bit 5 (mask 32), 2003 sets armor bit 3,
		// 1012 sets weapon bit 12. A reward of 1000 or less grants nothing, but the game is still
		// marked finished.
		if (RewardID > 100000)
		{
			Global.g_PlayerData.m_Money += RewardID - 100000;
			
			//Update Panel
			UpdateMoney();
			m_TreasureTactic.active = false;
			m_TreasureName.Text = (RewardID - 100000).ToString() + "兵粮";
			ChangeTextureCommon(m_TreasureWeapon, "Textures/Item/rice");
		}
		else if (RewardID > 3000)
		{
			Global.g_PlayerData.m_OwnedTactic |= (uint)(1 << Convert.ToInt32(RewardID - 3000));
			ChangeTextureCommon(m_TreasureTactic, "Textures/SkillIcon/skill_icon" + (RewardID - 3000).ToString() );
			
			//Update Panel
			m_TreasureWeapon.active = false;
			m_TreasureName.Text = Global.g_SettingTactic[Convert.ToInt32(RewardID - 3000)].m_Name;
		}
		else if (RewardID > 2000)
		{
			Global.g_PlayerData.m_OwnedArmor |= (uint)(1 << Convert.ToInt32(RewardID - 2000));
			ChangeTextureCommon(m_TreasureWeapon, "Textures/Item/Armor/" + Global.g_SettingArmor[Convert.ToInt32(RewardID - 2000)].TextureName);
			
			//Update Panel
			m_TreasureTactic.active = false;
			m_TreasureName.Text = Global.g_SettingArmor[Convert.ToInt32(RewardID - 2000)].Name;
		}
		else if (RewardID > 1000)
		{
			//Get weapon
			Global.g_PlayerData.m_OwnedWeapon |= (uint)(1 << Convert.ToInt32(RewardID - 1000));
			ChangeTextureCommon(m_TreasureWeapon, "Textures/Item/Weapon/" + Global.g_SettingWeapon[Convert.ToInt32(RewardID - 1000)].TextureName);
			
			//Update Panel
			m_TreasureTactic.active = false;
			m_TreasureName.Text = Global.g_SettingWeapon[Convert.ToInt32(RewardID - 1000)].Name;
		}
		
		Global.g_PlayerData.GameFinished(m_StartNode.GetGameID());
	}
	
	/// <summary>
	/// Give StartNodeIndex and EndNodeIndex, calculate the path from end to star
	/// </summary>
	public bool PathFinding(uint StartNodeIndex, uint EndNodeIndex)
	{
		//Process BFS calculation
		m_StartNode = null;
		// Breadth-first search from the end node back toward the start. Each node reached gets
		// m_GoTo pointing one step closer to the end. Only finished nodes are entered, so the
		// start must be finished to be reached, while the end may be an unfinished enemy or chest.
		m_EndNode = null;
		
		foreach (GameNode Node in m_NodeList)
		{
			Node.m_Visited = Node.GetNodeIndex() == EndNodeIndex;
			Node.m_GoTo = null;
		}
		
		bool					StartNodeFound	= false;
		Queue<GameNode>			NodeQueue		= new Queue<GameNode>();
		
		//Start from EndNode
		m_NodeList[EndNodeIndex].m_Visited = true;
		NodeQueue.Enqueue(m_NodeList[EndNodeIndex]);
		
		// Example with roads 0-1 and 1-2, start 0, end 2 and node 1 finished: 2 is queued, 1 gets
		// m_GoTo = 2, then 0 gets m_GoTo = 1, and dequeuing 0 ends the search. StartMoveAnimation
		// then walks 0, 1, 2.
		while (NodeQueue.Count > 0 && StartNodeFound == false)
		{
			GameNode	CurrentNode = NodeQueue.Dequeue();
			
			if (CurrentNode.GetNodeIndex() == StartNodeIndex)
			{
				m_StartNode = m_NodeList[StartNodeIndex];
				m_EndNode = m_NodeList[EndNodeIndex];
				
				StartNodeFound = true;
			}
			else
			{
				foreach (GameNode Node in CurrentNode.m_NeighborNodeList.Keys)
				{
					if (Node.m_Visited == false &&
						Global.g_PlayerData.IsNodeFinished(Node.GetNodeIndex()))
					{
						Node.m_GoTo = CurrentNode;
						Node.m_Visited = true;
						NodeQueue.Enqueue(Node);
					}
				}
			}
		}
		
		// On false both nodes stay null, so StartMoveAnimation only unblocks input. When start
		// equals end, the first node dequeued matches, and its null m_GoTo stops any move.
		return StartNodeFound;
	}
	
	/// <summary>
	/// Takes one step along the m_GoTo chain set by PathFinding. It returns true when a move, fight
	/// or treasure transition started, and it advances g_NodeIndex and m_StartNode. The camp-car
	/// branch returns false but keeps input blocked and leaves CampCarAnimation to call it again.
	/// </summary>
	public bool StartMoveAnimation()
	{
		bool	HasNextMove = false;
		
		if (m_StartNode != null && m_StartNode.m_GoTo != null && m_StartNode.m_GoTo != m_StartNode)
		{
			//Always needs visible animation
			Global.SetBlockInput(true);
			
			if (Global.g_CampExist)
			{
				//Rotation the camp, disappear immediately, and keep prog pinus invisible
				Global.g_CampExist = false;
				m_CampButton.SetActiveRecursively(false);
				m_StatusButton.SetActiveRecursively(true);
				m_CampCar.StartTransition(UIPanelManager.SHOW_MODE.ShowOnTop);
				
				m_MissionMenuState = MissionMenuState.CampCarAnimation;
			}
			else
			{
				// A finished next node means a plain move; an unfinished one is entered only if it
				// is the path's end, where a fight or chest starts.
				bool IsNodeReady = Global.g_PlayerData.IsNodeFinished(m_StartNode.m_GoTo.GetNodeIndex());
				
				if (IsNodeReady)
				{
					//Move animation
					m_CharacterAnimation.StartTransition(m_StartNode.m_NeighborNodeList[m_StartNode.m_GoTo]);
					m_MissionMenuState = MissionMenuState.MoveAnimation;
					HasNextMove = true;
				}
				else if (m_StartNode.m_GoTo == m_EndNode)
				{
					// IDs above 282 are looked up as 282; a node with no settings entry ends the
					// walk in MoveWaiting.
					uint ThisGameID = Global.g_PlayerData.m_GameIDList[m_StartNode.m_GoTo.GetNodeIndex()];
                    
					if (ThisGameID > 282)
					{
						ThisGameID = 282;
					}
					if (Global.g_SettingGame.TryGetValue(ThisGameID, out m_SelectedGame))
					{
						if (m_SelectedGame.m_TreasureNode)
						{
							//Play Treasure animation
							if (m_GetTreasureAnimation != null)
							{
								m_GetTreasureAnimation.StartTransition(m_StartNode.m_NeighborNodeList[m_StartNode.m_GoTo]);
							}
							
							m_MissionMenuState = MissionMenuState.GetTreasureAnimation;
							HasNextMove = true;
						}
                        else
                        {
							//Play fight animation
							// Draw fighting animation(BeforeBattle)
							m_StartFightEffect.transform.position = m_StartFightEffectPosition + m_DummyList[Global.g_SelectedNodeIndex].transform.position;
							m_CharacterFightAnimation.StartTransition(m_StartNode.m_NeighborNodeList[m_StartNode.m_GoTo]);
							m_CharacterFightAnimationList[m_StartNode.m_GoTo.GetNodeIndex()].StartTransition(m_StartNode.m_NeighborNodeList[m_StartNode.m_GoTo]);
                            
                            m_StartFightEffect.Play();
							Global.g_SoundClick4.Play();
							
							// Stored so the return-from-battle case plays the same transition.
							Global.g_MissionPlayerAnimation = m_StartNode.m_NeighborNodeList[m_StartNode.m_GoTo];
							// g_GameID is the node ID with 282 taken off for IDs of 282 or more,
							// so 300 becomes 18 and 40 stays 40.
							if (m_StartNode.m_GoTo.GetGameID() >= 282)
							{
								Global.g_GameID = m_StartNode.m_GoTo.GetGameID() - 282;
							}
							else
							{
								Global.g_GameID = m_StartNode.m_GoTo.GetGameID();
							}
							
							m_MissionMenuState = MissionMenuState.FightAnimation;
							HasNextMove = true;
						}
					}
				}
				
				if (HasNextMove)
				{
					// After moving, g_NodeIndex tracks the player's node, and
					// BattleToMissionAnimation later uses it to find the fought node.
					Global.g_NodeIndex = m_StartNode.m_GoTo.GetNodeIndex();
					m_StartNode = m_StartNode.m_GoTo;
				}
				else
				{
					Global.SetBlockInput(false);
					m_MissionMenuState = MissionMenuState.MoveWaiting;
				}
			}
		}
		else
		{
			Global.SetBlockInput(false);
			m_MissionMenuState = MissionMenuState.MoveWaiting;
		}
		
		return HasNextMove;
	}
	
	/// <summary>
	/// Refresh which ring is selected
	/// </summary>
	public void RefreshSelectedRing(bool PlayOnTopAnimation)
	{
		// Clears all overlays and the name, then marks g_SelectedNodeIndex: boss nodes get the
		// boss effect instead of a ring. Other nodes, including those with no settings entry, get
		// the ring and node effect.
		m_TreasureAnimation.SetActiveRecursively(false);
		m_EnemyAnimation.SetActiveRecursively(false);
		m_NoFightAnimation.SetActiveRecursively(false);
		HideSelectedName();
		
		for (uint Index = 0; Index < 8; Index++)
		{
			m_RingList[Index].SetActiveRecursively(Index == Global.g_SelectedNodeIndex);
				
			if (Index == Global.g_SelectedNodeIndex)
			{
				SettingGame Game;

				if (Global.g_SettingGame.TryGetValue(m_NodeList[Index].GetGameID(), out Game))
				{
					//Boss need special effect to highlight it
					if (Game.m_BossNode)
					{
						m_RingList[Index].SetActiveRecursively(false);
						m_SelectBossEffect.Stop();
						m_SelectBossEffect.transform.position = m_SelectNodeEffectPosition + m_DummyList[Index].transform.position;
						m_SelectBossEffect.Play();
					}
					else
					{
						m_RingList[Index].SetActiveRecursively(true);
						m_RingList[Index].GetComponentInChildren<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.ShowOnBottom);
						m_SelectNodeEffect.Stop();
						m_SelectNodeEffect.transform.position = m_SelectNodeEffectPosition + m_DummyList[Index].transform.position;
						m_SelectNodeEffect.Play();
					}
				}
				else
				{
					m_RingList[Index].SetActiveRecursively(true);
					m_RingList[Index].GetComponentInChildren<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.ShowOnBottom);
					m_SelectNodeEffect.Stop();
					m_SelectNodeEffect.transform.position = m_SelectNodeEffectPosition + m_DummyList[Index].transform.position;
					m_SelectNodeEffect.Play();
				}
			}
		}
		
		// Overlays show only for an unfinished node other than the player's. With
		// PlayOnTopAnimation false, the no-fight animation shows unless the ID is 1 or the node is
		// a treasure. With true, the treasure or enemy overlay shows, and the attack tutorial
		// appears once.
		if (Global.g_SelectedNodeIndex != Global.g_NodeIndex)
		{
			if (Global.g_PlayerData.IsNodeFinished(Global.g_SelectedNodeIndex) == false)
			{
				SettingGame	Game;

				uint ThisGameID = m_NodeList[Global.g_SelectedNodeIndex].GetGameID();
				if (ThisGameID > 282)
				{
					ThisGameID = 282;
				}

				if (Global.g_SettingGame.TryGetValue(ThisGameID, out Game))
				{					
					SequenceAnimation AnimationSelected = null;
					
					if (PlayOnTopAnimation == false)
					{
						if (m_NodeList[Global.g_SelectedNodeIndex].GetGameID() != 1 && !Game.m_TreasureNode)
						{
							m_TreasureAnimation.SetActiveRecursively(false);
							m_EnemyAnimation.SetActiveRecursively(false);
							m_NoFightAnimation.SetActiveRecursively(true);
							m_NoFightAnimation.transform.position = m_NoFightAnimationPosition + m_DummyList[Global.g_SelectedNodeIndex].transform.position;
							AnimationSelected = m_NoFightAnimation.GetComponentInChildren<SequenceAnimation>();
						}
						else
						{
							//Do not play animation
							m_TreasureAnimation.SetActiveRecursively(false);
							m_EnemyAnimation.SetActiveRecursively(false);
							m_NoFightAnimation.SetActiveRecursively(false);
						}
					}
					else
					{
						if (Game.m_TreasureNode)
						{
							m_TreasureAnimation.SetActiveRecursively(true);
							m_EnemyAnimation.SetActiveRecursively(false);
							m_NoFightAnimation.SetActiveRecursively(false);
							
							m_TreasureAnimation.transform.position = m_TreasureAnimationPosition + m_DummyList[Global.g_SelectedNodeIndex].transform.position;
							AnimationSelected = m_TreasureAnimation.GetComponentInChildren<SequenceAnimation>();
						}
						else
						{
							m_TreasureAnimation.SetActiveRecursively(false);
							m_EnemyAnimation.SetActiveRecursively(true);
							m_NoFightAnimation.SetActiveRecursively(false);
							
							m_EnemyAnimation.transform.position = m_EnemyAnimationPosition + m_DummyList[Global.g_SelectedNodeIndex].transform.position;
							AnimationSelected = m_EnemyAnimation.GetComponentInChildren<SequenceAnimation>();
							
							//Tutorial for fight
							if (!Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Attack))
							{
								Global.g_TutorialID = TutorialIndex.Attack;
								Global.g_PlayerData.TutorialPassed(TutorialIndex.Attack);
								mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
							}						
						}
					}

					if (Game.m_TreasureNode == false)
					{
						ShowSelectedName(Game.m_CharacterID, false);
					}
					
					//Replay animation
					if (AnimationSelected != null)
					{
						AnimationSelected.Stop();
						AnimationSelected.Play();
					}
				}
			}
		}
		else
		{
			//Hide other animation, if player character selected.
			//Cancel effect animation
			ShowSelectedName(m_SelectedMission.m_PlayerCharacterID, true);
		}
	}
	
	/// <summary>
	/// Whether mission is finished or not
	/// </summary>
	private bool IsMissionCleared()
	{
		// True when no node with an ID above 1 is an unfinished boss. A mission with no boss node
		// counts as cleared at once.
		bool	Finished = true;
		
		for (uint Index = 0; Index < 8; Index++)
		{
			if (Global.g_PlayerData.m_GameIDList[Index] > 1)
			{
				SettingGame Game;
				
				uint ThisGameID = Global.g_PlayerData.m_GameIDList[Index];
				if (ThisGameID > 282)
				{
					ThisGameID = 282;
				}

				if (Global.g_SettingGame.TryGetValue(ThisGameID, out Game) &&
					Game.m_BossNode &&
					Global.g_PlayerData.IsNodeFinished(Index) == false)
				{
					Finished = false;
				}
			}
		}
		
		return Finished;
	}
	
	/// <summary>
	/// Whether mission is all player cleared or not
	/// </summary>
	private bool IsAllClear()
	{
		// True when every non-treasure node with an ID above 1 is finished; chests left unopened
		// do not count.
		bool	Finished = true;
		
		for (uint Index = 0; Index < 8; Index++)
		{
			if (Global.g_PlayerData.m_GameIDList[Index] > 1)
			{
				SettingGame Game;
				
				uint ThisGameID = Global.g_PlayerData.m_GameIDList[Index];
				if (ThisGameID > 282)
				{
					ThisGameID = 282;
				}

				//Travel all battle nodes
				if (Global.g_SettingGame.TryGetValue(ThisGameID, out Game) &&
					Game.m_TreasureNode == false &&
					Global.g_PlayerData.IsNodeFinished(Index) == false)
				{
					Finished = false;
				}
			}
		}
		
		return Finished;
	}
	
	/// <summary>
	/// Is called when button option clicked.
	/// </summary>
	public void OnPressOption()
	{
		((MissionManager)mySceneManager).ShowOption();
	}
	
	/// <summary>
	/// Is called when button status clicked.
	/// </summary>
	public void OnPressStatus()
	{
		((MissionManager)mySceneManager).ShowStatus();
	}
	
	/// <summary>
	/// Confirm sharing to Facebook
	/// </summary>
	public void OnPressFacebookShare()
	{
	    // Uses g_GameID from the last fight to find the character whose name and texture ID go
	    // with the share request. Input stays blocked while the FacebookFeed case waits for a
	    // result.
	    string CharacterName = Global.g_SettingsChar[Convert.ToInt32(Global.g_SettingGame[Global.g_GameID].m_CharacterID)].Name;
	    MobileBridge.RequestFacebookShare(CharacterName, Global.g_SettingsChar[Convert.ToInt32(Global.g_SettingGame[Global.g_GameID].m_CharacterID)].TextureID.ToString());
	    SharePanel.SetActiveRecursively(false);
	    //Block the click event of other panels.
	    Global.SetBlockInput(true);
	}
	
	/// <summary>
	/// Cancel sharing to Facebook
	/// </summary>
	public void OnPressFacebookCancel()
	{
	    // Writes 1 under the PlayerPrefs key shown. If the FacebookFeed case reads this as its
	    // result, 1 lets it go on without adding money.
	    PlayerPrefs.SetInt("sango_FBShareResult", 1);
        SharePanel.SetActiveRecursively(false);
        //Block the click event of other panels.
        Global.SetBlockInput(true);
	}

	/// <summary>
	/// Called when reinforce button pressed
	/// </summary>
	public void ReinforceBtnPress()
	{
		// Works only with a recovery left and HP below maximum. It uses one recovery (2 becomes
		// 1), fills HP and blocks input until HealAnimationOC redraws the bar.
		if (Global.g_PlayerData.m_RecoveryCount > 0 &&
			Global.g_PlayerData.m_HP < Global.g_PlayerData.m_HPMax)
		{
			Global.SetBlockInput(true);
			Global.g_PlayerData.m_RecoveryCount --;
			Global.g_PlayerData.m_HP = Global.g_PlayerData.m_HPMax;
			m_ReinforceText.Text = Global.g_PlayerData.m_RecoveryCount.ToString();
			
			//Healing effect
			m_HealAnimation.gameObject.SetActiveRecursively(true);
			m_HealAnimation.Play();
			SoundHeal.Play();
			
			m_MissionMenuState = MissionMenuState.HealAnimation;
		}
	}
	
	/// <summary>
	/// Fade in and go back to the map
	/// </summary>
	public void StartMissionToMapAnimation()
	{
		// Needs g_LoadScene to exist; BackToMapAnimation then waits for this FadeIn before
		// returning to the map.
		Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().Play();
		m_MissionMenuState = MissionMenuState.BackToMapAnimation;
	}
	
	/// <summary>
	/// Callback when treasurebutton pressed
	/// </summary>
	public void TreasureButtonPressed()
	{
		// Closes the reward panel that ShowTreasure opened.
		m_TreasurePanel.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Update the money & HP text
	/// </summary>
	public void UpdateMoney()
	{
		// Refreshes the money and HP text only; the HP bar is redrawn elsewhere.
		m_MoneyText.Text = Global.g_PlayerData.m_Money.ToString();
		m_HPText.Text = Global.g_PlayerData.m_HP.ToString() + "/" + Global.g_PlayerData.m_HPMax;
	}

	/// <summary>
	/// Jump to shop
	/// </summary>
	public void ShowCoin()
	{
		// Asks the scene manager to show the coin panel.
		mySceneManager.PanelTransit(PanelTransitions.PM_ShowCoin);
	}
}
