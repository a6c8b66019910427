/*
 * Drives one fighter's battle info panel: portrait, name plate, HP bar and number, EX gauge, skill
 * button, status icons and shield bar. Awake records the bars' full sizes and the original
 * positions, Start fetches the main game controller used by the button handlers, and
 * SetUpCharacter then SetUpData prepare the panel for a new battle. HP changes arrive through
 * UpdateHp, which only accumulates the net amount; DisplayDamage shows that amount as a popup and
 * starts the per-frame easing in Update, and DisplayHpUpdate snaps the bar to the final value. The
 * EX value is stored by UpdateEx or DecreaseEx and drawn only by ExBarUpdate, which starts the
 * full-gauge animation once it reaches 100.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PlayerInfoPanelScript : GamePanelManagerBase
{
    public GameObject NameBgLong;
    public GameObject NameBg;
    public SimpleSprite NameTextLong;
    public SimpleSprite NameText;
    public SimpleSprite ExBar;
    public UIButton ExButton;
    public GameObject EXBarBlank;
    public Animation ExBarStart;
    public Animation ExBarLoop;
    public Animation ExBarOut;

    public SimpleSprite SkillTexture;
    public UIButton SkillButton;

    public SpriteText Hp_No;
    public SimpleSprite HpBar;

    public bool IsPlayer;

    public GameObject CharacterObject;
    public SimpleSprite CharacterMain;
    public SimpleSprite CharacterTop;
    public SimpleSprite CharacterLeft;

    public Transform[] StatusIcons;    

    public Animation BeHitAnimations;
    public SpriteText BeHitDamage;
    public UIPanel BeHitDamagePanel;

    public SpriteText HealDamage;
    public UIPanel HealPanel;    

    public Animation CharacterDieAnimation;
    public UIPanel CharacterDiePanel;

    public AudioSource SoundBarFull;
    public AudioSource SoundDie;

    public Animation SkillButtonAnimation;
    public Animation SkillButtonAnimationLoop;

    public GameObject ShieldHpBg;
    public SimpleSprite ShieldHpBar;
    

    private MainGameController m_MainGameController;

    /// <summary>
    /// Full sizes captured in Awake; every redraw scales a width from these, so they must be read
    /// before any Setup call changes the sprites.
    /// </summary>
    private Vector2 m_ExBarDimension;
    private Vector2 m_HpBarDimension;

    private Vector3 m_CharacterObjectPosition;

    /// <summary>
    /// Original icon positions, reused as slots that active effects fill in list order.
    /// </summary>
    private Vector3[] m_StatusIconPositions;

    private uint m_MaxHp;
    private uint m_CurrentHp;
    /// <summary>
    /// The HP value currently shown, which eases toward m_CurrentHp while HpAnimation is set.
    /// </summary>
    private uint m_PreviousHp;
    /// <summary>
    /// Net pending HP change since the last DisplayDamage, stored as a magnitude with m_IsHeal
    /// giving its direction.
    /// </summary>
    private uint m_IncomingDamage;
    private bool m_IsHeal;

    private uint m_Ex;
    private bool m_SkillUsed;

    private List<PlayerStatus> m_ActiveEffect;

    private bool m_SkillActive;
    private bool m_SkillIsPassive;

    private Vector2 m_ShieldHpbarDimension;
    /// <summary>
    /// Time.time at which the shield animation ends; 0 keeps the shield bar hidden.
    /// </summary>
    private float m_ShieldAnimationTime;
    private uint m_StartPercentage;
    private uint m_EndPercentage;

    /// <summary>
    /// True from DisplayDamage until DisplayHpUpdate.
    /// </summary>
    private bool HpAnimation;
    private int CharacterIndex;

    void Awake()
    {
        m_ExBarDimension = new Vector2(ExBar.pixelDimensions.x, ExBar.pixelDimensions.y);
        m_HpBarDimension = new Vector2(HpBar.pixelDimensions.x, HpBar.pixelDimensions.y);
        m_ShieldHpbarDimension = new Vector2(ShieldHpBar.pixelDimensions.x, ShieldHpBar.pixelDimensions.y);

        m_CharacterObjectPosition = CharacterObject.transform.position;

        m_StatusIconPositions = new Vector3[StatusIcons.Length];

        for (int i = 0; i < StatusIcons.Length; ++i)
        {
            m_StatusIconPositions[i] = StatusIcons[i].position;
        }

        UIButton[] buttons = myPanel.gameObject.GetComponentsInChildren<UIButton>();

        foreach (UIButton button in buttons)
        {
            button.soundOnClick = Global.g_SoundClick4;
        }
    }

    void Start() 
    {
        m_MainGameController = Global.g_MainGameController;
	}
	
	void Update() 
    {
        if (HpAnimation)
        {
            // Closes 20% of the gap each frame. Example: previous 100, current 50 gives 90, then
            // 82. The gap is cut toward zero, so the displayed value never passes current, from
            // above after a hit or from below after a heal, and the bar settles exactly on it.
            m_PreviousHp = Convert.ToUInt32((int)(((float)m_PreviousHp - (float)m_CurrentHp) * 0.8f) + m_CurrentHp);

            Hp_No.Text = m_PreviousHp.ToString() + "/" + m_MaxHp.ToString();

            // The width and the pixel size both track the animated value.
            HpBar.Setup((m_HpBarDimension.x * m_PreviousHp) / m_MaxHp,
                                Mathf.RoundToInt(m_HpBarDimension.y), HpBar.lowerLeftPixel,
                                new Vector2((m_HpBarDimension.x * m_PreviousHp) / m_MaxHp,
                                            Mathf.RoundToInt(m_HpBarDimension.y)));
        }

        // Counts down from 2 seconds to 0. Mathf.Lerp clamps its t to 0..1, so the bar holds at
        // the start percentage for the first second and slides to the end in the last. Example:
        // start 80, end 40, 0.5 s left gives 60% of the full width.
        float AnimationTime = m_ShieldAnimationTime - Time.time;

        if (AnimationTime > 0.0f)
        {
            ShieldHpBar.Setup(m_ShieldHpbarDimension.x * (Mathf.Lerp(m_EndPercentage, m_StartPercentage, AnimationTime)) / 100.0f,
                Mathf.RoundToInt(m_ShieldHpbarDimension.y), ShieldHpBar.lowerLeftPixel,
                new Vector2(m_ShieldHpbarDimension.x * (Mathf.Lerp(m_EndPercentage, m_StartPercentage, AnimationTime)) / 100.0f,
                            Mathf.RoundToInt(m_ShieldHpbarDimension.y)));
        }
        else
        {
            // Once the time has passed, the shield is hidden every frame, which is how it stays
            // hidden until ShowShieldHp sets a new end time.
            ShieldHpBg.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Must be called before SetUpData, which looks up the texture and name through this index.
    /// </summary>
    public void SetUpCharacter(int Index)
    {
        CharacterIndex = Index;
    }

    public void SetUpData(uint MaxHp, uint StartHp, uint StartEx, uint SkillIndex)
    {
        SangokuCharacterTexture characterTexture = Global.g_SettingsCharTexture[Convert.ToInt32(Global.g_SettingsChar[CharacterIndex].TextureID)];

        CharacterMain.renderer.material.mainTexture = Global.LoadCommon("Textures/BigChar/" + characterTexture.MainIcon);

        // A LeftIcon or TopIcon of "NONE" means no overlay, and that sprite is hidden.
        if (String.Compare(characterTexture.LeftIcon, "NONE") != 0)
        {
            CharacterLeft.gameObject.active = true;
            CharacterLeft.renderer.material.mainTexture = Global.LoadCommon("Textures/BigChar/" + characterTexture.LeftIcon);
        }
        else
        {
            CharacterLeft.gameObject.active = false;            
        }   

        if (String.Compare(characterTexture.TopIcon, "NONE") != 0)
        {
            CharacterTop.gameObject.active = true;
            CharacterTop.renderer.material.mainTexture = Global.LoadCommon("Textures/BigChar/" + characterTexture.TopIcon);
        }
        else
        {
            CharacterTop.gameObject.active = false;
        }

        // Offsets the portrait by the texture's center scaled by 0.8, toward the right for the
        // player and the left for the opponent. Example: CenterX 10, CenterY 5 moves the player 8
        // right and 4 up.
        if (IsPlayer)
        {
            CharacterObject.transform.position = m_CharacterObjectPosition + Vector3.up * characterTexture.CenterY * 0.8f + Vector3.right * characterTexture.CenterX * 0.8f; 
        }
        else
        {
            CharacterObject.transform.position = m_CharacterObjectPosition + Vector3.up * characterTexture.CenterY * 0.8f + Vector3.left * characterTexture.CenterX * 0.8f; 
        }

        //change name image
        if (Global.g_SettingsChar[CharacterIndex].NameLength <= 3)
        {
            NameBgLong.gameObject.active = false;
            NameBg.gameObject.active = true;

            NameTextLong.gameObject.active = false;
            NameText.gameObject.active = true;
            NameText.renderer.material.mainTexture = Global.LoadLanguage("Textures/SmallName/" + Global.g_SettingsChar[CharacterIndex].NameTexture + "s");
        }
        else
        {
            NameBg.gameObject.active = false;
            NameBgLong.gameObject.active = true;

            NameText.gameObject.active = false;
            NameTextLong.gameObject.active = true;
            NameTextLong.renderer.material.mainTexture = Global.LoadLanguage("Textures/SmallName/" + Global.g_SettingsChar[CharacterIndex].NameTexture + "s");            
        }

        // SkillIndex 0 means no skill, so the icon and button are hidden; an index equal to
        // Skill.Permanent marks a passive skill, which SkillButtonPressed refuses.
        if (SkillIndex > 0)
        {
            SkillTexture.gameObject.active = true;
            SkillButton.gameObject.active = true;
            ChangeTextureCommon(SkillTexture.gameObject, "Textures/SkillIcon/skill_icon" + SkillIndex.ToString());
            SkillTexture.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
            m_SkillIsPassive = (SkillIndex == (int)Skill.Permanent);
        }
        else
        {
            SkillTexture.gameObject.active = false;
            SkillButton.gameObject.active = false;
            m_SkillIsPassive = false;
        }

        for (int i = 0; i < StatusIcons.Length; ++i)
        {
            StatusIcons[i].gameObject.active = false;            
        }
        
        m_MaxHp = MaxHp;
        m_CurrentHp = StartHp;
        m_PreviousHp = StartHp;
        m_IncomingDamage = 0;
        m_IsHeal = false;

        m_SkillUsed = false;
        m_SkillActive = true;

        // Created on first setup and cleared on later ones, so a reused panel starts each battle
        // without effects.
        if (m_ActiveEffect == null)
        {
            m_ActiveEffect = new List<PlayerStatus>();
        }

        m_ActiveEffect.Clear();

        m_ShieldAnimationTime = 0.0f;

        EXBarBlank.SetActiveRecursively(true);

        ExBarStart.gameObject.SetActiveRecursively(false);
        ExBarLoop.gameObject.SetActiveRecursively(false);
        ExBarOut.gameObject.SetActiveRecursively(false);

        CharacterDieAnimation.gameObject.SetActiveRecursively(false);

        ShieldHpBg.SetActiveRecursively(false);

        ExBar.gameObject.active = true;
        ExButton.gameObject.active = false;

        BeHitDamage.gameObject.active = false;
        HealDamage.gameObject.active = false;

        // UpdateEx only stores the value; the ExBarUpdate call right after draws it.
        UpdateEx(StartEx);

        ExBarUpdate();
        Hp_No.Text = m_CurrentHp.ToString() + "/" + m_MaxHp.ToString();
        // This first draw rounds the width up with CeilToInt, while Update and DisplayHpUpdate
        // pass the unrounded value.
        HpBar.Setup(Mathf.CeilToInt((m_HpBarDimension.x * m_CurrentHp) / m_MaxHp),
                            Mathf.RoundToInt(m_HpBarDimension.y), HpBar.lowerLeftPixel,
                            new Vector2(Mathf.CeilToInt((m_HpBarDimension.x * m_CurrentHp) / m_MaxHp),
                                        Mathf.RoundToInt(m_HpBarDimension.y)));

        // Moves the death panel with BringInBack, the opposite transition to the BringInForward
        // that CharacterDie uses.
        CharacterDiePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);

        SkillButtonAnimation.gameObject.SetActiveRecursively(false);

        SkillButtonAnimationLoop.gameObject.SetActiveRecursively(false);

        HpAnimation = false;
    }

    /// <summary>
    /// Loads the texture into the first material and hides the object when the load gives null;
    /// otherwise the child sprite gets Setup again with its own current values after the swap.
    /// </summary>
    private void ChangeTextureCommon(GameObject TargetObject, string TextureName)
    {
        TargetObject.active = true;

          TargetObject.renderer.materials[0].mainTexture = Global.LoadCommon(TextureName);

        if (TargetObject.renderer.materials[0].mainTexture == null)
        {
            TargetObject.active = false;
        }
        else
        {
             SimpleSprite TargetSprite = TargetObject.GetComponentInChildren<SimpleSprite>();
 
             if (TargetSprite != null)
             {
                TargetSprite.Setup(TargetSprite.width, TargetSprite.height, TargetSprite.lowerLeftPixel, TargetSprite.pixelDimensions);
             }
        }     
    }

    /// <summary>
    /// Sets the real HP at once but leaves the display alone until DisplayDamage or
    /// DisplayHpUpdate. Damage and heals net out: damage 30 then heal 50 gives a pending heal of
    /// 20, and a following damage of 5 leaves a heal of 15.
    /// </summary>
    public void UpdateHp(uint NewHp, uint Damage, bool IsHeal)
    {
        m_CurrentHp = NewHp;

        if (m_IsHeal == IsHeal)
        {
            m_IncomingDamage += Damage;
        }
        else
        {
            
            // When the opposite amount equals the pending one the total drops to 0 and the
            // direction stays as it was.
            if (m_IncomingDamage >= Damage)
            {
                m_IncomingDamage -= Damage;
            }
            else
            {
                m_IncomingDamage = Damage - m_IncomingDamage;
                m_IsHeal = IsHeal;   
            }
        }
    }

    public void DisplayDamage()
    {
        // Chooses the popup by comparing real HP with the shown HP; unchanged HP with no net heal
        // counts as a hit, so a zero-damage hit shows the hit popup with 0.
        if ((m_CurrentHp < m_PreviousHp) || ((m_CurrentHp == m_PreviousHp) && (m_IsHeal == false)))
        {
            BeHitDamage.gameObject.active = true;
            BeHitDamage.Text = m_IncomingDamage.ToString();
            BeHitDamagePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
        else
        {
            HealDamage.gameObject.active = true;
            HealDamage.Text = m_IncomingDamage.ToString();
            HealPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }

        // Clears the pending amount so the next UpdateHp calls start a new total, then lets Update
        // ease the bar.
        m_IncomingDamage = 0;
        m_IsHeal = false;
        HpAnimation = true;
    }

    /// <summary>
    /// Stops the easing and shows the final HP at once, whatever the easing had reached.
    /// </summary>
    public void DisplayHpUpdate()
    {
        HpAnimation = false;

        m_PreviousHp = m_CurrentHp;
        Hp_No.Text = m_CurrentHp.ToString() + "/" + m_MaxHp.ToString();

        HpBar.Setup((m_HpBarDimension.x * m_CurrentHp) / m_MaxHp, 
                            Mathf.RoundToInt(m_HpBarDimension.y), HpBar.lowerLeftPixel,
                            new Vector2((m_HpBarDimension.x * m_CurrentHp) / m_MaxHp,
                                        Mathf.RoundToInt(m_HpBarDimension.y)));
    }

    /// <summary>
    /// Same as UpdateEx: both only store the value, and neither redraws the gauge.
    /// </summary>
    public void DecreaseEx(uint NewEx)
    {
        m_Ex = NewEx;        
    }

    public void UpdateEx(uint NewEx)
    {
        m_Ex = NewEx;
    }

    public void ExButtonPressed()
    {
        // Only a full gauge of at least 100 can be spent; it is zeroed before the controller is
        // told, and ExUseAnimation redraws it as empty after 2 seconds.
        if (m_Ex >= 100)
        {            
            m_Ex = 0;
            m_MainGameController.ExButtonPressed(IsPlayer);
            StartCoroutine(ExUseAnimation());
        }
    }

    IEnumerator ExUseAnimation()
    {                 
        ExButton.gameObject.active = false;
        ExBarLoop.gameObject.SetActiveRecursively(false);
        ExBarOut.gameObject.SetActiveRecursively(true);
        ExBarOut.Play();
        yield return new WaitForSeconds(2.0f);
        ExBarOut.gameObject.SetActiveRecursively(false);
        EXBarBlank.gameObject.SetActiveRecursively(true);
        ExBar.gameObject.active = true;
        ExBarUpdate();
    }

    public void ExBarUpdate()
    {
        // Below 100 the plain bar comes back and any loop animation stops, which covers a gauge
        // drained while the full animation was looping.
        if (m_Ex < 100)
        {
            ExBar.gameObject.active = true;
            EXBarBlank.SetActiveRecursively(true);
            ExBarLoop.gameObject.SetActiveRecursively(false);
        }
        
        // Width is the floored percentage of the full width. Example: full width 200 and m_Ex 55
        // gives 110 pixels.
        ExBar.Setup(Mathf.FloorToInt(m_ExBarDimension.x * m_Ex * 0.01f), Mathf.RoundToInt(m_ExBarDimension.y), 
                    ExBar.lowerLeftPixel, new Vector2(Mathf.FloorToInt(m_ExBarDimension.x * m_Ex * 0.01f),
                                                      Mathf.RoundToInt(m_ExBarDimension.y)));
        
        // The start and loop animations' active flags keep the full-gauge animation and sound from
        // restarting on every update while already full.
        if ((m_Ex >= 100) && (ExBarLoop.gameObject.active == false) && (ExBarStart.gameObject.active == false))
        {
            ExButton.gameObject.active = true;
            StartCoroutine(ExMaxAnimation());
        }
    }

    /// <summary>
    /// Hides the plain bar and plays the start animation and sound for 2 seconds, then switches to
    /// the loop, which stays until ExUseAnimation or ExBarUpdate below 100 turns it off.
    /// </summary>
    IEnumerator ExMaxAnimation()
    {              
        ExBar.gameObject.active = false;
        EXBarBlank.SetActiveRecursively(false);
        ExBarStart.gameObject.SetActiveRecursively(true);
        ExBarStart.Play();
        SoundBarFull.Play();
        yield return new WaitForSeconds(2.0f);
        ExBarStart.gameObject.SetActiveRecursively(false);
        ExBarLoop.gameObject.SetActiveRecursively(true);
        ExBarLoop.Play();
    }

    public void SkillButtonPressed()
    {   
        //Skill activated only when Animation idle, not Skill isn't already used, and not passive.
        if (!m_SkillUsed && m_SkillActive && !m_SkillIsPassive)
        {
            // m_SkillUsed is only cleared in SetUpData, so the skill can be used once per battle.
            m_SkillUsed = true;
            m_SkillActive = false;
            m_MainGameController.SkillButtonPressed(IsPlayer);            
        }       
    }

    public void SetSkillButtonPressed()
    {
    }

    /// <summary>
    /// Fades the icon to half alpha a second after the one-shot effect begins.
    /// </summary>
    IEnumerator DelayFadeSkillButton()
    {
        yield return new WaitForSeconds(1.0f);

        SkillTexture.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.5f));
    }

    public void SkillButtonEffectOnce()
    {
        StartCoroutine(DelayFadeSkillButton());
        
        SkillButtonAnimation.gameObject.SetActiveRecursively(true);
        SkillButtonAnimation.Play();
    }

    public void SkillButtonEffectLoop()
    {
        SkillButtonAnimationLoop.gameObject.SetActiveRecursively(true);
        SkillButtonAnimationLoop.Play();
    }

    /// <summary>
    /// Ends the looping effect and leaves the icon at half alpha, the same look
    /// DelayFadeSkillButton gives.
    /// </summary>
    public void SkillButtonEffectStop()
    {
        SkillButtonAnimationLoop.gameObject.SetActiveRecursively(false);

        SkillTexture.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.5f));
    }

    /// <summary>
    /// Duplicates are ignored, and nothing is drawn until ShowEffectUpdate.
    /// </summary>
    public void AddEffectIcon(PlayerStatus NewEffect)
    {
        if (!m_ActiveEffect.Contains(NewEffect))
        { 
            m_ActiveEffect.Add(NewEffect);
        }       
    }

    public void RemoveEffectIcon(PlayerStatus ExpireEffect)
    {        
        m_ActiveEffect.Remove(ExpireEffect);        
    }

    public void ShowEffectUpdate()
    {
        // Hides every icon first so expired effects disappear.
        for (int i = 0; i < StatusIcons.Length; ++i)
        {
            StatusIcons[i].gameObject.active = false;
        }

        for (int i = 0; i < m_ActiveEffect.Count; ++i)
        {
            // The effect's enum value picks the icon and its list position picks the slot.
            // Example: with effects of value 3 then 1, icon 3 goes to slot 0 and icon 1 to slot 1.
            StatusIcons[(int)m_ActiveEffect[i]].position = m_StatusIconPositions[i];
            StatusIcons[(int)m_ActiveEffect[i]].gameObject.active = true;

            // Each effect's tutorial sits at TutorialIndex.Poison plus the effect's value; the
            // first time an effect appears its tutorial is marked passed and shown.
            TutorialIndex StatusTutorial = (TutorialIndex)((int)TutorialIndex.Poison + (int)m_ActiveEffect[i]);

            if (!Global.g_PlayerData.IsTutorialPassed(StatusTutorial))
            {
                Global.g_TutorialID = StatusTutorial;
                Global.g_PlayerData.TutorialPassed(StatusTutorial);
                mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);

            }
        }

        ExBarUpdate();
    }

    /// <summary>
    /// The icon color only changes while the skill is unused, so a used skill keeps its faded look.
    /// </summary>
    public void SetSkillButtonState(bool Active)
    {
        m_SkillActive = Active;

        if (!m_SkillUsed)
        {
            if (Active)
            {
                SkillTexture.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
            }
            else
            {
                SkillTexture.SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
            }
        }
    }

    public void CharacterDie()
    {
        CharacterDieAnimation.gameObject.SetActiveRecursively(true);
        CharacterDieAnimation.Play();
        CharacterDiePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        BeHitAnimations.Play("character_die_dummy");

        // The death sound follows the animation start by 0.66 seconds.
        StartCoroutine(CharacterDieSound());
    }

    IEnumerator CharacterDieSound()
    {
        yield return new WaitForSeconds(0.66f);
        SoundDie.Play();
    }

    /// <summary>
    /// Takes percentages of the full shield width, draws the start width at once and sets the end
    /// time 2 seconds ahead; Update animates from there.
    /// </summary>
    public void ShowShieldHp(uint StartPercentage, uint EndPercentage)
    {
        ShieldHpBg.SetActiveRecursively(true);

        ShieldHpBar.Setup((m_ShieldHpbarDimension.x * StartPercentage) / 100.0f,
            Mathf.RoundToInt(m_ShieldHpbarDimension.y), ShieldHpBar.lowerLeftPixel,
            new Vector2(m_ShieldHpbarDimension.x * StartPercentage / 100.0f,
                        Mathf.RoundToInt(m_ShieldHpbarDimension.y)));

        m_StartPercentage = StartPercentage;
        m_EndPercentage = EndPercentage;

        m_ShieldAnimationTime = Time.time + 2.0f;
    } 
}
