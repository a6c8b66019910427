/*
 * Runs one side's attack as a Unity coroutine. It plays the opening pattern animation and optional
 * power-up card effects, then resolves the first nut and every later nut with damage through
 * Attack. After that it applies HP steal, card washing, EX gain, damage and return damage to the
 * character and deck fields of the class. The Blocked code passes through each Attack call.
 * Together with the counters and pending damage fields reset at the start, it decides which block,
 * skill or hit animation is shown afterwards. Timed waits separate the stages, and the coroutine
 * ends by starting BattleEnd or waiting on StartNewTurn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MainGameController : GamePanelManagerBase
{
    /// <summary>
    /// Attack animation between 2 AI
    /// </summary>
    /// <param name="IsPlayer">is the attack form player ?</param>
    /// <param name="Combo">nuts list</param>
    /// <param name="ComboPlace">field place list</param>
    /// <param name="ComboCard">all cards of each nut list</param>
    /// <param name="HitEffects">all hit effect of field place in an array</param>
    /// <param name="HitDamage">each hit effect's damage in an array</param>
    private IEnumerator AttackAnimation(
        bool IsPlayer,
        List<SangokuNuts> Combo,
        List<FieldPlace> ComboPlace,
        List<List<byte>> ComboCard,
        HitEffect[] HitEffects,
        uint[] HitDamage
        )
    {
        // Input stays blocked for the whole sequence. Nothing in this method unblocks it; the call
        // after the tutorial wait only blocks it again.
        Global.SetBlockInput(true);

        // Calculate how many combo attacks in this battle
        int ComboCount = 0;
        // ComboCount counts the non-zero entries of Combo, for example [Superflush, some nut, 0]
        // gives 2. It later picks the EX gain, the hit animation index and whether the combo
        // banner plays.
        for (int i = 0; i < Combo.Count; i++)
        {
            if (Combo[i] > 0)
            {
                ComboCount++;
            }
        }

        // Cleared here and set again by Attack results, by a lethal hit or by lethal return
        // damage. It decides at the end between BattleEnd and a new turn.
        t_AttackGameEnd = false;

        // one turn have one attack , block , "empty" counter variable. !NEED TO BE RESET BEFORE NEW ATTACK !
        t_SpadeCount = 0;
        // The suit counters and pending damage values are only reset in this method and then read
        // further down, so what they hold by then comes from PwUpRatio, Attack and
        // HandleAttackEffect called in between.
        t_HeartCount = 0;
        t_ClubCount = 0;
        t_DiamondCount = 0;
        m_PendingDamage = 0;
        m_PendingReturnDamage = 0;

        // Armor
        t_ArmorStartPercentage = 0;

        // Block Type : 1 normal block, 2 return block ,  3 reduced , 4 guaranteed
        uint Blocked = 0;

        // select target attack animation
        EffectManager TargetEM;
        // HitEffects is indexed by the nut value of the first combo entry. With no effect, or with
        // an effect not found in m_EffectList, the manager at slot m_EffectList.Count is used as
        // the default.
        if ((HitEffects[(int)Combo[0]]) == HitEffect.None)
            TargetEM = this.m_EffectManagers[this.m_EffectList.Count];
        else
        {
            TargetEM = m_EffectManagers[m_EffectList.Count];
            for (int Index = 0; Index < m_EffectList.Count; Index++)
            {
                // Manager slots line up one to one with m_EffectList, so a match at position 2
                // selects m_EffectManagers[2].
                if (m_EffectList[Index] == HitEffects[(int)Combo[0]])
                {
                    TargetEM = m_EffectManagers[Index];
                    // Setting Index to the list count ends the loop on the first match, so an
                    // effect listed twice resolves to its first slot.
                    Index = m_EffectList.Count;
                }
            }
        }

        // start animation
        // player's animation, pattern name, no combo
        ((BattleManager)mySceneManager).PatternAnimation(IsPlayer, Combo[0]);

        // wait for champion breath animation
        yield return new WaitForSeconds(1.0f);

        // calculate character's pattern's used count
        if (IsPlayer && Combo[0] >= SangokuNuts.Superflush)
        {
            // The used-pattern counter array starts at Superflush, so Superflush itself increments
            // entry 0 and higher nuts the entries after it.
            Global.g_BattleStatus.NutsCount[Combo[0] - SangokuNuts.Superflush]++;
        }

        // PW Up effect animation
        if (IsPlayer && m_PlayerEffect[(int)PlayerStatus.PwUp] > 0 ||
            !IsPlayer && m_EnemyEffect[(int)PlayerStatus.PwUp] > 0)
        {
            // calculate the bonus ratio
            PwUpRatio(ComboCard[0]);

            // Five slots, one for each card in the line that formed the first nut.
            Vector2[] ComboCardPositionList = new Vector2[5];

            //  set the animation position for first nut's card from organized positions
            switch (ComboPlace[0])
            {
                // The m_DropPositions indices trace a 5 by 5 grid. A column walks upward from 21
                // in steps of 5, so Column2 (offset 1) reads 22, 17, 12, 7, 2. The offset math
                // relies on Column1 to Column3 being consecutive enum values.
                case FieldPlace.Column1:
                case FieldPlace.Column2:
                case FieldPlace.Column3:
                    ComboCardPositionList[0] = m_DropPositions[21 + (ComboPlace[0] - FieldPlace.Column1)];
                    ComboCardPositionList[1] = m_DropPositions[16 + (ComboPlace[0] - FieldPlace.Column1)];
                    ComboCardPositionList[2] = m_DropPositions[11 + (ComboPlace[0] - FieldPlace.Column1)];
                    ComboCardPositionList[3] = m_DropPositions[06 + (ComboPlace[0] - FieldPlace.Column1)];
                    ComboCardPositionList[4] = m_DropPositions[01 + (ComboPlace[0] - FieldPlace.Column1)];
                    break;

                // Each row is five consecutive indices starting at 5, plus 5 per row offset. Row3
                // (offset 2) reads 15 to 19.
                case FieldPlace.Row1:
                case FieldPlace.Row2:
                case FieldPlace.Row3:
                    ComboCardPositionList[0] = m_DropPositions[05 + (ComboPlace[0] - FieldPlace.Row1) * 5];
                    ComboCardPositionList[1] = m_DropPositions[06 + (ComboPlace[0] - FieldPlace.Row1) * 5];
                    ComboCardPositionList[2] = m_DropPositions[07 + (ComboPlace[0] - FieldPlace.Row1) * 5];
                    ComboCardPositionList[3] = m_DropPositions[08 + (ComboPlace[0] - FieldPlace.Row1) * 5];
                    ComboCardPositionList[4] = m_DropPositions[09 + (ComboPlace[0] - FieldPlace.Row1) * 5];
                    break;

                // The two diagonals read 0, 6, 12, 18, 24 and 20, 16, 12, 8, 4, so both pass
                // through the centre index 12.
                case FieldPlace.RightBottom:
                    ComboCardPositionList[0] = m_DropPositions[00];
                    ComboCardPositionList[1] = m_DropPositions[06];
                    ComboCardPositionList[2] = m_DropPositions[12];
                    ComboCardPositionList[3] = m_DropPositions[18];
                    ComboCardPositionList[4] = m_DropPositions[24];
                    break;

                case FieldPlace.RightTop:
                    ComboCardPositionList[0] = m_DropPositions[20];
                    ComboCardPositionList[1] = m_DropPositions[16];
                    ComboCardPositionList[2] = m_DropPositions[12];
                    ComboCardPositionList[3] = m_DropPositions[08];
                    ComboCardPositionList[4] = m_DropPositions[04];
                    break;
            }

            // Power-up card effects play on the skill manager of the attacking side.
            EffectAnimationManager SkillEAM;
            if (IsPlayer)
                SkillEAM = m_PlayerSkillManager;
            else
                SkillEAM = m_EnemySkillManager;


            // Effect slots are grouped by suit in blocks of five, Spade 0 to 4, Heart 5 to 9, Club
            // 10 to 14 and Diamond 15 to 19, with the card position inside the line as the offset.
            // A card whose suit matches none of the four plays nothing and adds no wait.
            for (int i = 0; i < 5; i++)
            {
                // spade
                if (SangokuPokerCard.CardMap[ComboCard[0][i]].suit == (int)SuitType.Spade)
                {
                    // The parent of the effect is moved 70 units above the card's grid position
                    // while keeping its own z depth.
                    SkillEAM.EffectAnimations[i].transform.parent.position = new Vector3(
                        ComboCardPositionList[i].x,
                        ComboCardPositionList[i].y + 70.0f,
                        SkillEAM.EffectAnimations[i].transform.parent.position.z);
                    SkillEAM.EffectAnimations[i].gameObject.SetActiveRecursively(true);

                    // play all animation
                    SkillEAM.PlayEA(Convert.ToUInt32(i));

                    // Each matched card adds 0.3 seconds, so five matched cards stagger the
                    // effects over 1.5 seconds.
                    yield return new WaitForSeconds(0.3f);
                }
                // heart
                else if (SangokuPokerCard.CardMap[ComboCard[0][i]].suit == (int)SuitType.Heart)
                {
                    SkillEAM.EffectAnimations[i + 5].transform.parent.position = new Vector3(
                        ComboCardPositionList[i].x,
                        ComboCardPositionList[i].y + 70.0f,
                        SkillEAM.EffectAnimations[i + 5].transform.parent.position.z);
                    SkillEAM.EffectAnimations[i + 5].gameObject.SetActiveRecursively(true);

                    // play all animation
                    SkillEAM.PlayEA(Convert.ToUInt32(i + 5));

                    yield return new WaitForSeconds(0.3f);
                }
                // club
                else if (SangokuPokerCard.CardMap[ComboCard[0][i]].suit == (int)SuitType.Club)
                {
                    SkillEAM.EffectAnimations[i + 10].transform.parent.position = new Vector3(
                        ComboCardPositionList[i].x,
                        ComboCardPositionList[i].y + 70.0f,
                        SkillEAM.EffectAnimations[i + 10].transform.parent.position.z);
                     SkillEAM.EffectAnimations[i + 10].gameObject.SetActiveRecursively(true);

                     // play all animation
                     SkillEAM.PlayEA(Convert.ToUInt32(i + 10));

                     yield return new WaitForSeconds(0.3f);
                 }
                // diamond
                else if (SangokuPokerCard.CardMap[ComboCard[0][i]].suit == (int)SuitType.Diamond)
                {
                    SkillEAM.EffectAnimations[i + 15].transform.parent.position = new Vector3(
                        ComboCardPositionList[i].x,
                        ComboCardPositionList[i].y + 70.0f,
                        SkillEAM.EffectAnimations[i + 15].transform.parent.position.z);
                    SkillEAM.EffectAnimations[i + 15].gameObject.SetActiveRecursively(true);

                     // play all animation
                     SkillEAM.PlayEA(Convert.ToUInt32(i + 15));

                     yield return new WaitForSeconds(0.3f);
                }
            } // end for
        }

        // attack the enemy by first hit effect
        if (Attack(IsPlayer, Combo[0], HitEffects, ComboPlace[0], ComboCard[0], TargetEM, ComboCount, Blocked, out Blocked))
        {
            // Blocked goes in and comes back out of every Attack call, so each hit sees the block
            // result of the one before it.
            t_AttackGameEnd = true;
        }

        // wait for seconds for combo animation else normal animation
        yield return new WaitForSeconds(1.0f);

        // check for other hit effect
        bool HaveCombo = false;

        // Entries after the first attack only when their nut has damage in HitDamage. Zero-damage
        // entries are skipped here, even though ComboCount above still counts them when non-zero.
        for (int ComboIndex = 1; ComboIndex < Combo.Count; ComboIndex++)
        {
            if (HitDamage[(int)Combo[ComboIndex]] > 0)
            {
                // Only a later damaging hit lengthens the wait below from 1 to 2 seconds.
                HaveCombo = true;

                // calculate character's pattern's used count
                if (IsPlayer && Combo[ComboIndex] >= SangokuNuts.Superflush)
                {
                    // Same pattern usage count as for the first nut, now applied to each damaging
                    // combo entry.
                    Global.g_BattleStatus.NutsCount[Combo[ComboIndex] - SangokuNuts.Superflush]++;
                }

                // The target effect manager picked for the first nut is reused for every later
                // hit.
                if (Attack(IsPlayer, Combo[ComboIndex], HitEffects, ComboPlace[ComboIndex], ComboCard[ComboIndex], TargetEM, ComboCount, Blocked, out Blocked))
                {
                    t_AttackGameEnd = true;
                }
            }
        }

        // animation and effect
        if (HaveCombo)
        {
            // The longer pause lets the extra hit animations finish before HP changes are applied.
            yield return new WaitForSeconds(2.0f);
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
        }

        // status change effect caused by pending damage , HP STEAL
        uint HpRecover = 0;
        if (IsPlayer)
        {
            // Blocked values 0 and 1, no block or a normal block, still allow HP steal and
            // power-up bonuses. Return (2), reduced (3) and guaranteed (4) results skip them.
            if (Blocked < 2)
            {
                // The recovery amount returned for the first nut's hit effect starts the total
                // that is shown as healing.
                HpRecover = HandleAttackEffect(IsPlayer, HitEffects[(int)Combo[0]], m_PendingDamage, ComboCount);

                //PwUp ========= Guess dropped cards ( return leftside card wash to deck and replace to different leftside card)
                if (m_PlayerEffect[(int)PlayerStatus.PwUp] > 0)
                {
                    // Hearts heal PW_UP_PER_CARD times the pending damage per heart card, rounded.
                    // The same amount is added to the displayed recovery and applied to HP
                    // directly, capped at MaxHp.
                    HpRecover += Convert.ToUInt32(Mathf.RoundToInt(PW_UP_PER_CARD * t_HeartCount * m_PendingDamage));
                    m_PlayerCharacter.Hp = Math.Min(m_PlayerCharacter.MaxHp, m_PlayerCharacter.Hp + Convert.ToUInt32(Mathf.RoundToInt(PW_UP_PER_CARD * t_HeartCount * m_PendingDamage)));

                    // Each club washes one hand card of the attacking side back toward the deck.
                    // In this branch TargetHand is always 1.
                    for (int Count = 0; Count < t_ClubCount; Count++)
                    {
                        int TargetHand = !IsPlayer ? 0 : 1;
                        // Next(0, 4) gives a starting hand slot from 0 to 3. The loop then steps
                        // forward with wrap-around for at most four tries to find a slot that
                        // holds a card and has a pool object.
                        int Index = m_Random.Next(0, 4);
                        int TryCount = 0;
                        // 99 marks an empty hand slot. If all four slots are empty, the check
                        // below fails and this club washes nothing.
                        while ((m_HandCard[TargetHand][Index] == 99 || m_HandCardPool[TargetHand][Index] == null) && TryCount < 4)
                        {
                            Index++;
                            if (Index >= 4) Index = 0;
                            TryCount++;
                        }
                        // The slot is marked 99 right away, so a later club in the same loop can't
                        // pick the same card again.
                        if (m_HandCard[TargetHand][Index] != 99 && m_HandCardPool[TargetHand][Index] != null)
                        {
                            // Start the coroutine.
                            StartCoroutine(DelayWashCard(TargetHand, Index));

                            // can't put card which is strongest card
                            if (m_HandCard[TargetHand][Index] != 53)
                                m_WholeDeck.Add(m_HandCard[TargetHand][Index]);
                            // Card 53 is not returned to the deck, but its slot is still emptied.
                            m_HandCard[TargetHand][Index] = 99;
                        }
                    }

                    // Ex charge up
                    m_PlayerEx = Math.Min(100, m_PlayerEx + 20 * t_DiamondCount);
                }

                // Recover HP for player
                if (HpRecover > 0)
                {
                    ((BattleManager)mySceneManager).EnemyAttack(m_PlayerCharacter.Hp, HpRecover, true);
                }
            }

            // Ex Charge
            switch (ComboCount)
            {
                // ComboCount chooses the EX gain, always capped at 100. The default covers every
                // other count, including 0 and 5 or more.
                case 1:
                    m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain1Hit);
                    break;
                case 2:
                    m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain2Hit);
                    break;
                case 3:
                    m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain3Hit);
                    break;
                case 4:
                    m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain4Hit);
                    break;
                default:
                    m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain5Hit);
                    break;
            }
            ((BattleManager)mySceneManager).PlayerAddEx(m_PlayerEx);

            // if this attack hit enemy
            if (m_PendingDamage > 0)
            {
                // The defender also gains the single-hit EX amount whenever the attack dealt
                // damage.
                m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain1Hit);
                ((BattleManager)mySceneManager).EnemyAddEx(m_EnemyEx);

                // Enemy's HP
                if (m_PendingDamage >= m_EnemyCharacter.Hp)
                {
                    // Damage at or above the current HP sets HP to 0 instead of subtracting, so HP
                    // never drops below zero. For example, 120 damage against 100 HP gives 0 and
                    // ends the game.
                    m_EnemyCharacter.Hp = 0;
                    t_AttackGameEnd = true;
                }
                else
                {
                    m_EnemyCharacter.Hp = m_EnemyCharacter.Hp - m_PendingDamage;
                }
                ((BattleManager)mySceneManager).PlayerAttack(m_EnemyCharacter.Hp, m_PendingDamage); // Attack and if get attack show : - damage.
            }

            // if enemy survived, return damage hits the player
            if (m_EnemyCharacter.Hp > 0 && m_PendingReturnDamage > 0)
            {
                // Set after the HP steal check, so return damage only changes which block
                // animation is shown below.
                Blocked = 2;

                // Player's HP
                if (m_PendingReturnDamage >= m_PlayerCharacter.Hp)
                {
                    m_PlayerCharacter.Hp = 0;
                    t_AttackGameEnd = true;
                }
                else
                {
                    // Subtracting only when the return damage is below HP keeps the value from
                    // dropping below zero.
                    m_PlayerCharacter.Hp = m_PlayerCharacter.Hp - m_PendingReturnDamage;
                }
                ((BattleManager)mySceneManager).EnemyAttack(m_PlayerCharacter.Hp, m_PendingReturnDamage); // If get attack show : - damage.
            }
        }
        else
        {
            // Mirror of the player branch with the roles swapped: enemy effects, enemy HP and EX,
            // and damage applied to the player.
            if (Blocked < 2)
            {
                HpRecover = HandleAttackEffect(IsPlayer, HitEffects[(int)Combo[0]], m_PendingDamage, ComboCount);

                //PwUp ========= Guess dropped cards ( return leftside card wash to deck and replace to different leftside card)
                if (m_EnemyEffect[(int)PlayerStatus.PwUp] > 0)
                {
                    HpRecover += Convert.ToUInt32(Mathf.RoundToInt(PW_UP_PER_CARD * t_HeartCount * m_PendingDamage));
                    // Heals the enemy by PW_UP_PER_CARD times the pending damage per heart, capped
                    // at the enemy's MaxHp.
                    m_EnemyCharacter.Hp = Math.Min(m_EnemyCharacter.MaxHp, m_EnemyCharacter.Hp + Convert.ToUInt32(Mathf.RoundToInt(PW_UP_PER_CARD * t_HeartCount * m_PendingDamage)));

                    for (int Count = 0; Count < t_ClubCount; Count++)
                    {
                        // In this branch TargetHand is always 0, so the clubs wash cards from the
                        // enemy side's hand.
                        int TargetHand = IsPlayer ? 1 : 0;
                        // Same slot search as the player branch, starting from a random slot from
                        // 0 to 3 and wrapping over four tries.
                        int Index = m_Random.Next(0, 4);
                        int TryCount = 0;
                        while ((m_HandCard[TargetHand][Index] == 99 || m_HandCardPool[TargetHand][Index] == null) && TryCount < 4)
                        {
                            Index++;
                            if (Index >= 4) Index = 0;
                            TryCount++;
                        }
                        if (m_HandCard[TargetHand][Index] != 99 && m_HandCardPool[TargetHand][Index] != null)
                        {
                            // Start the coroutine.
                            StartCoroutine(DelayWashCard(TargetHand, Index));

                            // can't put card which is strongest card
                            if (m_HandCard[TargetHand][Index] != 53)
                                m_WholeDeck.Add(m_HandCard[TargetHand][Index]);
                            // Emptied even when the card is 53, which is the one card not put back
                            // into m_WholeDeck.
                            m_HandCard[TargetHand][Index] = 99;
                        }
                    }

                    // Ex charge up
                    m_EnemyEx = Math.Min(100, m_EnemyEx + 20 * t_DiamondCount);
                }

                // Recover HP for Enemy
                if (HpRecover > 0)
                {
                    ((BattleManager)mySceneManager).PlayerAttack(m_EnemyCharacter.Hp, HpRecover, true);
                }
            }

            // Ex Charge
            switch (ComboCount)
            {
                // Same EX table as for the player, capped at 100. The default again covers 0 and
                // any count of 5 or more.
                case 1:
                    m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain1Hit);
                    break;
                case 2:
                    m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain2Hit);
                    break;
                case 3:
                    m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain3Hit);
                    break;
                case 4:
                    m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain4Hit);
                    break;
                default:
                    m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain5Hit);
                    break;
            }
            ((BattleManager)mySceneManager).EnemyAddEx(m_EnemyEx);

            // if this attack hit player
            if (m_PendingDamage > 0)
            {
                // The player gains the single-hit EX amount when the enemy's attack dealt damage.
                m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain1Hit);
                ((BattleManager)mySceneManager).PlayerAddEx(m_PlayerEx);

                // Player's HP
                if (m_PendingDamage >= m_PlayerCharacter.Hp)
                {
                    m_PlayerCharacter.Hp = 0;
                    t_AttackGameEnd = true;
                }
                else
                {
                    // HP is lowered only when the damage is smaller than it, otherwise it was set
                    // to 0 above.
                    m_PlayerCharacter.Hp = m_PlayerCharacter.Hp - m_PendingDamage;
                }
                ((BattleManager)mySceneManager).EnemyAttack(m_PlayerCharacter.Hp, m_PendingDamage); // else normal show attack damage.
            }

            // if player survived, return damage hits the enemy
            if (m_PlayerCharacter.Hp > 0 && m_PendingReturnDamage > 0)
            {
                // Marks a return block so the block effect, not the hit effect, is shown.
                Blocked = 2;

                // Enemy's HP
                if (m_PendingReturnDamage >= m_EnemyCharacter.Hp)
                {
                    m_EnemyCharacter.Hp = 0;
                    t_AttackGameEnd = true;
                }
                else
                {
                    m_EnemyCharacter.Hp = m_EnemyCharacter.Hp - m_PendingReturnDamage;
                }
                ((BattleManager)mySceneManager).PlayerAttack(m_EnemyCharacter.Hp, m_PendingReturnDamage); // else normal show attack damage.
            }
        }

        // play target animation combo or not?
        int TargetAnimationIndex = Math.Min(TargetEM.CharAnimation.EffectAnimations.Length, ComboCount) - 1;

        // play block animation (1.normal block pS 2.return block pS)
        EffectManager BlockEM = m_EffectManagers[m_EffectList.Count + 1];

        // (3.reduced damage by player/enemy skill , 4.damage guaranteed as max)
        if (Blocked == 3)
        {
            // Reduced (3) or guaranteed (4) results swap the defender's idle skill effect in slot
            // 1 for slot 2 or slot 3. The swap is reversed once the hit animation is hidden.
            if (!IsPlayer)
            {
                // The defender is the player here, since the enemy is attacking.
                m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
                m_PlayerSkillManager.EffectAnimations[2].gameObject.SetActiveRecursively(true);
                m_PlayerSkillManager.PlayEA(2);
            }
            else
            {
                m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
                m_EnemySkillManager.EffectAnimations[2].gameObject.SetActiveRecursively(true);
                m_EnemySkillManager.PlayEA(2);
            }
        }
        else if (Blocked == 4)
        {
            // Guaranteed damage uses skill slot 3 in place of slot 1, with the same defender
            // choice as the reduced case.
            if (!IsPlayer)
            {
                m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
                m_PlayerSkillManager.EffectAnimations[3].gameObject.SetActiveRecursively(true);
                m_PlayerSkillManager.PlayEA(3);
            }
            else
            {
                m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(false);
                m_EnemySkillManager.EffectAnimations[3].gameObject.SetActiveRecursively(true);
                m_EnemySkillManager.PlayEA(3);
            }
        }
        else if (Blocked > 0)
        {
            // Show shield Hp bar
            if (t_ArmorStartPercentage > 0)
            {
                ((BattleManager)mySceneManager).ShowShieldHp(!IsPlayer,
                            t_ArmorStartPercentage, t_ArmorEndPercentage);
            }

            // The effect is placed at x 480 when the player attacks and at -234 when the enemy
            // attacks, keeping the y and z of the target manager.
            if (IsPlayer)
            {
                BlockEM.CharAnimation.transform.position = new Vector3(480,
                            TargetEM.CharAnimation.transform.position.y,
                            TargetEM.CharAnimation.transform.position.z);
            }
            else
            {
                BlockEM.CharAnimation.transform.position = new Vector3(-234,
                            TargetEM.CharAnimation.transform.position.y,
                            TargetEM.CharAnimation.transform.position.z);
            }
            // Block animations always use slot 0 of the block manager, whatever the combo count.
            BlockEM.CharAnimation.EffectAnimations[0].gameObject.SetActiveRecursively(true);
            BlockEM.CharAnimation.EffectAnimations[0].Play();
            // Sound plays only if the effect object carries an AudioSource.
            AudioSource AS = BlockEM.CharAnimation.EffectAnimations[0].audio;
            if (AS != null)
            {
                AS.Play();
            }
        }
        else
        {
            // The unblocked hit uses the same x positions as the block effect for each side.
            if (IsPlayer)
            {
                TargetEM.CharAnimation.transform.position = new Vector3(480,
                            TargetEM.CharAnimation.transform.position.y,
                            TargetEM.CharAnimation.transform.position.z);
            }
            else
            {
                TargetEM.CharAnimation.transform.position = new Vector3(-234,
                            TargetEM.CharAnimation.transform.position.y,
                            TargetEM.CharAnimation.transform.position.z);
            }
            // TargetAnimationIndex picks the combo-sized hit animation, capped at the last one.
            // With 3 animations and ComboCount 5 it is 2, with ComboCount 1 it is 0.
            TargetEM.CharAnimation.EffectAnimations[TargetAnimationIndex].gameObject.SetActiveRecursively(true);
            TargetEM.CharAnimation.EffectAnimations[TargetAnimationIndex].Play();
            AudioSource AS = TargetEM.CharAnimation.EffectAnimations[TargetAnimationIndex].audio;
            if (AS != null)
            {
                AS.Play();
            }
            // player's animation, hit Effect, combo count
            ((BattleManager)mySceneManager).PlayBeHitAnimation(!IsPlayer, HitEffects[(int)Combo[0]], ComboCount);
        }

        // The combo banner plays only when more than one combo entry is non-zero.
        if (ComboCount > 1)
        {
            ((BattleManager)mySceneManager).ComboAnimation(IsPlayer, ComboCount);
        }

        // show display damage to player and enemy
        ((BattleManager)mySceneManager).DisplayDamage(!IsPlayer);
        // The attacker's numbers are shown only when they took return damage or gained HP.
        if (m_PendingReturnDamage > 0 || HpRecover > 0)
        {
            ((BattleManager)mySceneManager).DisplayDamage(IsPlayer);
        }

        // The pause keeps the damage numbers on screen before effect icons and HP bars refresh.
        yield return new WaitForSeconds(2.0f);

        // show effect update
        ((BattleManager)mySceneManager).ShowEffectUpdate(!IsPlayer);

        // status update
        ((BattleManager)mySceneManager).DisplayHpUpdate(!IsPlayer);

        // show effect update
        ((BattleManager)mySceneManager).ShowEffectUpdate(IsPlayer);

        // status update
        ((BattleManager)mySceneManager).DisplayHpUpdate(IsPlayer);

        // wait for seconds
        yield return new WaitForSeconds(1.0f);

        // hide animation
        TargetEM.CharAnimation.EffectAnimations[TargetAnimationIndex].gameObject.SetActiveRecursively(false);

        // (3.reduced damage by player/enemy skill , 4.damage guaranteed as max)
        if (Blocked == 3)
        {
            // Reverses the earlier swap by hiding skill slot 2 and bringing back the idle slot 1
            // on the defender.
            if (!IsPlayer)
            {
                m_PlayerSkillManager.EffectAnimations[2].gameObject.SetActiveRecursively(false);
                m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
                m_PlayerSkillManager.PlayEA(1);
            }
            else
            {
                m_EnemySkillManager.EffectAnimations[2].gameObject.SetActiveRecursively(false);
                m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
                m_EnemySkillManager.PlayEA(1);
            }
        }
        else if (Blocked == 4)
        {
            // Reverses the guaranteed-damage swap from slot 3 back to slot 1.
            if (!IsPlayer)
            {
                m_PlayerSkillManager.EffectAnimations[3].gameObject.SetActiveRecursively(false);
                m_PlayerSkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
                m_PlayerSkillManager.PlayEA(1);
            }
            else
            {
                m_EnemySkillManager.EffectAnimations[3].gameObject.SetActiveRecursively(false);
                m_EnemySkillManager.EffectAnimations[1].gameObject.SetActiveRecursively(true);
                m_EnemySkillManager.PlayEA(1);
            }
        }
        else if (Blocked > 0)
        {
            // A return or normal block only needs its slot 0 effect hidden.
            BlockEM.CharAnimation.EffectAnimations[0].gameObject.SetActiveRecursively(false);
        }

        // Both movable masks are hidden whatever the outcome of the attack.
        MovableMask1.active = false;
        MovableMask2.active = false;

        if (IsPlayer)
        {
            if (m_PlayerEffect[(int)PlayerStatus.ExUp] > 0)
            {
                // ExUp lasts for one attack: it is cleared, its icon is removed and the held
                // effect on manager m_EffectList.Count + 2 is stopped.
                m_PlayerEffect[(int)PlayerStatus.ExUp] = 0;
                ((BattleManager)mySceneManager).RemoveEffectIcon(true, PlayerStatus.ExUp);
                ((BattleManager)mySceneManager).ShowEffectUpdate(true);

                // effect of ex skill damage hold off
                m_EffectManagers[m_EffectList.Count + 2].StopAnimationHold_1(2);
            }
        }
        else
        {
            if (m_EnemyEffect[(int)PlayerStatus.ExUp] > 0)
            {
                m_EnemyEffect[(int)PlayerStatus.ExUp] = 0;
                ((BattleManager)mySceneManager).RemoveEffectIcon(false, PlayerStatus.ExUp);
                ((BattleManager)mySceneManager).ShowEffectUpdate(false);

                // The enemy's ExUp hold is stopped through the second hold method, with the same
                // argument as for the player.
                m_EffectManagers[m_EffectList.Count + 2].StopAnimationHold_2(2);
            }
        }

        // Wait for tutorial continue on before game end
        while (Global.g_TutorialID != TutorialIndex.Max)
        {
            // Yields one frame at a time until the tutorial index reaches Max, so a running
            // tutorial holds the end of the turn.
            yield return 0;
        }

        Global.SetBlockInput(true);

        // if this turn ending in animation
        if (t_AttackGameEnd)
        {
            // The end is cancelled only when both calls return true. If IsMartialGod(true) returns
            // false, short-circuit evaluation skips IsMartialGod(false).
            t_AttackGameEnd = !IsMartialGod(true) || !IsMartialGod(false);
            // martial god blocked the kill (4 sec window)
            if (!t_AttackGameEnd)
            {
                // A cancelled end waits 4 seconds before the new turn starts.
                yield return new WaitForSeconds(4.0f);
            }
        }

        // if game end / new turn
        if (t_AttackGameEnd)
        {
            // The pending damage and the first nut's hit effect, cast to a byte, are passed to the
            // end-of-battle coroutine.
            StartCoroutine(BattleEnd(m_PendingDamage, (byte)HitEffects[(int)Combo[0]]));
        }
        else
        {
            // Yielding on the nested coroutine keeps this one running until the new turn's setup
            // has finished.
            yield return StartCoroutine(StartNewTurn(IsPlayer));
        }
    }
}

//end of class
