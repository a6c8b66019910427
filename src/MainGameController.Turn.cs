using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class MainGameController : GamePanelManagerBase
{
	/// <summary>
	/// Plays the computer opponent's whole turn. It may teach the combo tutorial, spend a full Ex
	/// gauge, fire the enemy skill once per battle, and then either place two cards or pass. Every
	/// tutorial panel must close before the next step runs.
	/// </summary>
	private IEnumerator AIAction()
	{
		//If the player has not passed through the Combo tutorial
		if(!Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Combo))
		{
			//Count the number of cards on the 1st Row and 1st Column
			uint Row0Count = 0;
			uint Column0Count = 0;
			
			// Counts occupied slots in row 0 and column 0 (99 marks an empty slot). Four out of
			// five means the player is one card short of a full line, which is the cue for the
			// combo tutorial.
			for(int Index=0; Index<5; Index++)
			{
				if(m_PlayCardPanel[0][Index] != 99)
				{
					Row0Count++;
				}
				
				if(m_PlayCardPanel[Index][0] != 99)
				{
					Column0Count++;
				}
			}
			
			//If it seems like the player is bout to do a combo, but it's not
			if((Row0Count == 4 || Column0Count == 4))
			{
				//Pass through the tutorial if possible
				if(Global.g_TutorialID == TutorialIndex.Max)
				{
					Global.g_TutorialID = TutorialIndex.Combo;
					Global.g_PendingTutorial.Add(TutorialIndex.Combo3);
					Global.g_PendingTutorial.Add(TutorialIndex.Combo4);
					
					// Marked as passed here so the check at the top of this method never fires
					// twice.
					Global.g_PlayerData.TutorialPassed(TutorialIndex.Combo);
					
					mySceneManager.PanelTransit(
						PanelTransitions.PM_ShowTutorial);
				}
				//Append the tutorials instead
				else
				{
					Global.g_PendingTutorial.Add(TutorialIndex.Combo);
					Global.g_PendingTutorial.Add(TutorialIndex.Combo3);
					Global.g_PendingTutorial.Add(TutorialIndex.Combo4);
				}
			}
		}
		
		// Waits one frame at a time until any tutorial panel is closed, so the AI never acts
		// behind it.
		while(Global.g_TutorialID != TutorialIndex.Max)
		{
			yield return 0;
		}
		
		//If the enemy has enough Ex, use it
		if(m_EnemyEx >= 100)
		{
			((BattleManager)mySceneManager).EnemyExButtonPress();
			yield return new WaitForSeconds(1.0f);
		}
		
		//Check the "nuts" card that the AI wishes to play.
		//Nuts is used because this could be played in either
		//Ver 4 or Ver 5, On Offensive mode
		while(Global.g_TutorialID != TutorialIndex.Max)
		{
			yield return 0;
		}
		
		
		
		Global.SetBlockInput(true);
		
		// The first result is computed before the skill switch because several skills decide from
		// it (Combos[0], Nuts, combo count). The last argument asks for the m_EnemyEffect[8]
		// variant.
		CardNuts AIResult = SangokuPokerCard.AI(
			m_PlayCardPanel,
			m_HandCard[1],
			m_EnemyCharacter.Damage,
			m_EnemyCharacter.HitEffects,
			(m_EnemyEffect[(int)Skill.Snake] != 0));
		bool GameEnd = false;

		bool IsPass = false;

		// 5 lies outside the 0–4 board. These values only remain when the turn ends as a pass, and
		// then they are never used.
		int Card1X = 5;
		int Card1Y = 5;
		int Card2X = 5;
		int Card2Y = 5;
		
		// Each enemy skill fires at most once per battle. m_EnemySkillUsed is set in every branch
		// that fires.
		if(!m_EnemySkillUsed)
		{
			// Percent of max HP. For example, Hp 45 of MaxHp 200 gives 22.5, which is under the 25
			// limit but not under 20.
			float HpPercentage = ((float)m_EnemyCharacter.Hp*100)/m_EnemyCharacter.MaxHp;
			switch(m_EnemyCharacter.Skill1)
			{
			//JianYong, if health < 20%
			case 1:
				if(HpPercentage < 20)
				{
					// IsPass set before the skill means the enemy places no cards this turn and
					// skips the board placement below. The same holds in cases 7 and 15.
					IsPass = true;
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			
			//ArYuan, as long as Shi NuMin is being used and has done something
			case 2:
				// Combos[0] is read without a length check, so this assumes the AI result always
				// has at least one combo entry. The same assumption applies in cases 12 and 13.
				if(m_EnemyCharacter.Damage[(int)AIResult.Combos[0]] > 0 &&
					Global.g_BattleStatus.CompleteTurn >= 7)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			
			//Diao Chan, if health < 30%
			case 3:
				if(HpPercentage < 30)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
			
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			//Zhen Ji, if hp < 50%
			case 4:
				if(HpPercentage < 50)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			//Cao Cao
			case 5:
				if(Global.g_BattleStatus.CompleteTurn >= 7)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				// The skill changes the game state, so the AI choice is recomputed after the
				// animation. Passing false drops the m_EnemyEffect[8] variant.
				AIResult = SangokuPokerCard.AI(
					m_PlayCardPanel,
					m_HandCard[1],
					m_EnemyCharacter.Damage,
					m_EnemyCharacter.HitEffects,
					false);
				}
			
			break;
			
			//CaoPi
			case 6:
				if(m_PlayerEx >= 70)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			
			//ZhenGong
			case 7:
				int SpadeCount = 0;
				// Only the four hand slots are checked, and empty slots (99) are skipped before
				// CardMap is indexed.
				for(int Slot=0; Slot<4; Slot++)
				{
					if(m_HandCard[1][Slot] != 99 &&
							SangokuPokerCard.CardMap[m_HandCard[1][Slot]].suit == (int)SuitType.Spade)
					{
						SpadeCount++;
					}
				}
				if(SpadeCount>=3)
				{
					IsPass = true;
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			//ZhuGeLiang
			case 9:
				if(Global.g_BattleStatus.CompleteTurn >= 5)
				{
					// Nuts of 0 means the AI found nothing worth playing, so the skill is used in
					// place of a useless move.
					if(AIResult.Nuts == 0)
					{
						((BattleManager)mySceneManager).EnemySkillPress();
						m_EnemySkillUsed = true;
						
						yield return StartCoroutine(SkillAnimation(false));
					}
				}
			break;

			//ZhangJiao
			case 10:
				if(Global.g_BattleStatus.CompleteTurn >= 5)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
			
					yield return StartCoroutine(SkillAnimation(false));
					// The AI choice is recomputed after the skill for the same reason as in case
					// 5.
					AIResult = SangokuPokerCard.AI(
						m_PlayCardPanel,
						m_HandCard[1],
						m_EnemyCharacter.Damage,
						m_EnemyCharacter.HitEffects,
						false);
				}
			break;
			//Guan Yu
			case 11:
				int ComboCount = 0;
				// Counts only combos that deal damage. Two or more triggers the skill.
				for(int ComboIndex=0; ComboIndex<AIResult.Combos.Count; ComboIndex++)
				{
					if(m_EnemyCharacter.Damage[(int)AIResult.Combos[ComboIndex]] > 0)
					{
						ComboCount++;
					}
				}
				
				if(ComboCount >= 2)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			//Dong MinJu
			case 12:
				if(m_EnemyCharacter.Damage[(int)AIResult.Combos[0]] == 0)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
					// The hand is new, so the AI choice is recomputed as in cases 5 and 10.
					AIResult = SangokuPokerCard.AI(
						m_PlayCardPanel,
						m_HandCard[1],
						m_EnemyCharacter.Damage,
						m_EnemyCharacter.HitEffects,
						false);
				}
			break;
			//MiZhu
			case 13:
				if((byte)(m_EnemyCharacter.HitEffects[(int)AIResult.Combos[0]])>0 &&
					Global.g_BattleStatus.CompleteTurn >= 5)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			//LiuXie
			case 14:
				if(Global.g_BattleStatus.CompleteTurn >= 5)
				{
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			//XiWangMu
			case 15:
				int JokerCount = 0;
				for(int Slot=0; Slot<4; Slot++)
				{
					// Card numbers 52 and 53 are the ones counted as jokers here.
					if(m_HandCard[1][Slot] == 52 ||
						m_HandCard[1][Slot] == 53)
					{
						JokerCount++;
					}
				}
				
				if(JokerCount>0 &&
					Global.g_BattleStatus.CompleteTurn >= 7)
				{
					IsPass = true;
					((BattleManager)mySceneManager).EnemySkillPress();
					m_EnemySkillUsed = true;
					
					yield return StartCoroutine(SkillAnimation(false));
				}
			break;
			}
		}


		// The skill animation may have raised a tutorial, so the method waits again before placing
		// cards.
		while(Global.g_TutorialID != TutorialIndex.Max)
		{
			yield return 0;
		}
		
		Global.SetBlockInput(true);
		if(!IsPass)
		{
			// While m_EnemyEffect[8] is active, the choice is recomputed with the variant flag on.
			// This replaces any result a skill case computed with false.
			if(m_EnemyEffect[(int)Skill.Snake] > 0)
			{
				AIResult = SangokuPokerCard.AI(
					m_PlayCardPanel,
					m_HandCard[1],
					m_EnemyCharacter.Damage,
					m_EnemyCharacter.HitEffects,
					true);
			}

			//If the AI Result's nuts is 0
			//instead of running the program here
			//process the thing separately
			if(AIResult.Nuts == 0)
			{
				IsPass = true;
				((BattleManager)mySceneManager).PassAction(false);
			}
			else
			{
				switch(AIResult.Place)
				{
					case FieldPlace.Column1:
					case FieldPlace.Column2:
					case FieldPlace.Column3:
						// Maps the enum to a board column. Column1 gives x = 1, Column2 gives 2,
						// Column3 gives 3. The AI always fills both ends of the line, at y = 0 and
						// y = 4.
						Card1X = (int)AIResult.Place-((int)FieldPlace.Column1-1);
						Card1Y = 0;
						
						Card2X = (int)AIResult.Place-((int)FieldPlace.Column1-1);
						Card2Y = 4;
					break;
					case FieldPlace.Row1:
					case FieldPlace.Row2:
					case FieldPlace.Row3:
						Card1X = 0;
						// Row1 gives y = 1, up to Row3 giving 3. The two cards go at x = 0 and x =
						// 4.
						Card1Y = (int)AIResult.Place-((int)FieldPlace.Row1-1);
						
						Card2X = 4;
						Card2Y = (int)AIResult.Place-((int)FieldPlace.Row1-1);
					break;
					// Fills both ends of the main diagonal, (0,0) and (4,4).
					case FieldPlace.RightBottom:
						Card1X = 0;
						Card1Y = 0;
						
						Card2X = 4;
						Card2Y = 4;
					break;
					// Fills both ends of the other diagonal, (4,0) and (0,4).
					case FieldPlace.RightTop:
						Card1Y = 0;
						Card1X = 4;
						
						Card2Y = 4;
						Card2X = 0;
					break;
					// Any other placement value is treated as a pass, so a turn never ends without
					// either cards or a pass.
					default:
						IsPass = true;
						((BattleManager)mySceneManager).PassAction(false);
					break;
				}
			}
		}
		
		// The state is set before the animations start, so input handling and other code see the
		// enemy phase even on a pass.
		Global.g_GameState = GameState.EnemyAnimationPhase;
		if(!IsPass)
		{
			//To transfer the created card
			//Generate a Combo Empty card
			AIPutCardAnimation(Card1X, Card1Y, AIResult.Card1);
			AIPutCardAnimation(Card2X, Card2Y, AIResult.Card2);

			
		
			// Waits for both card-placement animations before the masks are shown over the new
			// cards.
			yield return new WaitForSeconds(0.8f);
			
			//Activate the movable mask
			MovableMask1.transform.position = new Vector3(
				m_DropPositions[Card1Y*5+Card1X].x,
				m_DropPositions[Card1Y*5+Card1X].y + 70f,
				MovableMask1.transform.position.z);
			MovableMask1.active = true;

			MovableMask2.transform.position = new Vector3(
				m_DropPositions[Card2Y*5+Card2X].x,
				m_DropPositions[Card2Y*5+Card2X].y + 70f,
				MovableMask2.transform.position.z);
			MovableMask2.active = true;
			
			//If ZhenGong skill is activated
			//Make the combos do no damage.
			//The ZhenGong skill code will alter the next Super-Attack Animation
			if(m_EnemyEffect[(int)PlayerStatus.Thunder]>0)
			{
				StartCoroutine(
					AttackAnimation(
						false,
						AIResult.Combos,
						AIResult.ComboPlace,
						AIResult.ComboCard,
						m_EmptyHitEffect,
						m_EnemyCharacter.Damage));
			}
			else
			{
				StartCoroutine(
					AttackAnimation(
						false,
						AIResult.Combos,
						AIResult.ComboPlace,
						AIResult.ComboCard,
						m_EnemyCharacter.HitEffects,
						m_EnemyCharacter.Damage));
				
			}
		}

		yield break;
	}
	
	/// <summary>
	/// Ticks down the timed effects of the side that just finished, then either ends the battle,
	/// resets the board, or hands the turn to the other side. Index 11 (Martial God) counting down
	/// to 0 ends the battle.
	/// </summary>
	IEnumerator StartNewTurn(bool IsPlayer)
	{
		//Start a new turn, play the damage animation
		//Check if the game's over.
		bool GameEnd = false;
		
		//Check if the plane is full
		bool CheckPlaneFull = true;
		// Any empty slot (99) means the board is not full. A full board forces a reset even before
		// turn 10.
		for(int Row=0; Row<5; Row++)
		{
			for(int Col=0; Col<5; Col++)
			{
				//If the slot is empty
				if(m_PlayCardPanel[Row][Col] == 99)
				{
					CheckPlaneFull = false;
				}
			}
		}
		
		if(IsPlayer)
		{
			((BattleManager)mySceneManager).HidePassLight();
		
			// Each timer only counts down while above 0, but the icon is removed whenever it reads
			// 0. That includes a timer that was already 0.
			if(m_PlayerEffect[(int)PlayerStatus.Thunder]>0)
				m_PlayerEffect[(int)PlayerStatus.Thunder]--;
			
			if(m_PlayerEffect[(int)PlayerStatus.Thunder] == 0)
				((BattleManager)mySceneManager).RemoveEffectIcon(
					true,
					PlayerStatus.Thunder);
			
			//Arrow Effect
			if(m_PlayerEffect[(int)PlayerStatus.Arrow] > 0)
				m_PlayerEffect[(int)PlayerStatus.Arrow]--;
			
			if(m_PlayerEffect[(int)PlayerStatus.Arrow] == 0)
				((BattleManager)mySceneManager).RemoveEffectIcon(
					true,
					PlayerStatus.Arrow);
			
			//Player Skill (Man) animation
			if(m_PlayerEffect[(int)PlayerStatus.PwUp] > 0)
			{
				m_PlayerEffect[(int)PlayerStatus.PwUp]--;
				if(m_PlayerEffect[(int)PlayerStatus.PwUp] == 0)
				{
					m_PlayerSkillManager.gameObject.SetActiveRecursively(false);
				}
			}

			//Player Surprise Attack Effect
			if(m_PlayerEffect[(int)Skill.Snake] > 0)
			{
				m_PlayerEffect[(int)Skill.Snake]--;
				if(m_PlayerEffect[(int)Skill.Snake]==0)
				{
					m_PlayerSkillManager.gameObject.SetActiveRecursively(false);
				}
			}
			
			//Player Skill (Woman) animation
			if(m_PlayerEffect[(int)Skill.Combined] > 0)
			{
				m_PlayerEffect[(int)Skill.Combined]--;
				if(m_PlayerEffect[(int)Skill.Combined] == 0)
				{
					//Flag fall
					m_PlayerSkillManager.EffectAnimations[1]
						.gameObject.SetActiveRecursively(false);
					m_PlayerSkillManager.EffectAnimations[2]
						.gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(2);
					
					yield return new WaitForSeconds(1.2f);
					
					m_PlayerSkillManager.EffectAnimations[2]
						.gameObject.SetActiveRecursively(false);
				}
			}

			//Remove player's skill button
			if(m_PlayerEffect[(int)Skill.Charge] > 0)
			{
				m_PlayerEffect[(int)Skill.Charge]--;
				if(m_PlayerEffect[(int)Skill.Charge] == 0)
				{
					((BattleManager)mySceneManager).SkillButtonEffectStop(true);
				}
			}
			
			//Martial God's Effect
			if(m_PlayerEffect[11] > 0)
			{
				// EffectAnimations[n+6] is the transition clip for counter value n. After it
				// plays, the counter drops by one and clip n-1 is shown. For example, 3 plays clip
				// 9, then shows clip 2.
				m_PlayerSkillManager.EffectAnimations[m_PlayerEffect[11]]
					.gameObject.SetActiveRecursively(false);
				m_PlayerSkillManager.EffectAnimations[m_PlayerEffect[11]+6]
					.gameObject.SetActiveRecursively(true);
				m_PlayerSkillManager.PlayEA(m_PlayerEffect[11]+6);
				
				yield return new WaitForSeconds(0.66f);
				
				m_PlayerSkillManager.EffectAnimations[m_PlayerEffect[11]+6]
					.gameObject.SetActiveRecursively(false);
				m_PlayerEffect[11]--;
				m_PlayerSkillManager.EffectAnimations[m_PlayerEffect[11]]
					.gameObject.SetActiveRecursively(true);
				m_PlayerSkillManager.PlayEA(m_PlayerEffect[11]);
				
				if(m_PlayerEffect[11]==0)
					GameEnd = true;
				
			}

			//ChaoZhao's effect
			if(m_PlayerEffect[(int)Skill.STEAL] > 0)
			{
				m_PlayerEffect[(int)Skill.STEAL]--;
				if(m_PlayerEffect[(int)Skill.STEAL] == 0)
				{
					((BattleManager)mySceneManager).SkillButtonEffectStop(true);
					// Swaps current and default armor between the two sides when the effect
					// expires. Both pairs are swapped together so each side's default stays
					// matched with its current armor.
					SettingArmor TempArmor = m_PlayerArmor;
					m_PlayerArmor = m_EnemyArmor;
					m_EnemyArmor = TempArmor;
					
					TempArmor = m_PlayerArmorDefault;
					m_PlayerArmorDefault = m_EnemyArmorDefault;
					m_EnemyArmorDefault = TempArmor;
				}
			}
			
			//Gerbera's Effect
			if(m_PlayerEffect[(int)Skill.Profit] > 0)
			{
				m_PlayerEffect[(int)Skill.Profit]--;
				if(m_PlayerEffect[(int)Skill.Profit] == 0)
				{
					((BattleManager)mySceneManager).SkillButtonEffectStop(true);
				}
			}
			
			((BattleManager)mySceneManager).ShowEffectUpdate(true);
		}
		else
		{
			if(m_EnemyEffect[(int)PlayerStatus.Thunder]>0)
				m_EnemyEffect[(int)PlayerStatus.Thunder]--;

			if(m_EnemyEffect[(int)PlayerStatus.Thunder] == 0)
				((BattleManager)mySceneManager).RemoveEffectIcon(
					false,
					PlayerStatus.Thunder);

			if(m_EnemyEffect[(int)PlayerStatus.Arrow] > 0)
				m_EnemyEffect[(int)PlayerStatus.Arrow]--;

			if(m_EnemyEffect[(int)PlayerStatus.Arrow] == 0)
				((BattleManager)mySceneManager).RemoveEffectIcon(
					false,
					PlayerStatus.Arrow);
			
			//Enemy Skill (Man) animation
			if(m_EnemyEffect[(int)PlayerStatus.PwUp] > 0)
			{
				m_EnemyEffect[(int)PlayerStatus.PwUp]--;
				if(m_EnemyEffect[(int)PlayerStatus.PwUp] == 0)
				{
					m_EnemySkillManager.gameObject.SetActiveRecursively(false);
				}
			}

			//Enemy Surprise Attack Effect
			if(m_EnemyEffect[(int)Skill.Snake] > 0)
			{
				m_EnemyEffect[(int)Skill.Snake]--;
				if(m_EnemyEffect[(int)Skill.Snake]==0)
				{
					m_EnemySkillManager.gameObject.SetActiveRecursively(false);
				}
			}
			
			//Enemy Skill (Woman) animation
			if(m_EnemyEffect[(int)Skill.Combined] > 0)
			{
				m_EnemyEffect[(int)Skill.Combined]--;
				if(m_EnemyEffect[(int)Skill.Combined] == 0)
				{
					//Flag fall
					m_EnemySkillManager.EffectAnimations[1]
						.gameObject.SetActiveRecursively(false);
					m_EnemySkillManager.EffectAnimations[2]
						.gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(2);
					
					yield return new WaitForSeconds(1.2f);
					
					m_EnemySkillManager.EffectAnimations[2]
						.gameObject.SetActiveRecursively(false);
				}
			}

			//Remove enemy's skill button
			if(m_EnemyEffect[(int)Skill.Charge] > 0)
			{
				m_EnemyEffect[(int)Skill.Charge]--;
				if(m_EnemyEffect[(int)Skill.Charge] == 0)
				{
					((BattleManager)mySceneManager).SkillButtonEffectStop(false);
				}
			}

			//Martial God's Effect
			if(m_EnemyEffect[11] > 0)
			{
				m_EnemySkillManager.EffectAnimations[m_EnemyEffect[11]]
					.gameObject.SetActiveRecursively(false);
				m_EnemySkillManager.EffectAnimations[m_EnemyEffect[11]+6]
					.gameObject.SetActiveRecursively(true);
				m_EnemySkillManager.PlayEA(m_EnemyEffect[11]+6);
				
				yield return new WaitForSeconds(0.66f);
				
				m_EnemySkillManager.EffectAnimations[m_EnemyEffect[11]+6]
					.gameObject.SetActiveRecursively(false);
				m_EnemyEffect[11]--;
				m_EnemySkillManager.EffectAnimations[m_EnemyEffect[11]]
					.gameObject.SetActiveRecursively(true);
				m_EnemySkillManager.PlayEA(m_EnemyEffect[11]);
				
				if(m_EnemyEffect[11]==0)
					GameEnd = true;
			}

			//ChaoZhao's effect
			if(m_EnemyEffect[(int)Skill.STEAL] > 0)
			{
				m_EnemyEffect[(int)Skill.STEAL]--;
				if(m_EnemyEffect[(int)Skill.STEAL] == 0)
				{
					((BattleManager)mySceneManager).SkillButtonEffectStop(false);
					SettingArmor TempArmor = m_PlayerArmor;
					m_PlayerArmor = m_EnemyArmor;
					m_EnemyArmor = TempArmor;
					
					TempArmor = m_PlayerArmorDefault;
					m_PlayerArmorDefault = m_EnemyArmorDefault;
					m_EnemyArmorDefault = TempArmor;
				}
			}
			
			//Gerbera's Effect
			if(m_EnemyEffect[(int)Skill.Profit] > 0)
			{
				m_EnemyEffect[(int)Skill.Profit]--;
				if(m_EnemyEffect[(int)Skill.Profit] == 0)
				{
					((BattleManager)mySceneManager).SkillButtonEffectStop(false);
				}
			}

			((BattleManager)mySceneManager).ShowEffectUpdate(false);
		}
		
		// CompleteTurn counts every finished turn, so the skill thresholds above (5 and 7) count
		// both sides' turns.
		if(!GameEnd)
		{
			Global.g_BattleStatus.CompleteTurn++;
			
			// A round lasts until m_Turn reaches 10 or the board fills. After that the board is
			// rebuilt and the turn counter restarts.
			if(m_Turn>=10 || CheckPlaneFull)
			{
				Global.g_GameState = GameState.ResetPlanePhase;
				
				((BattleManager)mySceneManager).ResetPlayArea();
				StartCoroutine(ResetPlayArea(IsPlayer));
			}
			else
			{
				m_Turn++;
				
				((BattleManager)mySceneManager).SetTurnText(m_Turn);
				
				// The side that just played decides who draws next: after the player, the enemy
				// draws.
				if(IsPlayer)
				{
					mySceneManager.PanelTransit(
						PanelTransitions.PM_EnemyDrawCard);
				}
				else
				{
					mySceneManager.PanelTransit(
						PanelTransitions.PM_PlayerDrawCard);
				}
			}
		}
		else
		{
			StartCoroutine(BattleEnd(0,0));
		}
		
	}
	
	/// <summary>
	/// Clears the board and deals a fresh 3x3 centre. The card objects go back to the pool, and
	/// their numbers go back to the deck, except card 53.
	/// </summary>
	IEnumerator ResetPlayArea(bool IsPlayer)
	{
		yield return new WaitForSeconds(1f);
		
		//Undisplay and reset public card pool
		for(int Row=0; Row<5; Row++)
		{
			for(int Col=0; Col<5; Col++)
			{	//Put the card back in its pool
				// Only slots holding both a card number and a card object are cleared. A slot with
				// just one of them is left as it is.
				if(m_PlayCardPanel[Row][Col] != 99 &&
					m_PublicCardPool[Row][Col] != null)
				{
					m_PublicCardPool[Row][Col]
							.GetComponent<UIPanel>()
							.StartTransition("Dismiss Forward");
					m_SangokuCardPool.Add(m_PublicCardPool[Row][Col]);
					m_PublicCardPool[Row][Col] = null;
					
					//Return card to the whole deck
					if(m_PlayCardPanel[Row][Col] != 53)
					{
						m_WholeDeck.Add(m_PlayCardPanel[Row][Col]);
					}
					m_PlayCardPanel[Row][Col] = 99;
				}
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		//Start the turn back from zero
		m_Turn = 1;
		((BattleManager)mySceneManager).SetTurnText(m_Turn);
			
		
		//Reshuffle the whole deck and hand them two different card arrays
		ShuffleWholeDeck();
			
		// Fills the inner 3x3 (rows and columns 1–3). The drop index 5+5*r+1+c gives 6 for (0,0)
		// and 18 for (2,2), matching y*5+x on the offset board.
		for(uint Row=0; Row<3; Row++)
		{
			for(uint Col=0; Col<3; Col++)
			{
				//Distribute the card to the play card
				//area instantly
				GameObject GameCard = m_SangokuCardPool[0];
				m_SangokuCardPool.RemoveAt(0);
					
				m_PlayCardPanel[Row+1][Col+1] = m_WholeDeck[0];
				m_PublicCardPool[Row+1][Col+1] = GameCard;
				m_WholeDeck.RemoveAt(0);
				
				GameCard.GetComponent<CardGenerator>().GenerateCard(
					m_PlayCardPanel[Row+1][Col+1]);
				GameCard.GetComponent<CardGenerator>().IsDraggable = false;
				DistributeCardAnimation(GameCard,
					m_DropPositions[5+5*Row+1+Col]);
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		if(IsPlayer)
		{
			mySceneManager.PanelTransit(
				PanelTransitions.PM_EnemyDrawCard);
		}
		else
		{
			mySceneManager.PanelTransit(
				PanelTransitions.PM_PlayerDrawCard);
		}
		
		yield break;
		
	}
	
	/// <summary>
	/// Spends the whole Ex gauge. It replaces the lowest-scored hand card with card 53 and returns
	/// the old card to the deck.
	/// </summary>
	public void ExButtonPressed(bool IsPlayer)
	{
		if(IsPlayer)
		{
			//Remove the player's EX gauge
			m_PlayerEx = 0;
			
			//First of all, get a random number between
			int ChosenSlot = m_Random.Next(0,4);
			// The random slot only survives if no score falls below 99999000. Among equal lowest
			// scores, the first index wins.
			uint LowestScore = 99999000;
			
			uint[] Result = SangokuPokerCard.ExChooseCard(
				m_PlayCardPanel,
				m_HandCard[0],
				m_PlayerCharacter.Damage,
				m_PlayerCharacter.HitEffects,
				false);
			
			for(int Slot=0; Slot<Result.Length; Slot++)
			{
				if(Result[Slot]<LowestScore)
				{
					LowestScore = Result[Slot];
					ChosenSlot = Slot;
				}
			}
			
			// If the chosen slot is empty, the scan steps forward with wrap-around, at most four
			// times, to find a filled one. If all slots are empty, nothing is replaced.
			for(int Step=0;
				(m_HandCard[0][ChosenSlot] == 99 || m_HandCardPool[0][ChosenSlot] == null)
					&& Step < 4 ;
				Step++)
			{
				ChosenSlot++;
				if(ChosenSlot>=4)
				{
					ChosenSlot = 0;
				}
			}

			if(m_HandCard[0][ChosenSlot] != 99 &&
				m_HandCardPool[0][ChosenSlot] != null)
			{
				m_WholeDeck.Add(m_HandCard[0][ChosenSlot]);
				m_HandCard[0][ChosenSlot] = 53;
				
				StartCoroutine( ChangeCardAnimation(
					m_HandCardPool[0][ChosenSlot],
					53));
			}

			
			m_PlayerEffect[(int)PlayerStatus.ExUp] = 1;
			
			((BattleManager)mySceneManager).AddEffectIcon(
				true,
				PlayerStatus.ExUp);
			((BattleManager)mySceneManager).ShowEffectUpdate(true);
			
			// The effect manager is indexed past the end of m_EffectList by 2. This relies on
			// m_EffectManagers holding that extra entry.
			m_EffectManagers[m_EffectList.Count+2].StartAnimationHold_1(2);
			((BattleManager)mySceneManager).HidePassLight();
		}
		else
		{
			m_EnemyEx = 0;
			int ChosenSlot = m_Random.Next(0,4);
			uint LowestScore = 99999000;
			
			uint[] Result = SangokuPokerCard.ExChooseCard(
				m_PlayCardPanel,
				m_HandCard[1],
				m_EnemyCharacter.Damage,
				m_EnemyCharacter.HitEffects,
				true);
			
			for(int Slot=0; Slot<Result.Length; Slot++)
			{
				if(Result[Slot]<LowestScore)
				{
					LowestScore = Result[Slot];
					ChosenSlot = Slot;
				}
			}
			
			for(int Step=0;
				(m_HandCard[1][ChosenSlot] == 99 || m_HandCardPool[1][ChosenSlot] == null)
					&& Step < 4 ;
				Step++)
			{
				ChosenSlot++;
				if(ChosenSlot>=4)
				{
					ChosenSlot = 0;
				}
			}
	
			if(m_HandCard[1][ChosenSlot] != 99 &&
				m_HandCardPool[1][ChosenSlot] != null)
			{
				m_WholeDeck.Add(m_HandCard[1][ChosenSlot]);
				m_HandCard[1][ChosenSlot] = 53;
				
				StartCoroutine( ChangeCardAnimation(
					m_HandCardPool[1][ChosenSlot],
					53));
			}
			
			
			m_EnemyEffect[(int)PlayerStatus.ExUp] = 1;
			
			((BattleManager)mySceneManager).AddEffectIcon(
				false,
				PlayerStatus.ExUp);
			((BattleManager)mySceneManager).ShowEffectUpdate(false);
			
			m_EffectManagers[m_EffectList.Count+2].StartAnimationHold_2(2);
		}
		
	}

	
	/// <summary>
	/// Flips the card face-down, swaps its face at the midpoint (after 0.4 s), then flips it back.
	/// Both transitions use the same name.
	/// </summary>
	IEnumerator ChangeCardAnimation(GameObject GameCard, byte NewNumber)
	{
		//The liu xie card closes
		UIPanel CardPanel = GameCard.GetComponent<UIPanel>();
		
		//The card generator
		CardGenerator CardGen = GameCard.GetComponent<CardGenerator>();

		//Animate the backside
		CardPanel.StartTransition("Dismiss Back");
		
		//after this period
		yield return new WaitForSeconds(0.4f);
		
		
		//Change the card into heart joker
		CardGen.GenerateCard(NewNumber);
		
		
		//The card opens back
		CardPanel.StartTransition("Dismiss Back");
		yield return new WaitForSeconds(0.3f);
	}
	
	//When a card is dragged
	public void CardIsDragged(GameObject Card)
	{
		// Dragging a card that is already in the player's hand keeps the masks. Only a card from
		// elsewhere clears them.
		bool NotInHand = true;
		for(int Slot=0; Slot< 4; Slot++)
		{
			if(m_HandCardPool[0][Slot] == Card)
			{
				NotInHand = false;
			}
		}
		
		if(NotInHand)
		{
			MovableMask1.active = false;
			m_PlayCardMask.RemoveMask();
		}
	}
	
	//When a card's dragging is cancelled
	public void CardCancelFinish(GameObject Card)
	{
		//Check out for the Card among the player's
		//public card area
		for(int Row=0; Row<5; Row++)
		{
			for(int Col=0; Col<5; Col++)
			{
				if(m_PublicCardPool[Row][Col] == Card)
				{
					//Enable a movable mask in the aforementioned
					//position
					MovableMask1.transform.position = new Vector3(
						m_DropPositions[Row*5+Col].x,
						m_DropPositions[Row*5+Col].y + 70f,
						MovableMask1.transform.position.z);
					MovableMask1.active = true;
					
					//Set the play card mask on that card
					m_PlayCardMask.SetMask(Row, Col);
				}
			}
		}
	}
	
	//When a card is released by the mouse.
	//If this card is released on an empty
	//card drop
	//Returns "true" if the card was dropped back on its own hand slot
	public bool CardDropEmpty(UIButton CardButton)
	{
		//Check the positions of empty spaces on
		//the player's (this) hand
		int EmptySpace = 4;
		
		//Check out for whether there is any duplicate in the player's card hand
		bool DroppedAtDuplicant = false;
		
		// Scans from slot 3 down, so the lowest-numbered empty slot wins. If the card already sits
		// in a hand slot, setting Slot to -1 stops the scan.
		for(int Slot=3; Slot>=0; Slot--)
		{
			//If the hand and its contents are empty
			//they are PRIORITIZED over the 'sure' position
			//of cards.
			if(m_HandCardPool[0][Slot]==null &&
				m_HandCard[0][Slot] == 99)
			{
				EmptySpace = Slot;
			}
			else if(m_HandCardPool[0][Slot]==CardButton.gameObject)
			{
				DroppedAtDuplicant = true;
				Slot=-1;
			}
		}
			
		//If this card is found on a board card position
		if(!DroppedAtDuplicant)
		{
			// A board card dropped on an empty area returns to the hand. Its object and card
			// number move together, and the board slot is marked 99.
			for(int Row=0; Row<5; Row++)
			{
				for(int Col=0; Col<5; Col++)
				{
					if(m_PublicCardPool[Row][Col]
						==CardButton.gameObject)
					{
						//Move the card to the ColID/RowID and
						//put it back to the hand
						AnimatePosition.Do( CardButton.gameObject,
							EZAnimation.ANIM_MODE.To,		//whether to animate from or to the destination
							new Vector3(
								m_PlayerCardPositions[EmptySpace].x,m_PlayerCardPositions[EmptySpace].y,-100),
							EZAnimation.GetInterpolator(CardButton.CancelDragEasing),
							CardButton.CancelDragDuration,
							0,								//delay for each game objects
							null,
							null );
						CardButton.GetComponent<CardGenerator>().MoveCardToBack();
						
						//Rectify card action count...
						m_CardActionCount = Math.Max(0,
							m_CardActionCount-1);
						
						((BattleManager)mySceneManager).SetPassButtonState(true);
						m_MovingCard = null;
						
						m_HandCardPool[0][EmptySpace] = m_PublicCardPool[Row][Col];
						m_PublicCardPool[Row][Col] = null;
						m_HandCard[0][EmptySpace] = m_PlayCardPanel[Row][Col];
						m_PlayCardPanel[Row][Col] = 99;
					}
				}
			}
		}

		//Return true when dropped at duplicant
		return DroppedAtDuplicant;
	}
	
	//Pw up ratio
	private float PwUpRatio(List<byte> Cards)
	{
		// Adds to the t_ suit counters and does not reset them here. Only the heart count affects
		// the result. For example, 2 hearts give 1 + 2*PW_UP_PER_CARD.
		foreach(byte Card in Cards)
		{
			if(SangokuPokerCard.CardMap[Card].suit == (int)SuitType.Spade)
			{
				t_SpadeCount++;
			}
			else if(SangokuPokerCard.CardMap[Card].suit == (int)SuitType.Heart)
			{
				t_HeartCount++;
			}
			else if(SangokuPokerCard.CardMap[Card].suit == (int)SuitType.Club)
			{
				t_ClubCount++;
			}
			else if(SangokuPokerCard.CardMap[Card].suit == (int)SuitType.Diamond)
			{
				t_DiamondCount++;
			}
		}
		
		return 1.0f+PW_UP_PER_CARD*t_HeartCount;
	}
	
	//Character Skill Button Pressed
	public void SkillButtonPressed(bool Isplayer)
	{
		// Only the player's press is handled here. The enemy's skill goes through AIAction.
		if(Isplayer)
		{
			if(!m_PlayerSkillUsed)
			{
				m_PlayerSkillUsed = true;
				
				StartCoroutine(SkillAnimation(Isplayer));
			}
		}
	}
	
	//Is anyone's HP = 0?
	//If so, make them fight other guys
	private bool IsMartialGod(bool IsPlayer)
	{
		bool Result = false;
		if(IsPlayer)
		{
			if(m_PlayerCharacter.Hp > 0)
			{
				Result = true;
			}
			else
			{
				if(m_PlayerCharacter.Skill1 == (uint)Skill.Permanent &&
					!m_PlayerSkillUsed)
				{
					// The flag is set before the revive so a second call at 0 HP returns false.
					m_PlayerSkillUsed = true;
					Result = true;
					
					uint RevivedHp = System.Convert.ToUInt32(Mathf.RoundToInt(m_PlayerCharacter.MaxHp*0.5f));
					m_PlayerCharacter.Hp = RevivedHp;
					//Restore player HP
					((BattleManager)mySceneManager).EnemyAttack(m_PlayerCharacter.Hp, RevivedHp, true);
					((BattleManager)mySceneManager).DisplayDamage(true);
					((BattleManager)mySceneManager).DisplayHpUpdate(true);
					
					//Reset turn Count
					m_PlayerEffect[11] = GOD_TURN;
					
					StartCoroutine(DelayMartialGodEffect(IsPlayer));
					
					((BattleManager)mySceneManager).SetSkillButtonPressed(true);
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
				}
			}
		}
		else
		{
			if(m_EnemyCharacter.Hp > 0)
			{
				Result = true;
			}
			else
			{
				if(m_EnemyCharacter.Skill1 == (uint)Skill.Permanent &&
					!m_EnemySkillUsed)
				{
					m_EnemySkillUsed = true;
					Result = true;
					
					uint RevivedHp = System.Convert.ToUInt32(Mathf.RoundToInt(m_EnemyCharacter.MaxHp*0.5f));
					m_EnemyCharacter.Hp = RevivedHp;
					//Restore enemy HP
					((BattleManager)mySceneManager).PlayerAttack(m_EnemyCharacter.Hp, RevivedHp, true);
					((BattleManager)mySceneManager).DisplayDamage(false);
					((BattleManager)mySceneManager).DisplayHpUpdate(false);
					
					//Reset turn Count
					m_EnemyEffect[11] = GOD_TURN;
					
					StartCoroutine(DelayMartialGodEffect(IsPlayer));
					
					((BattleManager)mySceneManager).SetSkillButtonPressed(false);
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
				}
			}
		}
		
		return Result;
	}
}
