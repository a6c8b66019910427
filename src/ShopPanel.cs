/*
 * Drives a shop screen where the player compares, buys, equips and upgrades weapons, armor and
 * tactics, and buys extra maximum HP on the army tab. Reset rebuilds the scroll list for the
 * current tab from the ownership bit masks in Global.g_PlayerData, and each row keeps its
 * settings-table index in its TacticIndex field. Clicks then reach ListItemClicked,
 * EquipButtonPressed, BuyButtonPressed and the upgrade handlers. These change player data, refresh
 * the old-versus-new comparison through the Update methods and save. BringInForward has to run
 * before FinishEquip or BackButtonPressed, because those two restore the camera position it
 * stores. m_SelectedIndex and m_EquippedIndex are list positions, valid only for the list that
 * Reset last built.
 */
using UnityEngine;
using System.Collections;

public class ShopPanel : GamePanelManagerBase
{
	/// <summary>
	/// Position the main camera moves to while the shop is open; the camera position from before is
	/// kept in CameraOriginalPos.
	/// </summary>
	public Transform				 	CameraDummy;
	public CharacterInfoPanel			MyInfoPanel;
	/// <summary>
	/// Tab whose content Reset builds; the four tab button handlers set it and call Reset, and
	/// every other handler branches on it.
	/// </summary>
	public ShopType						m_CurrentShop = ShopType.Weapon;
	public SpriteText					MoneyText;
	/// <summary>
	/// Reset indexes these as Army at 0, Weapon at 1, Armor at 2 and Tactic at 3, so the array
	/// needs at least four entries in that order.
	/// </summary>
	public UIRadioBtn[]					TabButtons;
	public Transform					TabArrow;
	public GameObject					WeaponIcon;
	public GameObject					TacticIcon;
	public GameObject					ItemMaxLevel;
	public SpriteText					ItemMaxlevelText;
	
	/// <summary>
	/// Weapon comparison widgets. The Old fields show the equipped weapon, or the current level in
	/// upgrade mode. The New fields show the selected weapon, or the next level.
	/// </summary>
	public UIPanel						WeaponSet;
	public SpriteText					NameOld;
	public SpriteText					NameNew;
	public SpriteText					WeaponLevelOld;
	public SpriteText					WeaponLevelNew;
	/// <summary>
	/// Slot i of DamageOld and DamageNew shows Damage[i + 1] of the weapon, so Damage must be at
	/// least one longer than this array. EffectOld and EffectNew use the same offset into
	/// HitEffects.
	/// </summary>
	public SpriteText[]					DamageOld;
	public SpriteText[]					DamageNew;
	public PackedSprite[]				EffectOld;
	public PackedSprite[]				EffectNew;
	
	public UIPanel						ArmorSet;
	public SpriteText					ArmorNameOld;
	public SpriteText					ArmorNameNew;
	public SpriteText					ArmorLevelOld;
	public SpriteText					ArmorLevelNew;
	/// <summary>
	/// One row per armor effect slot; these arrays are indexed by the same index as
	/// SettingArmor.EffectList and need at least as many entries.
	/// </summary>
	public GameObject[]					EffectBaseOld;
	public GameObject[]					EffectBaseNew;
	public PackedSprite[]				ArmorTypeOld;
	public PackedSprite[]				ArmorTypeNew;
	public PackedSprite[]				ArmorEffectOld;
	public PackedSprite[]				ArmorEffectNew;
	public SpriteText[]					ArmorValueOld;
	public SpriteText[]					ArmorValueNew;
	
	public GameObject					TacticSet;
	public SpriteText					TacticNameOld;
	public SpriteText					TacticNameNew;
	public SpriteText					TacticDescriptionOld;
	public SpriteText					TacticDescriptionNew;
	
	public GameObject					ArmySet;
	public GameObject					NonArmySet;
	public GameObject					RecruitButton;
	
	/// <summary>
	/// Army tab values: the current maximum HP, the value after one purchase, and the purchase
	/// price.
	/// </summary>
	public SpriteText					HpOld;
	public SpriteText					HpNew;
	public SpriteText					Cost;
	/// <summary>
	/// Played as feedback after each successful HP purchase.
	/// </summary>
	public UIPanel						Army1Light1;
	public UIPanel						Army1Light2;
	/// <summary>
	/// Army2Box and ArmyArrow are dismissed, together with RecruitButton, once m_HPMax reaches
	/// HP_MAX.
	/// </summary>
	public UIPanel						Army2Box;
	public UIPanel						ArmyArrow;
	
	/// <summary>
	/// Confirmation dialog that EquipButtonPressed opens for an unowned item; BuyButtonPressed is
	/// its confirm action.
	/// </summary>
	public GameObject					BuyPanel;
	public GameObject					BuyItemIcon;
	public GameObject					BuyTacticIcon;
	public SpriteText					BuyName;
	public SpriteText					BuyCost;
	
	/// <summary>
	/// Shown when money is too low. SystemButtonPressed closes it; SystemCoinPressed closes it and
	/// asks the scene manager for the coin panel.
	/// </summary>
	public GameObject					SystemPanel;
	
	public UIPanel						ItemListPanel;
	public UIPanel						TabButtonPanel;
	public UIPanel						BottomButtonPanel;
	public GameObject					ButtonGoUpgrade;
	
	/// <summary>
	/// Upgrade mode widgets, opened by GoUpgradeButtonPressed and closed by BackButtonPressed.
	/// </summary>
	public UIPanel						UpgradePanel;
	public SimpleSprite					UpgradeItem;
	public SpriteText					UpgradeMaxlevelText;
	public SpriteText					UpgradeCost;
	public SpriteText					UpgradeName;
	public SpriteText					UpgradeLevel;
	public GameObject					ButtonUpgrade;
	public UIPanel						UpgradeLightIcon;
	public UIPanel						UpgradeLightName;
	public UIPanel						UpgradeLightNameArmor;
	
	/// <summary>
	/// Background whose texture offset Update scrolls every frame.
	/// </summary>
	public MeshRenderer					 	m_BGRenderer;
	public UIScrollList					ShopItemList;
	/// <summary>
	/// One copy is instantiated per listed row on every tab, armor and tactics included, so it must
	/// carry a WeaponItemPanel component.
	/// </summary>
	public GameObject					ShopItemPrefab;
	
	/// <summary>
	/// These are list positions, not settings indices: m_EquippedIndex is the row marked as
	/// equipped, and m_SelectedIndex is the row that the comparison and buttons act on.
	/// </summary>
	private int							m_EquippedIndex;
	private int							m_SelectedIndex;
	/// <summary>
	/// Captured by BringInForward and written back to the main camera when the shop closes.
	/// </summary>
	private Vector3						CameraOriginalPos;
	
	/// <summary>
	/// Comparison colors: a New value above the Old one uses IncreaseColor, a lower one
	/// DecreaseColor, and an equal one NormalColor.
	/// </summary>
	public Color						NormalColor = new Color(0.5f,0.5f,0.5f,1);
	public Color						IncreaseColor = Color.blue;
	public Color						DecreaseColor = Color.red;
	/// <summary>
	/// Labels are shown or hidden through alpha only, so they stay active in the list layout.
	/// </summary>
	private Color						VisibleColor = new Color(1,1,1,1);
	private Color						InvisibleColor = new Color(1,1,1,0);
	
	/// <summary>
	/// Limits are read from Global.g_SettingConfig when the panel object is constructed; a negative
	/// config value makes Convert.ToUInt32 throw.
	/// </summary>
	private uint						HP_GAIN = System.Convert.ToUInt32(Global.g_SettingConfig["HpGain"].IntValue);
	private uint						HP_MAX = System.Convert.ToUInt32(Global.g_SettingConfig["HpMax"].IntValue);
	private uint						HP_COSTINCREASE = System.Convert.ToUInt32(Global.g_SettingConfig["HpCostIncrease"].IntValue);
	/// <summary>
	/// Each cost factor is 1 plus a percentage: a config value of 10 gives 1.1, and each upgrade
	/// level multiplies the base price by that factor once more.
	/// </summary>
	private float						WEAPON_COSTFACTOR = 1.0f + (0.01f * Global.g_SettingConfig["WeaponUpgradeCostFactor"].IntValue);
	private float						ARMOR_COSTFACTOR = 1.0f + (0.01f * Global.g_SettingConfig["ArmorUpgradeCostFactor"].IntValue);
	private uint						ITEM_LEVELMAX = System.Convert.ToUInt32(Global.g_SettingConfig["ItemMaxLevel"].IntValue);
	/// <summary>
	/// True while the upgrade panel is open; BackButtonPressed uses it to choose between leaving
	/// upgrade mode and closing the shop.
	/// </summary>
	private bool						UpgradeActive = false;
	/// <summary>
	/// Shop tabs; Army sells maximum HP and lists no items.
	/// </summary>
	public enum ShopType
	{
		Weapon,
		Armor,
		Tactic,
		Army,
	}
	
	/// <summary>
	/// Gives every UIButton under the panel and every tab radio button the common click sound from
	/// Global.
	/// </summary>
	void Awake()
	{
		UIButton[] ButtonArray = myPanel.gameObject.GetComponentsInChildren<UIButton>();
		
		foreach(UIButton Button in ButtonArray)
		{
			Button.soundOnClick = Global.g_SoundButtonGeneral;
		}
		
		foreach(UIRadioBtn Button in TabButtons)
		{
			Button.soundToPlay = Global.g_SoundButtonGeneral;
		}
	}
	void Start()
	{

	}

	/// <summary>
	/// Scrolls the background by 0.1 UV per second on both axes and wraps with % 1. For example, an
	/// offset of 0.98 after a 0.05 s frame becomes 0.985, and once it passes 1.0 it restarts near
	/// 0.
	/// </summary>
	void Update ()
	{
		m_BGRenderer.material.SetTextureOffset("_MainTex",new Vector2((m_BGRenderer.material.GetTextureOffset("_MainTex").x + (0.1f * Time.deltaTime)) % 1, (m_BGRenderer.material.GetTextureOffset("_MainTex").y + (0.1f *  Time.deltaTime))%1));
	}
	
	/// <summary>
	/// Stores the camera position before moving the camera so that closing the shop can restore it,
	/// then opens the panel and rebuilds the current tab.
	/// </summary>
	public override void BringInForward()
	{
		CameraOriginalPos = Camera.mainCamera.transform.position;
		Camera.mainCamera.transform.position = CameraDummy.position;
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		Reset();
	}

	/// <summary>
	/// Rebuilds the whole tab: closes the dialogs and upgrade mode, empties the list, adds one row
	/// per listed settings entry, then refreshes the comparison. Index counts only the rows
	/// actually added, so it is the list position while ItemIndex is the settings index. With owned
	/// weapons masked as binary 1011, the rows hold weapons 0, 1 and 3, and equipped weapon 3 gives
	/// m_SelectedIndex = m_EquippedIndex = 2.
	/// </summary>
	public void Reset()
	{
		// Stays on the first row unless an equipped entry is listed below.
		m_SelectedIndex = 0;
		int Index = 0;
		
		MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
		BuyPanel.SetActiveRecursively(false);
		SystemPanel.SetActiveRecursively(false);
		// Clearing first keeps rows from an earlier tab out of the positions stored below.
		ShopItemList.ClearList(true);
		UpgradeActive = false;
		UpgradePanel.gameObject.SetActiveRecursively(false);
		
		if(m_CurrentShop == ShopType.Weapon)
		{
			// Arrow x positions step by 150: Army tab 424, Weapon 574, Armor 724, Tactic 874.
			TabArrow.localPosition = new Vector3(574,-58,TabArrow.localPosition.z);
			TabButtons[1].Value = true;
			
			WeaponSet.gameObject.SetActiveRecursively(true);
			ArmorSet.gameObject.SetActiveRecursively(false);
			TacticSet.SetActiveRecursively(false);
			ArmySet.SetActiveRecursively(false);
			NonArmySet.SetActiveRecursively(true);
			for(int ItemIndex = 0; ItemIndex < Global.g_SettingWeapon.Count; ItemIndex++)
			{
				// Bit n of m_OwnedWeapon marks weapon n as owned; only owned weapons are listed on
				// this tab.
				uint Bit = (uint)1 << ItemIndex;
				
				if((Bit & Global.g_PlayerData.m_OwnedWeapon) == Bit)
				{
					GameObject ItemObject = (GameObject)Object.Instantiate(ShopItemPrefab);
					WeaponItemPanel Item = ItemObject.GetComponent<WeaponItemPanel>();
					Item.MyShopPanel = this;
					// The row keeps the settings index, and every later lookup reads it back
					// through ShopItemList.GetItem(...).TacticIndex.
					Item.TacticIndex = ItemIndex;
					Item.ItemName.Text = Global.g_SettingWeapon[ItemIndex].Name;
					Item.ItemCost.Text = Global.g_SettingWeapon[ItemIndex].Price.ToString();
					ShopItemList.AddItem(ItemObject);
					// Only the equipped row keeps its selected and equipped highlights, and the
					// icon and max level panel show the equipped weapon.
					if(ItemIndex != (int)Global.g_PlayerData.m_EquippedWeapon)
					{
						Item.ItemSelected.SetColor(InvisibleColor);
						Item.ItemEquipped.SetColor(InvisibleColor);
					}
					else
					{
						ChangeTextureCommon(WeaponIcon,"Textures/Item/Weapon/" + Global.g_SettingWeapon[ItemIndex].TextureName);
						ItemMaxLevel.SetActiveRecursively(true);
						ItemMaxlevelText.Text = Global.g_PlayerData.m_MaxWeaponLevel[System.Convert.ToUInt32(ItemIndex)].ToString();
						m_SelectedIndex = Index;
						m_EquippedIndex = Index;
					}
					TacticIcon.active = false;
					
					// Owned rows hide the price label and its suffix.
					if((Bit & Global.g_PlayerData.m_OwnedWeapon) == Bit)
					{
						Item.ItemCost.SetColor(InvisibleColor);
						Item.ItemCostSuffix.SetColor(InvisibleColor);
					}
					else
					{
						Item.ItemCost.SetColor(VisibleColor);
						Item.ItemCostSuffix.SetColor(VisibleColor);
					}
					Index++;
				}
			}
			
			// UpdateWeapon reads the row at m_SelectedIndex, so at least one row must have been
			// listed.
			UpdateWeapon();
		}
		else if(m_CurrentShop == ShopType.Armor)
		{
			TabArrow.localPosition = new Vector3(724,-58,TabArrow.localPosition.z);
			TabButtons[2].Value = true;
			
			WeaponSet.gameObject.SetActiveRecursively(false);
			ArmorSet.gameObject.SetActiveRecursively(true);
			TacticSet.SetActiveRecursively(false);
			ArmySet.SetActiveRecursively(false);
			NonArmySet.SetActiveRecursively(true);
			for(int ItemIndex = 0; ItemIndex < Global.g_SettingArmor.Count; ItemIndex++)
			{
				uint Bit = (uint)1 << ItemIndex;
				
				if((Bit & Global.g_PlayerData.m_OwnedArmor) == Bit)
				{
					GameObject ItemObject = (GameObject)Object.Instantiate(ShopItemPrefab);
					WeaponItemPanel Item = ItemObject.GetComponent<WeaponItemPanel>();
					Item.MyShopPanel = this;
                    Item.TacticIndex = ItemIndex;
					Item.ItemName.Text = Global.g_SettingArmor[ItemIndex].Name;
					Item.ItemCost.Text = Global.g_SettingArmor[ItemIndex].Price.ToString();
					ShopItemList.AddItem(ItemObject);
					if(ItemIndex != (int)Global.g_PlayerData.m_EquippedArmor)
					{
						Item.ItemSelected.SetColor(InvisibleColor);
						Item.ItemEquipped.SetColor(InvisibleColor);
					}
					else
					{
                        // Armor 0 is handled as having no icon, level or upgrade: the icon, the
                        // upgrade button and the max level panel are hidden.
                        if(ItemIndex == 0)
                        {
                            WeaponIcon.active = false;
                            ButtonGoUpgrade.active = false;
                            ItemMaxLevel.SetActiveRecursively(false);
                        }
                        else
                        {
						    ChangeTextureCommon(WeaponIcon,"Textures/Item/Armor/" + Global.g_SettingArmor[ItemIndex].TextureName);
                            ItemMaxLevel.SetActiveRecursively(true);
						    ItemMaxlevelText.Text = Global.g_PlayerData.m_MaxArmorLevel[System.Convert.ToUInt32(ItemIndex)].ToString();
						    ButtonGoUpgrade.active = true;
                        }
						m_SelectedIndex = Index;
						m_EquippedIndex = Index;
					}
					TacticIcon.active = false;
					
					if((Bit & Global.g_PlayerData.m_OwnedArmor) == Bit)
					{
						Item.ItemCost.SetColor(InvisibleColor);
						Item.ItemCostSuffix.SetColor(InvisibleColor);
					}
					else
					{
						Item.ItemCost.SetColor(VisibleColor);
						Item.ItemCostSuffix.SetColor(VisibleColor);
					}
					Index++;
				}
			}
			
			UpdateArmor();
		}
		else if(m_CurrentShop == ShopType.Tactic)
		{
			TabArrow.localPosition = new Vector3(874,-58,TabArrow.localPosition.z);
			TabButtons[3].Value = true;
			
			WeaponSet.gameObject.SetActiveRecursively(false);
			ArmorSet.gameObject.SetActiveRecursively(false);
			TacticSet.SetActiveRecursively(true);
			ArmySet.SetActiveRecursively(false);
			NonArmySet.SetActiveRecursively(true);
			// Tactics have no upgrade mode.
			ButtonGoUpgrade.active = false;
			for(int ItemIndex = 0; ItemIndex < Global.g_SettingTactic.Count; ItemIndex++)
			{
				uint Bit = (uint)1 << ItemIndex;
				
				// Tactics are listed when they have a positive price or are owned, so unowned
				// tactics appear for sale; the weapon and armor tabs list only owned entries.
				if((Global.g_SettingTactic[ItemIndex].m_Price > 0) || ((Bit & Global.g_PlayerData.m_OwnedTactic) == Bit))
				{
					GameObject ItemObject = (GameObject)Object.Instantiate(ShopItemPrefab);
					WeaponItemPanel Item = ItemObject.GetComponent<WeaponItemPanel>();
					Item.MyShopPanel = this;
                    Item.TacticIndex = ItemIndex;
					Item.ItemName.Text = Global.g_SettingTactic[ItemIndex].m_Name;
					Item.ItemCost.Text = Global.g_SettingTactic[ItemIndex].m_Price.ToString();
					ShopItemList.AddItem(ItemObject);
					if(ItemIndex != (int)Global.g_PlayerData.m_EquippedSkill)
					{
						Item.ItemSelected.SetColor(InvisibleColor);
						Item.ItemEquipped.SetColor(InvisibleColor);
					}
					else
					{
						// Tactic 0 has no icon; the other icons are loaded by index as skill_icon
						// followed by the number, e.g. skill_icon3.
						if(ItemIndex == 0)
						{
							TacticIcon.active = false;
						}
						else
						{
							ChangeTextureCommon(TacticIcon,"Textures/SkillIcon/skill_icon" + ItemIndex.ToString());
						}
						m_SelectedIndex = Index;
						m_EquippedIndex = Index;
					}
					WeaponIcon.active = false;
					ItemMaxLevel.SetActiveRecursively(false);
					
					// Unowned tactics keep their price visible.
					if((Bit & Global.g_PlayerData.m_OwnedTactic) == Bit)
					{
						Item.ItemCost.SetColor(InvisibleColor);
						Item.ItemCostSuffix.SetColor(InvisibleColor);
					}
					else
					{
						Item.ItemCost.SetColor(VisibleColor);
						Item.ItemCostSuffix.SetColor(VisibleColor);
					}
					Index++;
				}
			}
			UpdateTactic();
		}
		else if(m_CurrentShop == ShopType.Army)
		{
			TabArrow.localPosition = new Vector3(424,-58,TabArrow.localPosition.z);
			TabButtons[0].Value = true;
			
			WeaponSet.gameObject.SetActiveRecursively(false);
			ArmorSet.gameObject.SetActiveRecursively(false);
			TacticSet.SetActiveRecursively(false);
			ArmySet.SetActiveRecursively(true);
			NonArmySet.SetActiveRecursively(false);
			// At the HP cap, the next-level box, its arrow and the recruit button are hidden.
			if(Global.g_PlayerData.m_HPMax >= HP_MAX)
			{
				Army2Box.gameObject.SetActiveRecursively(false);
				ArmyArrow.gameObject.SetActiveRecursively(false);
				RecruitButton.SetActiveRecursively(false);
			}

			UpdateArmy();
		}
	}
	
	/// <summary>
	/// Compares the equipped weapon at its owned level (Old) with the selected row's weapon at its
	/// owned level (New), both through Global.CalculateWeaponDamage. Selecting the equipped row
	/// shows equal values in NormalColor.
	/// </summary>
	private void UpdateWeapon()
	{
		int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
		SettingWeapon WeaponOld = Global.CalculateWeaponDamage(Global.g_SettingWeapon[(int)Global.g_PlayerData.m_EquippedWeapon],Global.g_PlayerData.m_OwnedWeaponLevel[Global.g_PlayerData.m_EquippedWeapon]);
		SettingWeapon WeaponNew = Global.CalculateWeaponDamage(Global.g_SettingWeapon[ItemIndex],Global.g_PlayerData.m_OwnedWeaponLevel[System.Convert.ToUInt32(ItemIndex)]);
		NameOld.Text = WeaponOld.Name;
		NameNew.Text = WeaponNew.Name;
		// Level text is a ';' prefix followed by the number.
		WeaponLevelOld.Text = ";" + Global.g_PlayerData.m_OwnedWeaponLevel[Global.g_PlayerData.m_EquippedWeapon];
		WeaponLevelNew.Text = ";" + Global.g_PlayerData.m_OwnedWeaponLevel[System.Convert.ToUInt32(ItemIndex)];
		
		// Damage of zero or less shows as a dash; Old values always use NormalColor, and only New
		// values are tinted against Old.
		for(int DamageIndex = 0; DamageIndex < DamageOld.Length; DamageIndex++)
		{
			if(WeaponOld.Damage[DamageIndex+1] > 0)
			{
				DamageOld[DamageIndex].Text = WeaponOld.Damage[DamageIndex+1].ToString();
			}
			else
			{
				DamageOld[DamageIndex].Text = "-";	
			}
			DamageOld[DamageIndex].SetColor(NormalColor);
			if(WeaponNew.Damage[DamageIndex+1] > 0)
			{
				DamageNew[DamageIndex].Text = WeaponNew.Damage[DamageIndex+1].ToString();
			}
			else
			{
				DamageNew[DamageIndex].Text = "-";	
			}
			if(WeaponNew.Damage[DamageIndex+1] > WeaponOld.Damage[DamageIndex+1])
			{
				DamageNew[DamageIndex].SetColor(IncreaseColor);
			}
			else if(WeaponNew.Damage[DamageIndex+1] < WeaponOld.Damage[DamageIndex+1])
			{
				DamageNew[DamageIndex].SetColor(DecreaseColor);
			}
			else
			{
				DamageNew[DamageIndex].SetColor(NormalColor);
			}
			// A hit effect of 0 hides the icon; any other value is played as that animation index.
			if((byte)WeaponOld.HitEffects[DamageIndex+1] > 0)
			{
				EffectOld[DamageIndex].gameObject.active = true;
				EffectOld[DamageIndex].PlayAnim(System.Convert.ToInt32(WeaponOld.HitEffects[DamageIndex+1]));
			}
			else
			{
				EffectOld[DamageIndex].gameObject.active = false;
			}
			if((byte)WeaponNew.HitEffects[DamageIndex+1] > 0)
			{
				EffectNew[DamageIndex].gameObject.active = true;
				EffectNew[DamageIndex].PlayAnim(System.Convert.ToInt32(WeaponNew.HitEffects[DamageIndex+1]));
			}
			else
			{
				EffectNew[DamageIndex].gameObject.active = false;
			}
		}
	}
	
	/// <summary>
	/// Upgrade mode compares one weapon with itself one level higher. At max level NextWpnLevel
	/// stays equal, so both columns match and ButtonUpgrade is hidden. For example, level 4 of max
	/// 5 shows 4 against 5, and level 5 shows 5 against 5.
	/// </summary>
	private void UpdateWeaponUpgrade()
	{
		int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
		uint WpnLevel = Global.g_PlayerData.m_OwnedWeaponLevel[System.Convert.ToUInt32(ItemIndex)];
		uint NextWpnLevel = WpnLevel + 1;
		if(Global.g_PlayerData.m_OwnedWeaponLevel[System.Convert.ToUInt32(ItemIndex)] < Global.g_PlayerData.m_MaxWeaponLevel[System.Convert.ToUInt32(ItemIndex)] )
		{
			ButtonUpgrade.active = true;
		}
		else
		{
			ButtonUpgrade.active = false;
			NextWpnLevel = WpnLevel;
		}
		SettingWeapon WeaponOld = Global.CalculateWeaponDamage(Global.g_SettingWeapon[ItemIndex],WpnLevel);
		SettingWeapon WeaponNew = Global.CalculateWeaponDamage(Global.g_SettingWeapon[ItemIndex],NextWpnLevel);
		NameOld.Text = WeaponOld.Name;
		NameNew.Text = WeaponNew.Name;
		UpgradeName.Text = WeaponOld.Name;
		WeaponLevelOld.Text = ";" + WpnLevel;
		WeaponLevelNew.Text = ";" + NextWpnLevel;
		UpgradeLevel.Text = ";" + WpnLevel;
		// Cost is Price * factor^(level - 1): with Price 100, factor 1.1 and level 3 that gives
		// 100 * 1.21 = 121. UpgradeButtonPressed charges with the same formula, but takes Price
		// from the settings entry instead of the CalculateWeaponDamage result.
		UpgradeCost.Text = Mathf.RoundToInt(WeaponOld.Price * Mathf.Pow(WEAPON_COSTFACTOR,(WpnLevel - 1))).ToString();
		for(int DamageIndex = 0; DamageIndex < DamageOld.Length; DamageIndex++)
		{
			if(WeaponOld.Damage[DamageIndex+1] > 0)
			{
				DamageOld[DamageIndex].Text = WeaponOld.Damage[DamageIndex+1].ToString();
			}
			else
			{
				DamageOld[DamageIndex].Text = "-";	
			}
			DamageOld[DamageIndex].SetColor(NormalColor);
			if(WeaponNew.Damage[DamageIndex+1] > 0)
			{
				DamageNew[DamageIndex].Text = WeaponNew.Damage[DamageIndex+1].ToString();
			}
			else
			{
				DamageNew[DamageIndex].Text = "-";	
			}
			if(WeaponNew.Damage[DamageIndex+1] > WeaponOld.Damage[DamageIndex+1])
			{
				DamageNew[DamageIndex].SetColor(IncreaseColor);
			}
			else if(WeaponNew.Damage[DamageIndex+1] < WeaponOld.Damage[DamageIndex+1])
			{
				DamageNew[DamageIndex].SetColor(DecreaseColor);
			}
			else
			{
				DamageNew[DamageIndex].SetColor(NormalColor);
			}
			if((byte)WeaponOld.HitEffects[DamageIndex+1] > 0)
			{
				EffectOld[DamageIndex].gameObject.active = true;
				EffectOld[DamageIndex].PlayAnim(System.Convert.ToInt32(WeaponOld.HitEffects[DamageIndex+1]));
			}
			else
			{
				EffectOld[DamageIndex].gameObject.active = false;
			}
			if((byte)WeaponNew.HitEffects[DamageIndex+1] > 0)
			{
				EffectNew[DamageIndex].gameObject.active = true;
				EffectNew[DamageIndex].PlayAnim(System.Convert.ToInt32(WeaponNew.HitEffects[DamageIndex+1]));
			}
			else
			{
				EffectNew[DamageIndex].gameObject.active = false;
			}
		}
	}
	
	/// <summary>
	/// Armor counterpart of UpdateWeapon, using Global.CalculateArmorEffect; armor 0 gets an empty
	/// level text on either side.
	/// </summary>
	private void UpdateArmor()
	{
		int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
		SettingArmor ArmorOld = Global.CalculateArmorEffect(Global.g_SettingArmor[(int)Global.g_PlayerData.m_EquippedArmor],Global.g_PlayerData.m_OwnedArmorLevel[Global.g_PlayerData.m_EquippedArmor]);
		SettingArmor ArmorNew = Global.CalculateArmorEffect(Global.g_SettingArmor[ItemIndex],Global.g_PlayerData.m_OwnedArmorLevel[System.Convert.ToUInt32(ItemIndex)]);
		ArmorNameOld.Text = ArmorOld.Name;
		ArmorNameNew.Text = ArmorNew.Name;
		if(Global.g_PlayerData.m_EquippedArmor > 0)
		{
			ArmorLevelOld.Text = ";" + Global.g_PlayerData.m_OwnedArmorLevel[Global.g_PlayerData.m_EquippedArmor];
		}
		else
		{
			ArmorLevelOld.Text = string.Empty;
		}
		if(ItemIndex > 0)
		{
			ArmorLevelNew.Text = ";" + Global.g_PlayerData.m_OwnedArmorLevel[System.Convert.ToUInt32(ItemIndex)];
		}
		else
		{
			ArmorLevelNew.Text = string.Empty;
		}
		// Loops over the Old armor's EffectList length and indexes the New armor's list with the
		// same index, so both lists must be at least that long.
		for(int EffectIndex = 0; EffectIndex < ArmorOld.EffectList.Length; EffectIndex++)
		{
			// Type 0 hides the effect row. Otherwise Type - 1 is split into two animation indices:
			// the remainder by 8 for the type sprite and the quotient by 8 for the effect sprite.
			// Type 10 gives 9 % 8 = 1 and 9 / 8 = 1.
			if((byte)ArmorOld.EffectList[EffectIndex].Type > 0)
			{
				EffectBaseOld[EffectIndex].SetActiveRecursively(true);
				ArmorTypeOld[EffectIndex].PlayAnim(((byte)ArmorOld.EffectList[EffectIndex].Type-1) % 8);
				ArmorEffectOld[EffectIndex].PlayAnim(((byte)ArmorOld.EffectList[EffectIndex].Type-1) / 8);
				// Values of 99999 or more are shown as the single character ':' instead of the
				// number.
				if(ArmorOld.EffectList[EffectIndex].Value >= 99999)
				{
					ArmorValueOld[EffectIndex].Text = ":";
				}
				else
				{
					ArmorValueOld[EffectIndex].Text = ArmorOld.EffectList[EffectIndex].Value.ToString();
				}
				// Types from EFNeg_ATK to EFNeg_RNG inclusive are drawn in DecreaseColor; this
				// test depends on the enum's numeric order.
				if(((byte)ArmorOld.EffectList[EffectIndex].Type >= (byte)ShieldEffect.EFNeg_ATK) && ((byte)ArmorOld.EffectList[EffectIndex].Type <= (byte)ShieldEffect.EFNeg_RNG))
				{
					ArmorValueOld[EffectIndex].SetColor(DecreaseColor);
				}
				else
				{
					ArmorValueOld[EffectIndex].SetColor(NormalColor);
				}
			}
			else
			{
				EffectBaseOld[EffectIndex].SetActiveRecursively(false);
			}
			if((byte)ArmorNew.EffectList[EffectIndex].Type > 0)
			{
				EffectBaseNew[EffectIndex].SetActiveRecursively(true);
				ArmorTypeNew[EffectIndex].PlayAnim(((byte)ArmorNew.EffectList[EffectIndex].Type-1) % 8);
				ArmorEffectNew[EffectIndex].PlayAnim(((byte)ArmorNew.EffectList[EffectIndex].Type-1) / 8);
				if(ArmorNew.EffectList[EffectIndex].Value >= 99999)
				{
					ArmorValueNew[EffectIndex].Text = ":";
				}
				else
				{
					ArmorValueNew[EffectIndex].Text = ArmorNew.EffectList[EffectIndex].Value.ToString();
				}
				if(((byte)ArmorNew.EffectList[EffectIndex].Type >= (byte)ShieldEffect.EFNeg_ATK) && ((byte)ArmorNew.EffectList[EffectIndex].Type <= (byte)ShieldEffect.EFNeg_RNG))
				{
					ArmorValueNew[EffectIndex].SetColor(DecreaseColor);
				}
				else
				{
					ArmorValueNew[EffectIndex].SetColor(NormalColor);
				}
			}
			else
			{
				EffectBaseNew[EffectIndex].SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Armor version of UpdateWeaponUpgrade: the same current level, next level and cost logic with
	/// ARMOR_COSTFACTOR, with the effect rows drawn as in UpdateArmor.
	/// </summary>
	private void UpdateArmorUpgrade()
	{
		int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
		uint ArmorLevel = Global.g_PlayerData.m_OwnedArmorLevel[System.Convert.ToUInt32(ItemIndex)];
		uint NextArmorLevel = ArmorLevel + 1;
		if(Global.g_PlayerData.m_OwnedArmorLevel[System.Convert.ToUInt32(ItemIndex)] < Global.g_PlayerData.m_MaxArmorLevel[System.Convert.ToUInt32(ItemIndex)] )
		{
			ButtonUpgrade.active = true;
		}
		else
		{
			ButtonUpgrade.active = false;
			NextArmorLevel = ArmorLevel;
		}
		SettingArmor ArmorOld = Global.CalculateArmorEffect(Global.g_SettingArmor[ItemIndex],ArmorLevel);
		SettingArmor ArmorNew = Global.CalculateArmorEffect(Global.g_SettingArmor[ItemIndex],NextArmorLevel);
		ArmorNameOld.Text = ArmorOld.Name;
		ArmorNameNew.Text = ArmorNew.Name;
		UpgradeName.Text = ArmorOld.Name;
		ArmorLevelOld.Text = ";" + ArmorLevel;
		ArmorLevelNew.Text = ";" + NextArmorLevel;
		UpgradeLevel.Text = ";" + ArmorLevel;
		UpgradeCost.Text = Mathf.RoundToInt(ArmorOld.Price * Mathf.Pow(ARMOR_COSTFACTOR,(ArmorLevel - 1))).ToString();
		for(int EffectIndex = 0; EffectIndex < ArmorOld.EffectList.Length; EffectIndex++)
		{
			if((byte)ArmorOld.EffectList[EffectIndex].Type > 0)
			{
				EffectBaseOld[EffectIndex].SetActiveRecursively(true);
				ArmorTypeOld[EffectIndex].PlayAnim(((byte)ArmorOld.EffectList[EffectIndex].Type-1) % 8);
				ArmorEffectOld[EffectIndex].PlayAnim(((byte)ArmorOld.EffectList[EffectIndex].Type-1) / 8);
				if(ArmorOld.EffectList[EffectIndex].Value >= 99999)
				{
					ArmorValueOld[EffectIndex].Text = ":";
				}
				else
				{
					ArmorValueOld[EffectIndex].Text = ArmorOld.EffectList[EffectIndex].Value.ToString();
				}
				if(((byte)ArmorOld.EffectList[EffectIndex].Type >= (byte)ShieldEffect.EFNeg_ATK) && ((byte)ArmorOld.EffectList[EffectIndex].Type <= (byte)ShieldEffect.EFNeg_RNG))
				{
					ArmorValueOld[EffectIndex].SetColor(DecreaseColor);
				}
				else
				{
					ArmorValueOld[EffectIndex].SetColor(NormalColor);
				}
			}
			else
			{
				EffectBaseOld[EffectIndex].SetActiveRecursively(false);
			}
			if((byte)ArmorNew.EffectList[EffectIndex].Type > 0)
			{
				EffectBaseNew[EffectIndex].SetActiveRecursively(true);
				ArmorTypeNew[EffectIndex].PlayAnim(((byte)ArmorNew.EffectList[EffectIndex].Type-1) % 8);
				ArmorEffectNew[EffectIndex].PlayAnim(((byte)ArmorNew.EffectList[EffectIndex].Type-1) / 8);
				if(ArmorNew.EffectList[EffectIndex].Value >= 99999)
				{
					ArmorValueNew[EffectIndex].Text = ":";
				}
				else
				{
					ArmorValueNew[EffectIndex].Text = ArmorNew.EffectList[EffectIndex].Value.ToString();
				}
				if(((byte)ArmorNew.EffectList[EffectIndex].Type >= (byte)ShieldEffect.EFNeg_ATK) && ((byte)ArmorNew.EffectList[EffectIndex].Type <= (byte)ShieldEffect.EFNeg_RNG))
				{
					ArmorValueNew[EffectIndex].SetColor(DecreaseColor);
				}
				else
				{
					ArmorValueNew[EffectIndex].SetColor(NormalColor);
				}
			}
			else
			{
				EffectBaseNew[EffectIndex].SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Tactics have no levels; only the names and descriptions of the equipped and selected tactics
	/// are shown.
	/// </summary>
	private void UpdateTactic()
	{
		int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
		SettingTactic TacticOld = Global.g_SettingTactic[(int)Global.g_PlayerData.m_EquippedSkill];
		SettingTactic TacticNew = Global.g_SettingTactic[ItemIndex];
		TacticNameOld.Text = TacticOld.m_Name;
		TacticNameNew.Text = TacticNew.m_Name;
		TacticDescriptionOld.Text = TacticOld.m_Description;
		TacticDescriptionNew.Text = TacticNew.m_Description;
	}
	
	/// <summary>
	/// HpNew previews one purchase: m_HPMax 100 with HP_GAIN 20 shows 120. The cost shown is the
	/// stored m_HpCost, which grows after each purchase.
	/// </summary>
	private void UpdateArmy()
	{
		HpOld.Text = Global.g_PlayerData.m_HPMax.ToString();
		HpNew.Text = (Global.g_PlayerData.m_HPMax + HP_GAIN).ToString();
		Cost.Text = Global.g_PlayerData.m_HpCost.ToString();
	}
	/// <summary>
	/// A list row calls this with its own GameObject. It clears every row's selected highlight,
	/// marks the matching row and stores its list position, then refreshes the icon and comparison
	/// for the current tab. If no row matches, m_SelectedIndex keeps its old value.
	/// </summary>
	public void ListItemClicked(GameObject ClickedObject)
	{	
		for(int ItemIndex = 0; ItemIndex < ShopItemList.Count; ItemIndex++)
		{
			WeaponItemPanel Item = ShopItemList.GetItem(ItemIndex).gameObject.GetComponent<WeaponItemPanel>();
			Item.ItemSelected.SetColor(InvisibleColor);
			if(ShopItemList.GetItem(ItemIndex).gameObject == ClickedObject)
			{
				m_SelectedIndex = ItemIndex;
				Item.ItemSelected.SetColor(VisibleColor);
			}
		}
		
		if(m_CurrentShop == ShopType.Weapon)
		{	
			// The settings index is read from the clicked object itself, not from the stored
			// position.
			ChangeTextureCommon(WeaponIcon,"Textures/Item/Weapon/" + Global.g_SettingWeapon[ClickedObject.GetComponent<WeaponItemPanel>().TacticIndex].TextureName);
			ItemMaxLevel.SetActiveRecursively(true);
			ItemMaxlevelText.Text = Global.g_PlayerData.m_MaxWeaponLevel[System.Convert.ToUInt32(ClickedObject.GetComponent<WeaponItemPanel>().TacticIndex)].ToString();
			TacticIcon.active = false;
			UpdateWeapon();
		}
		else if(m_CurrentShop == ShopType.Armor)
		{
            // Armor 0 again hides the icon, the max level panel and the upgrade button.
            if(ClickedObject.GetComponent<WeaponItemPanel>().TacticIndex == 0)
            {
                WeaponIcon.active = false;
                ItemMaxLevel.SetActiveRecursively(false);
                ButtonGoUpgrade.active = false;
            }
            else
            {
			    ChangeTextureCommon(WeaponIcon,"Textures/Item/Armor/" + Global.g_SettingArmor[ClickedObject.GetComponent<WeaponItemPanel>().TacticIndex].TextureName);
                ItemMaxLevel.SetActiveRecursively(true);
			    ItemMaxlevelText.Text = Global.g_PlayerData.m_MaxArmorLevel[System.Convert.ToUInt32(ClickedObject.GetComponent<WeaponItemPanel>().TacticIndex)].ToString();
			    ButtonGoUpgrade.active = true;
            }
			TacticIcon.active = false;
			UpdateArmor();
		}
		else if(m_CurrentShop == ShopType.Tactic)
		{
			if(ClickedObject.GetComponent<WeaponItemPanel>().TacticIndex == 0)
			{
				TacticIcon.active = false;
			}
			else
			{
				ChangeTextureCommon(TacticIcon,"Textures/SkillIcon/skill_icon" + ClickedObject.GetComponent<WeaponItemPanel>().TacticIndex.ToString());
			}
			WeaponIcon.active = false;
			ItemMaxLevel.SetActiveRecursively(false);
			UpdateTactic();
		}
	}
	/// <summary>
	/// Equips the selected row if it is owned. Otherwise it opens BuyPanel with the item's icon,
	/// name and price and leaves the purchase to BuyButtonPressed. On the army tab it buys HP
	/// directly instead.
	/// </summary>
	public void EquipButtonPressed()
	{
		if(m_CurrentShop == ShopType.Weapon)
		{
			int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			uint Bit = (uint)1 << ItemIndex;
			if((Bit & Global.g_PlayerData.m_OwnedWeapon) != Bit)
			{
				SettingWeapon Item = Global.g_SettingWeapon[ItemIndex];
				
				BuyPanel.SetActiveRecursively(true);
				SystemPanel.SetActiveRecursively(false);
				ChangeTextureCommon(BuyItemIcon,"Textures/Item/Weapon/" + Item.TextureName);
				BuyTacticIcon.active = false;
				BuyName.Text = Item.Name;
				BuyCost.Text = Item.Price.ToString();
			}
			else
			{
				// Moves the equipped marker: clear the old row, store the settings index in player
				// data, then mark the new row. FinishEquip then saves and closes the shop.
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(InvisibleColor);
				Global.g_PlayerData.m_EquippedWeapon = System.Convert.ToUInt32(ItemIndex);
				m_EquippedIndex = m_SelectedIndex;
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(VisibleColor);
				
				UpdateWeapon();
				FinishEquip();
			}
		}
		else if(m_CurrentShop == ShopType.Armor)
		{
			int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			uint Bit = (uint)1 << ItemIndex;
			if((Bit & Global.g_PlayerData.m_OwnedArmor) != Bit)
			{
				SettingArmor Item = Global.g_SettingArmor[ItemIndex];
				
				BuyPanel.SetActiveRecursively(true);
				SystemPanel.SetActiveRecursively(false);
				
				ChangeTextureCommon(BuyItemIcon,"Textures/Item/Armor/" + Item.TextureName);
				BuyTacticIcon.active = false;
				BuyName.Text = Item.Name;
				BuyCost.Text = Item.Price.ToString();
			}
			else
			{
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(InvisibleColor);
				Global.g_PlayerData.m_EquippedArmor = System.Convert.ToUInt32(ItemIndex);
				m_EquippedIndex = m_SelectedIndex;
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(VisibleColor);
				
				UpdateArmor();
				FinishEquip();
			}
		}
		else if(m_CurrentShop == ShopType.Tactic)
		{
			int TacticIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			uint Bit = (uint)1 << TacticIndex;
			// The tactic branch uses two separate checks instead of if/else; nothing between them
			// changes ownership, so exactly one of them runs.
			if((Bit & Global.g_PlayerData.m_OwnedTactic) != Bit)
			{
				SettingTactic Item = Global.g_SettingTactic[TacticIndex];
				
				BuyPanel.SetActiveRecursively(true);
				SystemPanel.SetActiveRecursively(false);
				ChangeTextureCommon(BuyTacticIcon,"Textures/SkillIcon/skill_icon" + TacticIndex.ToString());
				BuyItemIcon.active = false;
				BuyName.Text = Item.m_Name;
				BuyCost.Text = Item.m_Price.ToString();
			}
			if((Bit & Global.g_PlayerData.m_OwnedTactic) == Bit)
			{
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(InvisibleColor);
				Global.g_PlayerData.m_EquippedSkill = System.Convert.ToUInt32(TacticIndex);
				m_EquippedIndex = m_SelectedIndex;
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(VisibleColor);
				
				UpdateTactic();
				FinishEquip();
			}
		}
		else if(m_CurrentShop == ShopType.Army)
		{
			// A purchase needs enough money and m_HPMax below HP_MAX; otherwise SystemPanel is
			// shown.
			if((Global.g_PlayerData.m_Money >= Global.g_PlayerData.m_HpCost) && (Global.g_PlayerData.m_HPMax < HP_MAX))
			{
				// Pays the current cost, raises the cap by HP_GAIN, raises the next cost by
				// HP_COSTINCREASE and refills m_HP to the new cap. With cost 50 and increase 10,
				// the player pays 50 and the next cost becomes 60.
				Global.g_PlayerData.m_Money -= Global.g_PlayerData.m_HpCost;
				Global.g_PlayerData.m_HPMax += HP_GAIN;
				Global.g_PlayerData.m_HpCost += HP_COSTINCREASE;
				Global.g_PlayerData.m_HP = Global.g_PlayerData.m_HPMax;
				Army1Light1.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				Army1Light2.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				// If the cap has been reached, the next-level preview and the recruit button go
				// away.
				if(Global.g_PlayerData.m_HPMax < HP_MAX)
				{
					Army2Box.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
					ArmyArrow.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				}
				else
				{
					Army2Box.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
					ArmyArrow.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
					RecruitButton.SetActiveRecursively(false);
				}
				// Refreshes this panel, the shared money display and the info panel, then saves;
				// unlike equipping, this leaves the shop open.
				UpdateArmy();
				MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
				mySceneManager.PanelTransit(PanelTransitions.PM_UpdateMoney);
				MyInfoPanel.Display(true);
				Global.SavePlayerData();
			}
			else
			{
				SystemPanel.SetActiveRecursively(true);
			}
		}
	}
	/// <summary>
	/// Confirm action of BuyPanel. For an unowned item it charges the price and sets the ownership
	/// bit, so the check that follows sees the bit and equips the item at once, and a successful
	/// purchase ends in FinishEquip. With too little money SystemPanel opens, the bit stays clear
	/// and nothing is equipped. An item already owned is simply equipped.
	/// </summary>
	public void BuyButtonPressed()
	{
		if(m_CurrentShop == ShopType.Weapon)
		{
			int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			uint Bit = (uint)1 << ItemIndex;
			if((Bit & Global.g_PlayerData.m_OwnedWeapon) != Bit)
			{
				SettingWeapon Item = Global.g_SettingWeapon[ItemIndex];
				if(Global.g_PlayerData.m_Money >= Item.Price)
				{
					Global.g_PlayerData.m_Money -= Item.Price;
					// Sets the item's bit, e.g. weapon 2 adds binary 100 to the mask.
					Global.g_PlayerData.m_OwnedWeapon = Bit | Global.g_PlayerData.m_OwnedWeapon;
					MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
					WeaponItemPanel Target = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>();
					// Hides the row's price now that the item is owned.
					Target.ItemCost.SetColor(InvisibleColor);
					Target.ItemCostSuffix.SetColor(InvisibleColor);
				}
				else
				{
					SystemPanel.SetActiveRecursively(true);
				}
			}
			if((Bit & Global.g_PlayerData.m_OwnedWeapon) == Bit)
			{
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(InvisibleColor);
				Global.g_PlayerData.m_EquippedWeapon = System.Convert.ToUInt32(ItemIndex);
				m_EquippedIndex = m_SelectedIndex;
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(VisibleColor);
				
				UpdateWeapon();
				FinishEquip();
			}
		}
		else if(m_CurrentShop == ShopType.Armor)
		{
			int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			uint Bit = (uint)1 << ItemIndex;
			if((Bit & Global.g_PlayerData.m_OwnedArmor) != Bit)
			{
				SettingArmor Item = Global.g_SettingArmor[ItemIndex];
				if(Global.g_PlayerData.m_Money >= Item.Price)
				{
					Global.g_PlayerData.m_Money -= Item.Price;
					Global.g_PlayerData.m_OwnedArmor = Bit | Global.g_PlayerData.m_OwnedArmor;
					MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
					WeaponItemPanel Target = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>();
					Target.ItemCost.SetColor(InvisibleColor);
					Target.ItemCostSuffix.SetColor(InvisibleColor);
				}
				else
				{
					SystemPanel.SetActiveRecursively(true);
				}
			}
			if((Bit & Global.g_PlayerData.m_OwnedArmor) == Bit)
			{
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(InvisibleColor);
				Global.g_PlayerData.m_EquippedArmor = System.Convert.ToUInt32(ItemIndex);
				m_EquippedIndex = m_SelectedIndex;
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(VisibleColor);
				
				UpdateArmor();
				FinishEquip();
			}
		}
		else if(m_CurrentShop == ShopType.Tactic)
		{
			int TacticIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			uint Bit = (uint)1 << TacticIndex;
			if((Bit & Global.g_PlayerData.m_OwnedTactic) != Bit)
			{
				SettingTactic Item = Global.g_SettingTactic[TacticIndex];
				if(Global.g_PlayerData.m_Money >= Item.m_Price)
				{
					Global.g_PlayerData.m_Money -= Item.m_Price;
					Global.g_PlayerData.m_OwnedTactic = Bit | Global.g_PlayerData.m_OwnedTactic;
					MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
					WeaponItemPanel Target = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>();
					Target.ItemCost.SetColor(InvisibleColor);
					Target.ItemCostSuffix.SetColor(InvisibleColor);
				}
				else
				{
					SystemPanel.SetActiveRecursively(true);
				}
			}
			if((Bit & Global.g_PlayerData.m_OwnedTactic) == Bit)
			{
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(InvisibleColor);
				Global.g_PlayerData.m_EquippedSkill = System.Convert.ToUInt32(TacticIndex);
				m_EquippedIndex = m_SelectedIndex;
				ShopItemList.GetItem(m_EquippedIndex).gameObject.GetComponent<WeaponItemPanel>().ItemEquipped.SetColor(VisibleColor);
				
				UpdateTactic();
				FinishEquip();
			}
		}
	}
	/// <summary>
	/// Closes only the dialog; the selection and player data are unchanged.
	/// </summary>
	public void CancelButtonPressed()
	{
		BuyPanel.SetActiveRecursively(false);
	}
	/// <summary>
	/// Dismisses the message.
	/// </summary>
	public void SystemButtonPressed()
	{
		SystemPanel.SetActiveRecursively(false);
	}
	/// <summary>
	/// Closes the message and hands over to the coin panel through the scene manager.
	/// </summary>
	public void SystemCoinPressed()
	{
		SystemPanel.SetActiveRecursively(false);
		mySceneManager.PanelTransit(PanelTransitions.PM_ShowCoin);
	}
	/// <summary>
	/// Enters upgrade mode for the selected weapon or armor. It hides the tab and bottom button
	/// panels, shows UpgradePanel with the item's icon and max level, and a coroutine fills the
	/// comparison 0.3 s later while the transitions start. UpgradeActive is set before the shop
	/// type is checked.
	/// </summary>
	public void GoUpgradeButtonPressed()
	{
		UpgradeActive = true;
		TabButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		BottomButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		UpgradePanel.gameObject.SetActiveRecursively(true);
		if(m_CurrentShop == ShopType.Weapon)
		{
			int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			ChangeTextureCommon(UpgradeItem.gameObject,"Textures/Item/Weapon/" + Global.g_SettingWeapon[ItemIndex].TextureName);
			UpgradeMaxlevelText.Text = Global.g_PlayerData.m_MaxWeaponLevel[System.Convert.ToUInt32(ItemIndex)].ToString();
			StartCoroutine(DelayUpdateWeaponUpgrade());
			
			WeaponSet.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			ItemListPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			UpgradePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
		else if(m_CurrentShop == ShopType.Armor)
		{
			int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			ChangeTextureCommon(UpgradeItem.gameObject,"Textures/Item/Armor/" + Global.g_SettingArmor[ItemIndex].TextureName);
			UpgradeMaxlevelText.Text = Global.g_PlayerData.m_MaxArmorLevel[System.Convert.ToUInt32(ItemIndex)].ToString();
			StartCoroutine(DelayUpdateArmorUpgrade());
			ArmorSet.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			ItemListPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			UpgradePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
	}
	/// <summary>
	/// Charges Price * factor^(level - 1) from the settings price, raises the owned level by one
	/// and saves. It does not compare the level with the maximum; that limit relies on
	/// UpdateWeaponUpgrade and UpdateArmorUpgrade hiding ButtonUpgrade.
	/// </summary>
	public void UpgradeButtonPressed()
	{
		if(m_CurrentShop == ShopType.Weapon)
		{
			int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			SettingWeapon Item = Global.g_SettingWeapon[ItemIndex];
			uint UpgradeCost = System.Convert.ToUInt32(Mathf.RoundToInt(Item.Price * Mathf.Pow(WEAPON_COSTFACTOR,(Global.g_PlayerData.m_OwnedWeaponLevel[System.Convert.ToUInt32(ItemIndex)] - 1))));
			if(Global.g_PlayerData.m_Money >= UpgradeCost)
			{
				// The level is raised before UpdateWeaponUpgrade runs, so the panel then shows the
				// new level and the price of the next upgrade.
				Global.g_PlayerData.m_OwnedWeaponLevel[System.Convert.ToUInt32(ItemIndex)]++;
				Global.g_PlayerData.m_Money -= UpgradeCost;
				Global.SavePlayerData();
				UpgradeLightIcon.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				UpgradeLightName.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
				UpdateWeaponUpgrade();
				mySceneManager.PanelTransit(PanelTransitions.PM_UpdateMoney);
				MyInfoPanel.Display(true);
			}
			else
			{
				SystemPanel.SetActiveRecursively(true);
			}
		}
		else if(m_CurrentShop == ShopType.Armor)
		{
			int ItemIndex = ShopItemList.GetItem(m_SelectedIndex).gameObject.GetComponent<WeaponItemPanel>().TacticIndex;
			SettingArmor Item = Global.g_SettingArmor[ItemIndex];
			// Armor follows the same steps with ARMOR_COSTFACTOR and lights the armor name
			// highlight instead of the weapon one.
			uint UpgradeCost = System.Convert.ToUInt32(Mathf.RoundToInt(Item.Price * Mathf.Pow(ARMOR_COSTFACTOR,(Global.g_PlayerData.m_OwnedArmorLevel[System.Convert.ToUInt32(ItemIndex)] - 1))));
			if(Global.g_PlayerData.m_Money >= UpgradeCost)
			{
				Global.g_PlayerData.m_OwnedArmorLevel[System.Convert.ToUInt32(ItemIndex)]++;
				Global.g_PlayerData.m_Money -= UpgradeCost;
				Global.SavePlayerData();
				UpgradeLightIcon.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				UpgradeLightNameArmor.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
				UpdateArmorUpgrade();
				mySceneManager.PanelTransit(PanelTransitions.PM_UpdateMoney);
				MyInfoPanel.Display(true);
			}
			else
			{
				SystemPanel.SetActiveRecursively(true);
			}
		}
	}
	/// <summary>
	/// Ends the shop visit after an equip: saves, updates the money displays, restores the camera
	/// saved by BringInForward, and deactivates the panel before notifying the info panel.
	/// Equipping armor 0 or tactic 0 skips the notification.
	/// </summary>
	private void FinishEquip()
	{
		Global.SavePlayerData();
		MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
		mySceneManager.PanelTransit(PanelTransitions.PM_UpdateMoney);
		MyInfoPanel.Display(true);
		Camera.mainCamera.transform.position = CameraOriginalPos;
		myPanel.gameObject.SetActiveRecursively(false);
		if(m_CurrentShop == ShopType.Weapon)
		{
			MyInfoPanel.NewWeaponEquipped();
		}
		else if(m_CurrentShop == ShopType.Armor)
		{
            if(Global.g_PlayerData.m_EquippedArmor != 0)
            {
			    MyInfoPanel.NewArmorEquipped();
            }
		}
		else if(m_CurrentShop == ShopType.Tactic)
		{
            if(Global.g_PlayerData.m_EquippedSkill != 0)
            {
                MyInfoPanel.NewTacticEquipped();
            }
		}
	}
	/// <summary>
	/// Loads a texture through Global.LoadCommon onto the object's first material. The object is
	/// activated first and deactivated again when no texture comes back, so a missing texture hides
	/// the icon. Otherwise Setup is called with the sprite's own size values so it is rebuilt for
	/// the new texture.
	/// </summary>
	private void ChangeTextureCommon(GameObject TargetObject, string TextureName)
	{
		TargetObject.active = true;
		TargetObject.renderer.materials[0].mainTexture = Global.LoadCommon(TextureName);

		if(TargetObject.renderer.materials[0].mainTexture == null)
		{
			TargetObject.active = false;
		}
		else
		{
			SimpleSprite TargetSprite = TargetObject.GetComponentInChildren<SimpleSprite>();
		
			if(TargetSprite != null)
			{
				TargetSprite.Setup(TargetSprite.width,TargetSprite.height,TargetSprite.lowerLeftPixel,TargetSprite.pixelDimensions);
			}
		}
	}
	/// <summary>
	/// In upgrade mode, brings the tab, bottom, list and item panels back and refreshes the normal
	/// comparison after 0.3 s; any shop other than Weapon takes the armor path. Outside upgrade
	/// mode, restores the camera and closes the shop without saving.
	/// </summary>
	public void BackButtonPressed()
	{
		if(UpgradeActive)
		{
			UpgradeActive = false;
			TabButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
			BottomButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);

			if(m_CurrentShop == ShopType.Weapon)
			{
				StartCoroutine(DelayUpdateWeapon());
				WeaponSet.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
			}
			else
			{
				StartCoroutine(DelayUpdateArmor());
				ArmorSet.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
			}
			ItemListPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
			
			UpgradePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
		}
		else
		{
			Camera.mainCamera.transform.position = CameraOriginalPos;
			myPanel.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// The four Delay coroutines wait 0.3 s before refreshing; they read m_SelectedIndex when they
	/// resume, not when they start.
	/// </summary>
	private IEnumerator DelayUpdateWeapon()
	{
		yield return new WaitForSeconds(0.3f);
		UpdateWeapon();
	}

	private IEnumerator DelayUpdateWeaponUpgrade()
	{
		yield return new WaitForSeconds(0.3f);
		UpdateWeaponUpgrade();
	}
	
	private IEnumerator DelayUpdateArmor()
	{
		yield return new WaitForSeconds(0.3f);
		UpdateArmor();
	}
	
	private IEnumerator DelayUpdateArmorUpgrade()
	{
		yield return new WaitForSeconds(0.3f);
		UpdateArmorUpgrade();
	}
	
	/// <summary>
	/// Tab handlers set the tab, then rebuild it with Reset, which also resets the selection and
	/// leaves upgrade mode.
	/// </summary>
	public void WeaponButtonPressed()
	{
		m_CurrentShop = ShopType.Weapon;
		Reset();
	}
	public void ArmorButtonPressed()
	{
		m_CurrentShop = ShopType.Armor;
		Reset();
	}
	public void TacticButtonPressed()
	{
		m_CurrentShop = ShopType.Tactic;
		Reset();
	}
	public void ArmyButtonPressed()
	{
		m_CurrentShop = ShopType.Army;
		Reset();
	}
	/// <summary>
	/// Redraws only this panel's money label from player data.
	/// </summary>
	public void UpdateMoney()
	{
		MoneyText.Text = Global.g_PlayerData.m_Money + string.Empty;
	}
	/// <summary>
	/// Forwards a coin panel request to the scene manager.
	/// </summary>
	public void ShowCoin()
	{
		mySceneManager.PanelTransit(PanelTransitions.PM_ShowCoin);
	}
}
