/*
 * Plays a character's skill as a Unity coroutine, choosing the effect by the Skill1 number of the
 * player or the enemy character. Each case activates and plays numbered entries of that side's
 * skill manager EffectAnimations, waits fixed times, and then changes shared battle state: hands
 * in m_HandCard with their objects in m_HandCardPool, the draw queue m_WholeDeck, spare card
 * objects in m_SangokuCardPool, the board m_PlayCardPanel, hit points, armor, and turn counters in
 * m_PlayerEffect and m_EnemyEffect indexed by Skill. The BattleManager-cast scene manager does the
 * on-screen display.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class MainGameController : GamePanelManagerBase {
	
#region SkillAnimation

	/// <summary>
	/// Must be run through StartCoroutine. Input is blocked for the whole run. It is unblocked at
	/// the end only when ContinueBlockInput is still false. Cases that chain into StartNewTurn set
	/// the flag, so they leave the block in place when they end.
	/// </summary>
	IEnumerator SkillAnimation(bool IsPlayer) {
		bool ContinueBlockInput = false;
		// Blocking comes before any animation or yield, so no input can reach the battle while the
		// state below is half changed.
		Global.SetBlockInput(true);
		((BattleManager)mySceneManager).SkillAnimation(IsPlayer);
		#region SkillEffect
		// The two branches mirror each other. The enemy branch uses m_EnemySkillManager, false
		// side flags and swapped HP routines, and some effect indices and wait times differ.
		if (IsPlayer) {
			// Row 0 of the hand arrays belongs to the player and row 1 to the enemy, so HandIndex
			// is 0 in this branch.
			int HandIndex = IsPlayer ? 0 : 1;
			// CardCount is shared by the cases that count cards. Case 1 counts discarded cards and
			// case 12 counts drawn clubs and spades.
			int CardCount = 0;
			switch (m_PlayerCharacter.Skill1) {
				case 1: //蜀 SpeedUp
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					// Discards every occupied slot of the hand. A slot holding 99 or with no card
					// object is skipped, so an empty slot neither animates nor counts toward the
					// heal.
					for(int j=0; j<4; j++) {
						if (m_HandCard[HandIndex][j] != 99 && m_HandCardPool[HandIndex][j] != null) {
							// Slot j uses effect entry j+1 because entry 0 is kept for the closing
							// animation played after the loop.
							m_PlayerSkillManager.EffectAnimations[j+1].gameObject.SetActiveRecursively(true);
							m_PlayerSkillManager.PlayEA((uint)(j+1));
							yield return new WaitForSeconds(0.5f);
							// The card object is handed back to m_SangokuCardPool for later draws.
							// Its value returns to the end of m_WholeDeck unless it is 53, and the
							// slot is then marked 99 as empty.
							m_HandCardPool[HandIndex][j].GetComponent<UIPanel>().StartTransition("Dismiss Forward");
							m_SangokuCardPool.Add(m_HandCardPool[HandIndex][j]);
							m_HandCardPool[HandIndex][j] = null;
							if (m_HandCard[HandIndex][j] != 53) {
								m_WholeDeck.Add(m_HandCard[HandIndex][j]);
							}
							m_HandCard[HandIndex][j] = 99;
							CardCount++;
							yield return new WaitForSeconds(0.1f);
						}
					}
					yield return new WaitForSeconds(1f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(1f);
					m_PlayerSkillManager.gameObject.SetActiveRecursively(false);
					// The heal scales with the number of discarded cards. With MaxHp 200 and 3
					// cards it is round(200 × 3 × HEAL_PER_CARD), and Math.Min then keeps Hp from
					// going above MaxHp.
					uint HealAmount = (uint)Mathf.RoundToInt(m_PlayerCharacter.MaxHp * CardCount * HEAL_PER_CARD);
					m_PlayerCharacter.Hp = Math.Min(m_PlayerCharacter.MaxHp, m_PlayerCharacter.Hp + HealAmount); //Heal
					((BattleManager)mySceneManager).EnemyAttack(m_PlayerCharacter.Hp, HealAmount, true);
					((BattleManager)mySceneManager).DisplayDamage(true);
					yield return new WaitForSeconds(2f);
					((BattleManager)mySceneManager).DisplayHpUpdate(true);
					// The coroutine waits for StartNewTurn to finish and sets ContinueBlockInput,
					// so input stays blocked after this skill.
					yield return StartCoroutine(StartNewTurn(IsPlayer));
					ContinueBlockInput = true;
					break;
				case 2: //魏 PowerUp
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					// PowerUp uses effect entry 20 and no other entry.
					m_PlayerSkillManager.EffectAnimations[20].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(20);
					yield return new WaitForSeconds(3.5f);
					m_PlayerSkillManager.EffectAnimations[20].gameObject.SetActiveRecursively(false);
					// The counter is overwritten, not raised with Math.Max, so a second cast
					// resets the count to PW_UP_TURN.
					m_PlayerEffect[(int)Skill.PowerUp] = PW_UP_TURN;
					break;
				case 3: //委 Chain 
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					// Chained is recorded before the two-stage animation, entry 0 and then entry
					// 1, which is left playing.
					m_PlayerEffect[(int)Skill.Chained] = CHAINED_TURN;
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(1f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(1);
					break;
				case 4: //呉 IRON
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(1f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(1);
					m_PlayerEffect[(int)Skill.Iron] = IRON_TURN;
					break;
				// SWITCH uses the looping button effect, unlike most cases, which use
				// SkillButtonEffectOnce.
				case 5: //群 SWITCH
					((BattleManager)mySceneManager).SkillButtonEffectLoop(true);
					//SwapMechanism && CH switch position
					SettingArmor TempArmor = m_PlayerArmor;
					// Both the current armor and the default armor are swapped between the sides,
					// so later code that restores an armor from its default keeps the swapped
					// owner.
					m_PlayerArmor = m_EnemyArmor;
					m_EnemyArmor = TempArmor;
					TempArmor = m_PlayerArmorDefault;
					m_PlayerArmorDefault = m_EnemyArmorDefault;
					m_EnemyArmorDefault = TempArmor;
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(1);
					// Both entries play together during one 6-second wait, then are both switched
					// off.
					yield return new WaitForSeconds(6f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
					m_PlayerEffect[(int)Skill.STEAL] = STEAL_TURN;
					break;
				case 6: //蜀 SHOUT
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					((BattleManager)mySceneManager).PlayTacticAnimation(IsPlayer, SkillTactic.Shout);
					yield return new WaitForSeconds(1f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					((BattleManager)mySceneManager).PlayerAddEx(m_PlayerEx);
					((BattleManager)mySceneManager).ShowEffectUpdate(true);
					// SHOUT zeroes the opponent's Ex and tells the display about the new value
					// after showing the caster's Ex.
					m_EnemyEx = 0;
					((BattleManager)mySceneManager).DecreaseEx(false, m_EnemyEx);
					// Math.Max keeps a longer Chaos count already in place rather than shortening
					// it to SHOUT_TURN.
					m_EnemyEffect[(int)Skill.Chaos] = Math.Max(m_EnemyEffect[(int)Skill.Chaos], SHOUT_TURN);
					((BattleManager)mySceneManager).AddEffectIcon(!IsPlayer, PlayerStatus.Chaos);
					((BattleManager)mySceneManager).ShowEffectUpdate(false);
					break;
				case 7: //魏 PRAYING
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					// PRAYING discards the whole hand. Each spade adds damage to the enemy and
					// each heart adds healing to the player. Cards of other suits are discarded
					// with no suit animation.
					int SpadeCount = 0;
					int HeartCount = 0;
					for (int j = 0; j < 4; j++) {
						if (m_HandCard[HandIndex][j] != 99 && m_HandCardPool[HandIndex][j] != null) {
							if (SangokuPokerCard.CardMap[m_HandCard[HandIndex][j]].suit == (int)SuitType.Spade) {
								// Spades use entries j+1 (1 to 4) and hearts use entries j+6 (6 to
								// 9), leaving 0 and 5 for the closing pair played after the loop.
								m_PlayerSkillManager.EffectAnimations[j + 1].gameObject.SetActiveRecursively(true);
								m_PlayerSkillManager.PlayEA((uint)(j + 1));
								yield return new WaitForSeconds(0.5f);
								SpadeCount++;
							} else if (SangokuPokerCard.CardMap[m_HandCard[HandIndex][j]].suit == (int)SuitType.Heart) {
								m_PlayerSkillManager.EffectAnimations[j + 6].gameObject.SetActiveRecursively(true);
								m_PlayerSkillManager.PlayEA((uint)(j + 6));
								yield return new WaitForSeconds(0.5f);
								HeartCount++;
							}
							// The discard steps are the same as in SpeedUp: the object goes back
							// to the pool, a value other than 53 goes back to the deck end, and
							// the slot becomes 99.
							m_HandCardPool[HandIndex][j].GetComponent<UIPanel>().StartTransition("Dismiss Forward");
							m_SangokuCardPool.Add(m_HandCardPool[HandIndex][j]);
							m_HandCardPool[HandIndex][j] = null;
							if (m_HandCard[HandIndex][j] != 53) {
								m_WholeDeck.Add(m_HandCard[HandIndex][j]);
							}
							m_HandCard[HandIndex][j] = 99;
							yield return new WaitForSeconds(0.1f);
						}
					}
					yield return new WaitForSeconds(1f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					m_PlayerSkillManager.EffectAnimations[5].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(5);
					yield return new WaitForSeconds(1f);

					//calculate Damage & Heal
					uint Damage = (uint)Mathf.RoundToInt(m_EnemyCharacter.Hp * SpadeCount * DAMAGE_PER_CARD / 100.0f);
					// Each heart heals a tenth of MaxHp. With MaxHp 200 and 2 hearts the heal is
					// round(200 × 2 × 0.1) = 40.
					uint Heal = (uint)Mathf.RoundToInt(m_PlayerCharacter.MaxHp * HeartCount * 0.1f);

					//plot hp-bar animation
					m_EnemyCharacter.Hp = System.Convert.ToUInt32(Math.Max(0, (int)m_EnemyCharacter.Hp - Damage));
					((BattleManager)mySceneManager).PlayerAttack(m_EnemyCharacter.Hp, Damage);
					// Healing is capped at MaxHp, as in SpeedUp.
					m_PlayerCharacter.Hp = Math.Min(m_PlayerCharacter.MaxHp, m_PlayerCharacter.Hp + Heal);
					((BattleManager)mySceneManager).EnemyAttack(m_PlayerCharacter.Hp, Heal, true);

					((BattleManager)mySceneManager).DisplayDamage(false);
					((BattleManager)mySceneManager).DisplayDamage(true);
					yield return new WaitForSeconds(2f);
					((BattleManager)mySceneManager).DisplayHpUpdate(false);
					((BattleManager)mySceneManager).DisplayHpUpdate(true);
					m_PlayerSkillManager.gameObject.SetActiveRecursively(false);
					// After a side reaches 0 Hp, BattleEnd(0, 0) starts without being awaited
					// unless IsMartialGod is true for both sides. When it is true for both, the
					// coroutine waits 4 more seconds and goes on to a new turn.
					if (m_EnemyCharacter.Hp == 0 || m_PlayerCharacter.Hp == 0) {
						yield return new WaitForSeconds(2f);
						if (!IsMartialGod(true) || !IsMartialGod(false)) {
							StartCoroutine(BattleEnd(0, 0));
						} else {
							yield return new WaitForSeconds(4f);
							yield return StartCoroutine(StartNewTurn(IsPlayer));
						}
					} else {
						yield return StartCoroutine(StartNewTurn(IsPlayer));
					}
					// The flag is set on every path, including the BattleEnd one, so input stays
					// blocked.
					ContinueBlockInput = true;
					break;
				// NONE changes nothing. In the player branch input is then unblocked and the pass
				// light is recomputed.
				case 8: //NONE
					break;
				case 9: //魏 SNAKE
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(2.5f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(1);
					m_PlayerEffect[(int)Skill.Snake] = SNAKE_TURN;
					break;
				case 10:
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(3.25f);
					// Case 10 picks two different board positions from 0 to 8 at random and swaps
					// out the cards there.
					int ExchangeCount = 2;
					// Entries start at 10, outside 0 to 8, so an unused entry never matches a
					// position in the skip check.
					int[] ExchangeCardIndex = new int[ExchangeCount];
					for (int i = 0; i < ExchangeCount; i++)  {
						ExchangeCardIndex[i] = 10;
					}
					for (int i = 0; i < ExchangeCount; i++) {
						// Random.Next has an exclusive upper bound, so StepCount is 0 to 8 on the
						// first pick and 0 to 7 on the second, one value for each position still
						// free.
						int StepCount = m_Random.Next(0, 9 - i);
						int Index = 0;
						bool Finished;
						// The walk moves Index StepCount times and jumps over positions already
						// chosen, so it lands on the StepCount-th free position. With 4 taken and
						// StepCount 4 it passes 0 to 3, skips 4 and stops at 5.
						do {
							Finished = true;
							for (int j = 0; j < ExchangeCount; j++) {
								if (ExchangeCardIndex[j] == Index) {
									Finished = false;
									Index++;
								}
							}
							if (StepCount > 0) {
								Finished = false;
								StepCount--;
								Index++;
							}
						} while (!Finished);
						ExchangeCardIndex[i] = Index;
					}
					for (int i = 0; i < ExchangeCount; i++) {
						// Maps 0..8 onto rows and columns 1..3 of the play panel. Example: index 5
						// gives Row = 5/3+1 = 2 and Col = 5%3+1 = 3.
						int Row = ExchangeCardIndex[i] / 3 + 1;
						int Col = ExchangeCardIndex[i] % 3 + 1;
						// The old value goes to the end of m_WholeDeck and the cell is set to 53.
						// ChangeCardAnimation is started but not awaited, so both swaps animate
						// during the 0.8-second wait. Cells holding 99 or with no object are left
						// alone.
						if (m_PlayCardPanel[Row][Col] != 99 && m_PublicCardPool[Row][Col] != null) {
							m_WholeDeck.Add(m_PlayCardPanel[Row][Col]);
							m_PlayCardPanel[Row][Col] = 53;
							StartCoroutine(ChangeCardAnimation(m_PublicCardPool[Row][Col], m_PlayCardPanel[Row][Col]));
						}
					}
					yield return new WaitForSeconds(0.8f);
					break;
				case 11:
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(1.2f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(1);
					m_PlayerEffect[(int)Skill.Combined] = COMBINED_TURN;
					break;
				case 12:
					((BattleManager)mySceneManager).SkillButtonEffectOnce(true);
					// The whole hand is discarded first, with no effect animation and without
					// counting cards, so CardCount here counts only the cards drawn below.
					for (int j = 0; j < 4; j++) {
						if (m_HandCard[HandIndex][j] != 99 && m_HandCardPool[HandIndex][j] != null) {
							m_HandCardPool[HandIndex][j].GetComponent<UIPanel>().StartTransition("Dismiss Forward");
							m_SangokuCardPool.Add(m_HandCardPool[HandIndex][j]);
							m_HandCardPool[HandIndex][j] = null;
							if (m_HandCard[HandIndex][j] != 53) {
								m_WholeDeck.Add(m_HandCard[HandIndex][j]);
							}
							m_HandCard[HandIndex][j] = 99;
							yield return new WaitForSeconds(0.1f);
						}
					}
					yield return new WaitForSeconds(0.3f);
					uint DrawNumber = 4;
					// Each pass fills the first slot still marked 99 and sets j to 4 to leave the
					// inner loop, so the four passes fill up to four slots in order. The card
					// object comes from the front of m_SangokuCardPool and the value from the
					// front of m_WholeDeck, so the deck acts as a queue.
					for (uint i = 0; i < DrawNumber; i++) {
						for (int j = 0; j < 4; j++) {
							if (m_HandCard[0][j] == 99) {
								GameObject GameCard = m_SangokuCardPool[0];
								m_SangokuCardPool.RemoveAt(0);
								m_HandCard[0][j] = m_WholeDeck[0];
								m_HandCardPool[0][j] = GameCard;
								m_WholeDeck.RemoveAt(0);
								GameCard.GetComponent<CardGenerator>().GenerateCard(m_HandCard[0][j]);
								// Only cards drawn into the player's hand can be dragged.
								GameCard.GetComponent<CardGenerator>().IsDraggable = true;
								DistributeCardAnimation(GameCard, m_PlayerCardPositions[j]);
								// Clubs and spades among the drawn cards raise CardCount, giving a
								// value from 0 to 4.
								if (SangokuPokerCard.CardMap[m_HandCard[0][j]].suit == (int)SuitType.Club || SangokuPokerCard.CardMap[m_HandCard[0][j]].suit == (int)SuitType.Spade) {
									CardCount++;
								}
								yield return new WaitForSeconds(0.1f);
								j = 4;
							}
						}
					}
					if (CardCount > 0) {
						// The animation pair depends on the count. For 3 black cards, entry 5
						// plays first and entry 4 after it; a count of 0 plays nothing.
						m_PlayerSkillManager.EffectAnimations[CardCount*2-1].gameObject.SetActiveRecursively(true);
						m_PlayerSkillManager.PlayEA((uint) (CardCount * 2 - 1));
						yield return new WaitForSeconds(1.1f);
						m_PlayerSkillManager.EffectAnimations[CardCount*2-1].gameObject.SetActiveRecursively(false);
						m_PlayerSkillManager.EffectAnimations[CardCount*2-2].gameObject.SetActiveRecursively(true);
						m_PlayerSkillManager.PlayEA((uint) (CardCount * 2 - 2));
					}
					// The opponent's DrawAndDismiss counter becomes the black-card count unless it
					// already holds a larger value.
					m_EnemyEffect[(int)Skill.DrawAndDismiss] = Math.Max(m_EnemyEffect[(int)Skill.DrawAndDismiss], (uint)CardCount);
					yield return new WaitForSeconds(0.3f);
					break;
				case 13:
					((BattleManager)mySceneManager).SkillButtonEffectLoop(true);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(2f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					// Charge only sets the caster's counter after the animation; nothing else
					// changes here.
					m_PlayerEffect[(int)Skill.Charge] = CHARGE_TURN;
					break;
				case 14:
					((BattleManager)mySceneManager).SkillButtonEffectLoop(true);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(3.2f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					// Foodless is put on the opponent, not on the caster.
					m_EnemyEffect[(int)Skill.Foodless] = FOODLESS_TURN;
					break;
				case 15:
					((BattleManager)mySceneManager).SkillButtonEffectLoop(true);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_PlayerSkillManager.PlayEA(0);
					yield return new WaitForSeconds(2.4f);
					m_PlayerSkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_PlayerEffect[(int)Skill.Profit] = PROFIT_TURN;
					// Profit sets its counter and then waits for a new turn to finish, leaving
					// input blocked as SpeedUp does.
					yield return StartCoroutine(StartNewTurn(IsPlayer));
					ContinueBlockInput = true;
					break;
			}
				// After a player skill the hand or board may have changed, so the AI is run on the
				// board and the player's hand. The pass light is hidden when it reports Nuts above
				// 0 and shown otherwise.
				CardNuts AIResult = SangokuPokerCard.AI(m_PlayCardPanel, m_HandCard[0], m_PlayerCharacter.Damage, m_PlayerCharacter.HitEffects, false);
				if (AIResult.Nuts > 0) {
					((BattleManager)mySceneManager).HidePassLight();
				} else {
					((BattleManager)mySceneManager).ShowPassLight();
				}
		} else {
			int HandIndex = IsPlayer ? 0 : 1;
			int CardCount = 0;
			// Mirrors the player switch for the enemy character's skill. Heals go through
			// PlayerAttack and damage to the player goes through EnemyAttack.
			switch (m_EnemyCharacter.Skill1) {
				case 1: //蜀 SpeedUp
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					for (int j = 0; j < 4; j++) {
						if (m_HandCard[HandIndex][j] != 99 && m_HandCardPool[HandIndex][j] != null) {
							m_EnemySkillManager.EffectAnimations[j + 1].gameObject.SetActiveRecursively(true);
							m_EnemySkillManager.PlayEA((uint)(j + 1));
							yield return new WaitForSeconds(0.5f);
							m_HandCardPool[HandIndex][j].GetComponent<UIPanel>().StartTransition("Dismiss Forward");
							m_SangokuCardPool.Add(m_HandCardPool[HandIndex][j]);
							m_HandCardPool[HandIndex][j] = null;
							if (m_HandCard[HandIndex][j] != 53) {
								m_WholeDeck.Add(m_HandCard[HandIndex][j]);
							}
							m_HandCard[HandIndex][j] = 99;
							CardCount++;
							yield return new WaitForSeconds(0.1f);
						}
					}
					yield return new WaitForSeconds(1f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(1f);
					m_EnemySkillManager.gameObject.SetActiveRecursively(false);
					// Same heal rule as the player's SpeedUp, capped at the enemy's MaxHp.
					uint HealAmount = (uint)Mathf.RoundToInt(m_EnemyCharacter.MaxHp * CardCount * HEAL_PER_CARD);
					m_EnemyCharacter.Hp = Math.Min(m_EnemyCharacter.MaxHp, m_EnemyCharacter.Hp + HealAmount); //Heal
					((BattleManager)mySceneManager).PlayerAttack(m_EnemyCharacter.Hp, HealAmount, true);
					((BattleManager)mySceneManager).DisplayDamage(false);
					yield return new WaitForSeconds(2f);
					((BattleManager)mySceneManager).DisplayHpUpdate(false);
					// The new turn is awaited here too. This branch keeps input blocked in every
					// case anyway.
					yield return StartCoroutine(StartNewTurn(IsPlayer));
					ContinueBlockInput = true;
					break;
				case 2: //魏 PowerUp
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					m_EnemySkillManager.EffectAnimations[20].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(20);
					yield return new WaitForSeconds(3.5f);
					m_EnemySkillManager.EffectAnimations[20].gameObject.SetActiveRecursively(false);
					m_EnemyEffect[(int)Skill.PowerUp] = PW_UP_TURN;
					break;
				case 3: //委 Chain
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					m_EnemyEffect[(int)Skill.Chained] = CHAINED_TURN;
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(1f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(1);
					break;
				case 4: //呉 IRON
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(1f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(1);
					m_EnemyEffect[(int)Skill.Iron] = IRON_TURN;
					break;
				case 5: //群 SWITCH
					((BattleManager)mySceneManager).SkillButtonEffectLoop(false);
					//SwapMechanism && CH switch position
					SettingArmor TempArmor = m_PlayerArmor;
					m_PlayerArmor = m_EnemyArmor;
					m_EnemyArmor = TempArmor;
					TempArmor = m_PlayerArmorDefault;
					m_PlayerArmorDefault = m_EnemyArmorDefault;
					m_EnemyArmorDefault = TempArmor;
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(1);
					// The enemy SWITCH waits 5.5 seconds, half a second less than the player's.
					yield return new WaitForSeconds(5.5f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
					m_EnemyEffect[(int)Skill.STEAL] = STEAL_TURN;
					break;
				case 6: //蜀 SHOUT
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					((BattleManager)mySceneManager).PlayTacticAnimation(IsPlayer, SkillTactic.Shout);
					yield return new WaitForSeconds(1f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					((BattleManager)mySceneManager).EnemyAddEx(m_EnemyEx);
					((BattleManager)mySceneManager).ShowEffectUpdate(false);
					// The player's Ex is zeroed, and the player's Chaos counter keeps the larger
					// of its current value and SHOUT_TURN.
					m_PlayerEx = 0;
					((BattleManager)mySceneManager).DecreaseEx(true, m_PlayerEx);
					m_PlayerEffect[(int)Skill.Chaos] = Math.Max(m_PlayerEffect[(int)Skill.Chaos], SHOUT_TURN);
					((BattleManager)mySceneManager).AddEffectIcon(!IsPlayer, PlayerStatus.Chaos);
					((BattleManager)mySceneManager).ShowEffectUpdate(true);
					break;
				case 7: //魏 PRAYING
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					int SpadeCount = 0;
					int HeartCount = 0;
					for (int j = 0; j < 4; j++) {
						if (m_HandCard[HandIndex][j] != 99 && m_HandCardPool[HandIndex][j] != null) {
							if (SangokuPokerCard.CardMap[m_HandCard[HandIndex][j]].suit == (int)SuitType.Spade) {
								// Enemy spades use entries j+2 and hearts play no animation; both
								// still count toward damage and heal.
								m_EnemySkillManager.EffectAnimations[j + 2].gameObject.SetActiveRecursively(true);
								m_EnemySkillManager.PlayEA((uint)(j + 2));
								yield return new WaitForSeconds(0.5f);
								SpadeCount++;
							} else if (SangokuPokerCard.CardMap[m_HandCard[HandIndex][j]].suit == (int)SuitType.Heart) {
								HeartCount++;
							}
							m_HandCardPool[HandIndex][j].GetComponent<UIPanel>().StartTransition("Dismiss Forward");
							m_SangokuCardPool.Add(m_HandCardPool[HandIndex][j]);
							m_HandCardPool[HandIndex][j] = null;
							if (m_HandCard[HandIndex][j] != 53) {
								m_WholeDeck.Add(m_HandCard[HandIndex][j]);
							}
							m_HandCard[HandIndex][j] = 99;
							yield return new WaitForSeconds(0.1f);
						}
					}
					yield return new WaitForSeconds(1f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(1);
					yield return new WaitForSeconds(1f);

					//calculate Damage & Heal
					uint Damage = (uint)Mathf.RoundToInt(m_PlayerCharacter.Hp * SpadeCount * DAMAGE_PER_CARD / 100.0f);
					uint Heal = (uint)Mathf.RoundToInt(m_EnemyCharacter.MaxHp * HeartCount * 0.1f);

					//plot hp-bar animation
					m_PlayerCharacter.Hp = System.Convert.ToUInt32(Math.Max(0, (int)m_PlayerCharacter.Hp - Damage));
					((BattleManager)mySceneManager).EnemyAttack(m_PlayerCharacter.Hp, Damage);
					m_EnemyCharacter.Hp = Math.Min(m_EnemyCharacter.MaxHp, m_EnemyCharacter.Hp + Heal);
					((BattleManager)mySceneManager).PlayerAttack(m_EnemyCharacter.Hp, Heal, true);

					((BattleManager)mySceneManager).DisplayDamage(false);
					((BattleManager)mySceneManager).DisplayDamage(true);
					yield return new WaitForSeconds(2f);
					((BattleManager)mySceneManager).DisplayHpUpdate(false);
					((BattleManager)mySceneManager).DisplayHpUpdate(true);
					m_EnemySkillManager.gameObject.SetActiveRecursively(false);
					// Same end-of-battle check as the player's PRAYING.
					if (m_EnemyCharacter.Hp == 0 || m_PlayerCharacter.Hp == 0) {
						yield return new WaitForSeconds(2f);
						if (!IsMartialGod(true) || !IsMartialGod(false)) {
							StartCoroutine(BattleEnd(0, 0));
						} else {
							yield return new WaitForSeconds(4f);
							yield return StartCoroutine(StartNewTurn(IsPlayer));
						}
					} else {
						yield return StartCoroutine(StartNewTurn(IsPlayer));
					}
					// ContinueBlockInput is not set here, but the assignment after the switch
					// keeps input blocked anyway.
					break;
				case 8: //NONE
					break;
				case 9: //魏 Snake
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(2.5f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(1);
					m_EnemyEffect[(int)Skill.Snake] = SNAKE_TURN;
					break;
				case 10:
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(3.25f);
					int ExchangeCount = 2;
					int[] ExchangeCardIndex = new int[ExchangeCount];
					for (int i = 0; i < ExchangeCount; i++) {
						ExchangeCardIndex[i] = 10;
					}
					// Same pick of two different board positions as the player's case 10.
					for (int i = 0; i < ExchangeCount; i++) {
						int StepCount = m_Random.Next(0, 9 - i);
						int Index = 0;
						bool Finished;
						do {
							Finished = true;
							for (int j = 0; j < ExchangeCount; j++) {
								if (ExchangeCardIndex[j] == Index) {
									Finished = false;
									Index++;
								}
							}
							if (StepCount > 0) {
								Finished = false;
								StepCount--;
								Index++;
							}
						} while (!Finished);
						ExchangeCardIndex[i] = Index;
					}
					for (int i = 0; i < ExchangeCount; i++) {
						// Same mapping of positions 0 to 8 onto board rows and columns 1 to 3 as
						// in the player's case.
						int Row = ExchangeCardIndex[i] / 3 + 1;
						int Col = ExchangeCardIndex[i] % 3 + 1;
						if (m_PlayCardPanel[Row][Col] != 99 && m_PublicCardPool[Row][Col] != null) {
							m_WholeDeck.Add(m_PlayCardPanel[Row][Col]);
							m_PlayCardPanel[Row][Col] = 53;
							StartCoroutine(ChangeCardAnimation(m_PublicCardPool[Row][Col], m_PlayCardPanel[Row][Col]));
						}
					}
					yield return new WaitForSeconds(0.8f);
					break;
				case 11:
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(1.2f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(1);
					m_EnemyEffect[(int)Skill.Combined] = COMBINED_TURN;
					break;
				case 12:
					((BattleManager)mySceneManager).SkillButtonEffectOnce(false);
					for (int j = 0; j < 4; j++) {
						if (m_HandCard[HandIndex][j] != 99 && m_HandCardPool[HandIndex][j] != null) {
							m_HandCardPool[HandIndex][j].GetComponent<UIPanel>().StartTransition("Dismiss Forward");
							m_SangokuCardPool.Add(m_HandCardPool[HandIndex][j]);
							m_HandCardPool[HandIndex][j] = null;
							if (m_HandCard[HandIndex][j] != 53) {
								m_WholeDeck.Add(m_HandCard[HandIndex][j]);
							}
							m_HandCard[HandIndex][j] = 99;
							yield return new WaitForSeconds(0.1f);
						}
					}
					yield return new WaitForSeconds(0.3f);
					uint DrawNumber = 4;
					for (uint i = 0; i < DrawNumber; i++) {
						for (int j = 0; j < 4; j++) {
							// Refills the enemy hand, row 1 of the hand arrays, from the same pool
							// and deck queues.
							if (m_HandCard[1][j] == 99) {
								GameObject GameCard = m_SangokuCardPool[0];
								m_SangokuCardPool.RemoveAt(0);
								m_HandCard[1][j] = m_WholeDeck[0];
								m_HandCardPool[1][j] = GameCard;
								m_WholeDeck.RemoveAt(0);
								GameCard.GetComponent<CardGenerator>().GenerateCard(m_HandCard[1][j]);
								// Enemy cards are never draggable, and they move to
								// m_EnemyCardPositions.
								GameCard.GetComponent<CardGenerator>().IsDraggable = false;
								DistributeCardAnimation(GameCard, m_EnemyCardPositions[j]);
								if (SangokuPokerCard.CardMap[m_HandCard[1][j]].suit == (int)SuitType.Club || SangokuPokerCard.CardMap[m_HandCard[1][j]].suit == (int)SuitType.Spade) {
									CardCount++;
								}
								yield return new WaitForSeconds(0.1f);
								j = 4;
							}
						}
					}
					if (CardCount > 0) {
						m_EnemySkillManager.EffectAnimations[CardCount*2-1].gameObject.SetActiveRecursively(true);
						m_EnemySkillManager.PlayEA((uint) (CardCount * 2 - 1));
						yield return new WaitForSeconds(1.1f);
						m_EnemySkillManager.EffectAnimations[CardCount*2-1].gameObject.SetActiveRecursively(false);
						m_EnemySkillManager.EffectAnimations[CardCount*2-2].gameObject.SetActiveRecursively(true);
						m_EnemySkillManager.PlayEA((uint) (CardCount * 2 - 2));
					}
					// The black-card count is placed on the player's DrawAndDismiss counter, kept
					// at least as large as before.
					m_PlayerEffect[(int)Skill.DrawAndDismiss] = Math.Max(m_PlayerEffect[(int)Skill.DrawAndDismiss], (uint)CardCount);
					yield return new WaitForSeconds(0.3f);
					break;
				case 13:
					((BattleManager)mySceneManager).SkillButtonEffectLoop(false);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(2f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_EnemyEffect[(int)Skill.Charge] = CHARGE_TURN;
					break;
				case 14:
					((BattleManager)mySceneManager).SkillButtonEffectLoop(false);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(3.2f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					// The enemy's Foodless goes on the player.
					m_PlayerEffect[(int)Skill.Foodless] = FOODLESS_TURN;
					break;
				case 15:
					((BattleManager)mySceneManager).SkillButtonEffectLoop(false);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(true);
					m_EnemySkillManager.PlayEA(0);
					yield return new WaitForSeconds(2.4f);
					m_EnemySkillManager.EffectAnimations[0].gameObject.SetActiveRecursively(false);
					m_EnemyEffect[(int)Skill.Profit] = PROFIT_TURN;
					yield return StartCoroutine(StartNewTurn(IsPlayer));
					ContinueBlockInput = true;
					break;
				}
			// Every enemy skill, NONE included, ends with input still blocked; the pass light is
			// not recomputed here.
			ContinueBlockInput = true;
		}
		// Only the player branch can reach this with the flag still false: cases 2 to 6 and 8 to
		// 14.
		if (!ContinueBlockInput) {
			Global.SetBlockInput(false);
		}
		#endregion SkillEffect
	}

#endregion
}
