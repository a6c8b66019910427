/*
 * Shows a character sheet for either the player or the current opponent: portrait, money, HP bar,
 * equipped tactic, armor effects and weapon damage per hit type, all read from Global settings and
 * player data. InitPanel must run first, because it records the HP bar's full size and builds the
 * hidden shop panel that the equipment buttons open. BringInForward moves the main camera to
 * CameraDummy and calls Reset, which decides whether an opponent exists, renders through Display
 * and queues tutorials; BackButtonPressed puts the camera back. The player and enemy tab buttons
 * rerun Display, and the New*Equipped methods play staggered highlight transitions.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class CharacterInfoPanel : GamePanelManagerBase {

	//Colors
	public Color NormalColor  = new Color(0.5f,0.5f, 0.5f, 1.0f);
	public Color DecreaseColor= Color.red;

	//Buttons
	public UIRadioBtn[] m_TabButtons;

	/// <summary>
	/// Made visible by Reset only when an opponent is found for the selected node.
	/// </summary>
	public GameObject EnemyButton;
	public GameObject[] ShopButtons;
	
	//Sprites
	public Transform CameraDummy;
	
	public MeshRenderer CharacterIcon;
	public SpriteText MoneyText;
	public SpriteText HpText;
	public SimpleSprite HpBar;
	
	public MeshRenderer TacticIcon;
	public SpriteText TacticText;
	
	public MeshRenderer ArmorIcon;
	public SpriteText ArmorText;
	public SpriteText ArmorLv;
	public GameObject ArmorEmptyText;
	/// <summary>
	/// ArmorBase, ArmorType, ArmorEffect and ArmorValue are parallel: slot i shows EffectList[i],
	/// so each array needs at least as many entries as the longest EffectList of any armor.
	/// </summary>
	public GameObject[] ArmorBase;
	public PackedSprite[] ArmorType;
	public PackedSprite[] ArmorEffect;
	public SpriteText[] ArmorValue;
	
	public MeshRenderer WeaponIcon;
	public SpriteText WeaponText;
	public SpriteText WeaponLv;
	public GameObject WeaponEmptyText;
	/// <summary>
	/// Slot i of WeaponType and WeaponValue shows entry i+1 of Damage and HitEffects, so both need
	/// at least Damage.Length-1 entries.
	/// </summary>
	public PackedSprite[] WeaponType;
	public SpriteText[] WeaponValue;
	
	public MeshRenderer[] m_BGRenderers;
	
	/// <summary>
	/// Selects where HP is read from (live battle controller when SettingBattle) and whether shop
	/// buttons and tutorials are enabled.
	/// </summary>
	public SettingType Type;
	
	//AnimationPanels
	public UIPanel WeaponDefaultAnimation;
	public UIPanel WeaponIconAnimation;
	public UIPanel WeaponAnimation;
	public UIPanel WeaponLight1Animation;
	public UIPanel WeaponLight2Animation;
	public UIPanel ArmorDefaultAnimation;
	public UIPanel ArmorIconAnimation;
	public UIPanel ArmorAnimation;
	public UIPanel ArmorLight1Animation;
	public UIPanel ArmorLight2Animation;
	public UIPanel TacticDefaultAnimation;
	public UIPanel TacticIconAnimation;
	public UIPanel TacticAnimation;
	public UIPanel TacticLight1Animation;
	public UIPanel TacticLight2Animation;
	
	//Extra
	GameObject InfoHelpObject;
	/// <summary>
	/// Created together with InfoHelpObject on the first help press and reused afterwards.
	/// </summary>
	CharacterHelpPanel InfoHelpManager;
	public GameObject InfoHelpMask;
		
	/// <summary>
	/// True when the selected node has no opponent, so the enemy tab stays unavailable;
	/// DisplayingPlayer records which side Display last drew.
	/// </summary>
	bool IsPlayer;
	bool DisplayingPlayer;
	
	//Camera
	Vector3 CameraOriginalPos;
	
	//Shop
	GameObject m_ShopPanelObject;
	ShopPanel m_ShopPanel;
	
	//Hack Textures
	float HpBarWidth;
	float HpBarHeight;
	Vector2 HpBarPixelDimension;
	
	/// <summary>
	/// Assigns the general button sound to every UIButton under the panel and to each tab radio
	/// button.
	/// </summary>
	void Awake () {
		//Add sound for hard
		UIButton[] ButtonArray = myPanel.gameObject.GetComponentsInChildren<UIButton>();
		foreach(UIButton Button in ButtonArray) {
			Button.soundOnClick = Global.g_SoundButtonGeneral;
		}
		
		foreach(UIRadioBtn TabButton in m_TabButtons) {
			TabButton.soundToPlay = Global.g_SoundButtonGeneral;
		}
	}
	
	void Start () {
	}
	
	void Update () {
		// Scrolls the background texture diagonally at 0.1 UV per second, wrapped by % 1.0; at
		// deltaTime 0.02 each frame adds 0.002 to x and y.
		m_BGRenderers[0].material.SetTextureOffset("_MainTex", new Vector2((m_BGRenderers[0].material.GetTextureOffset("_MainTex").x + 0.1f*Time.deltaTime)%1.0f, (m_BGRenderers[0].material.GetTextureOffset("_MainTex").y + 0.1f*Time.deltaTime)%1.0f));
		// Reads renderer 0's offset after the line above has advanced it, so renderer 1 sits one
		// frame's step ahead of renderer 0.
		m_BGRenderers[1].material.SetTextureOffset("_MainTex", new Vector2((m_BGRenderers[0].material.GetTextureOffset("_MainTex").x + 0.1f*Time.deltaTime)%1.0f, (m_BGRenderers[0].material.GetTextureOffset("_MainTex").y + 0.1f*Time.deltaTime)%1.0f));
	}
	
	/// <summary>
	/// Coroutine that must finish before Display or any shop button is used, since those read the
	/// HP bar size and m_ShopPanel set here.
	/// </summary>
	public IEnumerator InitPanel () {
		//GetBasicInfo
		HpBarWidth			= HpBar.width;
		HpBarHeight			= HpBar.height;
		HpBarPixelDimension	= HpBar.pixelDimensions;
		
		if(m_ShopPanelObject == null) {
			// Yielding the assignment waits one frame with the new shop instance; the null check
			// means only the first call creates it.
			yield return m_ShopPanelObject		= (GameObject) Instantiate(Global.LoadLanguage("Prefabs/Shop"));
		}
		m_ShopPanel 		= m_ShopPanelObject.GetComponentInChildren<ShopPanel>();
		m_ShopPanel.mySceneManager	= mySceneManager;
		m_ShopPanel.MyInfoPanel		= this;
		// The shop stays hidden until one of the equipment or recruit buttons activates it.
		m_ShopPanelObject.SetActiveRecursively(false);
	}
	
	public override void BringInForward () {
		// Saved so BackButtonPressed can restore it; a second BringInForward without Back in
		// between would save the dummy position instead.
		CameraOriginalPos					= Camera.mainCamera.transform.position;
		Camera.mainCamera.transform.position= CameraDummy.position;
		
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		// Reset runs after the panel is shown, so every opening recomputes the opponent and
		// redraws from current data.
		Reset();
	}

	public void Reset () {
		//Check
		IsPlayer	= true;
		// An opponent is looked up only for node indices below 8, and only if the node is
		// unfinished or the panel is opened in battle.
		if(Global.g_SelectedNodeIndex < 8 && !(Global.g_PlayerData.IsNodeFinished(Global.g_SelectedNodeIndex) && Type != SettingType.SettingBattle)) {
			uint GameIndex	= Global.g_PlayerData.m_GameIDList[(int)Global.g_SelectedNodeIndex];
			// Game IDs above 282 are clamped to 282 before the settings lookup.
			if(GameIndex > 282) GameIndex = 282;
			
			SettingGame GameSetting;
			// A missing setting, or one whose m_GameID is 0 or 1, leaves IsPlayer true, so only
			// the player sheet is available.
			if(Global.g_SettingGame.TryGetValue(GameIndex, out GameSetting) && GameSetting.m_GameID != 0u && GameSetting.m_GameID != 1u) {
				IsPlayer = false;
			}
		}
		
		//fix
		EnemyButton.active	= !IsPlayer;
	
		
		//extra
		InfoHelpMask.active	= false;
		
		//Display
		Display(IsPlayer);
		
		//Check Tutorial
		if(IsPlayer) {
			//Passed Recruit Tutorial
			if((Type == SettingType.SettingGame || Type == SettingType.SettingMission && Global.g_CampExist) && !Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Recruit)) {
				// The Recruit tutorial is marked passed and shown at once; because this sets
				// g_TutorialID, the Equip check below then finds it busy and queues Equip in
				// g_PendingTutorial.
				Global.g_PlayerData.TutorialPassed(TutorialIndex.Recruit);
				Global.g_TutorialID	= TutorialIndex.Recruit;
				mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
			}
			
			//Passed Equip Tutorial
			if((Type == SettingType.SettingGame || Type == SettingType.SettingMission && Global.g_CampExist) && !Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Equip)) {
				// g_TutorialID equal to Max is the free state: show now, otherwise add to the
				// pending list.
				if(Global.g_TutorialID == TutorialIndex.Max) {
					Global.g_PlayerData.TutorialPassed(TutorialIndex.Equip);
					Global.g_TutorialID	= TutorialIndex.Equip;
					mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
				} else {
					Global.g_PendingTutorial.Add(TutorialIndex.Equip);
				}
			}
		}
		
		// ElementalAttack is offered only after the Info tutorial has been passed, regardless of
		// which side is shown.
		if(!Global.g_PlayerData.IsTutorialPassed(TutorialIndex.ElementalAttack) && Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Info)) {
			if(Global.g_TutorialID == TutorialIndex.Max) {
				Global.g_PlayerData.TutorialPassed(TutorialIndex.ElementalAttack);
				Global.g_TutorialID	= TutorialIndex.ElementalAttack;
				mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
			} else {
				Global.g_PendingTutorial.Add(TutorialIndex.ElementalAttack);
			}
		}
	}
	
	/// <summary>
	/// Redraws every widget for one side; the player branch reads player data and equipment, the
	/// enemy branch reads the opponent's character settings.
	/// </summary>
	public void Display(bool Player) {
		DisplayingPlayer	= Player;
		
		//Setting Money
		MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
		
		if(Player) {
			//Setting shop
			if(Type == SettingType.SettingGame || Type == SettingType.SettingMission && Global.g_CampExist)	{
				for(int i = 0; i < ShopButtons.Length; ++i) {
					ShopButtons[i].active	= true;
				}
			} else {
				for(int i = 0; i < ShopButtons.Length; ++i) {
					ShopButtons[i].active	= false;
				}
			}
			
			//Setting BackGround
			m_BGRenderers[0].gameObject.active	= false;
			m_BGRenderers[1].gameObject.active	= true;
			
			//Setting CharacterImage
			ChangeTextureCommon(CharacterIcon.gameObject, "Textures/SmallChar/" + Global.g_SettingsCharTexture[ (int)Global.g_SettingsChar[(int)Global.g_SettingMission[Convert.ToInt32(Global.g_RealmType)][Global.g_MissionID].m_PlayerCharacterID].TextureID].MainIcon + "m");
			
			//Setting Tabs
			m_TabButtons[0].Value	= true;
			
			//Setting Hp Bar
			float	HpPercent;
			if(Type != SettingType.SettingBattle) {
				// HP comes from saved player data outside battle and from the live battle
				// character inside it; e.g. 30/120 gives 0.25, a quarter-width bar.
				HpPercent			= Global.g_PlayerData.m_HP/(float)Global.g_PlayerData.m_HPMax;
				HpText.Text			= Global.g_PlayerData.m_HP + "/" + Global.g_PlayerData.m_HPMax;
			} else {
				HpPercent			= Global.g_MainGameController.m_PlayerCharacter.Hp/(float)Global.g_MainGameController.m_PlayerCharacter.MaxHp;
				HpText.Text			= Global.g_MainGameController.m_PlayerCharacter.Hp + "/" + Global.g_MainGameController.m_PlayerCharacter.MaxHp;
			}
			// Width and source pixel width are both multiplied by the percentage, so the texture
			// is cropped rather than squeezed.
			HpBar.Setup(HpBarWidth * HpPercent, HpBarHeight, HpBar.lowerLeftPixel, new Vector2(HpBarPixelDimension.x * HpPercent, HpBarPixelDimension.y));
			
			
			//Tactic
			ChangeTextureCommon(TacticIcon.gameObject, "Textures/SkillIcon/skill_icon" + Global.g_PlayerData.m_EquippedSkill);
			
			// Skill 0 shows "-" as its name, while the icon still loads skill_icon0.
			if(Global.g_PlayerData.m_EquippedSkill == 0) {
				TacticText.Text	= "-";
			} else {
				TacticText.Text	= Global.g_SettingTactic[Convert.ToInt32(Global.g_PlayerData.m_EquippedSkill)].m_Name;
			}
			
			
			//Armor
			SettingArmor EquippedArmor	= Global.CalculateArmorEffect(Global.g_SettingArmor[Convert.ToInt32(Global.g_PlayerData.m_EquippedArmor)], Global.g_PlayerData.m_OwnedArmorLevel[Global.g_PlayerData.m_EquippedArmor]);
			ChangeTextureCommon(ArmorIcon.gameObject, "Textures/Item/Armor/" + EquippedArmor.TextureName);
			
			// Armor ID 0 hides the name and level and shows the empty label, yet the icon and
			// effect slots are still filled from entry 0.
			if(Global.g_PlayerData.m_EquippedArmor == 0) {
				ArmorText.gameObject.active		= false;
				ArmorLv.gameObject.active		= false;
				ArmorEmptyText.active			= true;
			} else {
				ArmorText.gameObject.active		= true;
				ArmorLv.gameObject.active		= true;
				ArmorEmptyText.active			= false;
				ArmorText.Text					= EquippedArmor.Name;
				ArmorLv.Text					= ";" + Global.g_PlayerData.m_OwnedArmorLevel[Global.g_PlayerData.m_EquippedArmor];
			}
			
			//Check Effect
			for(int i = 0; i < EquippedArmor.EffectList.Length; ++i) {
				// Type 0 marks an unused slot and hides its widgets; otherwise Type-1 is split in
				// two, remainder by 8 for ArmorType and quotient by 8 for ArmorEffect, e.g. Type
				// 11 gives 10, so frame 2 and frame 1.
				if(EquippedArmor.EffectList[i].Type > 0) {
					ArmorBase[i].SetActiveRecursively(true);
					
					//Setting Type
					ArmorType[i].PlayAnim(((int)EquippedArmor.EffectList[i].Type-1)%8);
					ArmorEffect[i].PlayAnim(((int)EquippedArmor.EffectList[i].Type-1)/8);
					
					//Mplus
					ArmorValue[i].Text	= EquippedArmor.EffectList[i].Value.ToString();
					// Effect types in the negative range are shown in DecreaseColor.
					if(EquippedArmor.EffectList[i].Type >= ShieldEffect.EFNeg_ATK && EquippedArmor.EffectList[i].Type <= ShieldEffect.EFNeg_RNG) {
						ArmorValue[i].SetColor(DecreaseColor);
					} else {
						ArmorValue[i].SetColor(NormalColor);
					}
				} else {
					ArmorBase[i].SetActiveRecursively(false);
				}
			}
			
			//Weapon
			SettingWeapon EquippedWeapon	= Global.CalculateWeaponDamage(Global.g_SettingWeapon[Convert.ToInt32(Global.g_PlayerData.m_EquippedWeapon)], Global.g_PlayerData.m_OwnedWeaponLevel[Global.g_PlayerData.m_EquippedWeapon]);
			ChangeTextureCommon(WeaponIcon.gameObject, "Textures/Item/Weapon/" + EquippedWeapon.TextureName);
			WeaponText.gameObject.active		= true;
			WeaponLv.gameObject.active			= true;
			WeaponEmptyText.active				= false;
			WeaponText.Text						= EquippedWeapon.Name;
			WeaponLv.Text						= ";" + Global.g_PlayerData.m_OwnedWeaponLevel[Global.g_PlayerData.m_EquippedWeapon];

			// Entry 0 of Damage and HitEffects is skipped, so widget i shows entry i+1.
			for(uint i = 0; i < EquippedWeapon.Damage.Length-1; ++i) {
				//Setting Type
				if(EquippedWeapon.HitEffects[i+1] > 0) {
					// Hit effect values are used directly as the animation index, unlike armor
					// types, which have one subtracted.
					WeaponType[i].gameObject.active	= true;
					WeaponType[i].PlayAnim(Convert.ToInt32(EquippedWeapon.HitEffects[i+1]));
				} else {
					WeaponType[i].gameObject.active	= false;
				}
				
				//Setting Damage
				if(EquippedWeapon.Damage[i+1] > 0) {
					// Zero or negative damage is shown as "-".
					WeaponValue[i].Text					= EquippedWeapon.Damage[i+1].ToString();
				} else {
					WeaponValue[i].Text					= "-";
				}
				WeaponValue[i].SetColor(NormalColor);
			}
		} else {
			//Setting shop
			for(int i = 0; i < ShopButtons.Length; ++i) {
				// The opponent's sheet never offers shop buttons.
				ShopButtons[i].active	= false;
			}
			
			//Setting BackGround
			m_BGRenderers[0].gameObject.active	= true;
			m_BGRenderers[1].gameObject.active	= false;
			
			//Tabs
			m_TabButtons[1].Value	= true;
			
			//Getting Character
			SangokuCharacter EnemyCharacter	= new SangokuCharacter("hihi");
			if(Type != SettingType.SettingBattle) {	
				SettingGame GameSetting;
				// Uses the same node and clamp as Reset; Display(false) is reached from
				// EnemyButtonPressed only when Reset found an opponent.
				uint GameIndex	= Global.g_PlayerData.m_GameIDList[(int)Global.g_SelectedNodeIndex];
				if(GameIndex > 282) GameIndex = 282;
				if(Global.g_SettingGame.TryGetValue(GameIndex, out GameSetting)) {
					EnemyCharacter				= Global.g_SettingsChar[Convert.ToInt32(GameSetting.m_CharacterID)];
					ChangeTextureCommon(CharacterIcon.gameObject, "Textures/SmallChar/" + Global.g_SettingsCharTexture[ (int)Global.g_SettingsChar[Convert.ToInt32(GameSetting.m_CharacterID)].TextureID].MainIcon + "m");
				}
				
				// MaxHp divided by itself is always 1, so outside battle the opponent is shown at
				// full health.
				float HpPercent				= EnemyCharacter.MaxHp/(float)EnemyCharacter.MaxHp;
				HpBar.Setup(HpBarWidth * HpPercent, HpBarHeight, HpBar.lowerLeftPixel, new Vector2(HpBarPixelDimension.x * HpPercent, HpBarPixelDimension.y));
				HpText.Text					= EnemyCharacter.MaxHp + "/" + EnemyCharacter.MaxHp;
			} else {
				SettingGame GameSetting;
				// In battle the opponent comes from g_GameID rather than from the selected node.
				if(Global.g_SettingGame.TryGetValue(Global.g_GameID, out GameSetting)) {
					EnemyCharacter				= Global.g_SettingsChar[Convert.ToInt32(GameSetting.m_CharacterID)];
					ChangeTextureCommon(CharacterIcon.gameObject, "Textures/SmallChar/" + Global.g_SettingsCharTexture[ (int)Global.g_SettingsChar[Convert.ToInt32(GameSetting.m_CharacterID)].TextureID].MainIcon + "m");
				}
				// Live battle HP; e.g. 45/90 draws a half-width bar.
				float HpPercent				= Global.g_MainGameController.m_EnemyCharacter.Hp/(float)Global.g_MainGameController.m_EnemyCharacter.MaxHp;
				HpBar.Setup(HpBarWidth * HpPercent, HpBarHeight, HpBar.lowerLeftPixel, new Vector2(HpBarPixelDimension.x * HpPercent, HpBarPixelDimension.y));
				HpText.Text					= Global.g_MainGameController.m_EnemyCharacter.Hp + "/" + Global.g_MainGameController.m_EnemyCharacter.MaxHp;
			}

			
			//Tactic
			ChangeTextureCommon(TacticIcon.gameObject, "Textures/SkillIcon/skill_icon" + EnemyCharacter.Skill1);
			
			// As for the player, skill 0 shows "-".
			if(EnemyCharacter.Skill1 == 0) {
				TacticText.Text	= "-";
			} else {
				TacticText.Text	= Global.g_SettingTactic[Convert.ToInt32(EnemyCharacter.Skill1)].m_Name;
			}
			
			
			//Armor
			SettingArmor EquippedArmor	= Global.g_SettingArmor[Convert.ToInt32(EnemyCharacter.ArmorID)];
			ChangeTextureCommon(ArmorIcon.gameObject, "Textures/Item/Armor/" + EquippedArmor.TextureName);
			
			if(EnemyCharacter.ArmorID == 0) {
				ArmorText.gameObject.active		= false;
				ArmorLv.gameObject.active		= false;
				ArmorEmptyText.active			= true;
			} else {
				ArmorText.gameObject.active		= true;
				ArmorLv.gameObject.active		= true;
				ArmorEmptyText.active			= false;
				ArmorText.Text					= EquippedArmor.Name;
				ArmorLv.Text					= String.Empty;
			}
			
			//Check Effect
			for(int i = 0; i < EquippedArmor.EffectList.Length; ++i) {
				if(EquippedArmor.EffectList[i].Type > 0) {
					ArmorBase[i].SetActiveRecursively(true);
					
					//Setting Type
					ArmorType[i].PlayAnim(((int)EquippedArmor.EffectList[i].Type-1)%8);
					ArmorEffect[i].PlayAnim(((int)EquippedArmor.EffectList[i].Type-1)/8);
					
					//Mplus
					ArmorValue[i].Text	= EquippedArmor.EffectList[i].Value.ToString();
					if(EquippedArmor.EffectList[i].Type >= ShieldEffect.EFNeg_ATK && EquippedArmor.EffectList[i].Type <= ShieldEffect.EFNeg_RNG) {
						ArmorValue[i].SetColor(DecreaseColor);
					} else {
						ArmorValue[i].SetColor(NormalColor);
					}
				} else {
					ArmorBase[i].SetActiveRecursively(false);
				}
			}
			
			//Weapon
			ChangeTextureCommon(WeaponIcon.gameObject, "Textures/Item/Weapon/weapon00");
			WeaponText.gameObject.active		= false;
			WeaponLv.gameObject.active			= false;
			WeaponEmptyText.active				= true;
			
			//Check Effect
			for(uint i = 0; i < EnemyCharacter.Damage.Length-1; ++i) {
				//Type
				if(EnemyCharacter.HitEffects[i+1] > 0) {
					WeaponType[i].gameObject.active	= true;
					WeaponType[i].PlayAnim(Convert.ToInt32(EnemyCharacter.HitEffects[i+1]));
				} else {
					WeaponType[i].gameObject.active	= false;
				}
				
				//Mplus
				if(EnemyCharacter.Damage[i+1] > 0) {
					WeaponValue[i].Text					= EnemyCharacter.Damage[i+1].ToString();
				} else {
					WeaponValue[i].Text					= "-";
				}
				WeaponValue[i].SetColor(NormalColor);
			}
		}
	}
	
	/// <summary>
	/// Activates the target, loads the texture and hides the object again if none is found;
	/// otherwise calls Setup with the sprite's current values so it is rebuilt for the new texture.
	/// </summary>
	void ChangeTextureCommon(GameObject TargetObject, string TextureName) {
		TargetObject.active										= true;
		TargetObject.renderer.materials[0].mainTexture			= Global.LoadCommon(TextureName);
		if(TargetObject.renderer.materials[0].mainTexture == null) {
			TargetObject.active									= false;
		} else {
			SimpleSprite	TargetSprite								= TargetObject.GetComponentInChildren<SimpleSprite>();
			if(TargetSprite != null) {
				TargetSprite.Setup(TargetSprite.width, TargetSprite.height, TargetSprite.lowerLeftPixel, TargetSprite.pixelDimensions);
			}
		}
	}
	
	//This is for new equipment
	public void NewWeaponEquipped() {
		StartCoroutine(NewWeaponAnimation());
	}
	
	/// <summary>
	/// Staggered reveal: default, icon and first light 0.1 s apart, the main panel 0.4 s later and
	/// the second light 0.2 s after that, 0.8 s in all; armor and tactic use the same timing.
	/// </summary>
	IEnumerator NewWeaponAnimation() {
		WeaponDefaultAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.1f);
		WeaponIconAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.1f);
		WeaponLight1Animation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.4f);
		WeaponAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.2f);
		WeaponLight2Animation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
	}
	
	//This is for new equipment
	public void NewArmorEquipped() {
		StartCoroutine(NewArmorAnimation());
	}
	
	IEnumerator NewArmorAnimation() {
		ArmorDefaultAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.1f);
		ArmorIconAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.1f);
		ArmorLight1Animation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.4f);
		ArmorAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.2f);
		ArmorLight2Animation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
	}
	
	//This is for new Tactic
	public void NewTacticEquipped() {
		StartCoroutine(NewTacticAnimation());
	}
	
	IEnumerator NewTacticAnimation() {
		TacticDefaultAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.1f);
		TacticIconAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.1f);
		TacticLight1Animation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.4f);
		TacticAnimation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
		yield return new WaitForSeconds(0.2f);
		TacticLight2Animation.StartTransition(UIPanelManager.SHOW_MODE.INSTANT_SHOW);
	}
	
	/// <summary>
	/// Restores the camera saved in BringInForward and deactivates the whole panel hierarchy.
	/// </summary>
	public void BackButtonPressed() {
		Camera.mainCamera.transform.position= CameraOriginalPos;
		myPanel.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Opens the shop only in the same contexts in which Display shows the shop buttons;
	/// m_ShopPanelObject must already exist from InitPanel.
	/// </summary>
	public void ArmorButtonPressed() {
		if(Type == SettingType.SettingGame || Type == SettingType.SettingMission && Global.g_CampExist)	{
			m_ShopPanelObject.SetActiveRecursively(true);
			m_ShopPanel.m_CurrentShop	= ShopPanel.ShopType.Armor;
			m_ShopPanel.BringInForward();
		}
	}
	
	public void TacticButtonPressed() {
		if(Type == SettingType.SettingGame || Type == SettingType.SettingMission && Global.g_CampExist)	{
			m_ShopPanelObject.SetActiveRecursively(true);
			m_ShopPanel.m_CurrentShop	= ShopPanel.ShopType.Tactic;
			m_ShopPanel.BringInForward();
		}
	}
	
	public void WeaponButtonPressed() {
		if(Type == SettingType.SettingGame || Type == SettingType.SettingMission && Global.g_CampExist)	{
			m_ShopPanelObject.SetActiveRecursively(true);
			m_ShopPanel.m_CurrentShop	= ShopPanel.ShopType.Weapon;
			m_ShopPanel.BringInForward();
		}
	}
	
	public void RecruitButtonPressed() {
		if(Type == SettingType.SettingGame || Type == SettingType.SettingMission && Global.g_CampExist)	{
			m_ShopPanelObject.SetActiveRecursively(true);
			m_ShopPanel.m_CurrentShop	= ShopPanel.ShopType.Army;
			m_ShopPanel.BringInForward();
		}
	}
	
	public void EnemyButtonPressed() {
		// Ignored when Reset found no opponent, so the enemy branch never runs without a looked-up
		// character.
		if(IsPlayer == false) {
			Display(false);
		}
	}
	
	public void PlayerButtonPressed() {
		Display(true);
	}
	
	/// <summary>
	/// The mask's active state is the toggle: if it is showing, the help panel is dismissed,
	/// otherwise it is brought in.
	/// </summary>
	public void HelpButtonPressed() {
		//Hack
		if(InfoHelpMask.active) {
			InfoHelpMask.active		= false;
			InfoHelpManager.DismissForward();
		} else {
			InfoHelpMask.active		= true;
			// The help prefab is instantiated on the first press only and kept for later presses.
			if(InfoHelpObject == null) {
				//First Time
				InfoHelpObject			= (GameObject) Instantiate(Global.LoadLanguage("Prefabs/CharacterInfoHelp"));
				InfoHelpManager			= InfoHelpObject.GetComponentInChildren<CharacterHelpPanel>();
			}
			InfoHelpManager.BringInForward();
		}
	}
	
	//When shop finished, we need to update.
	public void UpdateMoney() {
		// Refreshes this panel's money text and then the shop's.
		MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
		m_ShopPanel.UpdateMoney();
	}
	
	public void ShowCoin() {
		mySceneManager.PanelTransit(PanelTransitions.PM_ShowCoin);
	}
}
