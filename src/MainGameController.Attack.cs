/*
 * Resolves the hits of a card battle. Attack plays a hit animation at a field position, scales the
 * attacker's per-pattern damage by combo level and status effects, and runs it through the
 * defender's armor in CalculateArmor. The result is queued in m_PendingDamage and
 * m_PendingReturnDamage rather than applied. HandleAttackEffect applies a hit's side effect, such
 * as status turns, an Ex drain or gain, life steal, or washing a card out of a hand. Player and
 * enemy state live in parallel fields, hand arrays use index 0 for the player and 1 for the enemy,
 * and 99 marks an empty hand slot. PassAction, BattleEnd and AIPutCardAnimation drive the card and
 * panel animations around turns and the end of a battle, partly as coroutines timed with fixed
 * waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MainGameController : GamePanelManagerBase {
    // called after both characters have chosen cards to use and pressed Fight
    public bool Attack(bool IsPlayer,
                       SangokuNuts pattern,
                       HitEffect[] HitEffects,
                       FieldPlace EffectPosition,
                       List<byte> AttackCards,
                       EffectManager TargetEM,
                       int Level,
                       uint InBlocked,
                       out uint Blocked) {
        bool willDamageBerserkBuff = false;

        // Armor result code from CalculateArmor; it stays 0 when no attack is made.
        uint shieldBlocked = 0;

        // Patterns at or below AIPass count as no attack: nothing animates, no damage is queued,
        // and Blocked below ends up equal to InBlocked.
        if ((int)pattern > (int)SangokuNuts.AIPass) { // a no-attack does nothing

            // -- Generate some animation effects, both on field and on character portrait --
            switch (EffectPosition) {
            case FieldPlace.Column0:
            case FieldPlace.Column1:
            case FieldPlace.Column2:
            case FieldPlace.Column3:
                // Level picks the animation variant, clamped to the number of variants, so Level 3
                // with two animations plays index 1; column hits move the vertical effect 86 units
                // right for each enum step past Column0 and keep its z.
                int AnimationIndex90_1 = Mathf.Min(TargetEM.CardAnimation90_1.EffectAnimations.Length, Level) - 1;
                TargetEM.CardAnimation90_1.transform.position = new Vector3(480 + ((int)EffectPosition - (int)FieldPlace.Column0) * 86,
                                                                                  -320,
                                                                                  TargetEM.CardAnimation90_1.transform.position.z);
                TargetEM.PlayAnimation90_1(AnimationIndex90_1);
                break;
            // Column4 uses its own animation object but the same placement rule as the other
            // columns.
            case FieldPlace.Column4:
                int AnimationIndex90_2 = Mathf.Min(TargetEM.CardAnimation90_2.EffectAnimations.Length, Level) - 1;
                TargetEM.CardAnimation90_2.transform.position = new Vector3(480 + ((int)EffectPosition - (int)FieldPlace.Column0) * 86,
                                                                                  -320,
                                                                                  TargetEM.CardAnimation90_2.transform.position.z);
                TargetEM.PlayAnimation90_2(AnimationIndex90_2);
                break;
            case FieldPlace.Row0:
            case FieldPlace.Row1:
            case FieldPlace.Row2:
            case FieldPlace.Row3:
                int AnimationIndex0_1 = Mathf.Min(TargetEM.CardAnimation0_1.EffectAnimations.Length, Level) - 1;
                // Row hits sit at x 480 and rise 92 units for each step the row's raw enum value
                // is below 4, so that numeric value alone sets the height.
                TargetEM.CardAnimation0_1.transform.position = new Vector3(480,
                                                                                 -320 + (4 - (int)EffectPosition) * 92,
                                                                                 TargetEM.CardAnimation0_1.transform.position.z);
                TargetEM.PlayAnimation0_1(AnimationIndex0_1);
                break;
            case FieldPlace.Row4:
                int AnimationIndex0_2 = Mathf.Min(TargetEM.CardAnimation0_2.EffectAnimations.Length, Level) - 1;
                TargetEM.CardAnimation0_2.transform.position = new Vector3(480,
                                                                                 -320 + (4 - (int)EffectPosition) * 92,
                                                                                 TargetEM.CardAnimation0_2.transform.position.z);
                TargetEM.PlayAnimation0_2(AnimationIndex0_2);
                break;
            // The two corner places play their angled animations at the fixed point (480, -320).
            case FieldPlace.RightBottom:
                int AnimationIndex135 = Mathf.Min(TargetEM.CardAnimation135.EffectAnimations.Length, Level) - 1;
                TargetEM.CardAnimation135.transform.position = new Vector3(480,
                                                                                 -320,
                                                                                 TargetEM.CardAnimation135.transform.position.z);
                TargetEM.PlayAnimation135(AnimationIndex135);
                break;
            case FieldPlace.RightTop:
                int AnimationIndex45 = Mathf.Min(TargetEM.CardAnimation45.EffectAnimations.Length, Level) - 1;
                TargetEM.CardAnimation45.transform.position = new Vector3(480,
                                                                                -320,
                                                                                TargetEM.CardAnimation45.transform.position.z);
                TargetEM.PlayAnimation45(AnimationIndex45);
                break;
            }

            if (IsPlayer) {
                // Base damage comes from the attacker's table indexed by pattern and is scaled in
                // a fixed order: combo, PwUp, ExUp, Arrow, then two doublings; a Level of 1 or
                // outside 2 to 5 leaves it unscaled.
                uint BaseDamage = m_PlayerCharacter.Damage[(byte)pattern];
                switch (Level) {
                case 1:
                    break;
                case 2:
                    BaseDamage = (System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * COMBO2_RATIO)));
                    break;
                case 3:
                    BaseDamage = (System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * COMBO3_RATIO)));
                    break;
                case 4:
                    BaseDamage = (System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * COMBO4_RATIO)));
                    break;
                case 5:
                    BaseDamage = (System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * COMBO5_RATIO)));
                    break;
                }

                if (m_PlayerEffect[(int)PlayerStatus.PwUp] > 0) {
                    // PwUp adds PW_UP_PER_CARD for each card counted in the shared t_SpadeCount
                    // field, which is read here and so has to be current when Attack runs.
                    BaseDamage = (System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * (1 + PW_UP_PER_CARD * t_SpadeCount))));
                }

                // Increase by 30%
                if (m_PlayerEffect[(int)PlayerStatus.ExUp] > 0) {
                    BaseDamage = (System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * 1.3f)));
                }

                if (m_PlayerEffect[(int)PlayerStatus.Arrow] > 0) {
                    // An Arrow status on the attacker, which HandleAttackEffect places on the side
                    // that was hit, scales its own damage to ARROW_EFFECT percent.
                    BaseDamage = (System.Convert.ToUInt32(Mathf.RoundToInt((BaseDamage * ARROW_EFFECT) * 0.01f)));
                }

                // Combined doubles only combos (Level above 1), and Profit doubles again, so 100
                // with ExUp and both skills becomes 130, then 260, then 520.
                if (m_PlayerEffect[(int)Skill.Combined] > 0 && Level > 1) {
                    BaseDamage *= 2;
                }

                if (m_PlayerEffect[(int)Skill.Profit] > 0) {
                    BaseDamage *= 2;
                }

                // if opponent has a dog active effect
                if (m_EnemyEffect[(int)Skill.Chained] > 0) {
                    // Under the defender's Chained, the attacker's hit effect for this pattern
                    // decides the outcome: no effect cancels the hit as code 3, Fire doubles it as
                    // code 4, and any other effect leaves it unchanged.
                    if (m_PlayerCharacter.HitEffects[(byte)pattern] == HitEffect.None) {
                        InBlocked = 3;
                        BaseDamage = 0;
                    } else if (m_PlayerCharacter.HitEffects[(byte)pattern] == HitEffect.Fire) {
                        InBlocked = 4;
                        BaseDamage *= 2;
                    }
                }

                // straight flush spade protection
                if (m_EnemyEffect[(int)Skill.Iron] > 0 && (int)pattern < (int)SangokuNuts.Straight) {
                    // Iron on the defender zeroes every pattern ranked below Straight; because it
                    // runs after Chained, it also cancels a Fire hit that Chained has just
                    // doubled.
                    InBlocked = 3;
                    BaseDamage = 0;
                }

                // The effect given to the armor comes from the HitEffects argument, not from the
                // character table that Chained reads; Charge on the attacker makes the armor step
                // pass the damage through untouched.
                FinalDamage finalDamage = CalculateArmor(BaseDamage,
                                                                HitEffects[(byte)pattern],
                                                                m_EnemyArmor,
                                                                m_EnemyArmorDefault,
                                                                m_PlayerEffect[(int)Skill.Charge] > 0);

                shieldBlocked = finalDamage.ShieldBlock;

                if (finalDamage.ReceiveDamage > 0) {
                    // Damage is accumulated, not applied, so several hits in one fight add up in
                    // m_PendingDamage.
                    m_PendingDamage += finalDamage.ReceiveDamage;
                }

                // Calculating return damage
                if (!(willDamageBerserkBuff)) {
                    if (finalDamage.ReturnDamage > 0) {
                        // Reflected damage is queued in its own total, kept apart from the damage
                        // the defender takes.
                        m_PendingReturnDamage += finalDamage.ReturnDamage;
                    }
                }
            } else {
                // Mirror of the player branch with the roles swapped: the enemy's table and
                // effects scale the damage, and the player's Chained, Iron and armor defend
                // against it.
                uint BaseDamage = m_EnemyCharacter.Damage[(byte)pattern];
                switch (Level) {
                case 1:
                    break;
                case 2:
                    BaseDamage = System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * COMBO2_RATIO));
                    break;
                case 3:
                    BaseDamage = System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * COMBO3_RATIO));
                    break;
                case 4:
                    BaseDamage = System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * COMBO4_RATIO));
                    break;
                case 5:
                    BaseDamage = System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * COMBO5_RATIO));
                    break;
                }

                if (m_EnemyEffect[(int)PlayerStatus.PwUp] > 0) {
                    BaseDamage = System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * (1 + PW_UP_PER_CARD * t_SpadeCount)));
                }

                if (m_EnemyEffect[(int)PlayerStatus.ExUp] > 0) {
                    BaseDamage = System.Convert.ToUInt32(Mathf.RoundToInt(BaseDamage * 1.3f));
                }

                if (m_EnemyEffect[(int)PlayerStatus.Arrow] > 0) {
                    BaseDamage = System.Convert.ToUInt32(Mathf.RoundToInt((BaseDamage * ARROW_EFFECT) * 0.01f));
                }

                if (m_EnemyEffect[(int)Skill.Combined] > 0 && Level > 1) {
                    BaseDamage *= 2;
                }

                if (m_EnemyEffect[(int)Skill.Profit] > 0) {
                    BaseDamage *= 2;
                }

                // if opponent has a dog active effect
                if (m_PlayerEffect[(int)Skill.Chained] > 0) {
                    if (m_EnemyCharacter.HitEffects[(byte)pattern] == HitEffect.None) {
                        InBlocked = 3;
                        BaseDamage = 0;
                    } else if (m_EnemyCharacter.HitEffects[(byte)pattern] == HitEffect.Fire) {
                        InBlocked = 4;
                        BaseDamage *= 2;
                    }
                }

                // straight flush spade protection
                if (m_PlayerEffect[(int)Skill.Iron] > 0 && (int)pattern < (int)SangokuNuts.Straight) {
                    InBlocked = 3;
                    BaseDamage = 0;
                }

                FinalDamage finalDamage = CalculateArmor(BaseDamage,
                                                                HitEffects[(byte)pattern],
                                                                m_PlayerArmor,
                                                                m_PlayerArmorDefault,
                                                                m_EnemyEffect[(int)Skill.Charge] > 0);

                shieldBlocked = finalDamage.ShieldBlock;

                if (finalDamage.ReceiveDamage > 0) {
                    m_PendingDamage += finalDamage.ReceiveDamage;
                }

                // Calculating return damage
                if (!(willDamageBerserkBuff)) {
                    if (finalDamage.ReturnDamage > 0) {
                        m_PendingReturnDamage += finalDamage.ReturnDamage;
                    }
                }
            }
        }

        // variable that tracks the state of the damage animation
        /// after calculating a hit on the armor
        /// so damage code asynchronous with card animations
        /// 0 - unblocked
        /// 1 - destroyed
        /// 2 - armor still held
        /// 3 - blocked by no hit
        if (shieldBlocked == 1 || InBlocked == 1) {
            // Destroyed armor (1) wins over every other code; otherwise the higher code is kept,
            // so InBlocked 3 with armor held at 2 reports 3, and Chained Fire's 4 beats both.
            Blocked = 1;
        } else {
            Blocked = System.Math.Max(InBlocked, shieldBlocked);
        }

        return willDamageBerserkBuff;
    }

    IEnumerator BattleEnd(uint Damage, byte AttackEffect) {
        // SoundBattle fades toward 0 over two seconds on both outcomes.
        FadeAudio.Do(SoundBattle, EZAnimation.ANIM_MODE.To, 0f, EZAnimation.linear, 2.0f, 0f, null, null);

        // player defeat
        // unless blood of martial god is on
        if (this.m_PlayerCharacter.Hp == 0 && !(IsMartialGod(true))) {
            // Reached when the player has 0 HP and IsMartialGod(true) is false; a 0-HP player for
            // whom it is true takes the win branch, which saves HP as 1.
            Global.SetBlockInput(false);
            ((BattleManager)mySceneManager).CharacterDie(true);
            yield return new WaitForSeconds(2.0f);

            mySceneManager.PanelTransit(PanelTransitions.PM_ShowLoseResult);

        } else {
            if (Damage > 0) {
                // Records the finishing hit: overkill means it exceeded the enemy's whole MaxHp,
                // e.g. 120 against 100. A zero Damage clears only g_KillBlowDamage and leaves the
                // other two fields as they were.
                Global.g_KillBlowDamage = Damage;
                Global.g_KillBlowOverkill = (Damage > this.m_EnemyCharacter.MaxHp);
                Global.g_KillBlowEffect = AttackEffect;
            } else {
                Global.g_KillBlowDamage = 0;
            }

            ((BattleManager)mySceneManager).CharacterDie(false);
            yield return new WaitForSeconds(2.0f);

            mySceneManager.PanelTransit(PanelTransitions.PM_ShowWinResult);

            if (m_PlayerCharacter.Hp == 0) {
                // A player who won at 0 HP through IsMartialGod keeps 1 HP, so the saved data
                // never holds 0 after a win.
                Global.g_PlayerData.m_HP = 1;
            } else {
                Global.g_PlayerData.m_HP = m_PlayerCharacter.Hp;
            }

            // Ex is carried into the saved player data along with HP.
            Global.g_PlayerData.m_Ex = m_PlayerEx;
        }
    }


    /// <summary>
    /// Runs a pattern's damage through the defender's four armor slots in order, each slot acting
    /// on whatever damage the earlier slots left. It returns the damage taken, the damage reflected
    /// and a ShieldBlock code. It also lowers slot Values in TargetArmor and updates the shared
    /// t_ArmorStartPercentage and t_ArmorEndPercentage fields.
    /// </summary>
    private FinalDamage CalculateArmor(uint PatternDamage,
                                       HitEffect PatternEffect,
                                       SettingArmor TargetArmor,
                                       SettingArmor TargetArmorDefault,
                                       bool Charged) {
        FinalDamage Result = new FinalDamage();

        Result.ReceiveDamage = PatternDamage;
        Result.ReturnDamage = 0;
        Result.ShieldBlock = 0;

        // each character only has four armor effects at most
        // Three effects: absorb, destroy and reflect
        // other effects: weakdamage and weakact (i.e. weak against poison)
        if (PatternDamage > 0 && (byte)PatternEffect < 8 && !Charged) {
            // Armor is skipped for zero damage, for effect bytes of 8 or more, and when the
            // attacker is Charged; in those cases the result is the input damage with nothing
            // returned and ShieldBlock 0.
            for (int i = 0; i < 4; i++) {
                // A slot matches when its Type's offset from its group's first value
                // (EFAbsorb_ATK, EFCut_ATK, EFNeg_ATK or EFReflect_ATK) equals the hit effect's
                // byte value.
                if ((byte)TargetArmor.EffectList[i].Type - (byte)ShieldEffect.EFAbsorb_ATK == (byte)PatternEffect) // absorb armor
                {
                    // Armor above the damage soaks all of it and holds (code 2), e.g. 80 against
                    // 50 leaves 30. Otherwise the armor breaks (code 1), e.g. 30 against 50 lets
                    // 20 through, and equal values such as 50 against 50 also break it with 0
                    // damage left.
                    if (TargetArmor.EffectList[i].Value > Result.ReceiveDamage) {
                        // Start keeps the highest percentage seen before a hit, and End keeps the
                        // remaining percentage of the last slot hit; both are the current Value
                        // over the default slot's Value, e.g. 40 of 80 gives 50.
                        t_ArmorStartPercentage = Math.Max(t_ArmorStartPercentage,
                                                          System.Convert.ToUInt32(Mathf.RoundToInt(100 * (TargetArmor.EffectList[i].Value /
                                       (float)TargetArmorDefault.EffectList[i].Value))));
                        Result.ShieldBlock = 2;
                        TargetArmor.EffectList[i].Value -= Result.ReceiveDamage;
                        Result.ReceiveDamage = 0;
                        t_ArmorEndPercentage = System.Convert.ToUInt32(Mathf.RoundToInt(100 * (TargetArmor.EffectList[i].Value /
                                   (float)TargetArmorDefault.EffectList[i].Value)));
                    } else if (TargetArmor.EffectList[i].Value > 0) {
                        t_ArmorStartPercentage = Math.Max(t_ArmorStartPercentage,
                                                          System.Convert.ToUInt32(Mathf.RoundToInt(100 * (TargetArmor.EffectList[i].Value /
                                       (float)TargetArmorDefault.EffectList[i].Value))));
                        Result.ShieldBlock = 1;
                        Result.ReceiveDamage -= TargetArmor.EffectList[i].Value;
                        TargetArmor.EffectList[i].Value = 0;
                        t_ArmorEndPercentage = System.Convert.ToUInt32(Mathf.RoundToInt(100 * (TargetArmor.EffectList[i].Value /
                                (float)TargetArmorDefault.EffectList[i].Value)));
                    }
                } else if ((byte)((byte)TargetArmor.EffectList[i].Type - (byte)ShieldEffect.EFCut_ATK) == (byte)PatternEffect) // weaken armor
                {
                    // Weaken cuts damage by Value percent, e.g. 25 turns 80 into 60; it reports
                    // code 1 and resets the start percentage to 0.
                    Result.ShieldBlock = 1;
                    t_ArmorStartPercentage = 0;

                    Result.ReceiveDamage = System.Convert.ToUInt32(Mathf.RoundToInt((Result.ReceiveDamage *
                                  (100 - TargetArmor.EffectList[i].Value)) /
                                   100f));
                } else if ((byte)((byte)TargetArmor.EffectList[i].Type - (byte)ShieldEffect.EFNeg_ATK) == (byte)PatternEffect) // strengthen armor
                {
                    // Strengthen raises damage by Value percent, e.g. 50 turns 80 into 120, and
                    // leaves ShieldBlock unchanged.
                    Result.ReceiveDamage = System.Convert.ToUInt32(Mathf.RoundToInt((Result.ReceiveDamage *
                                  (100 + TargetArmor.EffectList[i].Value)) /
                                   100f));
                } else if ((byte)((byte)TargetArmor.EffectList[i].Type - (byte)ShieldEffect.EFReflect_ATK) == (byte)PatternEffect) // reflect armor
                {
                    if (TargetArmor.EffectList[i].Value > 0) {
                        // Any reflect slot with Value left reports code 1, even when the slot
                        // survives the hit.
                        Result.ShieldBlock = 1;
                    }

                    // Half the remaining damage is reflected, rounded half to even by
                    // Mathf.RoundToInt, so 5 gives 2.
                    uint ReflectValue = System.Convert.ToUInt32(Mathf.RoundToInt(Result.ReceiveDamage / 2f));

                    // With enough armor, the half moves from taken to returned damage: damage 40
                    // against armor 50 takes 20, returns 20 and leaves armor 30. With armor 10, it
                    // takes 30, returns 10 and empties the slot.
                    if (TargetArmor.EffectList[i].Value > ReflectValue) {
                        t_ArmorStartPercentage = Math.Max(t_ArmorStartPercentage,
                                                          System.Convert.ToUInt32(Mathf.RoundToInt(100 * (TargetArmor.EffectList[i].Value /
                                       (float)TargetArmorDefault.EffectList[i].Value))));

                        TargetArmor.EffectList[i].Value -= ReflectValue;
                        Result.ReceiveDamage -= ReflectValue;
                        Result.ReturnDamage += ReflectValue;

                        t_ArmorEndPercentage = System.Convert.ToUInt32(Mathf.RoundToInt(100 * (TargetArmor.EffectList[i].Value /
                                   (float)TargetArmorDefault.EffectList[i].Value)));
                    } else {
                        t_ArmorStartPercentage = Math.Max(t_ArmorStartPercentage,
                                                          System.Convert.ToUInt32(Mathf.RoundToInt(100 * (TargetArmor.EffectList[i].Value /
                                       (float)TargetArmorDefault.EffectList[i].Value))));
                        Result.ReceiveDamage -= TargetArmor.EffectList[i].Value;
                        Result.ReturnDamage += TargetArmor.EffectList[i].Value;
                        TargetArmor.EffectList[i].Value = 0;
                        t_ArmorEndPercentage = System.Convert.ToUInt32(Mathf.RoundToInt(100 * (TargetArmor.EffectList[i].Value /
                                (float)TargetArmorDefault.EffectList[i].Value)));
                    }
                }
            }
        }

        return Result;
    }

    // pierce and fire need to bypass armor, so this looks at the effect *after* calculating armor damage
    public uint HandleAttackEffect(bool IsPlayer, HitEffect PatternEffect, uint ReceivedDamage, int hits) {
        // Applies the hit's side effect, mostly to the side opposite IsPlayer; LifeSteal returns
        // the HP it healed, and every other effect returns 0.
        uint LifeSteal = 0;
        switch (PatternEffect) {
        case HitEffect.Chaos:
            if (IsPlayer) {
                // Chaos keeps whichever duration is longer, so a new hit never shortens it, while
                // Poison, Thunder and Arrow below simply reset to their fixed turn counts.
                m_EnemyEffect[(int)PlayerStatus.Chaos] = Math.Max(m_EnemyEffect[(int)PlayerStatus.Chaos], CHAOS_TURN);
            } else// oppo
              {
                m_PlayerEffect[(int)PlayerStatus.Chaos] = Math.Max(m_PlayerEffect[(int)PlayerStatus.Chaos], CHAOS_TURN);
            }

            ((BattleManager)mySceneManager).AddEffectIcon(!IsPlayer, PlayerStatus.Chaos);
            break;
        case HitEffect.Poison:
            if (IsPlayer) {
                m_EnemyEffect[(int)PlayerStatus.Poison] = POISON_TURN;
            } else {
                m_PlayerEffect[(int)PlayerStatus.Poison] = POISON_TURN;
            }

            ((BattleManager)mySceneManager).AddEffectIcon(!IsPlayer, PlayerStatus.Poison);
            break;
        case HitEffect.Thunder:
            if (IsPlayer) {
                m_EnemyEffect[(int)PlayerStatus.Thunder] = THUNDER_TURN;
            } else {
                m_PlayerEffect[(int)PlayerStatus.Thunder] = THUNDER_TURN;
            }

            ((BattleManager)mySceneManager).AddEffectIcon(!IsPlayer, PlayerStatus.Thunder);
            break;
        case HitEffect.Arrow:
            if (IsPlayer) {
                m_EnemyEffect[(int)PlayerStatus.Arrow] = ARROW_TURN;
            } else {
                m_PlayerEffect[(int)PlayerStatus.Arrow] = ARROW_TURN;
            }

            ((BattleManager)mySceneManager).AddEffectIcon(!IsPlayer, PlayerStatus.Arrow);
            break;
        case HitEffect.Stone:
            // Each hit drains STONE_EFFECT Ex from the defender, floored at 0, and refreshes the
            // Ex display each time.
            for (int i = 0; i < hits; i++) {
                if (IsPlayer) {
                    if (m_EnemyEx > STONE_EFFECT) {
                        m_EnemyEx -= STONE_EFFECT;
                    } else {
                        m_EnemyEx = 0;
                    }

                    ((BattleManager)mySceneManager).DecreaseEx(false, m_EnemyEx);
                } else {
                    if (m_PlayerEx > STONE_EFFECT) {
                        m_PlayerEx -= STONE_EFFECT;
                    } else {
                        m_PlayerEx = 0;
                    }

                    ((BattleManager)mySceneManager).DecreaseEx(true, m_PlayerEx);
                }
            }
            break;
        case HitEffect.Water:
            // Each hit washes one card from the defender's hand; index 1 is the enemy's hand when
            // the player attacks, and index 0 is the player's.
            for (int i = 0; i < hits; i++) {
                // Set which character is to receive the water effect
                int index = (IsPlayer) ? 1 : 0;

                // Random number, pick a place to start searching
                int slot = m_Random.Next(0, 4);

                // Check for an empty slot or a deleted card
                // Add following card to wholeDeck
                // Remove Card
                for (int tries = 0; m_HandCard[index][slot] == 99 || m_HandCardPool[index][slot] == null;
                     tries++) {
                    // Scans from the random slot, wrapping from 3 to 0, until it finds a slot
                    // holding a card; if none is found, the break comes after all four slots were
                    // checked, with slot back at its empty start.
                    slot++;
                    if (slot >= 4) {
                        slot = 0;
                    }

                    if (tries >= 4 - 1) {
                        break;
                    }
                }

                // The re-check covers the case where the scan ended on an empty slot because the
                // hand had no cards, in which case this hit does nothing.
                if (m_HandCard[index][slot] != 99 && m_HandCardPool[index][slot] != null) {
                    // The panel is dismissed two seconds later, but the slot is marked 99 at once,
                    // so a later hit in this loop skips it even though its panel is still present.
                    StartCoroutine(DelayWashCard(index, slot));

                    if (m_HandCard[index][slot] != 53) {
                        m_WholeDeck.Add(m_HandCard[index][slot]);
                    }

                    m_HandCard[index][slot] = 99;
                }
            }
            break;
        case HitEffect.Fire:
            if (IsPlayer) {
                // Fire gives the attacker Ex by hit count, capped at 100; any count other than 1
                // or 2, including 0, uses the three-hit gain.
                switch (hits) {
                case 1:
                    m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain1Hit);
                    break;
                case 2:
                    m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain2Hit);
                    break;
                default:
                    m_PlayerEx = Math.Min(100, m_PlayerEx + EXGain3Hit);
                    break;
                }
            } else {
                switch (hits) {
                case 1:
                    m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain1Hit);
                    break;
                case 2:
                    m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain2Hit);
                    break;
                default:
                    m_EnemyEx = Math.Min(100, m_EnemyEx + EXGain3Hit);
                    break;
                }
            }
            break;
        case HitEffect.LifeSteal:
            // Heals the attacker by half the damage dealt, rounded half to even (5 heals 2), never
            // above MaxHp.
            LifeSteal = System.Convert.ToUInt32(Mathf.RoundToInt(ReceivedDamage * 0.5f));

            if (IsPlayer) {
                m_PlayerCharacter.Hp = Math.Min(m_PlayerCharacter.MaxHp, m_PlayerCharacter.Hp + LifeSteal);
            } else {
                m_EnemyCharacter.Hp = Math.Min(m_EnemyCharacter.MaxHp, m_EnemyCharacter.Hp + LifeSteal);
            }
            break;
        case HitEffect.Pierce:
            break;
        }

        return LifeSteal;
    }

    /// <summary>
    /// Waits two seconds, then dismisses the card panel at hand i, slot j, and recycles it into
    /// m_SangokuCardPool; the slot's card value was already set to 99 by HandleAttackEffect.
    /// </summary>
    IEnumerator DelayWashCard(int i, int j) {
        yield return new WaitForSeconds(2f);

        // create an animation that returns the card to the deck
        // then delete it from the battle
        m_HandCardPool[i][j].GetComponent<UIPanel>().StartTransition("Dismiss Forward");
        m_SangokuCardPool.Add(m_HandCardPool[i][j]);
        m_HandCardPool[i][j] = null;
    }

    // function that handles what to do when a player passes
    public void PassAction(bool IsPlayer) {
        // A pass is ignored while m_CardActionCount is nonzero; otherwise input is blocked and the
        // pass animation starts.
        if (m_CardActionCount == 0) {
            Global.SetBlockInput(true);
            StartCoroutine(PassActionAnimation(IsPlayer));
        }
    }

    /// <summary>
    /// Marks the side as passed and, after 1.4 seconds, dismisses each card still in that hand. It
    /// returns card values other than 53 to m_WholeDeck, marks the slots 99, and finally waits for
    /// StartNewTurn to finish.
    /// </summary>
    IEnumerator PassActionAnimation(bool IsPlayer) {
        if (IsPlayer) {
            m_PlayerPassed = true;
        } else {
            m_EnemyPassed = true;
        }

        yield return new WaitForSeconds(1.4f);

        // create an animation that returns the card to the deck
        // then delete it from the battle
        int index = IsPlayer ? 0 : 1;

        // Empty slots add no delay, so a hand with two cards takes 0.2 seconds of staggering
        // before the 0.3-second pause.
        for (int i = 0; i < 4; i++) {
            if (m_HandCard[index][i] != 99 && m_HandCardPool[index][i] != null) {
                m_HandCardPool[index][i].GetComponent<UIPanel>().StartTransition("Dismiss Forward");
                m_SangokuCardPool.Add(m_HandCardPool[index][i]);
                m_HandCardPool[index][i] = null;

                // return cards to deck
                if (m_HandCard[index][i] != 53) {
                    m_WholeDeck.Add(m_HandCard[index][i]);
                }

                m_HandCard[index][i] = 99;

                yield return new WaitForSeconds(0.1f);
            }
        }

        yield return new WaitForSeconds(0.3f);

        yield return StartCoroutine(StartNewTurn(IsPlayer));
    }

    /// <summary>
    /// Moves the enemy's hand card at HandIndex to field cell (PublicX, PublicY), both on screen
    /// and in the data: the panel goes to m_PublicCardPool, the card value to m_PlayCardPanel, and
    /// the hand slot becomes null and 99.
    /// </summary>
    private void AIPutCardAnimation(int PublicX, int PublicY, int HandIndex) {
        UIPanel uiPanel = m_HandCardPool[1][HandIndex].GetComponent<UIPanel>();
        EZTransition uiTrans = uiPanel.GetTransition("Bring In Back");
        // m_DropPositions is a row-major grid five cells wide, so X 2, Y 1 reads entry 7; the
        // target is written into the transition before it starts, and the card's own z is kept.
        uiTrans.animParams[0].vec = new Vector3(m_DropPositions[5 * PublicY + PublicX].x,
                                              m_DropPositions[5 * PublicY + PublicX].y,
                                              m_HandCardPool[1][HandIndex].transform.position.z);
        uiPanel.StartTransition("Bring In Back");
        m_PublicCardPool[PublicY][PublicX] = m_HandCardPool[1][HandIndex];
        m_HandCardPool[1][HandIndex] = null;
        m_PlayCardPanel[PublicY][PublicX] = m_HandCard[1][HandIndex];
        m_HandCard[1][HandIndex] = 99;
    }
}
