using System;
using System.Collections;
using UnityEngine;

public partial class MainGameController : GamePanelManagerBase
{
	/// <summary>
	/// The player acts only in the action phase, and not under a tutorial page: the steps that wait
	/// for the page to close block input, so a move made under it could never be finished.
	/// </summary>
	public bool IsPlayerInputOpen()
	{
		return Global.g_GameState == GameState.PlayerActionPhase && Global.g_TutorialID == TutorialIndex.Max;
	}
	
	/// <summary>
	/// A hand drop target (25 to 28) takes a card into its empty slot: a hand card changes slot, and
	/// the first card put on the board this turn comes back to the hand. The DropTarget moves the
	/// card when this returns true.
	/// </summary>
	public bool ProcessMoveCard(GameObject Card, int TargetIndex)
	{
		int Slot = TargetIndex - 25;
		if(!IsPlayerInputOpen() || Slot < 0 || Slot > 3 ||
			m_HandCard[0][Slot] != 99 || m_HandCardPool[0][Slot] != null)
		{
			return false;
		}
		
		int From = Array.IndexOf(m_HandCardPool[0], Card);
		if(From >= 0)
		{
			m_HandCard[0][Slot] = m_HandCard[0][From];
			m_HandCardPool[0][Slot] = Card;
			m_HandCard[0][From] = 99;
			m_HandCardPool[0][From] = null;
			return true;
		}
		
		// Only the card of an unfinished line may leave the board
		if(Card != m_MovingCard || m_CardActionCount != 1)
		{
			return false;
		}
		for(int i = 0; i < 25; i++)
		{
			if(m_PublicCardPool[i / 5][i % 5] == Card)
			{
				m_HandCard[0][Slot] = m_PlayCardPanel[i / 5][i % 5];
				m_HandCardPool[0][Slot] = Card;
				m_PlayCardPanel[i / 5][i % 5] = 99;
				m_PublicCardPool[i / 5][i % 5] = null;
			}
		}
		m_CardActionCount = 0;
		m_MovingCard = null;
		((BattleManager)mySceneManager).SetPassButtonState(true);
		MovableMask1.active = false;
		m_PlayCardMask.RemoveMask();
		return true;
	}
	
	/// <summary>
	/// A board drop target (0 to 24, row * 5 + column) takes a card on a free end of a line through
	/// the centre. The first card needs the other end free and may still be moved or taken back;
	/// the second card must go on that other end, which plays the line.
	/// </summary>
	public void HandlePutCard(IUIObject CardButton, int TargetIndex)
	{
		GameObject Card = CardButton.gameObject;
		int Row = TargetIndex / 5;
		int Col = TargetIndex % 5;
		if(!IsPlayerInputOpen() || TargetIndex < 0 || TargetIndex > 24 ||
			m_PlayCardPanel[Row][Col] != 99 || (Row % 4 != 0 && Col % 4 != 0))
		{
			return;
		}
		
		// The other end of the line, the cell PlayCardMask lights
		bool Diagonal = (Row == Col || Row + Col == 4);
		int EndRow = (Diagonal || Col % 4 != 0) ? 4 - Row : Row;
		int EndCol = (Diagonal || Col % 4 == 0) ? 4 - Col : Col;
		int HandSlot = Array.IndexOf(m_HandCardPool[0], Card);
		
		if(m_CardActionCount == 0 || (m_CardActionCount == 1 && Card == m_MovingCard))
		{
			if(m_PlayCardPanel[EndRow][EndCol] != 99 && m_PublicCardPool[EndRow][EndCol] != Card)
			{
				return;
			}
			
			if(HandSlot >= 0)
			{
				m_PlayCardPanel[Row][Col] = m_HandCard[0][HandSlot];
				m_HandCard[0][HandSlot] = 99;
				m_HandCardPool[0][HandSlot] = null;
			}
			else if(Card == m_MovingCard)
			{
				for(int i = 0; i < 25; i++)
				{
					if(m_PublicCardPool[i / 5][i % 5] == Card)
					{
						m_PlayCardPanel[Row][Col] = m_PlayCardPanel[i / 5][i % 5];
						m_PlayCardPanel[i / 5][i % 5] = 99;
						m_PublicCardPool[i / 5][i % 5] = null;
					}
				}
			}
			else
			{
				return;
			}
			m_PublicCardPool[Row][Col] = Card;
			m_CardActionCount = 1;
			m_MovingCard = Card;
			((BattleManager)mySceneManager).SetPassButtonState(false);
			CardButton.DropHandled = true;
			MoveObjectToCenter(Card, TargetIndex);
			
			// Movable mask on the card, the line's mask and the light on its other end
			CardCancelFinish(Card);
		}
		else if(m_CardActionCount == 1 && HandSlot >= 0 && m_PublicCardPool[EndRow][EndCol] == m_MovingCard)
		{
			m_PlayCardPanel[Row][Col] = m_HandCard[0][HandSlot];
			m_PublicCardPool[Row][Col] = Card;
			m_HandCard[0][HandSlot] = 99;
			m_HandCardPool[0][HandSlot] = null;
			m_CardActionCount = 2;
			CardButton.DropHandled = true;
			MoveObjectToCenter(Card, TargetIndex);
			
			m_PlayCardMask.RemoveMask();
			Card.GetComponent<CardGenerator>().IsDraggable = false;
			m_MovingCard.GetComponent<CardGenerator>().IsDraggable = false;
			m_MovingCard = null;
			Global.SetBlockInput(true);
			
			// Every hand these two cards complete, led by their own line's
			CardNuts Result = SangokuPokerCard.Evaluate(m_PlayCardPanel, Row, Col, EndRow, EndCol, m_PlayerEffect[(int)Skill.Snake] > 0);
			if(Result.Nuts > 0)
			{
				MovableMask1.transform.position = new Vector3(m_DropPositions[EndRow * 5 + EndCol].x,
					m_DropPositions[EndRow * 5 + EndCol].y + 70f, MovableMask1.transform.position.z);
				MovableMask1.active = true;
				MovableMask2.transform.position = new Vector3(m_DropPositions[TargetIndex].x,
					m_DropPositions[TargetIndex].y + 70f, MovableMask2.transform.position.z);
				MovableMask2.active = true;
				
				// Thunder leaves the hands without their hit effects, as in AIAction
				StartCoroutine(AttackAnimation(true, Result.Combos, Result.ComboPlace, Result.ComboCard,
					m_PlayerEffect[(int)PlayerStatus.Thunder] > 0 ? m_EmptyHitEffect : m_PlayerCharacter.HitEffects, m_PlayerCharacter.Damage));
			}
			else
			{
				MovableMask1.active = false;
				StartCoroutine(StartNewTurn(true));
			}
		}
	}
	
	/// <summary>
	/// The enemy's side of PlayerDrawPhaseAnimation: its effects count down, poison hurts it, chaos
	/// or the draw-and-dismiss skill skip its turn, else it draws two cards (four after a pass) and
	/// AIAction plays once Update sees m_Timer pass.
	/// </summary>
	IEnumerator EnemyDrawPhaseAnimation()
	{
		bool GameEnd = false;
		
		if(m_EnemyEffect[(int)Skill.Chained] > 0)
		{
			m_EnemyEffect[(int)Skill.Chained] --;
			if(m_EnemyEffect[(int)Skill.Chained] == 0)
			{
				m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
			}
		}
		
		if(m_EnemyEffect[(int)Skill.Iron] > 0)
		{
			m_EnemyEffect[(int)Skill.Iron] --;
			if(m_EnemyEffect[(int)Skill.Iron] == 0)
			{
				m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
				m_EnemySkillManager.PlayEA(3);
				m_EnemySkillManager.EffectAnimations[3].Play();
				yield return new WaitForSeconds(1.0f);
				m_EnemySkillManager.EffectAnimations[3].gameObject.SetActiveRecursively(false);
			}
		}
		
		// Poison
		if(m_EnemyEffect[(int)PlayerStatus.Poison] > 0)
		{
			m_EnemyEffect[(int)PlayerStatus.Poison] --;
			if(m_EnemyEffect[(int)PlayerStatus.Poison] == 0)
			{
				(mySceneManager as BattleManager).RemoveEffectIcon(false, PlayerStatus.Poison);
			}
			uint PoisonDamage = Convert.ToUInt32(Mathf.RoundToInt(m_EnemyCharacter.MaxHp * POISON_DAMAGE * 0.01f));
			if(PoisonDamage >= m_EnemyCharacter.Hp)
			{
				m_EnemyCharacter.Hp = 0;
				GameEnd = true;
			}
			else
			{
				m_EnemyCharacter.Hp -= PoisonDamage;
			}
			(mySceneManager as BattleManager).PlayerAttack(m_EnemyCharacter.Hp, PoisonDamage);
			
			EffectManager TargetEM = m_EffectManagers[m_EffectList.IndexOf(HitEffect.Poison)];
			TargetEM.CharAnimation.transform.position = new Vector3(480.0f, TargetEM.CharAnimation.transform.position.y, TargetEM.CharAnimation.transform.position.z);
			TargetEM.CharAnimation.EffectAnimations[0].gameObject.SetActiveRecursively(true);
			TargetEM.CharAnimation.EffectAnimations[0].Play();
			(mySceneManager as BattleManager).PlayBeHitAnimation(false, HitEffect.Poison, 1);
			(mySceneManager as BattleManager).DisplayDamage(false);
			
			yield return new WaitForSeconds(2.0f);
			
			(mySceneManager as BattleManager).DisplayHpUpdate(false);
			(mySceneManager as BattleManager).ShowEffectUpdate(false);
			
			yield return new WaitForSeconds(1.0f);
			
			TargetEM.CharAnimation.EffectAnimations[0].gameObject.SetActiveRecursively(false);
		}
		
		if(GameEnd)
		{
			GameEnd = !IsMartialGod(false);
			if(GameEnd == false)
			{
				yield return new WaitForSeconds(4.0f);
			}
		}
		
		if(GameEnd)
		{
			StartCoroutine(BattleEnd(0, 0));
		}
		else if(m_EnemyEffect[(int)PlayerStatus.Chaos] > 0 || m_EnemyEffect[(int)Skill.DrawAndDismiss] > 0)
		{
			// chaos
			if(m_EnemyEffect[(int)PlayerStatus.Chaos] > 0)
			{
				m_EnemyEffect[(int)PlayerStatus.Chaos] --;
				if(m_EnemyEffect[(int)PlayerStatus.Chaos] == 0)
				{
					(mySceneManager as BattleManager).RemoveEffectIcon(false, PlayerStatus.Chaos);
				}
				(mySceneManager as BattleManager).ShowEffectUpdate(false);
			}
			
			// the player's draw-and-dismiss
			if(m_EnemyEffect[(int)Skill.DrawAndDismiss] > 0)
			{
				m_PlayerSkillManager.EffectAnimations[m_EnemyEffect[(int)Skill.DrawAndDismiss] * 2 - 2].gameObject.SetActiveRecursively(false);
				m_EnemyEffect[(int)Skill.DrawAndDismiss] --;
				if(m_EnemyEffect[(int)Skill.DrawAndDismiss] > 0)
				{
					m_PlayerSkillManager.EffectAnimations[m_EnemyEffect[(int)Skill.DrawAndDismiss] * 2 - 2].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(m_EnemyEffect[(int)Skill.DrawAndDismiss] * 2 - 2);
				}
			}
			
			yield return StartCoroutine(StartNewTurn(false));
		}
		else
		{
			uint DrawNumber = m_EnemyPassed ? 4u : 2u;
			
			// foodless
			if(m_EnemyEffect[(int)Skill.Foodless] > 0)
			{
				DrawNumber -= 1;
				m_EnemyEffect[(int)Skill.Foodless] --;
				if(m_EnemyEffect[(int)Skill.Foodless] == 0)
				{
					(mySceneManager as BattleManager).SkillButtonEffectStop(true);
				}
			}
			
			for(uint i = 0; i < DrawNumber; i ++)
			{
				int j = Array.IndexOf(m_HandCard[1], (byte)99);
				if(j >= 0)
				{
					GameObject GameCard = m_SangokuCardPool[0];
					m_SangokuCardPool.RemoveAt(0);
					m_HandCard[1][j] = m_WholeDeck[0];
					m_HandCardPool[1][j] = GameCard;
					m_WholeDeck.RemoveAt(0);
					GameCard.GetComponent<CardGenerator>().GenerateCard(m_HandCard[1][j]);
					GameCard.GetComponent<CardGenerator>().IsDraggable = false;
					DistributeCardAnimation(GameCard, m_EnemyCardPositions[j]);
					yield return new WaitForSeconds(0.1f);
				}
			}
			
			yield return new WaitForSeconds(0.3f);
			
			// Move to enemy's turn; the player's placed cards are done with
			m_EnemyPassed = false;
			m_CardActionCount = 0;
			m_Timer = Time.time + 0.5f;
			mySceneManager.PanelTransit(PanelTransitions.PM_EnemyPlayCard);
		}
	}
}
